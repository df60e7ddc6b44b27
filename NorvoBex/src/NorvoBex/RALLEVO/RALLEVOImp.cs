/*
 * Adapts a COM-based certificate and crypto control, located by CLSID, to the CommonCA contract;
 * every call goes late-bound through Type.InvokeMember on the object held in dfzxca. CAInit must
 * run first to create that object; CheckUserPin is the only member that will create it itself. The
 * key's user identifier is cached in certid by InitCertID, called from CertInit, SignData,
 * GetEncryptSK and CheckUserPin, and the certificate queries reuse whatever value was last cached.
 * Failures are caught, logged with message and stack, and turned into "", 0 or "0". EpClientObj
 * and EpClientJS emit browser markup and script that drive the same control on the client.
 */
using System;
using System.Text;

namespace NorvoBex.RALLEVO
{
    class RALLEVOImp : CommonCA
    {
        #region 变量
        /// <summary>
        /// Handed back unchanged by GetProgID, so callers always get an empty array.
        /// </summary>
        private string[] ProgIDS = { };
        /// <summary>
        /// The late-bound COM instance; set by CAInit or CheckUserPin, cleared by CAClose. While
        /// null, every InvokeMember call below throws NullReferenceException, which the surrounding
        /// catch logs and converts to the method's failure value.
        /// </summary>
        private object dfzxca;
        /// <summary>
        /// Cached result of SOF_GetUserList2, passed as the first argument to most component calls.
        /// </summary>
        public string certid;
        #endregion

        

        public RALLEVOImp()
        { }

        #region 固定函数模板

        #region 准备阶段

        public override int CAType()
        {
            // A fixed type code for this adapter; it is not derived from the parameter of CAInit.
            return 82;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType )
        {
            try
            {
                // Same CLSID as the 'ezca' object tag in EpClientObj, so server and browser use
                // the same control.
                Type dfzxca_t = Type.GetTypeFromCLSID(new Guid("C538AA4C-73A8-4069-B466-DF2D71FDCDAF"));
                dfzxca = Activator.CreateInstance(dfzxca_t);

                // Returns 1 only when both the type lookup and instantiation succeed; any
                // exception, such as an unregistered class, ends in the catch and returns 0.
                return 1;

            }
            catch (Exception e)
            {
               WriteLog(CABase.LogLevel.Error, "CHZCA驱动初始化异常：" + e.Message + Environment.NewLine
                    + "CHZCA错误堆栈为：" + e.StackTrace);

                return 0;
            }
        }

        public override void CAClose()
        {
            // Drops the reference without any call on the control; later calls fail as described
            // on dfzxca, except CheckUserPin, which recreates it.
            dfzxca = null;
        }

        /// <summary>
        /// Not wrapped in try, so exceptions surface to the caller; every caller here invokes it
        /// inside its own try block.
        /// </summary>
        public string InitCertID()
        {
            // Called with no arguments; the component picks the user list itself.
            object temp = dfzxca.GetType().InvokeMember("SOF_GetUserList2", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { });
            // ToString turns the COM return value into the identifier string stored for later
            // calls.
            certid = temp.ToString();
            return certid;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Assigns the field a second time; InitCertID already stored the same value.
                certid = InitCertID();
                // An empty user-list string leads to 0; any other string returned here leads to 1.
                if (certid != "" || certid == null)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "CHZCA证书初始化异常：" + e.Message + Environment.NewLine
                    + "CHZCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        #endregion

        #region 证书相关

        /// <summary>
        /// Needs certid already cached; it does not refresh it.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Exports the signing certificate as a string, which SOF_GetCertInfo then parses.
                string CertContext = dfzxca.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { certid }).ToString();
                // Item 2 is the same item the generated script's ClientSignCertSN reads.
                return dfzxca.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { CertContext, 2 }).ToString();

            }
            catch (Exception e)
            {

                WriteLog(CABase.LogLevel.Error, "CHZCA证书获取序列号异常：" + e.Message + Environment.NewLine
                     + "CHZCA错误堆栈为：" + e.StackTrace);
                // On failure the caller gets "", never null.
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Reads user info item 1 by identifier alone, without exporting the certificate
                // first.
                return dfzxca.GetType().InvokeMember("SOF_GetUserInfo", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { certid, 1 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "CHZCA证书获取单位名称异常：" + e.Message + Environment.NewLine
                    + "CHZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }



        public override string GetCertValidDate()
        {
            try
            {
                string CertContext = dfzxca.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { certid }).ToString();
                // Same export-then-parse pattern as GetCertSN, with item 18, which the script's
                // CertYouXiaoQi also reads.
                return dfzxca.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { CertContext, 18 }).ToString();
            }
            catch (Exception e)
            {

                WriteLog(CABase.LogLevel.Error,"CHZCA证书获取证书有效期异常：" + e.Message + Environment.NewLine
              + "CHZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Always asks for user info item 4, the item the script's Bfjg reads.
                return dfzxca.GetType().InvokeMember("SOF_GetUserInfo", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] {certid, 4 }).ToString();
            }
            catch (Exception e)
            {

                WriteLog(CABase.LogLevel.Error, "CHZCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine
                    + "CHZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the exported signing certificate string as the component produced it.
                return dfzxca.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { certid }).ToString();
            }
            catch (Exception e)
            {

                WriteLog(CABase.LogLevel.Error, "CHZCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine
                    + "CHZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        #endregion

        #region 签名与验签

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Refreshes certid before signing, so a key swapped since CertInit is picked up.
                certid = InitCertID();
                // The nDigest argument is not passed on; the component signs strData with its own
                // settings.
                return dfzxca.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { certid, strData }).ToString();
            }
            catch (Exception e)
            {

                // The log entry includes the full original data.
                WriteLog(CABase.LogLevel.Error, "CHZCA签名异常：" + e.Message + Environment.NewLine
            + "CHZCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Argument order is certificate, original data, signature, matching the script's
                // VerifyData.
                string bo = dfzxca.GetType().InvokeMember("SOF_VerifySignedData", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { strCer, strOrgData,StrDs }).ToString();
                // Case-insensitive match: "true" or "True" gives "1"; any other string, such as
                // "false" or "1", gives "0".
                if (bo.ToUpper() == "TRUE") return "1";
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "CHZCA验签异常：" + e.Message + Environment.NewLine
                    + "CHZCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // Exceptions also map to "0", so callers cannot tell a bad signature from a failed
                // call.
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Always reports "0" without contacting anything.
            return "0";
        }

        #endregion


        #region 数据加解密

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Exports the exchange, not the signing, certificate for the cached certid.
                return dfzxca.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { certid }).ToString();
            }
            catch (Exception e)
            {

                WriteLog(CABase.LogLevel.Error, "CHZCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine
                    + "CHZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string jiemaData = "";
            // File.Exists returns false for null, empty or missing paths, so those cases take the
            // key branch below.
            if (System.IO.File.Exists(strCertPath))//云证书时使用线下的公钥
            {
                // 获取证书路径，读取证书文件为字符串
                ShowLog("\tCHZCA使用软证书加密");
                // Strips only the PEM marker lines; line breaks stay. For example "-----BEGIN
                // CERTIFICATE-----\nMII…\n-----END CERTIFICATE-----" becomes "\nMII…\n", which is
                // passed as the certificate.
                string x509 = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");

                try
                {
                    jiemaData = dfzxca.GetType().InvokeMember("EncryptEnvelopedData", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { strData, x509 }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "CHZCA证书公钥加密异常：" + e.Message + Environment.NewLine
                        + "CHZCA错误堆栈为：" + e.StackTrace);
                    // Returns early so a failed encryption yields "" rather than the initial empty
                    // jiemaData.
                    return "";
                }
            }
            else
            {
                ShowLog("\tCHZCA使用CA锁加密");
                try
                {
                     // Refreshes the cached identifier before exporting, as SignData does.
                     certid  = InitCertID();
                    // Uses the key's exchange certificate, the same one GetCertEncrypt returns.
                    string cert = dfzxca.GetType().InvokeMember("SOF_ExportExChangeUserCert", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { certid }).ToString();

                    jiemaData = dfzxca.GetType().InvokeMember("EncryptEnvelopedData", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { strData, cert }).ToString();

                }
                catch (Exception e)
                {

                    WriteLog(CABase.LogLevel.Error, "CHZCA读Key加密异常：" + e.Message + Environment.NewLine
                        + "CHZCA错误堆栈为：" + e.StackTrace);
                    return "";
                }

            }

            // Reached only after a successful call in either branch.
            return jiemaData;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // No certid is passed; the component decides which key decrypts, unlike the
                // script's Decrypt, which refreshes certid first.
                string jiemaData = dfzxca.GetType().InvokeMember("DecryptEnvelopedData", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { strData }).ToString();
                return jiemaData;
            }
            catch (Exception e)
            {

                WriteLog(CABase.LogLevel.Error, "CHZCA数据解密异常：" + e.Message + Environment.NewLine
                    + "CHZCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        #endregion

        #region 浏览器脚本

        public override StringBuilder EpClientJS()

        {
            StringBuilder strJS = new StringBuilder();
            // Both branches emit the same functions; the non-custom branch also copies each result
            // into page elements whose ids begin with the literal token [PID], which this method
            // leaves unreplaced.
            if (UseCustomLayOut)
            {

                #region 通过签章组件读取证书信息
                //通过签章组件读取证书信息
                strJS.AppendLine("var certid; function InitCertID(){ certid = $$('ezca').SOF_GetUserList2(); return certid;}");
                // Script initialisation fails on both null and empty identifiers, and hints at
                // browser or driver problems when the control cannot be called.
                strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ certid=InitCertID(); if(certid==''||certid==null){ return false;}return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var temp=$$('ezca').SOF_ExportUserCert(certid); return $$('ezca').SOF_GetCertInfo(temp,2); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('ezca').SOF_GetUserInfo(certid,1)}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var temp=$$('ezca').SOF_ExportUserCert(certid); return temp;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var temp=$$('ezca').SOF_ExportExChangeUserCert(certid); return temp;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var temp=$$('ezca').SOF_ExportUserCert(certid); return $$('ezca').SOF_GetCertInfo(temp,18);  }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var temp=$$('ezca').SOF_ExportExChangeUserCert(certid); return $$('ezca').SOF_GetCertInfo(temp,37); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  return $$('ezca').GetKeySn(certid);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Reads the seal image through a separately created ActiveX object, not through
                // 'ezca'.
                strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var seal= new ActiveXObject(\"BCPdfSealLib.PdfDocument\"); return seal.GetDeviceSealImg();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ certid=InitCertID(); return $$('ezca').SOF_SignData(certid,OrgData);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('ezca').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ certid=InitCertID();var temp=$$('ezca').SOF_ExportExChangeUserCert(certid); return $$('ezca').EncryptEnvelopedData(OrgData,temp); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Alerts on an empty result but still returns it, so callers receive "".
                strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ certid=InitCertID(); var temp=$$('ezca').DecryptEnvelopedData(JiaMiData);if(temp=='') alert('解密失败！'); return temp; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                //变通方式 实现登录验证
                strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('ezca').SOF_GetUserInfo(certid,4);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Treats the string '0' from SOF_Login as success (returns 1); any other code is
                // shown in an alert and 0 is returned, matching CheckUserPin on the server.
                strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var certid=InitCertID(); var pin=$$('ezca').SOF_Login(certid,pwd); if(pin=='0'){ return 1;} else { alert('验证失败，错误码：'+pin); return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

                #endregion
            }
            else
            {
                // Same global certid and InitCertID helper as the custom branch; all later
                // functions read that shared global.
                strJS.AppendLine("var certid; function InitCertID(){ certid = $$('ezca').SOF_GetUserList2(); return certid;}");
                strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ certid=InitCertID(); if(certid==''||certid==null){ return false;}return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Stores the serial in the [PID]SN element before returning it.
                strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var temp=$$('ezca').SOF_ExportUserCert(certid); var rtn = $$('ezca').SOF_GetCertInfo(temp,2); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('ezca').SOF_GetUserInfo(certid,1);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn =$$('ezca').SOF_ExportUserCert(certid); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn=$$('ezca').SOF_ExportExChangeUserCert(certid); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var temp=$$('ezca').SOF_ExportUserCert(certid); var rtn = $$('ezca').SOF_GetCertInfo(temp,18); $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var temp=$$('ezca').SOF_ExportExChangeUserCert(certid); var rtn = $$('ezca').SOF_GetCertInfo(temp,37);$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  var rtn = $$('ezca').GetKeySn(certid);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var seal= new ActiveXObject(\"BCPdfSealLib.PdfDocument\"); var rtn = seal.GetDeviceSealImg();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Writes both the original data and the signature into [PID]OrgData and [PID]DS,
                // so a form post carries both.
                strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; certid=InitCertID(); var rtn = $$('ezca').SOF_SignData(certid,OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('ezca').SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ certid=InitCertID();var temp=$$('ezca').SOF_ExportExChangeUserCert(certid); return $$('ezca').EncryptEnvelopedData(OrgData,temp); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ certid=InitCertID(); var temp=$$('ezca').DecryptEnvelopedData(JiaMiData);if(temp=='') alert('解密失败！'); return temp; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('ezca').SOF_GetUserInfo(certid,4);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var certid=InitCertID(); var pin=$$('ezca').SOF_Login(certid,pwd); if(pin=='0'){ return 1;} else { alert('验证失败，错误码：'+pin); return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            // The caller owns the builder and may append to it.
            return strJS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder strObj = new StringBuilder();
            // Zero-size object whose id 'ezca' is what every $$('ezca') call in EpClientJS
            // resolves to.
            strObj.AppendLine("<object classid='clsid:C538AA4C-73A8-4069-B466-DF2D71FDCDAF' height='0' width='0' id='ezca' ></object>");
            // A second hidden zero-size control with id 'bcpdf'.
            strObj.AppendLine("<object classid='clsid:A7018BBC-35EA-49DE-9E97-988099D4E80C' height='0' width='0' id='bcpdf' style='display:none'></object>");
            return strObj;
        }

        /// <summary>
        /// No download package name is supplied for this control.
        /// </summary>
        public override string EpClientAxdName() { return ""; }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strJS = new StringBuilder();
            // Returned empty, so this adapter adds no script through this hook.
            return strJS;
        }

        #endregion

        public override string ZhengShuType()
        {
            return "2";//2代表通过OID查询
        }

        /// <summary>
        /// 验证解锁pin码是否正确
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Lets PIN checks work even if CAInit was never called or CAClose cleared the
                // object.
                if (dfzxca == null)
                {
                    Type dfzxca_t = Type.GetTypeFromCLSID(new Guid("C538AA4C-73A8-4069-B466-DF2D71FDCDAF"));
                    dfzxca = Activator.CreateInstance(dfzxca_t);
                }
                // Return value is ignored; the call matters because it sets the certid field used
                // on the next line.
                InitCertID();
                string result= dfzxca.GetType().InvokeMember("SOF_Login", System.Reflection.BindingFlags.InvokeMethod, Type.DefaultBinder, dfzxca, new object[] { certid, strPwd }).ToString();
                // Maps the component's "0" to 1 and every other code to 0.
                if (result == "0")
                    return 1;
                else
                    return 0;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "CHZCA驱动密码校验失败：" + e.Message + Environment.NewLine
                   + "CHZCA错误堆栈为：" + e.StackTrace);
                // 2 marks an exception, distinct from 0 for a rejected PIN.
                return 2;
            }
        }

        public override int GetCerType()
        {
            // Fixed value, independent of the loaded certificate.
            return 1;
        }


        #endregion
    }
}
