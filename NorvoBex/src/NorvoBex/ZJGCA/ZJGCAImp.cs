/*
 * Adapts the inherited CFCAImp provider to another token. It overrides the fixed codes, derives
 * the certificate unit name with a fallback to the subject DN, and chooses software-certificate or
 * token encryption depending on whether the given path is an existing file. It also emits the
 * browser script and object tags for five page controls. The server-side calls go through
 * reflection on the base class's g_clsCFSign and g_clsCFEncryptData and through its axDeCryptAx1
 * control, so these methods rely on those members being ready. Errors are logged with WriteLog and
 * turned into empty strings, and CheckUserPin performs no check at all.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Windows.Forms;

using NorvoBex.CFCA;
using NorvoBex;

namespace NorvoBex.ZJGCA
{
/// <summary>
///	功能：进行CA操作。
/// </summary>
[Obsolete("作废，具体咨询CA组", false)]
internal class ZJGCAImp : CFCAImp
{
    /// <summary>
    /// CA类型标识码
    /// </summary> 
    /// <returns>CA类型码：60</returns> 
    public override int CAType()
    {
        return 60;
    }
    /// <summary>
    /// 获取证书颁证单位
    /// </summary> 
    /// <returns>证书颁证单位</returns>
    public override string GetCertUnitName()
    {
        try
        {
            // The unit name comes from a late-bound InvokeMember call. If the call returns null,
            // ToString throws and the catch returns an empty string.
            String CertUnitName = g_clsCFSign.GetType().InvokeMember("GetCertUnitName", BindingFlags.InvokeMethod, null, g_clsCFSign, new Object[] { }).ToString();
            if (CertUnitName == "")
            {
                // When the unit name is empty, it is cut out of the DN. For example,
                // "CN=Example(123),OU=X" splits on ',' to "CN=Example(123)", then on '=' to
                // "Example(123)", then on '(' to "Example". A first DN part with no '=' throws
                // here and also ends as "".
                CertUnitName = g_clsCFSign.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, g_clsCFSign, null).ToString().Split(',')[0].Split('=')[1].Split('(')[0].ToString();
            }
            return CertUnitName;
        }
        catch (Exception se)
        {
            WriteLog(LogLevel.Error,"ZJGCA证书获取单位名称异常："+se.Message+Environment.NewLine+"ZJGCA错误堆栈为："+se.StackTrace);
            return "";
        }
    }
    /// <summary>
    /// 传证书公钥加密
    /// </summary>
    /// <param name="strData">加密原文</param>
    /// <param name="strCertPath">证书公钥</param>
    /// <returns>加密结果</returns>
    public override string GetEncryptSK(String strData, string strCertPath)
    {
        string returnResult = "";
        // strCertPath is tested as a file path, not as key text. Only an existing file takes the
        // software-certificate branch; anything else, including null, for which File.Exists
        // returns false, uses the token.
        if (File.Exists(strCertPath))
        {
            ShowLog("\tZJGCA使用软证书加密");
            try
            {
                // GetEnCryptSKEx receives both the data and the certificate file path, while the
                // token branch passes the data alone.
                returnResult = g_clsCFEncryptData.GetType().InvokeMember("GetEnCryptSKEx", BindingFlags.InvokeMethod, null, g_clsCFEncryptData, new Object[] { strData, strCertPath }).ToString();
            }
            catch (Exception se)
            {
                WriteLog(LogLevel.Error,"ZJGCA证书公钥加密异常："+se.Message+Environment.NewLine+"ZJGCA错误堆栈为："+se.StackTrace);
                return "";
            }
        }
        else
        {
            ShowLog("\tZJGCA使用CA锁加密");
            try
            {

                returnResult = g_clsCFEncryptData.GetType().InvokeMember("GetEnCryptSK", BindingFlags.InvokeMethod, null, g_clsCFEncryptData, new Object[] { strData }).ToString();
                // The certificate is recovered from the encrypted result and handed to the base
                // class's WriteCert. If either step throws, the ciphertext already obtained is
                // dropped and "" is returned.
                String strCert = axDeCryptAx1.GetCertFromTwiceEncryptedSK(returnResult);
                WriteCert(strCert);
            }
            catch (Exception se)
            {
                WriteLog(LogLevel.Error,"ZJGCA读Key加密异常："+se.Message+Environment.NewLine+"ZJGCA错误堆栈为："+se.StackTrace);
                return "";
            }
        }
        return returnResult;

    }


    /// <summary>
    /// 获取客户端证书软件操作JS
    /// </summary> 
    /// <returns>客户端JS证书操作</returns>
    public override StringBuilder EpClientJS()
    {
        StringBuilder strJS = new StringBuilder();
        // Both branches define the same EpCaObj methods. The second also stores the serial, name,
        // certificates, device number, key ID, seal info and validity into fields whose ids begin
        // with the literal [PID] token, and SignData stores its input and the signature.
        if (UseCustomLayOut)
        {
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // SelectCert(1) precedes the serial, name, signing-certificate and organization reads,
            // and SelectCert(2) precedes the encryption-certificate and key-ID reads. Each getter
            // therefore works on the certificate just selected.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // This mirrors the server-side GetCertUnitName: an empty unit name falls back to the
            // DN's first component, cut at any '('.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();if (rtn == '') { return $$('DigitalSignOCX').GetCertDN().split(',')[0].split('=')[1].split('(')[0];}else return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertConext();}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertEncrypt();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('CFAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertKeyID();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('CFAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('DigitalSignOCX').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('DigitalSignOCX').SignData(OrgData, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // The result is true only when DataVerify returns '1'. The comparison is loose, so a
            // numeric 1 also passes.
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(20, pwd, 'XiangSheng Cryptographic Service Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // The ID is found one of two ways. If the first marker string appears past position 0,
            // the text between the last 'CN=' and the last ', OU=' is split on '@'. The part after
            // the '@' is returned without its leading '7' ("Name@7123456789" gives "123456789"),
            // or '' if it does not start with '7'. Otherwise, if 'OID.2.5.4.1=' appears, the text
            // after it up to the next comma is returned; failing both, ''.
            strJS.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertDN(); if(rtn.lastIndexOf('CFCA')>0){ var id = rtn.substring(rtn.lastIndexOf('CN=') + 3, rtn.lastIndexOf(', OU=')).split('@')[1]; if(id.indexOf('7')==0) return id.substr(1); else return ''; }else if(rtn.lastIndexOf('OID.2.5.4.1')>0){ var id = rtn.substr(rtn.lastIndexOf('OID.2.5.4.1=') + 12); return id.split(',')[0]; } else  return '';}catch(ex){ ThrowEx('读取组织机构代码证出现异常，请检查锁是否插好!'); }}");
        }
        else
        {
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();if(rtn==''){rtn = $$('DigitalSignOCX').GetCertDN().split(',')[0].split('=')[1].split('(')[0];} $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(20, pwd, 'XiangSheng Cryptographic Service Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertDN(); if(rtn.lastIndexOf('CFCA')>0){ var id = rtn.substring(rtn.lastIndexOf('CN=') + 3, rtn.lastIndexOf(', OU=')).split('@')[1]; if(id.indexOf('7')==0) return id.substr(1); else return ''; }else if(rtn.lastIndexOf('OID.2.5.4.1')>0){ var id = rtn.substr(rtn.lastIndexOf('OID.2.5.4.1=') + 12); return id.split(',')[0]; } else  return '';}catch(ex){ ThrowEx('读取组织机构代码证出现异常，请检查锁是否插好!'); }}");
        }
        return strJS;
    }

    /// <summary>
    /// 证书控件在前端表单的声明
    /// </summary>
    /// <returns>证书控件声明</returns>        
    public override StringBuilder EpClientObj()
    {
        StringBuilder objstr = new StringBuilder();
        // Each id here (DigitalSignOCX, DSVerifyOCX, EncryptOCX, DeCryptOCX, CFAx) is looked up
        // with $$ by the script from EpClientJS, so the two methods must change together.
        objstr.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
        objstr.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
        objstr.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
        objstr.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
        objstr.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
        return objstr;
    }
    /// <summary>
    /// 获取客户端证书软件操作JS(调用活动X组件方式)
    /// </summary> 
    /// <returns>客户端JS证书操作</returns>
    public override StringBuilder EpClientJS4JS()
    {
        // No script or plug-in name is provided for the ActiveX-call mode, so callers get an empty
        // builder here and an empty string below.
        return new StringBuilder();
    }
    /// <summary>
    /// 获取客户端证书软件操作的活动X插件名称
    /// </summary> 
    /// <returns>活动X插件名称</returns>
    public override string EpClientAxdName()
    {
        return "";
    }

    /// <summary>
    /// 获取证书标识码
    /// </summary>
    /// <returns>证书标识码</returns>
    public override string ZhengShuType()
    {
        return "2";
    }
    /// <summary>
    /// CA校验
    /// </summary>
    /// <param name="strPwd">CA锁PIN码</param>
    /// <returns>0 验证失败   1 验证成功    2 验证过程出现异常</returns> 
    public override int CheckUserPin(string strPwd)
    {
        // strPwd is ignored and 2, the documented error code, is returned on every call. A PIN
        // check through this provider therefore never reports success.
        return 2;
    }


    /// <summary>
    /// 返回证书类型，带加密为0，不带加密为1,兼容为2
    /// </summary>
    /// <returns>证书类型</returns> 
    public override int GetCerType()
    {
        return 1;
    }
}
}
