/*
 * Adapts a USB key signing device to the CommonCA contract. The device is reached through a COM
 * object created from a fixed CLSID and driven by late-bound InvokeMember calls. CAInit must run
 * first because it fills the shared USBKeyApi field that the certificate, signing and encryption
 * methods call into, and CAClose drops that field again. Those operations need a certificate id,
 * which CertInit, or the first later call that finds none, obtains through a driver-and-config
 * setup followed by SOF_SelectCert and caches in CurCertid. The PIN check and device number read
 * build their own short-lived COM instance, and EpClientJS and EpClientObj emit page script and an
 * object tag that repeat the same device calls in the browser.
 */
using System;
using System.Reflection;
using System.Configuration;
using System.Text;
using System.Collections.Generic;
using System.IO;

namespace NorvoBex.ZJSXCA
{
  /// <summary>
  /// Each instance holds one COM device object and one cached certificate id, and both are shared
  /// by all of its instance methods below.
  /// </summary>
  internal class ZJSXCAImp : CommonCA
  {
    /// <summary>
    /// Certificate id returned by SOF_SelectCert, where empty means not yet selected. GetCertInfo,
    /// GetCertConext, SignData, GetCertEncrypt, GetEncryptSK and GetDecryptSK refill it through
    /// getCertid whenever they find it empty. Nothing resets it to empty, so only CertInit
    /// overwrites a value that is already set.
    /// </summary>
    private string CurCertid = "";
    /// <summary>
    /// Returned as is by GetProgID, and its second entry is an empty string.
    /// </summary>
    private string[] ProgIDS = new string[] { "PlugIn.PDF.1", ""};
    /// <summary>
    /// Late-bound COM instance that CAInit creates and CAClose sets to null. Calls made while it is
    /// null throw. Methods with a try block log that exception and return their failure value,
    /// while getCertid, GetCertInfo, GetClientOrganizationID and GetCertSubject let it reach the
    /// caller.
    /// </summary>
    private object USBKeyApi;//设备对象
    public override int CAType()
    {
      return 159;
    }
    public override string[] GetProgID()
    {
      return ProgIDS;
    }

    /// <summary>
    ///  初始化CA
    /// </summary>
    /// <param name="CAType"></param>
    /// <returns></returns>
    public override int CAInit(int CAType)
    {
      // Returns 1 on success and 0 on failure, the same convention CertInit uses.
      try
      {
        //创建服务器组件USBKeyAPi实例对象
        var tp = Type.GetTypeFromCLSID(new Guid("1246FA8B-41FD-4B45-90B8-47ED9772A1CD"));
        // GetTypeFromCLSID gives a COM type for the CLSID, and CreateInstance throws if no class
        // is registered under it; that exception lands in the catch and the method returns 0.
        USBKeyApi = System.Activator.CreateInstance(tp);

        return 1;
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
        return 0;
      }
    }
    public override void CAClose()
    {
      // Only drops the reference. Any later call that touches USBKeyApi before another CAInit
      // fails with a null reference.
      USBKeyApi = null;
    }

    public override int CertInit(int CertType, string szSignCert, string szEncCert)
    {
      try
      {
        // These calls set driver mode 2 with the two DLL names, then apply two config entries, all
        // before SOF_SelectCert. getCertid, CheckUserPin, GetDeviceNum and the emitted getCertid
        // script run the same three calls in the same order, so a change here has to be made in
        // every one of them.
        USBKeyApi.GetType().InvokeMember("SOF_SetSignWayAndDll", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { 2, "SKFAPI20066.dll;ZJCAePass3000gm.dll" });
        USBKeyApi.GetType().InvokeMember("SOF_SetConfig", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { "3", 3 });
        USBKeyApi.GetType().InvokeMember("SOF_SetConfig", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { "0", "5" });
        //设置证书索引号（当USBKEY下有多个证书时）
        CurCertid = USBKeyApi.GetType().InvokeMember("SOF_SelectCert", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { "", 1, 0, "" }).ToString();
        // An empty id is stored and reported as 0, which leaves the lazy refill in the other
        // methods free to try selection again. If the COM call returns null, ToString throws and
        // the catch also returns 0.
        if (string.IsNullOrEmpty(CurCertid))
        {
          return 0;
        }
        else
        {
          return 1;
        }

      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
        return 0;
      }
    }

    /// <summary>
    /// Repeats the CertInit setup on the shared object and returns the selected id. It neither
    /// caches the id nor catches errors, so callers store the result in CurCertid and rely on their
    /// own try blocks.
    /// </summary>
    public string getCertid()
    {

      USBKeyApi.GetType().InvokeMember("SOF_SetSignWayAndDll", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { 2, "SKFAPI20066.dll;ZJCAePass3000gm.dll" });
      USBKeyApi.GetType().InvokeMember("SOF_SetConfig", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { "3", 3 });
      USBKeyApi.GetType().InvokeMember("SOF_SetConfig", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { "0", "5" });
      //设置证书索引号（当USBKEY下有多个证书时）
      return USBKeyApi.GetType().InvokeMember("SOF_SelectCert", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { "", 1, 0, "" }).ToString();

    }
    /// <summary>
    /// 获取证书信息
    /// </summary>
    /// <param name="infoType"></param>
    /// <returns></returns>
    public string GetCertInfo(int infoType)
    {

      // Exports the certificate for the cached id, then asks the device for one field of it by
      // numeric type. The wrappers below pass 2, 23, 18, 8 and 57. There is no try block here, so
      // COM failures propagate to the caller, and an id still empty after the refill is passed on
      // as is.
      if (string.IsNullOrEmpty(CurCertid))
      {
        CurCertid = getCertid();
      }

      // The exported certificate text is the input to SOF_GetCertInfo, so every field read costs
      // two device calls.
      string strCert = USBKeyApi.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { CurCertid }).ToString();

      return USBKeyApi.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { strCert, infoType }).ToString();
    }
    /// <summary>
    /// 获取证书序列号
    /// </summary>
    /// <returns></returns>
    public override string GetCertSN()
    {
      try
      {
        // Field type 2. Any exception, including a null COM object, is logged and becomes an empty
        // string.
        return GetCertInfo(2);
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
        return "";
      }

    }

    /// <summary>
    /// 获取单位名称
    /// </summary>
    /// <returns></returns>
    public override string GetCertUnitName()
    {
      try
      {
        // Field type 23, with the same logging and empty-string fallback as GetCertSN.
        return GetCertInfo(23);
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
        return "";
      }

    }
    /// <summary>
    /// 获取证书有效期
    /// </summary>
    /// <returns></returns>
    public override string GetCertValidDate()
    {
      try
      {
        // Keeps only the text before the first space. A returned value "A B" gives "A", a value
        // with no space comes back whole, and an empty result stays empty because Split still
        // yields one element.
        return GetCertInfo(18).Split(' ')[0];
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
        return "";
      }

    }

    /// <summary>
    /// 获取证书颁发者
    /// </summary>
    /// <returns></returns>
    public override string GetCertDN(string WhichDN)
    {
      try
      {
        // Field type 8, with the same empty-string fallback.
        return GetCertInfo(8);
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
        return "";
      }

    }

    /// <summary>
    /// 读取证书公钥
    /// </summary>
    /// <returns></returns>
    public override string GetCertConext()
    {

      try
      {
        // Exports the signing certificate for the cached id, refilling the id first if it is
        // empty. Any exception gives an empty string.
        if (string.IsNullOrEmpty(CurCertid))
        {
          CurCertid = getCertid();
        }
        string strCert = USBKeyApi.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { CurCertid }).ToString();
        if (strCert != null)
        {
          return strCert;
        }

        else
        {
          return "";
        }

      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
        return "";
      }

    }


    /// <summary>
    /// 数据签名
    /// </summary>
    /// <param name="strData"></param>
    /// <returns></returns>
    public override string SignData(string strData, short nDigest)
    {
      try
      {
        // Refills the id if it is empty, then calls SOF_SignData with the data and its
        // String.Length; for example, "abc" passes a length of 3.
        if (string.IsNullOrEmpty(CurCertid))
        {
          CurCertid = getCertid();
        }
        int inLen = strData.Length;
        //使用证书中的私钥对原文信息进行签名，返回值类型为字符串。 
        string strSign = USBKeyApi.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { CurCertid, strData, inLen }).ToString();
        // A result whose text is exactly "0" is treated as failure and returned as empty. Any
        // other text is returned as the signature.
        if (strSign != "0")
        {
          return strSign;
        }
        else
        {
          return "";
        }
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA签名异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
        return "";
      }
    }

    /// <summary>
    /// 验证签名
    /// </summary>
    /// <param name="OrgDate"></param>
    /// <param name="Cer"></param>
    /// <param name="Ds"></param>
    public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
    {
      try
      {
        // Verification passes the certificate, original data, its String.Length and the signature
        // to the COM object, without using CurCertid. Only a result whose text is exactly "1"
        // returns "1". Every other result, and any exception, returns "0".
        int inLen = strOrgData.Length;
        //使用证书公钥对签名值和原文进行验证。返回值类型为整型。返回值为1验证通过;小于零验证失败。
        if (USBKeyApi.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { strCer, strOrgData, inLen, StrDs }).ToString() == "1")
        {
          return "1";
        }
        else
        {
          return "0";
        }

      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA验签异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
        return "0";
      }

    }

    public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
    {
      // Returns "0" for any input without calling the device.
      return "0";
    }

    /// <summary>
    /// 获取加密证书公钥
    /// </summary>
    /// <returns></returns>
    public override string GetCertEncrypt()
    {

      try
      {
        // Follows the same pattern as GetCertConext but exports the exchange certificate through
        // SOF_ExportExChangeUserCert.
        if (string.IsNullOrEmpty(CurCertid))
        {
          CurCertid = getCertid();
        }
        string strCert = USBKeyApi.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { CurCertid }).ToString();
        if (strCert != null)
        {
          return strCert;
        }

        else
        {
          return "";
        }
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    public override string GetEncryptSK(string strData, string strCertPath)
    {
      // strKey stays empty unless SOF_PubKeyEncrypt runs, and the method returns it as is after
      // either branch.
      string strKey = "";
      // The branch depends on whether strCertPath names an existing file. An existing file is read
      // as a PEM certificate, and otherwise the key's exchange certificate is exported. A null or
      // empty path counts as missing, because File.Exists returns false for it.
      if (File.Exists(strCertPath))
      {
        // Load CA证书
        try
        {
          ShowLog("\tZJSXCA使用软证书加密");
          // Strips the PEM header and footer lines, then every CR and LF, so only the base64 body
          // remains on one line. For example, a header, two body lines and a footer become the two
          // body lines joined together.
          string strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
          strCert = strCert.Replace("\r", "");
          strCert = strCert.Replace("\n", "");
          //使用自定义文件中的公钥对原文信息进行加密。返回值类型为字符串。
          strKey = USBKeyApi.GetType().InvokeMember("SOF_PubKeyEncrypt", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { strCert, strData }).ToString();
        }
        catch (Exception ex)
        {
          WriteLog(LogLevel.Error, "ZJSXCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
          return "";
        }

      }
      else
      {
        try
        {
          // The ShowLog message names which certificate source was used. Both branches end in the
          // same SOF_PubKeyEncrypt call with the certificate text and strData.
          ShowLog("\tZJSXCA使用CA锁加密");
          if (string.IsNullOrEmpty(CurCertid))
          {
            CurCertid = getCertid();
          }
          string strCert = USBKeyApi.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { CurCertid }).ToString();
          if (strCert != null)
          {
            //使用Key中加密证书公钥对原文信息进行加密。
            strKey = USBKeyApi.GetType().InvokeMember("SOF_PubKeyEncrypt", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { strCert, strData }).ToString();

          }

        }
        catch (Exception ex)
        {
          WriteLog(LogLevel.Error, "ZJSXCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
          return "";
        }
      }

      return strKey;

    }

    public override string GetDecryptSK(string strData)
    {
      try
      {
        // Decrypts with the private key of the cached id, refilling the id first if it is empty.
        if (string.IsNullOrEmpty(CurCertid))
        {
          CurCertid = getCertid();
        }
        //使用证书中的私钥对加密后的Key信息进行解密。
        string strOrgData = USBKeyApi.GetType().InvokeMember("SOF_PriKeyDecrypt", BindingFlags.InvokeMethod, null, USBKeyApi, new object[] { CurCertid, strData }).ToString();
        // A failed call, an empty decryption and any exception all come back as an empty string.
        if (strOrgData != "" && strOrgData != null)
        {
          return strOrgData;
        }
        else
        {
          return "";
        }

      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA数据解密异常：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
        return "";
      }
    }

    public override StringBuilder EpClientJS()
    {
      StringBuilder builder = new StringBuilder();

      // Starts as five empty strings so that tmp[0] and tmp[1] exist even when the setting is
      // absent.
      string[] tmp = new[] { "", "", "", "", "" };
      string Key = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
      if (!string.IsNullOrEmpty(Key))
      {
        // Appending ':' guarantees at least two parts. "host:8080" becomes "host:8080:" and splits
        // into host, 8080 and an empty part, while "host" alone splits into host and an empty
        // port.
        tmp = (Key + ":").Split(':');
      }
      // In the page, Certid caches the selected id the way CurCertid does here. OutCAVerifyURL,
      // once set through SetCAVerifyURL, overrides the configured address in QianZhangInfo.
      builder.AppendLine("var Certid='';var OutCAVerifyURL='';");
      // Client-side copy of getCertid, with the same setup calls in the same order as the server
      // side.
      builder.AppendLine("function getCertid() {$$('USBKeyApi').SOF_SetSignWayAndDll(2,'SKFAPI20066.dll;ZJCAePass3000gm.dll');$$('USBKeyApi').SOF_SetConfig('3', 3);$$('USBKeyApi').SOF_SetConfig('0', '5');return $$('USBKeyApi').SOF_SelectCert('', 1, 0, '');}");
      builder.AppendLine("function GetCertInfo(infoType) {if(Certid=='') Certid = getCertid();var Cert = $$('USBKeyApi').SOF_ExportUserCert(Certid);return $$('USBKeyApi').SOF_GetCertInfo(Cert, infoType);}");
      builder.AppendLine("function IsValidSk(str,input) { var reg='/^[a-zA-Z0-9+/='+input+']+$/'; if(!eval(reg).test(str)){return '';}return str;  }");
      // InitClientCert always reselects the certificate, unlike the functions that select only
      // while Certid is empty.
      builder.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ Certid=getCertid();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
      // Each read value is also written into a page field whose id carries the [PID] token. The
      // same happens for CN, PublicKey, EPublicKey, DeviceNum, CK, QZ, YXQ, OrgData and DS.
      builder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = GetCertInfo(2); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!' + ex);}}");
      builder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = GetCertInfo(23);$$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
      builder.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(Certid=='') Certid = getCertid();var rtn= $$('USBKeyApi').SOF_ExportUserCert(Certid);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
      builder.AppendLine("EpCaObj.prototype.EncCert = function(){try{if(Certid=='') Certid = getCertid();var rtn=$$('USBKeyApi').SOF_ExportExChangeUserCert(Certid);$$('[PID]EPublicKey').value=rtn;return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
      // Reads the device number through SOF_ConnectDeviceEx followed by SOF_GetDeviceInfo(handle,
      // 0), the same pair GetDeviceNum calls on the server.
      builder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{if(Certid=='') Certid = getCertid();var rtn=$$('USBKeyApi').SOF_GetDeviceInfo($$('USBKeyApi').SOF_ConnectDeviceEx(Certid), 0);$$('[PID]DeviceNum').value=rtn;return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
      builder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn='';$$('[PID]CK').value=rtn;return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
      // Host and port come from OutCAVerifyURL split on ':' when it is set, and otherwise from
      // tmp[0] and tmp[1], which are written into the script text at build time. A nonzero
      // SOF_SetServer result clears the QZ field and returns ''. A seal result containing 'ERROR'
      // is blanked too.
      builder.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{if(Certid=='') Certid = getCertid();var ip='';var port ='';if(OutCAVerifyURL!=''){ip= OutCAVerifyURL.split(':')[0];port=OutCAVerifyURL.split(':')[1];}else{var ip='" + tmp[0] + "'; port='" + tmp[1] + "';}var res = $$('USBKeyApi').SOF_SetServer(ip, port);var rtn=''; if (res != 0) {$$('[PID]QZ').value=rtn;return '';}rtn=($$('USBKeyApi').SOF_GetSealBySn(Certid));if(rtn.indexOf('ERROR')>-1) rtn = '';$$('[PID]QZ').value=rtn;return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
      builder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn=GetCertInfo(18).split(' ')[0];$$('[PID]YXQ').value=rtn;return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
      builder.AppendLine("EpCaObj.prototype.CertificateValid = function () {try{return '';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
      builder.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
      // Mirrors SignData: the original data is copied into the OrgData field first, and a result
      // equal to 0 returns ''.
      builder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;if(Certid=='')Certid = getCertid();var len = OrgData.length;var rtn=$$('USBKeyApi').SOF_SignData(Certid, OrgData, len);$$('[PID]DS').value=rtn;if (rtn != 0) {return rtn;}else{return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
      builder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var Len = OrgData.length;var res = $$('USBKeyApi').SOF_VerifySignedData(SingCerInfo, OrgData, Len, SinInfo);if (res == 1) {return true;}else{return false;}}catch(ex){ThrowEx('数据验签出现异常!');}}");
      builder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(Certid=='') Certid = getCertid();var Cert = $$('USBKeyApi').SOF_ExportExChangeUserCert(Certid);return $$('USBKeyApi').SOF_PubKeyEncrypt(Cert, OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
      // Reapplies SOF_SetConfig('0','5') before decrypting. The result then goes through
      // IsValidSk, which returns '' unless the whole text consists of letters, digits, '+', '/'
      // and '='.
      builder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{$$('USBKeyApi').SOF_SetConfig('0', '5');if(Certid=='') Certid = getCertid();var Res = $$('USBKeyApi').SOF_PriKeyDecrypt(Certid, JiaMiData);return IsValidSk(Res,'');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
      builder.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return GetCertInfo(8);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
      // Returns 2 for an empty password, 1 when SOF_Login gives -1 and 0 otherwise. Apart from the
      // empty-password check, these are the codes CheckUserPin uses on the server.
      builder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;}if(Certid=='')Certid = getCertid();var res = $$('USBKeyApi').SOF_Login(Certid, pwd);if (res == -1) {return 1;}else {return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
      builder.AppendLine("EpCaObj.prototype.VerifyCerDate = function (){ return '';}");

      // Field type 57, the same type that GetClientOrganizationID and GetCertSubject request on
      // the server. Like ClientSignCertCN, it writes into the CN field.
      builder.AppendLine("EpCaObj.prototype.GetClientOrganizationID = function () {try{var rtn = GetCertInfo(57);$$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
      builder.AppendLine("function SetCAVerifyURL(URL) { OutCAVerifyURL =URL;  }");
      return builder;
    }

    public override StringBuilder EpClientObj()
    {
      StringBuilder builder = new StringBuilder();

      // Uses the same CLSID as CAInit and the id USBKeyApi, which every emitted script call names
      // through $$.
      builder.AppendLine("<object classid='clsid:1246FA8B-41FD-4B45-90B8-47ED9772A1CD' height='0' width='0' id='USBKeyApi'  ></object>");


      return builder;
    }


    public override string EpClientAxdName()
    {
      return "";
    }


    public override string ZhengShuType()
    {
      return "2";
    }


    public override StringBuilder EpClientJS4JS()
    {
      //作废方法
      StringBuilder builder = new StringBuilder();
      return builder;
    }

    public override int CheckPinLevel()
    {
      return 1;
    }


    public override int CheckUserPin(string strPwd)
    {
      // Works on a fresh COM instance rather than USBKeyApi, so it needs no CAInit and leaves
      // CurCertid untouched. The instance is created outside the try block, so if the class is not
      // registered the exception goes straight to the caller.
      object _USBKeyApi = System.Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("1246FA8B-41FD-4B45-90B8-47ED9772A1CD")));
      try
      {
        _USBKeyApi.GetType().InvokeMember("SOF_SetSignWayAndDll", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { 2, "SKFAPI20066.dll;ZJCAePass3000gm.dll" });
        _USBKeyApi.GetType().InvokeMember("SOF_SetConfig", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { "3", 3 });
        _USBKeyApi.GetType().InvokeMember("SOF_SetConfig", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { "0", "5" });
        //设置证书索引号（当USBKEY下有多个证书时）
        string certid = _USBKeyApi.GetType().InvokeMember("SOF_SelectCert", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { "", 1, 0, "" }).ToString();

        string res = _USBKeyApi.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { certid, strPwd }).ToString();
        // Returns 1 when SOF_Login answers "-1", 0 for any other answer, and 2 when the try block
        // throws.
        if (res == "-1")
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
        WriteLog(LogLevel.Error, "ZJSXCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);
        return 2;
      }
      finally
      {
        _USBKeyApi = null;
      }
    }


    public override string GetDeviceNum()
    {
      // Like CheckUserPin, it builds its own instance. It then selects the certificate, connects
      // to the device for that id and reads device info item 0 through the resulting handle.
      object _USBKeyApi =System.Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("1246FA8B-41FD-4B45-90B8-47ED9772A1CD")));
      try
      {
        _USBKeyApi.GetType().InvokeMember("SOF_SetSignWayAndDll", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { 2, "SKFAPI20066.dll;ZJCAePass3000gm.dll" });
        _USBKeyApi.GetType().InvokeMember("SOF_SetConfig", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { "3", 3 });
        _USBKeyApi.GetType().InvokeMember("SOF_SetConfig", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { "0", "5" });
        //设置证书索引号（当USBKEY下有多个证书时）
        string certid = _USBKeyApi.GetType().InvokeMember("SOF_SelectCert", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { "", 1, 0, "" }).ToString();
        // The connect result is converted to text and passed back as the handle argument of
        // SOF_GetDeviceInfo.
        string ndeviceHandle = _USBKeyApi.GetType().InvokeMember("SOF_ConnectDeviceEx", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { certid }).ToString();

        return _USBKeyApi.GetType().InvokeMember("SOF_GetDeviceInfo", BindingFlags.InvokeMethod, null, _USBKeyApi, new object[] { ndeviceHandle, 0 }).ToString();
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "ZJSXCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "ZJSXCA错误堆栈为：" + ex.StackTrace);

        // Unlike the other wrappers, it logs the failure and then rethrows instead of returning a
        // fallback value.
        throw ex;
      }
      finally
      {
        _USBKeyApi = null;
      }
    }


    public override int GetCerType()
    {
      // Returns a constant without touching the device, like ZhengShuType, CheckPinLevel and
      // CheckCert.
      return 1;
    }


    public override string CheckCert()
    {
      return "1";
    }

    public override Dictionary<string, string> T_SignInfo()
    {
      // Returns three fixed base64 values under the keys for original data, public key and
      // signature value. Nothing is read from the device.
      Dictionary<string, string> result = new Dictionary<string, string>();
      result.Add("数据原文", "MQ==");
      result.Add("数据公钥", "MIIFXzCCBEegAwIBAgIIdMIA4wAFppkwDQYJKoZIhvcNAQELBQAwUjELMAkGA1UEBhMCQ04xLzAtBgNVBAoMJlpoZWppYW5nIERpZ2l0YWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5MRIwEAYDVQQDDAlaSkNBIE9DQTIwHhcNMTcwNTE3MDgzNDM0WhcNMTgwNTE3MDgzNDM0WjCB3zELMAkGA1UEBhMCQ04xCjAIBgNVBAgMATExETAPBgNVBAcMCEhBTkdaSE9VMQ8wDQYDVQQKDAblpKnosLcxKjAoBgNVBAsMIeS9meWnmuW4guWFrOWFsei1hOa6kOS6pOaYk+S4reW/gzEXMBUGCSqGSIb3DQEJARYIMUBxcS5jb20xFTATBgNVBBQMDDAwMDAtMDAwMDAwMDETMBEGA1UEAQwKMTIzNDU2NzgtOTEvMC0GA1UEAwwm5rWm5rGf5Y6/5YWs5YWx6LWE5rqQ5Lqk5piT5Lit5b+DdGVzdDUwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBANEtvSjqYJUBkejZFewOFifuJ5WELMonA8mJBpzACXyedZQFo06JUhmY/taDFm97y26Svqu0KA+WcTb3YO206Bld3XnVhXq3Z56yGEQiQSkrRBRwqASo8uBDHTf38n2xQ6wdC2E0xHrxpHdjY7nN8fr7Ppo5WdlBh59ozkavmQUZAgMBAAGjggItMIICKTAMBgNVHRMEBTADAQEAMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDALBgNVHQ8EBAMCAMgwEQYJYIZIAYb4QgEBBAQDAgCAMBYGCCqBHNAUBAEDBAoxMjM0NTY3OC05MA8GByqBHIbvPQUEBLq81t0wIQYDVR0RBBowGKAWBgorBgEEAYI3FAIDoAgMBlNBTkFNRTAfBgNVHSMEGDAWgBQVYLVOlGX06RErMfczKkvniLZY2TCBqAYDVR0fBIGgMIGdMIGaoIGXoIGUhoGRbGRhcDovL2xkYXAuempjYS5jb20uY24vQ049WkpDQSBPQ0EyLENOPVpKQ0EgT0NBMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz16amNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDCBogYIKwYBBQUHAQEEgZUwgZIwgY8GCCsGAQUFBzAChoGCbGRhcDovL2xkYXAuempjYS5jb20uY24vQ049WkpDQSBPQ0EyLENOPVpKQ0EgT0NBMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89empjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAdBgNVHQ4EFgQUzasZKYeJ3pJZ6ACk6OMemL2sPXswDQYJKoZIhvcNAQELBQADggEBAFwVMR8DmWOmdqtaMSm4racdvKkj0+h0Fnv8ZD5X006KmfZtGmac6wDhZ+EvAH9UMuJ89f10YJYeKVdYLKhkvfNZKEjeRp9cGbcx/ShcTiA3BYa9PXpL+B5B5TiCc9BPiPK/gmlSjqoHpQCetkWLraVpht2PeRVwmanigRCYnpeyo8IHLNPohcqjvqaYasTBqgOkbwnrqo1Z6Oxfqg01rogQn4QfBnh5mwfCgWC/IYCyeSDA7iaEgp1oFvppYaYt7OEi1WQWeBmV4ZtW78EJ1fsT/OcUmsKx+zZDtg+lyHgIhhhmjh8teu7fNoSTRT1GXXUcaDeov3zEtvtWUczf6DU=");
      result.Add("数据签名值", "gnvPoqp0GZEqo1z3EPiQvwskl0TLx3VR+pW9uSQegKc/i7y8Yrn5DDa7fTCtH0w0+BIHEchvYoriFsfvpMnarFsZo1fMYjRm6RmTjeO4xKCF1ocLWxNML1+PIKUsq6k65cArkz2q1o3VIlCVMy7h0NBUH0vgdqYfcBzX9P2ecTs=");
      return result;
    }


    //=============================仅仅当前CA使用方法
    public string GetClientOrganizationID()
    {
      // Field type 57 with no try block, so exceptions from GetCertInfo, including a null COM
      // object, reach the caller.
      return GetCertInfo(57);
    }

    /// <summary>
    /// 获取证书Subject
    /// </summary>
    /// <returns></returns>
    public override string GetCertSubject()
    {
      // Requests the same field type 57 as GetClientOrganizationID, likewise without a try block.
      return GetCertInfo(57);
    }
  }
}
