/*
 * Connects a certificate device component to the CommonCA driver contract. It picks the signing
 * and encryption certificates, signs and verifies data with PKCS#1, seals and opens a session key
 * in envelopes, and emits browser script plus OBJECT markup for a client-side signature control.
 * CertInit has to run before the getters, because cert_Signature and cert_Encrypt stay null until
 * ReadSignCert and ReadEncCert fill them, and CAClose nulls them again. The PIN entered in the
 * first dialog is cached in pwd and reused by SignData and GetEncryptSK. Device calls sit inside
 * try/catch blocks that log through WriteLog and return an empty string, "False" or 0 instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoBex;
using System.IO;
using System.Windows.Forms;
using System.Web.Services.Protocols;
using System.Web.Services;
using System.Web.Services.Description;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Diagnostics;
namespace CertificateAuthority2
{
  /// <summary>
  /// Driver reporting type code 74 through CAType. The selected certificates and the cached PIN are
  /// instance state shared by all methods below.
  /// </summary>
  class CaCertificateProvider3 : NorvoBex.CommonCA
  {
    /// <summary>
    /// GetProgID hands out this same array instance, not a copy, so a caller that writes into it
    /// changes what later callers receive.
    /// </summary>
    private string[] sProgID = new string[] { "", "" };
    public override int CAType()
    {
      return 74;
    }
    public override string[] GetProgID()
    {
      return sProgID;
    }
    /// <summary>
    /// Null until ReadSignCert, ReadEncCert, GetEncryptSK or GetDecryptSK assigns them. A getter
    /// called before that hits a NullReferenceException, which its catch turns into an empty
    /// string.
    /// </summary>
    private NetONEX.CertificateX cert_Signature, cert_Encrypt;
    /// <summary>
    /// Every method that uses this creates a fresh instance first, so no value carries over between
    /// calls.
    /// </summary>
    private NetONEX.Base64XClass base64DataConvert1;
    /// <summary>
    /// An empty string means no PIN is cached and the next SignData or local GetEncryptSK call
    /// shows the PIN dialog. Only SignData's failure path resets it; CAClose leaves it as is.
    /// </summary>
    private string pwd = "";
    /// <summary>
    /// Builds a new collection filtered with key usage 32 on interface 3. When Load returns 1 the
    /// first certificate is taken without prompting; otherwise the user picks one in a dialog and
    /// Quiet is set on it. Exceptions are not caught here and reach the catch of CertInit or
    /// SignData.
    /// </summary>
    public void ReadSignCert() 
    {
      NetONEX.CertificateCollectionXClass certColl = new NetONEX.CertificateCollectionXClass();
      certColl.CF_KeyUsage = 32;
      certColl.CryptoInterface = 3;//3（netONE密码设备）。
      if (certColl.Load() == 1)
      {
        cert_Signature = certColl.GetAt(0);
      }
      else
      {
        cert_Signature = certColl.SelectCertificateDialog();
        cert_Signature.Quiet = 1;
      }
    }
    /// <summary>
    /// Same selection as ReadSignCert but with key usage 16, storing into cert_Encrypt.
    /// GetEncryptSK and GetDecryptSK repeat a selection inline instead of calling this method.
    /// </summary>
    public void ReadEncCert()
    {
      NetONEX.CertificateCollectionXClass certColl = new NetONEX.CertificateCollectionXClass();
      certColl.CF_KeyUsage = 16;
      certColl.CryptoInterface = 3;//3（netONE密码设备）
      if (certColl.Load() == 1)
      {
        cert_Encrypt = certColl.GetAt(0);
      }
      else
      {
        cert_Encrypt = certColl.SelectCertificateDialog();
        cert_Encrypt.Quiet = 1;
      }
    }
    /// <summary>
    /// Returns 1 without touching the device; certificates are first read in CertInit.
    /// </summary>
    public override int CAInit(int nCertType)
    {
      try
      {
        return 1;
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
        return 0;
      }
    }
    /// <summary>
    /// Drops the certificate and converter references. pwd is not reset, so a cached PIN outlives
    /// the close.
    /// </summary>
    public override void CAClose()
    {
      cert_Signature = null;
      cert_Encrypt = null;
      base64DataConvert1 = null;
    }
    /// <summary>
    /// Neither argument is read. The signing certificate is read first, so if that throws,
    /// ReadEncCert is skipped and 0 comes back with cert_Encrypt unchanged.
    /// </summary>
    public override int CertInit(int nCertType, string strP10, string strP11)
    {
      try
      {
        ReadSignCert();//读取签名证书
        ReadEncCert();//读取加密证书，解密时要使用
        return 1;
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
        return 0;
      }
    }
    public override string GetCertSN()
    {
      try
      {
        return cert_Signature.SerialNumber;
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
        return "";
      }
    }
    /// <summary>
    /// Returns the value of the last comma-separated part of the signing certificate's subject.
    /// </summary>
    public override string GetCertUnitName()
    {
      try
      {
        // Example: subject "CN=User1, OU=Dept, O=Unit1" splits into three parts, and the last is "
        // O=Unit1".
        string[] strArr = cert_Signature.Subject.Split(new char[] { ',' });
        // Splitting " O=Unit1" on '=' gives [" O", "Unit1"], so "Unit1" is returned. A last part
        // with no '=' throws IndexOutOfRange and yields "".
        return strArr[strArr.Length - 1].Split(new char[] { '=' })[1].ToString();
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
        return "";
      }
    }
    public override string GetCertValidDate() 
    {
      try
      {
        return cert_Signature.NotAfterSystemTime;
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
        return "";
      }
    }
    /// <summary>
    /// Returns the issuer of the loaded signing certificate whatever strSignCertBase64 contains.
    /// </summary>
    public override string GetCertDN(string strSignCertBase64)
    {
      try
      {
        return cert_Signature.Issuer;
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
        return "";
      }
    }
    public override string GetCertConext()
    {
      try
      {
        return cert_Signature.Content;
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
        return "";
      }
    }
    /// <summary>
    /// Re-reads the signing certificate on every call, which can bring up the selection dialog each
    /// time, then signs strSourceData with PKCS1String. nMode is not read.
    /// </summary>
    public override string SignData(string strSourceData, short nMode)
    {
      try
      {
        ReadSignCert();//读取签名证书
        // The PIN dialog appears only while no PIN is cached; after one success the same PIN is
        // reused without asking.
        if (pwd == "")
        {
          PinDialogs.PinDialog frmPwd = new PinDialogs.PinDialog();
          frmPwd.ShowDialog();
          pwd = frmPwd.GetPin();
        }
        cert_Signature.UserPIN = pwd;
        return cert_Signature.PKCS1String(strSourceData).ToString();
      }
      catch (Exception ex)
      {
        // Clearing the cache after any failure, such as a rejected PIN, makes the next call prompt
        // again instead of retrying the same value.
        pwd = "";
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace + "，传入参数：" + strSourceData);
        return "";
      }
    }
    /// <summary>
    /// Builds a certificate object from strVerifyCertBase64 and runs PKCS1Verify. The result is a
    /// string, "True" only when that call returns 0; any other result, or any exception, gives
    /// "False". nMode, bBooleanDetach and bBooleanReserve are not read.
    /// </summary>
    public override string DataVerify(string strSignCertBase64, 
      string strVerifyCertBase64, 
      string strSourceData, 
      short nMode, 
      string strSignData, 
      short bBooleanDetach, 
      short bBooleanReserve)
    {
      try
      {
        NetONEX.CertificateCollectionXClass certColl = new NetONEX.CertificateCollectionXClass();
        NetONEX.CertificateX verifyCert = certColl.CreateCertificateBase64(strVerifyCertBase64);
        base64DataConvert1 = new NetONEX.Base64XClass();
        // 使用 PKCS#1 方式验证签名
        if (verifyCert.PKCS1Verify(strSourceData, base64DataConvert1.EncodeString(strSignCertBase64)) == 0)
          return "True";
        //验证失败处理
        return "False";
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace + ",strSignCertBase64:" + strSignCertBase64 + ",strVerifyCertBase64:" + strVerifyCertBase64 + ",strSourceData:" + strSourceData);
        return "False";
      }
    }
    /// <summary>
    /// Verification on the server is not performed by this driver; every call answers "False".
    /// </summary>
    public override string DataVerifyOnServer(string strSignCertBase64, string strSourceData, string strSignData)
    {
      return "False";
    }
    /// <summary>
    /// Depends on cert_Encrypt having been set by CertInit, GetEncryptSK or GetDecryptSK.
    /// </summary>
    public override string GetCertEncrypt()
    {
      try
      {
        return cert_Encrypt.Content;
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
        return "";
      }
    }
    /// <summary>
    /// 根据证书路径或者本方证书获取加密的SK
    /// </summary>
    /// <param name="sk_A">解密的sk</param>
    /// <param name="srt">证书路径</param>
    /// <returns></returns>
    public override string GetEncryptSK(string sk_A, string srt)
    {
      // Stays empty unless EnvSeal succeeds in one of the two branches.
      string SK_B = "";
      // When srt names an existing file, the key is sealed to the certificate in that file;
      // otherwise it is sealed to an encryption certificate from the local device.
      if (File.Exists(srt))
      {
        ShowLog("路径下使用对方证书挂号的SK解密证书对应的pfx");
        // Strips the PEM armour so only Base64 is left. This read is outside the try, so a missing
        // permission or I/O error propagates to the caller rather than returning "".
        string str_Cert = File.ReadAllText(srt).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
        // "\r\n" is removed before "\n"; the other order would leave stray "\r" characters inside
        // the Base64 text. Example: "\r\nMIIB\r\nQk\r\n" becomes "MIIBQk".
        str_Cert = str_Cert.Replace("\r\n", "");
        str_Cert = str_Cert.Replace("\n", "");
        //使用证书进行加密
        try
        {
          base64DataConvert1 = new NetONEX.Base64XClass();
          NetONEX.CertificateCollectionXClass certColl = new NetONEX.CertificateCollectionXClass();          
          NetONEX.CertificateX fileCert = certColl.CreateCertificateBase64(str_Cert);
          // sk_A is Base64-encoded before sealing. GetDecryptSK reverses this with DecodeString
          // after EnvOpen, so both sides must keep this encoding step.
          SK_B = fileCert.EnvSeal(base64DataConvert1.EncodeString(sk_A));
        }
        catch (Exception ex)
        {
          WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
          return "";
        }
      }
      else
      {
        // Local branch: chooses an encryption certificate from the device and applies the PIN
        // cache that SignData also uses.
        ShowLog("使用本方证书挂号的SK解密证书对应的pfx");
        try
        {
          NetONEX.CertificateCollectionXClass certColl = new NetONEX.CertificateCollectionXClass();
          base64DataConvert1 = new NetONEX.Base64XClass();
          certColl.CF_KeyUsage = 16;
          certColl.CryptoInterface = 3;//3（netONE密码设备）
          if (certColl.Load() == 0)
          {
            cert_Encrypt = certColl.GetAt(0);
          }
          else
          {
            cert_Encrypt = certColl.SelectCertificateDialog();
            cert_Encrypt.Quiet = 1;
          }
          // An empty cache shows the PIN dialog. A PIN cached here stays in place even if EnvSeal
          // then fails, because this catch does not reset pwd.
          if (pwd == "")
          {
            PinDialogs.PinDialog frmPwd = new PinDialogs.PinDialog();
            frmPwd.ShowDialog();
            pwd = frmPwd.GetPin();
          }
          cert_Encrypt.UserPIN = pwd;
          SK_B = cert_Encrypt.EnvSeal(base64DataConvert1.EncodeString(sk_A));
        }
        catch (Exception ex)
        {
          WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
          return "";
        }
      }
      return SK_B;
    }
    /// <summary>
    /// 解密sk
    /// </summary>
    /// <param name="sk_B">加密的sk</param>
    /// <returns></returns>
    public override string GetDecryptSK(string sk_B)
    {
      try
      {
        NetONEX.CertificateCollectionXClass certColl = new NetONEX.CertificateCollectionXClass();
        base64DataConvert1 = new NetONEX.Base64XClass();
        certColl.CF_KeyUsage = 16;
        certColl.CryptoInterface = 3;//3（netONE密码设备）
        // The result of Load is ignored, and the selection dialog below is shown on every call.
        certColl.Load();
        cert_Encrypt = certColl.SelectCertificateDialog();
        cert_Encrypt.Quiet = 1;
        // EnvOpen returns the sealed payload, which is the Base64 form that GetEncryptSK created
        // with EncodeString.
        string startEnvelope = cert_Encrypt.EnvOpen(sk_B);
        return base64DataConvert1.DecodeString(startEnvelope);
      }
      catch (Exception ex)
      {
        WriteLog(LogLevel.Error, "CXBAKLO CA驱动（6CBAAB2D70B44e189F59CC225141427B）异常：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
        return "";
      }
    }
    /// <summary>
    /// No script is supplied for this entry point; the caller receives an empty builder.
    /// </summary>
    public override StringBuilder EpClientJS4JS()
    {
      StringBuilder s = new StringBuilder();
      return s;
    }
    /// <summary>
    /// Both branches emit the same helper functions, GetSignData, GetCSPDN, GetBase64EncodeCert,
    /// CertDN, CertSN, CertNotBefore and CertNotAfter. Only the non-custom branch also adds test1.
    /// All of them call the element with ID SignatureObject, so the page must include the markup
    /// from EpClientObj.
    /// </summary>
    public override StringBuilder EpClientJS()
    {
      StringBuilder s = new StringBuilder();
      if (this.UseCustomLayOut)
      {
        s.AppendLine("function GetSignData(signContent) {");
        // A nonzero last error from the control makes the script return an empty string before any
        // PIN prompt or signing.
        s.AppendLine("  if (SignatureObject.GetLastError() != '0') return '';");
        s.AppendLine(" try {");
        s.AppendLine(" 		//设置验证PIN");
        s.AppendLine(" 		SignatureObject.VerifyPIN(5, 1);");
        s.AppendLine("  }catch(e)");
        s.AppendLine("  {");
        s.AppendLine(" 		return;");
        s.AppendLine("  }");
        s.AppendLine(" try {");
        s.AppendLine(" 		//通过字符串获取原文摘要");
        s.AppendLine("        var md5obj = new ActiveXObject('BCDataLib.MD5Class');");
        s.AppendLine("        md5obj.DataType = 0;//0表示数据是字符串");
        s.AppendLine("        md5obj.InvertStyle = 1;");
        s.AppendLine("        var hash_data = md5obj.Update(signContent);");
        s.AppendLine("        //选择对摘要进行签名");
        s.AppendLine("        var SignatureResult = SignatureObject.SignData1(hash_data, 1);//签名的时候传入SHA1的摘要");
        s.AppendLine(" 		//将证书entity置空，可以解决重复签名的问题");
        s.AppendLine("		SignatureObject.Entity = '';");
        s.AppendLine("        return SignatureResult;");
        s.AppendLine("  }");
        s.AppendLine(" catch (e) {");
        s.AppendLine("            return;");
        s.AppendLine("  }");
        s.AppendLine("}");
        // Returns the text after the last '=' in the subject. For "CN=User1,O=Unit1" that is
        // "Unit1", the same value GetCertUnitName returns server side for such subjects.
        s.AppendLine("function GetCSPDN() {");
        s.AppendLine("    var signDn = SignatureObject.SignCert.Subject;");
        s.AppendLine("    var start = signDn.lastIndexOf('=');");
        s.AppendLine("    var end = signDn.length;");
        s.AppendLine("    var csp = signDn.substring(start + 1, end);");
        s.AppendLine("    return csp;");
        s.AppendLine("}");
        s.AppendLine("function GetBase64EncodeCert() {");
        s.AppendLine("  if (SignatureObject.GetLastError() != '0') return false;");
        s.AppendLine("    var certb64 = SignatureObject.CertBase64String;");
        s.AppendLine("    return certb64;");
        s.AppendLine("}");
        // CertNum 1 selects the signing certificate, and any other value selects the encryption
        // certificate. The same rule holds in CertSN, CertNotBefore and CertNotAfter.
        s.AppendLine("function CertDN(CertNum) {");
        s.AppendLine("    if (SignatureObject.GetLastError() != '0') return false;");
        s.AppendLine("    var DN = '';");
        s.AppendLine("    if (CertNum == 1) {");
        s.AppendLine("        DN = SignatureObject.SignCert.Subject;");
        s.AppendLine("    }");
        s.AppendLine("    else {");
        s.AppendLine("        DN = SignatureObject.EncryptCert.Subject;");
        s.AppendLine("    }");
        s.AppendLine("    return DN;");
        s.AppendLine("}");
        s.AppendLine("function CertSN(CertNum) {");
        s.AppendLine("    if (SignatureObject.GetLastError() != '0') return false;");
        s.AppendLine("    var SN = '';");
        s.AppendLine("    if (CertNum == 1) {");
        s.AppendLine("        SN = SignatureObject.SignCert.SN;");
        s.AppendLine("    }");
        s.AppendLine("    else {");
        s.AppendLine("        SN = SignatureObject.EncryptCert.SN;");
        s.AppendLine("    }");
        s.AppendLine("    return SN;");
        s.AppendLine("}");
        s.AppendLine("function CertNotBefore(CertNum) {");
        s.AppendLine("    if (SignatureObject.GetLastError() != '0') return false;");
        s.AppendLine("    var FromTime = '';");
        s.AppendLine("    if (CertNum == 1) {");
        s.AppendLine("        FromTime = SignatureObject.SignCert.NotBefore;");
        s.AppendLine("    }");
        s.AppendLine("    else {");
        s.AppendLine("        FromTime = SignatureObject.EncryptCert.NotBefore;");
        s.AppendLine("    }");
        s.AppendLine("    return FromTime;");
        s.AppendLine("}");
        s.AppendLine("function CertNotAfter(CertNum) {");
        s.AppendLine("    if (SignatureObject.GetLastError() != '0') return false;");
        s.AppendLine("    var ToTime = '';");
        s.AppendLine("    if (CertNum == 1) {");
        s.AppendLine("        ToTime = SignatureObject.SignCert.NotAfter;");
        s.AppendLine("    }");
        s.AppendLine("    else {");
        s.AppendLine("        ToTime = SignatureObject.EncryptCert.NotAfter;");
        s.AppendLine("    }");
        s.AppendLine("    return ToTime;");
        s.AppendLine("}");
      }
      else
      {
        s.AppendLine("function GetSignData(signContent) {");
        s.AppendLine("  if (SignatureObject.GetLastError() != '0') return '';");
        s.AppendLine(" try {");
        s.AppendLine(" 		//设置验证PIN");
        s.AppendLine(" 		SignatureObject.VerifyPIN(5, 1);");
        s.AppendLine("  }catch(e)");
        s.AppendLine("  {");
        s.AppendLine(" 		return;");
        s.AppendLine("  }");
        s.AppendLine(" try {");
        s.AppendLine(" 		//通过字符串获取原文摘要");
        s.AppendLine("        var md5obj = new ActiveXObject('BCDataLib.MD5Class');");
        s.AppendLine("        md5obj.DataType = 0;//0表示数据是字符串");
        s.AppendLine("        md5obj.InvertStyle = 1;");
        s.AppendLine("        var hash_data = md5obj.Update(signContent);");
        s.AppendLine("        //选择对摘要进行签名");
        s.AppendLine("        var SignatureResult = SignatureObject.SignData1(hash_data, 1);//签名的时候传入SHA1的摘要");
        s.AppendLine(" 		//将证书entity置空，可以解决重复签名的问题");
        s.AppendLine("		SignatureObject.Entity = '';");
        s.AppendLine("        return SignatureResult;");
        s.AppendLine("  }");
        s.AppendLine(" catch (e) {");
        s.AppendLine("            return;");
        s.AppendLine("  }");
        s.AppendLine("}");
        s.AppendLine("function GetCSPDN() {");
        s.AppendLine("    var signDn = SignatureObject.SignCert.Subject;");
        s.AppendLine("    var start = signDn.lastIndexOf('=');");
        s.AppendLine("    var end = signDn.length;");
        s.AppendLine("    var csp = signDn.substring(start + 1, end);");
        s.AppendLine("    return csp;");
        s.AppendLine("}");
        s.AppendLine("function GetBase64EncodeCert() {");
        s.AppendLine("  if (SignatureObject.GetLastError() != '0') return false;");
        s.AppendLine("    var certb64 = SignatureObject.CertBase64String;");
        s.AppendLine("    return certb64;");
        s.AppendLine("}");
        s.AppendLine("function CertDN(CertNum) {");
        s.AppendLine("    if (SignatureObject.GetLastError() != '0') return false;");
        s.AppendLine("    var DN = '';");
        s.AppendLine("    if (CertNum == 1) {");
        s.AppendLine("        DN = SignatureObject.SignCert.Subject;");
        s.AppendLine("    }");
        s.AppendLine("    else {");
        s.AppendLine("        DN = SignatureObject.EncryptCert.Subject;");
        s.AppendLine("    }");
        s.AppendLine("    return DN;");
        s.AppendLine("}");
        s.AppendLine("function CertSN(CertNum) {");
        s.AppendLine("    if (SignatureObject.GetLastError() != '0') return false;");
        s.AppendLine("    var SN = '';");
        s.AppendLine("    if (CertNum == 1) {");
        s.AppendLine("        SN = SignatureObject.SignCert.SN;");
        s.AppendLine("    }");
        s.AppendLine("    else {");
        s.AppendLine("        SN = SignatureObject.EncryptCert.SN;");
        s.AppendLine("    }");
        s.AppendLine("    return SN;");
        s.AppendLine("}");
        s.AppendLine("function CertNotBefore(CertNum) {");
        s.AppendLine("    if (SignatureObject.GetLastError() != '0') return false;");
        s.AppendLine("    var FromTime = '';");
        s.AppendLine("    if (CertNum == 1) {");
        s.AppendLine("        FromTime = SignatureObject.SignCert.NotBefore;");
        s.AppendLine("    }");
        s.AppendLine("    else {");
        s.AppendLine("        FromTime = SignatureObject.EncryptCert.NotBefore;");
        s.AppendLine("    }");
        s.AppendLine("    return FromTime;");
        s.AppendLine("}");
        s.AppendLine("function CertNotAfter(CertNum) {");
        s.AppendLine("    if (SignatureObject.GetLastError() != '0') return false;");
        s.AppendLine("    var ToTime = '';");
        s.AppendLine("    if (CertNum == 1) {");
        s.AppendLine("        ToTime = SignatureObject.SignCert.NotAfter;");
        s.AppendLine("    }");
        s.AppendLine("    else {");
        s.AppendLine("        ToTime = SignatureObject.EncryptCert.NotAfter;");
        s.AppendLine("    }");
        s.AppendLine("    return ToTime;");
        s.AppendLine("}");
        // Fetches XML from a fixed server with a synchronous POST, signs its text content and
        // posts the signature to a second endpoint on the same server.
        s.AppendLine("function test1() {");
        s.AppendLine("    var requestentity = new ActiveXObject('MSXML2.XMLHTTP');");
        s.AppendLine("    var param = new Object();");
        s.AppendLine("    var rt = requestentity.Open('POST', 'http://203.0.113.10:8090/sign/WebConstant.getSignerXml.dos', false);");
        s.AppendLine("    var rt = requestentity.Send('Noparameter');");
        s.AppendLine("    var xmlstr = requestentity.ResponseText;");
        s.AppendLine("    var htmlfile = new ActiveXObject('htmlfile');");
        s.AppendLine("    var div = htmlfile.createElement('DIV');");
        s.AppendLine("    div.setAttribute('id', 'xmldiv');");
        // Assigning the response to a DIV's innerHTML and reading innerText drops the markup tags,
        // so only the text content is signed.
        s.AppendLine("    div.innerHTML = xmlstr;");
        s.AppendLine("    var Result = div.innerText;");
        s.AppendLine("    var signData1 = SignatureObject.SignData1(Result, 1);");
        s.AppendLine("    var task1 = new Object();");
        s.AppendLine("    task1.Text = signData1;");
        s.AppendLine("    var requestentity2 = new ActiveXObject('MSXML2.XMLHTTP');");
        s.AppendLine("    var param2 = new Object();");
        s.AppendLine("    var rt3 = requestentity2.Open('POST', 'http://203.0.113.10:8090/sign/WebSigner.saveSignData.dos', false);");
        s.AppendLine("    var rt3 = requestentity2.Send(task1);");
        s.AppendLine("}");
      }
      return s;
    }
    /// <summary>
    /// The IDs here are the names the emitted script uses. Renaming SignatureObject would break
    /// every function from EpClientJS.
    /// </summary>
    public override StringBuilder EpClientObj()
    {
      StringBuilder s = new StringBuilder();
      s.AppendLine("<OBJECT ID='SignatureObject' CLASSID='clsid:b69d6b82-82e2-4fcd-91a8-8fa6498f9b8c' codebase='' VIEWASTEXT></OBJECT>");
      s.AppendLine("<OBJECT ID='Base64Object' CLASSID='clsid:174EA39C-6159-41C3-AD4E-2008A7709ADA' codebase='' VIEWASTEXT></OBJECT>");
      s.AppendLine("<OBJECT ID='MD5Object' CLASSID='clsid:5F5BB652-9F7D-40D4-9A76-C0CD733CEF4D' codebase='' VIEWASTEXT></OBJECT>");
      s.AppendLine("<OBJECT ID='StoreObject' CLASSID='clsid:2BFCBBEB-35A3-11D5-B2FA-00105AA0142E' codebase='' VIEWASTEXT></OBJECT>");
      s.AppendLine("<OBJECT ID='Container' CLASSID='clsid:FE381BA2-C060-47DD-A782-F958B9A75B71' VIEWASTEXT></OBJECT>");
      s.AppendLine("<OBJECT id=Certificate1 style='DISPLAY: none' codeBase=axseebsca_x64.cab#Version=2,2,8,10  classid=clsid:8DEA728A-3A3F-41CB-BC0F-49DCC090E473 VIEWASTEXT></OBJECT>");
      return s;
    }
    public override string EpClientAxdName()
    {
      return "";
    }
    /// <summary>
    /// Returns the same type string that T_SignInfo puts under FCertType, so the two must change
    /// together.
    /// </summary>
    public override string ZhengShuType()
    {
      return "BJCAXC";
    }
    /// <summary>
    /// Returns 2 for any input; strPin is not checked.
    /// </summary>
    public override int CheckUserPin(string strPin)
    {
      return 2;
    }
    public override int GetCerType()
    {
      return 1;
    }
    /// <summary>
    /// Supplies fixed field names and the certificate type without reading any device state.
    /// </summary>
    public override Dictionary<string, string> T_SignInfo()
    {
      //ESIGN_SIGN_INFO部分信息可直接赋值
      return new Dictionary<string, string>()
    {
      {"FSignField","SignDataField"},
      {"FEncField","EncDataField"},
      {"FCertType","BJCAXC"}
    };
    }
  }
}
