/*
 * Drives a hardware-token certificate provider for the AHCAImp contract. It reports fixed codes,
 * emits the browser script and object tags that let the page's EpCaObj call two embedded controls,
 * and does PIN checks and device-serial reads on the server by hosting ActiveX controls in a
 * hidden Form. Server-side verification loads an interop assembly by reflection, creates one
 * verifier object, calls InitialVerify, and hands that result to VerifySign on the same object.
 * The script from EpClientJS only works on a page that also carries the tags from EpClientObj,
 * because it finds the controls by their ids. Failures are logged through WriteLog and turned into
 * status codes, except in GetDeviceNum, which rethrows.
 */
using System;
using System.Web;
using System.Windows.Forms;
using System.Text;
using System.Reflection;
using AxIWEBOALib;
using System.Management;  

using NorvoBex.AHCA;
using NorvoBex;
using AxOCXTOCHENLib;  

namespace NorvoBex.AHAQCA
{
/// <summary>
///	功能：安徽安庆CA驱动操作。
/// </summary>
[Obsolete("作废，具体咨询CA组", false)]
internal class AHAQCAImp : AHCAImp
    {
    /// <summary>
    /// CA类型标识码
    /// </summary> 
    /// <returns>CA类型码：63</returns> 
    public override int CAType()
    {
        return 63;
    }
    /// <summary>
    /// 获取控件的安装列表
    /// </summary> 
    /// <returns>控件安装列表</returns> 
    public override String[] GetProgID()
    {
        // Returns the private ProgIDS array itself, not a copy, so a caller that writes into it
        // changes what later calls see.
        return this.ProgIDS;
    }

    /// <summary>
    /// Loads the signing interop assembly at run time, so this project needs no compile-time
    /// reference to it. Under ASP.NET it is looked up in the site's bin folder; in a desktop host
    /// it is looked up in the startup folder. Throws AlvorioCAException when the file or the type
    /// cannot be found.
    /// </summary>
    private Type GetDynCAType()
    {
        string str = "";
        // HttpContext.Current is null when the current thread is not serving a request, so a
        // background thread in a web host also takes the startup-folder branch.
        if (System.Web.HttpContext.Current != null)
        {
            str = System.Web.HttpContext.Current.Server.MapPath("~\\bin");
        }
        else
        {
            str = System.Windows.Forms.Application.StartupPath;
        }
        Assembly asm;
        try
        {
            // LoadFile needs an absolute path, which both branches supply. Any load error, not
            // only a missing file, is reported with the same missing-file message.
            asm = Assembly.LoadFile(str + "\\Interop.SVS_SOFT_COMLib.dll");
        }
        catch
        {

            throw new AlvorioCAException(0, "CA模块文件[Interop.SVS_SOFT_COMLib.dll]丢失，请参照《招投标驱动部署文档》部署。", null);
        }
        // GetType returns null rather than throwing when the assembly lacks this type, hence the
        // explicit check below.
        Type type = asm.GetType("SVS_SOFT_COMLib.SvsVerifyClass");
        if (type == null)
        {
            throw new AlvorioCAException(0, "CA模块丢失，请检查。", null);
        }
        return type;
    }

    /// <summary>
    /// 服务器端数字签名验证（验证服务地址位于配置文件的CAVerifyURL指定）。
    /// </summary>   
    /// <param name="OrgDate">原文数据</param>
    /// <param name="Cer">签名证书</param>
    /// <param name="Ds">签名值</param>
    /// <returns>验签成功返回0 失败返回1</returns>
    public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
    {
        // Every failure below is caught by the outer handler, including the missing-setting
        // exception thrown here and the errors from GetDynCAType. Callers therefore only ever see
        // "1", and the specific message reaches nothing but the log.
        try
        {
            string Url = "";
            if (System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"] != null)
            {
                Url = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
            }
            else
            {
                throw new AlvorioCAException(0, "配置文件中CAVerifyURL未做配置，请仔细查阅部署要求或咨询CA岗位!", null);
            }
            // The setting is split on ':' into host and port, so "verifyhost:8080" gives
            // "verifyhost" and 8080. A value without a colon makes paras[1] throw, and a
            // non-numeric port makes ToInt32 throw; both end in "1".
            string[] paras = Url.Split(':');

            Type type = this.GetDynCAType();
            MethodInfo method = type.GetMethod("InitialVerify");
            if (method == null)
            {
                throw new AlvorioCAException(0, "CA模块函数丢失，请检查。", null);
            }
            // One instance serves both calls. InitialVerify must run on it first, and its return
            // value is passed unchanged as the last argument of VerifySign.
            object createobj = Activator.CreateInstance(type);
            object[] p ={ Convert.ToString(paras[0]), Convert.ToInt32(paras[1]) };
            object initResult = method.Invoke(createobj, p);

            MethodInfo method1 = type.GetMethod("VerifySign");
            if (method1 == null)
            {
                throw new AlvorioCAException(0, "CA模块函数丢失，请检查。", null);
            }
            // The length passed is OrgDate's UTF-16 character count. A null OrgDate throws here
            // and is reported as "1".
            object[] p1 = { -1, 0, OrgDate, OrgDate.Length, Cer, Ds, initResult };
            object result = method1.Invoke(createobj, p1);
            // Only a result whose string form is exactly "0" counts as verified. Null, any other
            // code, or an exception all yield "1".
            if (result != null && Convert.ToString(result) == "0")
            {
                return "0";
            }
            else
            {
                return "1";
            }
        }
        catch (Exception ex)
        {
            WriteLog(LogLevel.Error,"AHAQCA服务器验签异常："+ex.Message+Environment.NewLine+"AHAQCA错误堆栈为："+ex.StackTrace);
            return "1";
        }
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
            // Every method that selects a certificate calls InitDialogMode first. It then uses
            // select mode 0 for the serial, name, signing certificate and SignData, and mode 1 for
            // the encryption certificate, validity and Encrypt.
            strJS.AppendLine("function InitDialogMode(){try{ var certIssuer='AHCARSA';$$('signx').SetSelectCertIssuerCN(certIssuer);$$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(4); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The name is trimmed when it is longer than six characters and its last six are
            // numeric. For example, "Example Co123456" becomes "Example Co", while "Co12345" stays
            // as is because "o12345" is not a number.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var name=$$('signx').GetCurrentUsedCertInfo(8);if(name.length>6){if(!isNaN(name.substring(name.length-6,name.length))){name=name.substring(0,name.length-6)}}return name;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(9); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('CFAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('CFAx').ReadSealInfo();}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();return $$('signx').GetCurrentUsedCertInfo(6); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The signature is returned only when both selectcert and sign return 0. Otherwise the
            // function alerts and returns undefined.
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);;if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,1)){return document.getElementById('signx').GetSignResult()}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            // The result is true only when VerifySign returns 0. The control receives the
            // signature before the certificate, the reverse of this method's parameter order.
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // A non-zero OpenEnvelope code is thrown as an Error so that the catch can put it into
            // the ThrowEx message through ex.description.
            strJS.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = AHCA OU = AHCA O = AHCA S = 安徽 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
        }
        else
        {
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            strJS.AppendLine("function InitDialogMode(){try{ var certIssuer='AHCARSA';$$('signx').SetSelectCertIssuerCN(certIssuer);$$('signx').SetSelectCertDialogMode(1); }catch(ex){ThrowEx('初始化证书选择模式失败！');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(4); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var name=$$('signx').GetCurrentUsedCertInfo(8);if(name.length>6){if(!isNaN(name.substring(name.length-6,name.length))){name=name.substring(0,name.length-6)}}$$('[PID]CN').value=name; return name;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(0);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(9); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function(){try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(9);$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();;$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').selectcert();var rtn= $$('signx').GetCurrentUsedCertInfo(6); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The original data is written to [PID]OrgData before signing, but [PID]DS is filled
            // only when both control calls return 0.
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; InitDialogMode();$$('signx').SetSelectCertMode(0);;if(0==$$('signx').selectcert()){if(0==$$('signx').sign(OrgData,1)){var rtn= document.getElementById('signx').GetSignResult();$$('[PID]DS').value=rtn; return rtn;}else{alert('签名失败！')}}else{alert('签名失败！')} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('signx').VerifySign(OrgData,SinInfo,SingCerInfo,'1','0')==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitDialogMode();$$('signx').SetSelectCertMode(1);$$('signx').SelectCert();var info=$$('signx').GetCurrentUsedCertInfo(9);if(''!=info){if(0==$$('signx').SealEnvelope(OrgData,info,'1')){return $$('signx').GetSealEnvelopeData()}else{alert('加密失败!')}}else{alert('加密失败!');} }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var rtn=$$('signx').OpenEnvelope(JiaMiData);if(0==rtn){return $$('signx').GetEnvelopeData(0)}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，错误码:'+ex.description)}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = AHCA OU = AHCA O = AHCA S = 安徽 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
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
        // The ids signx and CFAx are the names the EpClientJS script looks up with $$, so the two
        // methods must change together. The zero size keeps the controls invisible.
        objstr.AppendLine("<object classid='clsid:7AA0F60A-7F84-4233-9B84-15E0A9D6DCF1' width='0' height='0' id='signx' ></object>");
        objstr.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
        return objstr;
    }
    /// <summary>
    /// 获取客户端证书软件操作JS(调用活动X组件方式)
    /// </summary> 
    /// <returns>客户端JS证书操作</returns>
    public override StringBuilder EpClientJS4JS()
    {
        // This provider supplies no script for the ActiveX-call mode and no plug-in name, so
        // callers get an empty builder here and an empty string below.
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
    /// CA校验
    /// </summary>
    /// <param name="strPwd">CA锁PIN码</param>
    /// <returns>0 验证失败   1 验证成功    2 验证过程出现异常</returns> 
    public override int CheckUserPin(string strPwd)
    {
        AxDocEdit Axiweboa = null;
        Form frmDec = null;
        try
        {
            // The ActiveX control is created on the server inside a throwaway Form. BeginInit and
            // EndInit bracket adding it to that container.
            Axiweboa = new AxDocEdit();
            frmDec = new Form();
            ((System.ComponentModel.ISupportInitialize)(Axiweboa)).BeginInit();
            frmDec.Controls.Add(Axiweboa);
            ((System.ComponentModel.ISupportInitialize)(Axiweboa)).EndInit();
            // Only a return of exactly 1 from the control counts as success; any other value is
            // reported as 0. Exceptions become 2 after being logged.
            if (Axiweboa.CheckUserPin(1, strPwd, "CIDC Cryptographic Service Provider For CFCA v1.0") == 1)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        catch (Exception se)
        {
            WriteLog(LogLevel.Error,"AHAQCA驱动密码校验失败："+se.Message+Environment.NewLine+"AHAQCA错误堆栈为："+se.StackTrace);
            return 2;
        }
        finally
        {
            // Closing the form and disposing the control run on every path, including the returns
            // inside try.
            if (frmDec != null)
            {
                frmDec.Close();
            }
            if (Axiweboa != null)
            {
                Axiweboa.Dispose();
            }
        }
    }
    /// <summary>
    ///  获取介质硬件唯一识别码
    /// </summary>
    /// <returns>硬件唯一识别码</returns>
    public override String GetDeviceNum()
    {

        AxOcxToChen Axiweboa = null;
        Form frmDec = null;
        try
        {
            Axiweboa = new AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(Axiweboa)).BeginInit();
            frmDec = new Form();
            frmDec.Controls.Add(Axiweboa);
            ((System.ComponentModel.ISupportInitialize)(Axiweboa)).EndInit();
            // ReadSerial gets the same argument, 4, as the browser script's DeviceNum, so server
            // and client read the same value.
            String strdeviceNum = Axiweboa.ReadSerial(4);
            Axiweboa.Dispose();
            // A null serial is normalised to an empty string, so a successful call never returns
            // null.
            if (strdeviceNum == null)
            {
                strdeviceNum = "";
            }
            return strdeviceNum;
        }
        catch (Exception se)
        {
            WriteLog(LogLevel.Error,"AHAQCA驱动获取硬件介质号异常："+se.Message+Environment.NewLine+"AHAQCA错误堆栈为："+se.StackTrace);
            // Unlike CheckUserPin, this method logs the error and then propagates it to the
            // caller.
            throw se;
        }
        finally
        {
            if (frmDec != null)
            {
                frmDec.Close();
            }
            if (Axiweboa != null)
            {
                Axiweboa.Dispose();
            }
        }

    }

    /// <summary>
    /// 返回证书类型，带加密为0，不带加密为1,兼容为2
    /// </summary>
    /// <returns>证书类型</returns> 
    public override int GetCerType()
    {
        return 1;
    }

    //客户端所需的CA插件信息
    private String[] ProgIDS=new String[] { "", "SIGNX.SignXCtrl.1" };
}
}
