/*
 * Adapts a certificate COM library to the CommonCA contract. CAInit creates one shared certificate
 * collection. That collection is filtered by key usage to pick a signing certificate and an
 * encryption certificate, which are cached in fields and then used for signing, verification,
 * public-key encryption and private-key decryption. Most getters load the signing certificate only
 * when none is cached, while signing, encryption, decryption and key-ID lookups reselect on every
 * call, which can show a selection dialog each time several certificates match. Other members
 * build the page script and object tags that repeat the same selection logic in the browser, and
 * host ActiveX controls in never-shown forms to check a PIN or read seal image data. Failures are
 * mostly logged and turned into empty strings or zero codes rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using AxEpH5ToolLib;
using AxIWEBOALib;
using EpCertToolLib;
using HSICCERTXLib;

namespace NorvoBex.MISANO
{
  class MISANOImp : CommonCA
  {

    /// <summary>
    /// Signing certificate chosen by InitSignCer; it is cached so that the property getters load it
    /// only while it is still null.
    /// </summary>
    private CertificateX SignCer;
    private CertificateX EncCer;
    /// <summary>
    /// Shared collection created in CAInit and cleared in CAClose; both Init methods change its
    /// key-usage filter, so the filter left on it is whichever of them ran last.
    /// </summary>
    private CertificateCollectionX certX;

    /// <summary>
    /// Both entries are empty, so GetProgID hands callers a two-element array of empty strings.
    /// </summary>
    string[] ProgIDS = { "", "" };

    public override int CAType()
    {
      int nLibType = 390;
      return nLibType;
    }

    /// <summary>
    /// Creating the collection object is the only step, and the CAType argument is not consulted.
    /// Returns 1 on success, or logs and returns 0 if the COM class cannot be created.
    /// </summary>
    public override int CAInit(int CAType)
    {
      int nRet;
      try
      {
        certX = new CertificateCollectionXClass();
        nRet = 1;
      }
      catch (Exception ex)
      {
        ShowLog("MISANO驱动初始化异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        nRet = 0;
      }
      return nRet;
    }

    public override string[] GetProgID()
    {
      return ProgIDS;
    }

    public override void CAClose()
    {
      certX = null;
      SignCer = null;
      EncCer = null;
    }

    /// <summary>
    /// Returns the configured issuer list when set, otherwise the built-in default; in either,
    /// entries are separated by '|' and each is one issuer distinguished name.
    /// </summary>
    public override string GetIssuer()
    {
      string sMISANOIssuer = ConfigurationManager.AppSettings["MISANOIssuer"];
      if (string.IsNullOrEmpty(sMISANOIssuer))
      {
        sMISANOIssuer = "C=CN, O=China Financial Certification Authority, CN=CFCA ACS SM2 OCA31|C=CN，S=Beijing，O=ECCA.COM.CN，OU=ECCA，CN=SM2RootCA|C=CN，S=BEIJING，O=GFA，OU=CIECC，E=gfa@ec.com.cn，CN=国富安SM2测试CA|C=CN，S=Hubei，L=Wuhan，O=Hubei Digital Certificate Authority Center CO Ltd.，OU=ECC，CN=HBCA|C=CN,S=HeNan,L=ZhengZhou,O=XACA,OU=MinTech,CN=MinTech SM2 CA|C=CN,S=江苏,L=南京,O=NJCA,OU=NJCA,CN=NJCA|C=CN,O=China Financial Certification Authority,CN=CFCA ACS SM2 OCA31|C=CN,S=BEIJING,L=BETDA,O=CIECC,OU=GFA TRUST NETWORK,CN=ROOT CERTIFICATE FOR GFA TRUST NETWORK";
      }
      return sMISANOIssuer;
    }

    /// <summary>
    /// Loads certificates matching the signing filter. With none it returns false and leaves
    /// SignCer as it was; exactly one is taken directly; two or more open the library's selection
    /// dialog. Any exception, including certX still being null before CAInit, yields false.
    /// </summary>
    public bool InitSignCer()
    {
      bool bResult = false;
      try
      {
        certX.CF_KeyUsage = 32;  //过滤条件：16是加密;32是签名
        certX.Quiet = 0;
        certX.DEBUG = 0;
        // Load returns the number of matching certificates, which drives the three branches below.
        int nCount = certX.Load();
        if (nCount == 0)
        {
          bResult = false;
        }
        else if (nCount == 1)
        {
          SignCer = certX.GetAt(0);
          bResult = true;
        }
        else
        {
          // Whatever the dialog returns is stored, and the method still reports true.
          SignCer = certX.SelectCertificateDialog();
          bResult = true;
        }
      }
      catch (Exception ex)
      {
        bResult = false;
      }
      return bResult;
    }

    /// <summary>
    /// Same procedure as InitSignCer with the encryption filter, storing into EncCer; it leaves
    /// certX filtered for encryption.
    /// </summary>
    public bool InitEncCer()
    {
      bool bResult = false;
      try
      {
        certX.CF_KeyUsage = 16;   //过滤条件：16是加密;32是签名
        certX.Quiet = 0;
        certX.DEBUG = 0;
        int nCount = certX.Load();
        if (nCount == 0)
        {
          bResult = false;
        }
        else if (nCount == 1)
        {
          EncCer = certX.GetAt(0);
          bResult = true;
        }
        else
        {
          EncCer = certX.SelectCertificateDialog();
          bResult = true;
        }
      }
      catch (Exception ex)
      {
        bResult = false;
      }
      return bResult;
    }

    /// <summary>
    /// The certificate arguments are not consulted; both certificates come from the device. Because
    /// &amp;&amp; short-circuits, the encryption certificate is not loaded when signing selection
    /// fails, and 0 is returned.
    /// </summary>
    public override int CertInit(int CertType, string szSignCert, string szEncCert)
    {
      try
      {
        if (InitSignCer() && InitEncCer())
        {
          return 1;
        }
        else
        {
          return 0;
        }
      }
      catch (Exception ex)
      {
        ShowLog("MISANO证书初始化异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return 0;
      }
    }

    /// <summary>
    /// If SignCer is still null after the lazy load (no certificate found), reading SerialNumber
    /// throws and the catch returns an empty string. The same pattern holds for the other SignCer
    /// getters below.
    /// </summary>
    public override string GetCertSN()
    {
      try
      {
        if (SignCer == null)
        {
          InitSignCer();
        }
        return SignCer.SerialNumber;
      }
      catch (Exception ex)
      {
        ShowLog("MISANO证书获取单位名称异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    public override string GetCertUnitName()
    {
      try
      {
        if (SignCer == null)
        {
          InitSignCer();
        }
        return SignCer.FriendlyName;
      }
      catch (Exception ex)
      {
        ShowLog("MISANO证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    public override string GetCertValidDate()
    {
      try
      {
        if (SignCer == null)
        {
          InitSignCer();
        }
        return SignCer.NotAfterSystemTime;
      }
      catch (Exception ex)
      {
        ShowLog("MISANO证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// WhichDN is not consulted; the issuer DN of the signing certificate is returned in every
    /// case.
    /// </summary>
    public override string GetCertDN(string WhichDN)
    {
      try
      {
        if (SignCer == null)
        {
          InitSignCer();
        }
        return SignCer.Issuer;
      }
      catch (Exception ex)
      {
        ShowLog("MISANO证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    public override string GetCertConext()
    {
      try
      {
        if (SignCer == null)
        {
          InitSignCer();
        }
        return SignCer.Content;
      }
      catch (Exception ex)
      {
        ShowLog("MISANO证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Reselects the signing certificate before each signature, so with several matching
    /// certificates the dialog appears on every call.
    /// </summary>
    public override string SignData(string strData, short nDigest)
    {
      try
      {
        InitSignCer();
        // The library's PKCS1String output for strData is returned as the signature value; any
        // failure gives an empty string after logging.
        return SignCer.PKCS1String(strData);
      }
      catch (Exception ex)
      {
        ShowLog("MISANO签名异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
        return "";
      }
    }

    /// <summary>
    /// Builds a certificate object from the Base64 strCer and checks StrDs against strOrgData. The
    /// result is "1" when the library reports 0, and "0" otherwise, including on any exception.
    /// </summary>
    public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
    {
      try
      {
        // Lets verification work even before CAInit or after CAClose, since the collection is
        // needed here only to create the certificate object.
        if (certX == null)
        {
          certX = new CertificateCollectionXClass();
        }
        CertificateX verifyCer = certX.CreateCertificateBase64(strCer);
        // The verify result is boxed and compared as text. For example, a return of 0 gives "1",
        // while any nonzero code such as -1 gives "0".
        if (((object)verifyCer.PKCS1Verify(StrDs, strOrgData)).ToString() == "0")
        {
          return "1";
        }
        return "0";
      }
      catch (Exception ex)
      {
        ShowLog("MISANO验签异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
        return "0";
      }
    }

    /// <summary>
    /// Reports every server-side verification as "0", the same value DataVerify uses for failure.
    /// </summary>
    public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
    {
      return "0";
    }

    public override string GetCertEncrypt()
    {
      try
      {
        if (EncCer == null)
        {
          InitEncCer();
        }
        return EncCer.Content;
      }
      catch (Exception ex)
      {
        ShowLog("MISANO证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Encrypts strData with a certificate file when strCertPath names an existing file, otherwise
    /// with the encryption certificate on the device. Either path returns an empty string on
    /// failure.
    /// </summary>
    public override string GetEncryptSK(string strData, string strCertPath)
    {

      string strRet;
      if (System.IO.File.Exists(strCertPath)) //检查证书文件是否存在
      {
        //使用软证书加密
        try
        {
          ShowLog("MISANO使用软证书加密");
          // Strips the PEM header, footer and CRLF breaks so only the Base64 body reaches
          // CreateCertificateBase64. For example, a file holding a BEGIN line, two Base64 lines
          // and an END line becomes the two Base64 lines joined.
          string sPriKey = System.IO.File.ReadAllText(strCertPath).Replace
          ("-----BEGIN CERTIFICATE-----", "").Replace
          ("-----END CERTIFICATE-----", "").Replace
          ("\r\n", "");
          // Handles files with bare CR or LF line endings, which the CRLF replacement above does
          // not catch.
          sPriKey = sPriKey.Replace("\r", "");
          sPriKey = sPriKey.Replace("\n", "");
          // Uses certX, so this branch relies on CAInit having run; otherwise the exception is
          // caught and an empty string is returned.
          CertificateX fileCer = certX.CreateCertificateBase64(sPriKey);
          strRet = fileCer.PublicEncrypt(strData);
        }
        catch (Exception ex)
        {
          ShowLog("MISANO证书公钥加密异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
          strRet = "";
        }
      }
      else
      {
        //使用CA锁加密
        try
        {
          ShowLog("MISANO使用CA锁加密");
          // Reselects the encryption certificate each time; if none is found and EncCer was never
          // set, the call below throws and is logged.
          InitEncCer();
          strRet = EncCer.PublicEncrypt(strData);
        }
        catch (Exception ex)
        {
          ShowLog("MISANO读Key加密异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
          strRet = "";
        }
      }
      return strRet;
    }

    /// <summary>
    /// Reselects the encryption certificate and decrypts with its private key; any failure, such as
    /// no certificate or undecryptable data, gives an empty string.
    /// </summary>
    public override string GetDecryptSK(string strData)
    {
      try
      {
        InitEncCer();
        return EncCer.PrivateDecrypt(strData);
      }
      catch (Exception ex)
      {
        ShowLog("MISANO数据解密异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Builds the page script that mirrors this class. It declares page-level SignCer and EncCer
    /// variables, selection functions using the CertificateCollectionX object emitted by
    /// EpClientObj, and EpCaObj prototype methods that write results into elements whose ids begin
    /// with the [PID] marker.
    /// </summary>
    public override StringBuilder EpClientJS()
    {
      StringBuilder oReturnName = new StringBuilder();
      string strKey = ConfigurationManager.AppSettings["MISANOLicenseKey"];
      if (string.IsNullOrEmpty(strKey))
      {
        strKey = "|YOUR_LICENSE_KEY";
      }
      oReturnName.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
      // Unlike the server-side InitSignCer, the script takes GetAt(0) only when Load returns 1 and
      // opens the dialog for every other count, including 0.
      oReturnName.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 32; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
      oReturnName.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 16; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
      oReturnName.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
      oReturnName.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
      oReturnName.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = SignCer.FriendlyName; $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
      oReturnName.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
      oReturnName.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
      oReturnName.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
      oReturnName.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
      oReturnName.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
      // The license key is embedded in a single-quoted script literal, so a configured value
      // containing a single quote would break the generated script.
      oReturnName.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + strKey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
      oReturnName.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
      // Returns false for an empty certificate or signature, and true only when PKCS1Verify
      // returns 0, matching the server-side DataVerify rule.
      oReturnName.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
      oReturnName.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
      oReturnName.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData); }catch(ex) { ThrowEx('解密过程出现异常');}}");
      oReturnName.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
      oReturnName.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
      // The issuer must equal the given DN exactly, with no spaces after commas; any other issuer
      // yields an empty string, as in GetUnitOrgNum.
      oReturnName.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {try{var rtn = SignCer.Issuer; if(rtn == 'C=CN,S=Hubei,L=Wuhan,O=Hubei Digital Certificate Authority Center CO Ltd.,OU=ECC,CN=HBCA')return SignCer.OrganizationCode;else return '';}catch(ex){ThrowEx('统一社会信用代码信息出现异常，请检查锁是否插好!');}}");
      return oReturnName;
    }

    /// <summary>
    /// Emits zero-size object tags whose ids are the names the generated script looks up, such as
    /// CertificateCollectionX, DeviceAx and EpAx.
    /// </summary>
    public override StringBuilder EpClientObj()
    {
      StringBuilder oReturnName = new StringBuilder();
      //常用驱动插件
      oReturnName.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
      oReturnName.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
      oReturnName.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
      oReturnName.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
      return oReturnName;
    }

    public override StringBuilder EpClientJS4JS()
    {
      StringBuilder oReturnName = new StringBuilder();
      return oReturnName;
    }

    public override string EpClientAxdName()
    {
      return "";
    }

    public override string ZhengShuType()
    {
      //证书签发类型
      return "2";
    }

    /// <summary>
    /// Hosts the ActiveX control in a Form that is never shown, then checks the PIN. A result of 1
    /// is returned at once, 0 triggers a second check with the other device code, and any other
    /// code passes through unchanged; an exception yields 2.
    /// </summary>
    public override int CheckUserPin(string strPwd)
    {
      AxDocEdit oDocEdit = null;
      Form oForm = null;
      try
      {
        oDocEdit = new AxDocEdit();
        oForm = new Form();
        ((System.ComponentModel.ISupportInitialize)(oDocEdit)).BeginInit();
        // The control is added to the form between BeginInit and EndInit so it is sited before its
        // methods are called.
        oForm.Controls.Add(oDocEdit);
        ((System.ComponentModel.ISupportInitialize)(oDocEdit)).EndInit();
        
        //-- 检查 USBKEY UserPin 是否使用正确 <altId>: 设备别名/设备实例号 <pin>: 口令
        int nReturn = oDocEdit.CheckUserPin(36, strPwd, "");
        if (nReturn == 1)
        {
          return 1;
        }
        else if (nReturn == 0)
        {
          // For example, a check returning 0 with code 36 is retried with code 28, and that second
          // result, whatever it is, becomes the return value.
          return oDocEdit.CheckUserPin(28, strPwd, ""); //电子签章
        }
        else
        {
          return nReturn;
        }
      }
      catch (Exception ex)
      {
        return 2;
      }
      finally
      {
        // Closing the form and disposing the control run on every path, including the early
        // returns inside the try.
        if (oForm != null)
        {
          oForm.Close();
        }
        if (oDocEdit != null)
        {
          oDocEdit.Dispose();
        }
      }
    }

    /// <summary>
    /// Creates a separate CertX COM object per call and returns the device serial number as text,
    /// or logs an error and returns an empty string on failure.
    /// </summary>
    public override string GetDeviceNum()
    {
      try
      {
        CertX oCertX = new CertXClass();
        return oCertX.Alvorio_GetDevSN(0).ToString();
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "MISANO驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return "";
      }
      finally
      {
      }
    }

    public override int GetCerType()
    {
      return 1;
    }

    /// <summary>
    /// Returns a fixed sample of original data, a Base64 certificate and a signature value, keyed
    /// by labels, in the shape DataVerify takes as strOrgData, strCer and StrDs.
    /// </summary>
    public override Dictionary<string, string> T_SignInfo()
    {
      Dictionary<string, string> paramslist = new Dictionary<string, string>();
      paramslist.Add("数据原文", "MQ==");
      paramslist.Add("数据公钥", @"MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g==");
      paramslist.Add("数据签名值", @"MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q==");
      return paramslist;
    }

    /// <summary>
    /// Returns the organization code for only one exact issuer DN. The comparison is ordinal and
    /// whitespace-sensitive, so other issuers or differently spaced DNs give an empty string.
    /// </summary>
    public override string GetUnitOrgNum()
    {
      try
      {
        if (SignCer == null)
        {
          InitSignCer();
        }
        string sIssuer = SignCer.Issuer;
        if (sIssuer == "C=CN,S=Hubei,L=Wuhan,O=Hubei Digital Certificate Authority Center CO Ltd.,OU=ECC,CN=HBCA")
        {
          return SignCer.OrganizationCode;
        }
        return "";
      }
      catch (Exception ex)
      {
        ShowLog("MISANO证书获取组织机构代码证号异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    public override bool NeedRootCheck()
    {
      return false;
    }

    /// <summary>
    /// Reselects the encryption certificate, then returns an empty string when its upper-cased
    /// issuer contains "GFA", otherwise the subject key identifier in upper case.
    /// </summary>
    public override string GetCertSKID()
    {
      try
      {
        InitEncCer();
        if (EncCer.Issuer.ToUpper().Contains("GFA"))
        {
          return "";
        }
        return EncCer.CertSubjectKeyID.ToUpper();
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "MISANO驱动获取秘钥标识符异常：" + ex.Message + Environment.NewLine + "MISANO错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Hosts the seal control in a never-shown Form and reads image data with type 0 and the
    /// license key. A null, empty or failing read returns an empty string.
    /// </summary>
    public override string GetSealInfo(string sealinfoext)
    {
      string strKey = "|YOUR_LICENSE_KEY";
      string strType = "0";
      AxEpH5Tool oEpH5Tool;
      Form oForm = null;
      try
      {
        oEpH5Tool = new AxEpH5Tool();
        oForm = new Form();
        ((System.ComponentModel.ISupportInitialize)(oEpH5Tool)).BeginInit();
        oForm.Controls.Add(oEpH5Tool);
        ((System.ComponentModel.ISupportInitialize)(oEpH5Tool)).EndInit();

        // strType is converted to int because ReadImgData takes a numeric type, here 0.
        string oResult = oEpH5Tool.ReadImgData(Convert.ToInt32(strType), strKey);
        if (string.IsNullOrEmpty(oResult))
        {
          return "";
        }
        return oResult;
      }
      catch (Exception ex)
      {
        return "";
      }
      finally
      {
        // Disposing the form also disposes the controls it contains, which includes the seal
        // control added above.
        if (oForm != null)
        {
          oForm.Dispose();
        }
        oForm = null;
      }
    }
  }
}
