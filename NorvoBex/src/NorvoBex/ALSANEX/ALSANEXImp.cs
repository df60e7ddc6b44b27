/*
 * Adapts a certificate key device, reached through a late-bound COM object, to the CommonCA
 * contract. Server-side methods call SOF_* members on that object by reflection, and EpClientJS
 * and EpClientObj emit browser script and object tags that make the same calls on the client.
 * CAInit creates the COM instance and must run before the certificate methods; GetDeviceNum
 * creates its own instance. Most certificate methods share the cached CertID, which GetCertID
 * fills lazily from the first entry of SOF_GetUserList and keeps until CAInit clears it. Failures
 * are mostly caught, logged and turned into "", "0", 0 or 2 instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using BJCA_SVS_CLIENTCOMLib;

namespace NorvoBex.ALSANEX
{
    /// <summary>
    /// CA implementation whose members are called through the CommonCA overrides. Each COM call is
    /// made with Type.InvokeMember on oSeccom, so the method names and argument orders are only
    /// checked at run time.
    /// </summary>
    class ALSANEXImp : CommonCA
    {
        /// <summary>
        /// Cached container identifier passed to SOF_ExportUserCert, SOF_SignData, SOF_DecryptData
        /// and SOF_ExportExChangeUserCert. Methods refill it only while it is null or empty, so a
        /// failed read that returns "" is retried on the next call.
        /// </summary>
        private string CertID = "";
        /// <summary>
        /// Late-bound COM instance behind every SOF_* call. It is null until CAInit or GetDeviceNum
        /// runs and again after CAClose; calls made while it is null throw inside their try blocks
        /// and come back as the method's failure value.
        /// </summary>
        private Object oSeccom;//锁对象   

        /// <summary>
        /// 返回CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed type code reported to callers; the CAInit argument is not compared with it.
            return 248;
        }


        /// <summary>
        /// Single-entry array returned as is by GetProgID. Callers receive the same array instance.
        /// </summary>
        private string[] ProgIDS = { "BJCASecCOM.BJCASecCOMV2.1" };
        /// <summary>
        /// 返回对应的ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 初始化驱动
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID appears in the first object tag written by EpClientObj, so server
                // and browser drive the same component.
                Guid CLSID_SECOLLCOM = new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6");
                // GetTypeFromCLSID resolves the COM class from the registry. If the class cannot
                // be created, CreateInstance throws and the catch returns 0.
                Type DocType = Type.GetTypeFromCLSID(CLSID_SECOLLCOM);
                oSeccom = Activator.CreateInstance(DocType);

                // Clears the cached identifier so that the first certificate call after a
                // re-initialisation reads the container again.
                CertID = "";
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("TGCA驱动初始化异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// 关闭
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference; CertID keeps its value, and later calls fail inside their
            // catch blocks until CAInit runs again.
            oSeccom = null;
        }

        /// <summary>
        /// 功能:指定证书
        /// 入参：CertType=0  （0 签名证书1 加密证书2 双证书）
        ///       szSignCert=""（签名证书）
        ///       szEncCert=""  （加密证书）
        /// 返回值:0 获取证书失败
        ///        1 获取证书成功
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // CertType, szSignCert and szEncCert are not used. The signing certificate comes
                // from GetCertConext, which fills CertID as needed, and its extension value for
                // the OID below is read as a string.
                string cert = oSeccom.GetType().InvokeMember("SOF_GetCertInfoByOid",
                             System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                             new object[] { GetCertConext(), "1.2.156.112562.2.1.1.30" }).ToString();
                // Accepts the device only when the extension holds one of these two literal
                // values. Any other value, including "" from a failed export, logs and returns 0.
                if ("1050".Equals(cert) || "3112".Equals(cert))
                {
                    return 1;
                }
                else
                {
                    ShowLog("非本项目锁!");
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog("TGCA证书初始化异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 功能:获取当前证书ID(序列号) (CommonCA没有这个方法，由实现类自己实现)
        /// </summary>
        /// <returns></returns>
        public string GetCertID()
        {
            ShowLog("准备获取：" + "GetCertID");
            try
            {

                if (String.IsNullOrEmpty(CertID))
                {

                    // SOF_GetUserList returns every container as one string. Only the first entry,
                    // which is the text before the first "&&&", is used.
                    string container = oSeccom.GetType().InvokeMember("SOF_GetUserList",
                        System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                        new object[] { })
                        .ToString();
                    ShowLog("strContainerName1：" + container);
                    int i = container.IndexOf("&&&");
                    // With no "&&&" in the list, IndexOf gives -1 and Substring throws, so the
                    // catch returns "" and CertID stays empty.
                    string strOption = container.Substring(0, i);

                    // Takes everything after the first "||" of that entry. For "A||B&&&C||D" the
                    // entry is "A||B" and CertID becomes "B". Without "||", the start is 1 and the
                    // length is Length-1, which drops only the first character.
                    CertID = strOption.Substring(strOption.IndexOf("||") + 2, strOption.Length - strOption.IndexOf("||") - 2);

                }

                return CertID;
            }
            catch (Exception e)
            {
                ShowLog("出错了：" + e.Message);
                return "";
            }

        }

        /// <summary>
        /// 功能:获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    // GetCertID also stores into CertID itself, so after this line the field and
                    // the return value match.
                    CertID = GetCertID();


                }
                // Exports the signing certificate of the container as text. An empty result is
                // treated as no certificate and returns "" before any field is read.
                object strCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert",
                       System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                       new object[] { CertID });
                if (strCert.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }

                // Reads field index 2 from the exported certificate and returns it unchanged as
                // the serial number.
                string strRet = oSeccom.GetType().InvokeMember("SOF_GetCertInfo",
                       System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                       new object[] { strCert, 2 }).ToString();
                return strRet;
            }
            catch (Exception e)
            {
                ShowLog("TGCA证书获取序列号异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 功能:获取证书使用者DN
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                object strCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert",
                       System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                       new object[] { CertID });
                if (strCert.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }

                // Same export-then-read sequence as GetCertSN, but it asks for field index 17.
                string strRet = oSeccom.GetType().InvokeMember("SOF_GetCertInfo",
                       System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                       new object[] { strCert, 17 }).ToString();
                return strRet;
            }
            catch (Exception e)
            {
                ShowLog("TGCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 功能:获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                object strCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert",
                       System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                       new object[] { CertID });
                if (strCert.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }

                // Field index 12 is a digit string that begins with the year, month and day, as in
                // the sample above.
                object vardate = oSeccom.GetType().InvokeMember("SOF_GetCertInfo",
                       System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                       new object[] { strCert, 12 });
                //20150605000000
                string year = vardate.ToString().Substring(0, 4);
                // Characters 0–3, 4–5 and 6–7 become year, month and day joined by hyphens. A
                // value shorter than 8 characters makes Substring throw, and the catch returns "".
                string month = vardate.ToString().Substring(4, 2);
                string date = vardate.ToString().Substring(6, 2);
                return year + "-" + month + "-" + date;
            }
            catch (Exception e)
            {
                ShowLog("TGCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 功能:获取证书的颁发者DN
        /// </summary>
        /// <param name="WhichDN">可指定读取信任证书或者设备证书
        /// 入参：可指定读取信任证书或者设备证书(1.0.156.112562.2.1.38.158 BJCA信任证书  1.0.156.112562.2.1.126.75 BJCA 设备证书)</param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {

            try
            {
                // WhichDN is ignored. The issuer text is a constant that matches the one returned
                // by the Bfjg script function.
                return "CN = BJCA,OU = BJCA,O = BJCA,C = CN";

            }
            catch (Exception e)
            {
                ShowLog("TGCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 功能:获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                // Returns the exported signing certificate text. CertInit also uses this value as
                // the input to its extension check.
                object strCert = oSeccom.GetType().InvokeMember("SOF_ExportUserCert",
                       System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                       new object[] { CertID });
                return strCert.ToString();
            }
            catch (Exception e)
            {
                ShowLog("TGCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 功能:对原文进行签名，返回签名值 HashAlg.UnChange
        /// 入参：strData:原文，非base64编码方式待hash值
        ///       nDigest:Hash算法1：MD5，2：SHA1，4：SHA256，5：SHA384，6：SHA512，
        /// 返回值:base64签名值
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                // nDigest is not passed on. The COM call receives only the container and the
                // original text, and the signature comes back as its string form.
                object rtn = (object)oSeccom.GetType().InvokeMember("SOF_SignData", System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { CertID, strData });

                return rtn.ToString();
            }
            catch (Exception e)
            {
                ShowLog("TGCA签名异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace + "验签原文：" + strData);
                return "";
            }
        }




        /// <summary>
        /// 功能:客户端验证签名值，返回true or false
        /// 入参：strOrgData:签名原文
        ///       strCer:签名证书公钥
        ///       StrDs:签名值
        ///       nDigest:暂不处理
        ///       strAddress:暂不处理
        ///       intPort:暂不处理
        ///       intSerVerify:暂不处理
        /// 返回值：验证成功返回"1"，否则返回"0"
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only strCer, strOrgData and StrDs reach the COM call; the digest, address, port
                // and server flag are ignored. The result goes through Convert.ToBoolean, so a
                // value that cannot be converted throws and the catch returns "0" after logging
                // all three inputs.
                bool ret = Convert.ToBoolean(
                    oSeccom.GetType().InvokeMember("SOF_VerifySignedData",
                     System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { strCer, strOrgData, StrDs }));
                return ret ? "1" : "0";
            }
            catch (Exception e)
            {
                ShowLog("TGCA验签异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace
                      + "验签原文：" + strOrgData
                      + "验签签名证书公钥：" + strCer
                      + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 功能:服务端验证签名值，返回0，1
        /// 入参：OrgDate:签名原文
        ///       Cer:签名证书公钥
        ///       Ds:签名值
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates a new verification engine on each call; nothing here keeps or reuses it.
                BJCASVSEngineClass srv = new BJCASVSEngineClass();
                long ret = 0;
                ret = srv.VerifySignedData(Cer, OrgDate, Ds);
                //验证结果：0 成功；其他数字为错误码
                if (ret == 0)
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception e)
            {
                // Unlike the other methods, this one logs through WriteLog at error level instead
                // of ShowLog.
                WriteLog(CABase.LogLevel.Error, "TGCA服务器验签异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                return "1";
            }

        }


        /// <summary>
        /// 功能:获取加密证书公钥  
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                // Exports the exchange (encryption) certificate of the cached container, not the
                // signing one.
                object strCert = oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                      System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                      new object[] { CertID });
                return strCert.ToString();
            }
            catch (Exception e)
            {
                ShowLog("TGCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 功能:根据证书(文件)，使用媒体介质加密数据
        /// 入参：strData:待加密数据
        ///       strCertData:证书文件(路径名)
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strCert;
            string res;
            // A path to an existing file selects file-based encryption. A null, empty or missing
            // path falls through to the device branch.
            if (File.Exists(strCertPath))
            {
                ShowLog("\t" + "TGCA使用软证书加密");

                // Removes the PEM markers and then every CR and LF, leaving only the Base64 body
                // on one line. The read itself is outside the try block, so an IO error reaches
                // the caller.
                strCert = (File.ReadAllText(strCertPath)
                   .Replace("-----BEGIN CERTIFICATE-----", "")
                   .Replace("-----END CERTIFICATE-----", ""));
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    object rtn = (object)oSeccom.GetType().InvokeMember("SOF_EncryptData",
                     System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { strCert, strData });
                    res = rtn.ToString();

                }
                catch (Exception e)
                {
                    ShowLog("TGCA证书公钥加密异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                    res = "";
                }
            }
            else
            {
                ShowLog("\t" + "TGCA使用CA锁加密");
                try
                {
                    // Calls GetCertID directly instead of checking CertID first. GetCertID still
                    // returns the cached value when one is set.
                    object strCert2 = (object)oSeccom.GetType().InvokeMember("SOF_ExportExChangeUserCert",
                      System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,new object[] { GetCertID() });
                    object rtn = (object)oSeccom.GetType().InvokeMember("SOF_EncryptData",
                        System.Reflection.BindingFlags.InvokeMethod, null, oSeccom, new object[] { strCert2, strData });
                    res = rtn.ToString();

                }
                catch (Exception e)
                {

                    ShowLog("TGCA读Key加密异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                    res = "";
                }
            }
            return res;
        }

        /// <summary>
        /// 功能:使用媒体介质解密数据
        /// 入参：strData:待解密数据
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (string.IsNullOrEmpty(CertID))
                {
                    CertID = GetCertID();
                }
                // Decrypts with the private key of the cached container. Any COM error is logged
                // and returns "".
                object rtn = (object)oSeccom.GetType().InvokeMember("SOF_DecryptData",
                       System.Reflection.BindingFlags.InvokeMethod, null, oSeccom,
                       new object[] { CertID, strData });
                return rtn.ToString();
            }
            catch (Exception e)
            {
                ShowLog("TGCA数据解密异常：" + e.Message + Environment.NewLine + "TGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 功能:构建初始化控件需要的JS代码片段(例如GetCertDN),使用$$('oSeccom')来代替基于ProgID的驱动JS调用
        /// 入参：无
        /// </summary>
        public override StringBuilder EpClientJS()
        {
           // The returned text is plain script that declares a page-level CertID and adds methods
           // to EpCaObj.prototype. The methods reach the device through the element id 'oSeccom'
           // and the seal control through 'pObj'.
           StringBuilder sb=new StringBuilder();//控件初始化JS片段

            sb.AppendLine("var CertID = '';");
            // Browser copy of the server GetCertID parsing. It uses the text before the first
            // '&&&' and then after the first '||'. Because JavaScript substring takes an end
            // index, passing strOption.length gives the same tail as the C# length arithmetic.
            sb.AppendLine("function GetCertID() {" +
                  "try{var " +
                  "strContainerName1=$$('oSeccom').SOF_GetUserList();" +
                  "var i=strContainerName1.indexOf('&&&');" +
                  "var strOption=strContainerName1.substring(0,i); " +
                  "strContainerName=strOption.substring(strOption.indexOf('||')+2,strOption.length);" +
                  "CertID =strContainerName;" +
                  "return CertID;" +
                  "}catch(ex){ThrowEx('读取锁信息出错！');}"+
                "}");



            // Client version of CertInit. It always rereads CertID, exports the signing
            // certificate and accepts only the same two extension values.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { " +
                "try{ " +
                "GetCertID();" +
                "var rtn= $$('oSeccom').SOF_ExportUserCert(CertID); " +
                "var id = $$('oSeccom').SOF_GetCertInfoByOid(rtn,'1.2.156.112562.2.1.1.30');" +
                "if(id == '1050' || id == '3112')" +
                "return true;"+
                "return false; " +
                "}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}" +
                "}");

           
            
            // Each getter below follows one pattern: fill CertID if empty, call the device, write
            // the result into the page element named with the '[PID]' prefix text, and return it.
            // Any failure goes to ThrowEx with a message.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(CertID=='') GetCertID(); "+
                "var strCert=$$('oSeccom').SOF_ExportUserCert(CertID);"+
                "if(strCert==''){alert('获取用户证书错误！')}"+
                "var rtn=$$('oSeccom').SOF_GetCertInfo(strCert,2);"+
                  "$$('[PID]SN').value=rtn;return rtn;"+
                "}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}"+
                "}");


            // Uses field index 17 like GetCertUnitName, but it has no check for an empty export,
            // so it reads from whatever SOF_ExportUserCert returned.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(CertID=='') GetCertID();var strCert=$$('oSeccom').SOF_ExportUserCert(CertID);var rtn=$$('oSeccom').SOF_GetCertInfo(strCert, 17);$$('[PID]CN').value=rtn; return rtn;"+
                "}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}"+
                "}");


            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(CertID=='') GetCertID();"+
               "var rtn= $$('oSeccom').SOF_ExportUserCert(CertID);$$('[PID]PublicKey').value=rtn; return rtn;"+
                "}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}"+
                "}");

          


            // Calls GetCertID() again as the argument even after the CertID check, so the
            // container list is read a second time.
            sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{if(CertID=='') GetCertID();"+
               "var rtn= $$('oSeccom').SOF_ExportExChangeUserCert(GetCertID());$$('[PID]EPublicKey').value=rtn; return rtn;"+
                "}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}"+
                "}");

          

            // Returns the text after the first '/' in CertID, but only when that '/' is past index
            // 0. For 'abc/123' it yields '123', while '/123' or a value without '/' yields ''.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ if(CertID=='') GetCertID();var rtn ='';"+
                  "var rtn1= CertID;" +
                  "var i =rtn1.indexOf('/');" +
                  "if(i>0){rtn = rtn1.substring(i+1,rtn1.length)};"+
                  "$$('[PID]DeviceNum').value=rtn; return rtn;"+
                "}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}"+
                "}");

           



            // Always clears the CK element and returns an empty string; no device call is made.
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';"+
                "}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}"+
                "}");
            
          
            // Passes -1 to ReadSealInfo, which selects every seal instead of one index; the xh
            // parameter is not used.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;"+
                "}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}"+
                "}");

           




            // Same slicing as GetCertValidDate; substring(4,6) and (6,8) use end indexes, so month
            // and day are each two characters.
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(CertID=='') GetCertID();" +
                "var strCert=$$('oSeccom').SOF_ExportUserCert(CertID); " +
                "var vardate= $$('oSeccom').SOF_GetCertInfo(strCert, 12);" +
                "var year = vardate.substring(0,4);" +
                "var month = vardate.substring(4,6);" +
                "var date =vardate.substring(6,8);" +
                "var rtn =year+'-'+month+'-'+date;" +
                "$$('[PID]YXQ').value=rtn; " +
                "return rtn;"+
                "}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}"+
                "}");

           




            // Writes the original text into OrgData before signing and the signature into DS, so a
            // failed SOF_SignData leaves OrgData set but DS unchanged.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{if(CertID=='') GetCertID(); $$('[PID]OrgData').value=OrgData;" +
                "var rtn= $$('oSeccom').SOF_SignData(CertID,OrgData);"+
                "$$('[PID]DS').value=rtn;"+
                " return rtn;"+
                "}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}"+
                "}");

            // Treats only a result equal to '1' as a valid signature. The CertID lookup does not
            // affect verification, which uses the supplied certificate.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{if(CertID=='') GetCertID();" +
                  "var rtn =  $$('oSeccom').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo) ;return rtn=='1';"+
                "}catch(ex){ThrowEx('数据验签出现异常!');}"+
                "}");

                

            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(CertID=='') GetCertID();" +
                "var certContent = $$('oSeccom').SOF_ExportExChangeUserCert(CertID);"+
                "return $$('oSeccom').SOF_EncryptData(certContent,OrgData);"+
                "}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}"+
                "}");



            // Unlike the other methods, Decrypt calls GetCertID unconditionally. Its error message
            // appends ex.description from the thrown object.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{GetCertID(); var rtn = $$('oSeccom').SOF_DecryptData(CertID,JiaMiData);return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+"+
                "ex.description)}"+
                "}");


            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = BJCA,OU = BJCA,O = BJCA,C = CN';"+
                "}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}"+
                "}");

          

            // Calls CheckUserPin with the same 11, password and empty-string arguments as the
            // server-side CheckUserPin.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(11, pwd, '');"+
                "}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}" +
                "}");


            // Reads seals only when LoadSignature(true) returns a falsy value; otherwise it
            // returns ''. A seal index xh other than -1 keeps just that index.
            sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); " +
                "if (!iframe.LoadSignature(true)) { " +
                "var sn, si; var sign = ''; " +
                "for (var i = 0; i < iframe.SignCount; i++) { "+
                "if (xh != -1 && xh != i) { continue } " +
                "var h = iframe.HeadInformations(i); "+
                "sn = h.SignName; "+
                "sign += (i + 1) + '-' + sn + '@@@'; "+
                "si = h.ImgValue; "+
                "si = si.substring(65, si.length); "+
                "si = iframe.WebBase64Decode(h.SerialNumber, si); "+
                "si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); "+
                "sign += si + '|||' } "+
                "if (sign.length > 10) { "+
                "return sign.substring(0, sign.length - 3) } " +
                "} return '';}");

            return sb;
        }

        /// <summary>
        /// 功能:构建控件对象，
        /// 入参：无
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();

            // Zero-sized object tags whose ids 'oSeccom' and 'pObj' are the names the EpClientJS
            // script looks up. Renaming either id breaks those functions.
            sb.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='oSeccom'></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");

            return sb;

        }

        /// <summary>
        /// 功能:获取ActiveX对象的ID
        /// 入参：无
        /// </summary>
        public override string EpClientAxdName()
        {
            // No separate ActiveX id is reported; the script finds the controls through the ids in
            // EpClientObj.
            return "";
        }



        /// <summary>
        /// 功能:构建需要使用jscript部门(非BS部分)需要的JS片段(这段JS将转成jscript)
        /// 入参：无
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 功能:证书类型，返回'2'
        /// 入参：无
        /// </summary>
        public override string ZhengShuType()
        {
            // Constant answer; it does not query the device.
            return "2";
        }

        /// <summary>
        /// 功能:服务端解密data数据，返回
        /// 入参：strdata 待解密数据
        /// 返回值：""
        /// </summary>
        public override string DecryptDataOnServer(string strdata)
        {
            return "";
        }

        /// <summary>
        /// 功能:同步数据到签章中心，缓存口令
        /// 入参：pass 口令
        /// 返回值：1成功，0验证失败，2驱动异常
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Creates the ActiveX control in code and adds it to a form that is never shown.
                // The Controls.Add call sits between BeginInit and EndInit so the control is set
                // up before CheckUserPin is called.
                AxIWEBOALib.AxDocEdit oSeccomSign = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(oSeccomSign)).BeginInit();
                frm.Controls.Add(oSeccomSign);
                ((System.ComponentModel.ISupportInitialize)(oSeccomSign)).EndInit();
                // Only a return of exactly 1 counts as success. Any other value gives 0, and any
                // exception, including failure to create the control, gives 2.
                if (oSeccomSign.CheckUserPin(11, strPwd, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception)
            {
                return 2;
            }
        }

        /// <summary>
        /// 功能:获得设备序列号，正常返回设备序列号
        /// 返回值：异常返回"",正常返回设备序列号
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                string rtn = "";
                // Creates a fresh COM instance and replaces oSeccom, so this method works without
                // CAInit. An already cached CertID is still reused.
                Guid CLSID_SECOLLCOM = new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6");
                Type DocType = Type.GetTypeFromCLSID(CLSID_SECOLLCOM);
                oSeccom = Activator.CreateInstance(DocType);
                string cert = GetCertID();
                if (cert.Contains("/"))
                {
                    // Returns the text after the first '/', so 'abc/123' gives '123'. Without a
                    // '/', the result stays "".
                    rtn = cert.Substring(cert.IndexOf("/") + 1, cert.Length - cert.IndexOf("/") - 1);
                }
                return rtn;

            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 功能:获得证书类型，签名/加密/双证书(签名值为0，加密值为1，双证书为2)
        /// 返回值：返回-1出现异常
        /// </summary>
        public override int GetCerType()
        {
            // Constant answer that does not depend on the device or on CertInit's CertType.
            return 1;
        }

        /// <summary>
        /// 功能:返回测试用的签名数据(原文、公钥、签名值)
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {

            // Builds a new three-entry dictionary on each call. The keys are the Chinese labels
            // for the original text, the certificate and the signature value.
            Dictionary<string, string> xx = new Dictionary<string, string>();


            // The original text is given in its Base64 form.
            xx.Add("数据原文", "MQ==");
            // Base64 certificate text used as the verification certificate input for the sample.
            xx.Add("数据公钥", "MIIEPjCCA+SgAwIBAgIKGhAAAAAAAAXxPTAKBggqgRzPVQGDdTBEMQswCQYDVQQGEwJDTjENMAsGA1UECgwEQkpDQTENMAsGA1UECwwEQkpDQTEXMBUGA1UEAwwOQmVpamluZyBTTTIgQ0EwHhcNMTgxMjA2MTYwMDAwWhcNMTkwMzA3MTU1OTU5WjBxMREwDwYDVQQpDAgyMjAxMDUtMzEfMB0GA1UEAwwW5rWL6K+V55So5oqV5qCH5Y2V5L2NQzENMAsGA1UECgwEQkpDQTEfMB0GA1UECgwW5rWL6K+V55So5oqV5qCH5Y2V5L2NQzELMAkGA1UEBgwCQ04wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATBPgHY+mzaoopJzxBLO86s3YhsiiZH+X5k0amr5kNDLFJ5uLs7hi8VCUhlsjEjHwi4ZcKqAOI2o7vvaY+TM0ZRo4ICjzCCAoswHwYDVR0jBBgwFoAUH+bP1I/FIiqXSimKFecWyZI0xLYwHQYDVR0OBBYEFGTVJW6B+1qAY+xEQ5xUEEncxGavMAsGA1UdDwQEAwIGwDCBogYDVR0fBIGaMIGXMGCgXqBcpFowWDELMAkGA1UEBhMCQ04xDTALBgNVBAoMBEJKQ0ExDTALBgNVBAsMBEJKQ0ExFzAVBgNVBAMMDkJlaWppbmcgU00yIENBMRIwEAYDVQQDEwljYTIxY3JsMjcwM6AxoC+GLWh0dHA6Ly8xMTEuMjA3LjE3Ny4xODk6ODAwMy9jcmwvY2EyMWNybDI3LmNybDAaBgoqgRyG7zICAQEBBAwMCkpKMjIwMTA1LTMwYAYIKwYBBQUHAQEEVDBSMCMGCCsGAQUFBzABhhdPQ1NQOi8vb2NzcC5iamNhLm9yZy5jbjArBggrBgEFBQcwAoYfaHR0cDovL2NybC5iamNhLm9yZy5jbi9jYWlzc3VlcjBABgNVHSAEOTA3MDUGCSqBHIbvMgICATAoMCYGCCsGAQUFBwIBFhpodHRwOi8vd3d3LmJqY2Eub3JnLmNuL2NwczARBglghkgBhvhCAQEEBAMCAP8wGAYKKoEchu8yAgEBCAQKDAgyMjAxMDUtMzAaBgoqgRyG7zICAQICBAwMCkpKMjIwMTA1LTMwHwYKKoEchu8yAgEBDgQRDA8xMDIwMDAxMDAxODg5MzMwGgYKKoEchu8yAgEBBAQMDApKSjIyMDEwNS0zMCMGCiqBHIbvMgIBARcEFQwTNEAyMTUwMDlKSjAyMjAxMDUtMzAWBggqgRzQFAQBBAQKDAgyMjAxMDUtMzAUBgoqgRyG7zICAQEeBAYMBDEwNTAwCgYIKoEcz1UBg3UDSAAwRQIgNCP+Ha5YmjkvmINg14yeHFQK14J37mq7VaI6mXULUZ4CIQDOwF5jlI/yysIH8QBiPSWCAL7gMo78RgF3PYl2StHY6g==");
            // Base64 signature value over the sample text, to be checked against the certificate
            // above.
            xx.Add("数据签名值", "MEYCIQDLumm5gmI0IoogAlvqswRXzdzsjtmFBZrzRtvhhP61OAIhAO/YKg4fx2cNHmaU3E+mi9YSK/NoILvZY7PYm2h++cvc");

            return xx;
        }
    }
}
