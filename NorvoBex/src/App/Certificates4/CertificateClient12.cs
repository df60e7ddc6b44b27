/*
 * Wraps several COM components, created by CLSID and driven through late-bound InvokeMember calls,
 * to read certificate fields, sign and verify text, encrypt and decrypt strings, and emit browser
 * script for the client side. CertInit must run before most methods, because it creates the shared
 * component fields. CAClose drops them again. Reading a certificate field is a two-step exchange
 * on one shared object: SetCertType picks the item, then GetSource returns it, so those pairs must
 * not interleave. Each method catches its own exceptions, logs them, and returns a failure value
 * ("", 0 or "False") instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Configuration;

namespace App.Certificates4
{
    /// <summary>
    /// 证书接口35服务控件
    /// </summary>
    /// <remarks>
    /// 证书接口35服务控件
    /// </remarks>
	internal class CertificateClient12 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Certificate-reading component shared by the GetCert* methods and GetCertEncrypt. It is
        /// null until CertInit succeeds in creating it.
        /// </summary>
        private object mCertImpl;
        /// <summary>
        /// Signing component used only by SignData.
        /// </summary>
        private object mSignDataImpl;
        /// <summary>
        /// Verification component; CertInit creates it, and DataVerifyOnServer creates it lazily if
        /// it is still null.
        /// </summary>
        private object mDataVerifyImpl;
        /// <summary>
        /// Component used by GetEncryptSK and GetDecryptSK; it keeps the user key set on it between
        /// calls.
        /// </summary>
        private object mCertEncryptService;
        /// <summary>
        /// Cached certificate text filled by GetCertConext; an empty value means "not fetched yet".
        /// CertInit resets it, CAClose does not.
        /// </summary>
        private string mCertSource;
        /// <summary>
        /// Set once in the constructor from the string table and handed out by GetProgID.
        /// </summary>
        private string[] registeredOleObjectNames;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
		{
			// 返回 221 代表证书服务组件
			return 221;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns the field's own array, so a caller that changes an element changes what
            // later calls see.
            return registeredOleObjectNames;
        }

		#region 公用接口
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int nInitType)
        {
            try
            {
                // No setup happens here; the COM components are created in CertInit, so success
                // here says nothing about their availability.
                return 1;							//返回操作成功
            }
            catch (Exception ex)
           {
                // 输出异常日志信息
                ShowLog("初始化服务组件返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, methods that use these fields throw inside their try blocks and return
            // their failure values until CertInit runs again. DataVerifyOnServer is the exception,
            // as it recreates its verifier. GetCertConext also keeps returning a non-empty cached
            // mCertSource.
            mCertImpl = null;
            mSignDataImpl = null;
            mDataVerifyImpl = null;
            mCertEncryptService = null;
        }
        #endregion

		#region 证书接口
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int nInitType, string strProviderName, string strPassWord)
        {
            // Components are created in this fixed order; if one CLSID cannot be instantiated, the
            // exception leaves the earlier fields assigned and the later ones unchanged, and the
            // method returns 0.
            try
            {
                //创建本地产品对象
                Type certImplType = System.Type.GetTypeFromCLSID(new Guid("EF6C6A55-939C-4156-829F-E30ECFCF970A"));
                mCertImpl = Activator.CreateInstance(certImplType);

                Type signDataClsType = System.Type.GetTypeFromCLSID(new Guid("D965381E-53F2-4D85-9946-9B2B93E47626"));
                mSignDataImpl = System.Activator.CreateInstance(signDataClsType);

                Type dataVerifyClsType = System.Type.GetTypeFromCLSID(new Guid("D64B13D3-A93F-4508-87DC-DA8D2F303EF4"));
                mDataVerifyImpl = System.Activator.CreateInstance(dataVerifyClsType);

                Type CertEncryptClsType = System.Type.GetTypeFromCLSID(new Guid("D055228D-AA31-4005-8248-C09445F6E49A"));
                mCertEncryptService = System.Activator.CreateInstance(CertEncryptClsType);

                // Splitting on ';' yields 23 names, and each one is registered with mCertImpl in
                // list order. A failure part-way stops the remaining registrations and also skips
                // the cache reset below.
                string[] nameArray = "OscaCert;EpSignAuthenticode;EpSignPkcs7;EpSignPkcs1;EpSignCms;EpSignCmsSM2SID;EpSignCmsSM2IDA;EpSignPDF;EpSignDataXml;EpSignDataXmlSM2SID;EpSignDataXmlSM2IDA;EpDataVerifyAuthenticode;EpDataVerifyPkcs7;EpDataVerifyPkcs1;EpDataVerifyCMS;EpDataVerifyXML;EpDataVerifyXMLSM2SID;EpDataVerifyXMLSM2IDA;EpDataVerifyCmsSM2SID;EpDataVerifyCmsSM2IDA;EpCertInfo;EpCertDecrypt;EpCertDecrypt1".Split(';');
                foreach (string regName in nameArray)
                {
                    mCertImpl.GetType().InvokeMember("RegisterOleName", BindingFlags.InvokeMethod, null, mCertImpl, new object[] { regName });
                }

                // 在这里清理一下缓存的证书内容
                mCertSource = "";

                return 1;							//返回操作成功
            }
            catch (Exception ex)
            {
                ShowLog("初始化组件返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);

                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // SetCertType must come before GetSource, since GetSource returns whichever item
                // the last SetCertType selected. If GetSource yields null, the ToString call
                // throws and the catch returns "".
                mCertImpl.GetType().InvokeMember("SetCertType", BindingFlags.InvokeMethod, null, mCertImpl, new object[] { 7 });
                return mCertImpl.GetType().InvokeMember("GetSource", BindingFlags.GetProperty, null, mCertImpl, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                // 输出异常日志信息
                ShowLog("获取证书序列号返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Same select-then-read pair as GetCertSN, with selector 2.
                mCertImpl.GetType().InvokeMember("SetCertType", BindingFlags.InvokeMethod, null, mCertImpl, new object[] { 2 });
                return mCertImpl.GetType().InvokeMember("GetSource", BindingFlags.GetProperty, null, mCertImpl, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                // 输出异常日志信息
                ShowLog("获取证书用户姓名返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                // Same select-then-read pair, with selector 5.
                mCertImpl.GetType().InvokeMember("SetCertType", BindingFlags.InvokeMethod, null, mCertImpl, new object[] { 5 });
                return mCertImpl.GetType().InvokeMember("GetSource", BindingFlags.GetProperty, null, mCertImpl, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                // 输出异常日志信息
                ShowLog("获取证书有效期内信息返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string subjectType)
        {
            try
            {
                // Same select-then-read pair, with selector 3.
                mCertImpl.GetType().InvokeMember("SetCertType", BindingFlags.InvokeMethod, null, mCertImpl, new object[] { 3 });
                return mCertImpl.GetType().InvokeMember("GetSource", BindingFlags.GetProperty, null, mCertImpl, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                // 输出异常日志信息
                ShowLog("获取证书信息返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Only the first call with an empty cache queries the component, using selector 0.
                // Later calls return the cached text without touching mCertImpl. If the component
                // returns "", the cache stays empty and the next call queries again.
                if (string.IsNullOrEmpty(mCertSource))
                {
                    mCertImpl.GetType().InvokeMember("SetCertType", BindingFlags.InvokeMethod, null, mCertImpl, new object[] { 0 });
                    mCertSource = mCertImpl.GetType().InvokeMember("GetSource", BindingFlags.InvokeMethod, null, mCertImpl, new object[] { }).ToString();
                }

                return mCertSource;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书信息返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string strToSign, short nSignType)
        {
            try
            {
                // The late-bound result is compared as text: a boolean true becomes "True", while
                // false or a null result (Convert.ToString gives "") both fall through to the
                // empty return.
                if (Convert.ToString(
                    mSignDataImpl.GetType().InvokeMember("SetSignData", BindingFlags.InvokeMethod, null, mSignDataImpl, new object[] { strToSign, 1 })
                    ) == "True")
                {
                    // 返回签名后操作的结果
                    return mSignDataImpl.GetType().InvokeMember("GetSignValue", BindingFlags.GetProperty, null, mSignDataImpl, new object[] { }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                // 输出异常日志信息
                ShowLog("签名返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace + "原文：" + strToSign);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string orgdata, string signeddata, string littleCert, short nVerifyType, string bigCert, short isPfx, short isString)
        {
            try
            {
                // Only the first three arguments reach the component, with the constant 1. The
                // result is returned as the text "True" or "False", and an exception also produces
                // "False", so callers can tell an error from a mismatch only through the log.
                if (Convert.ToString(
                    mDataVerifyImpl.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, mDataVerifyImpl, new object[] { orgdata, signeddata, littleCert, 1 })
                    ) == "True")
                {
                    // 返回验签成功
                    return "True";
                }
                else
                {
                    // 返回验签失败
                    return "False";
                }
            }
            catch (Exception ex)
            {
                // 输出异常日志信息
                ShowLog("验签返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace + "原文：" + orgdata + "验签串：" + signeddata + "由谁验签：" + littleCert);

                return "False";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string orgdata, string signeddata, string littleCert)
        {
            try
            {
                // Creating the verifier on demand lets this method work even when CertInit was
                // never called or CAClose has run.
                if (mDataVerifyImpl == null)
                {
                    Type dataVerifyClsType = System.Type.GetTypeFromCLSID(new Guid("D64B13D3-A93F-4508-87DC-DA8D2F303EF4"));
                    mDataVerifyImpl = System.Activator.CreateInstance(dataVerifyClsType);
                }

                // Same call shape as DataVerify. Errors here are written through WriteLog at Error
                // level, and the inputs are left out of the message.
                object verifyObj = mDataVerifyImpl.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, mDataVerifyImpl, new object[] { orgdata, signeddata, littleCert, 1 });

                // 返回验签成功
                if (verifyObj != null && Convert.ToString(verifyObj) == "True")
                {
                    return "True";
                }
                else
                {
                    // 返回验签失败
                    return "False";
                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "验签返回错误：" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return "False";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // SetIsCertImpl is set to 0 only for this read and then set back to 1. An
                // exception between the two sets leaves it at 0 for later calls on mCertImpl. The
                // cache mCertSource is neither read nor filled here.
                mCertImpl.GetType().InvokeMember("SetIsCertImpl", BindingFlags.SetProperty, null, mCertImpl, new object[] { 0 });
                mCertImpl.GetType().InvokeMember("SetCertType", BindingFlags.InvokeMethod, null, mCertImpl, new object[] { 0 });
                string tmpString = mCertImpl.GetType().InvokeMember("GetSource", BindingFlags.InvokeMethod, null, mCertImpl, new object[] { }).ToString();
                mCertImpl.GetType().InvokeMember("SetIsCertImpl", BindingFlags.SetProperty, null, mCertImpl, new object[] { 1 });
                return tmpString;
            }
            catch (Exception ex)
            {
                // 输出异常日志信息
                ShowLog("获取证书加密信息返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);

                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sOriginalString, string sFile)
        {
            // An existing file switches to the key-file path. A missing file, or a null or empty
            // path (File.Exists returns false for these), encrypts with whatever key the component
            // already holds.
            if (File.Exists(sFile))
            {
                // 输出信息
                ShowLog("读取KEY");

                try
                {
                    // 读取文件内容
                    string UserKey = File.ReadAllText(sFile).Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "");
                    // "\r\n" is removed before "\n" so that Windows line endings leave no stray
                    // '\r'. For example, "-----BEGIN PUBLIC KEY-----\r\nAB\r\nCD\r\n-----END
                    // PUBLIC KEY-----" becomes "ABCD".
                    UserKey = UserKey.Replace("\r\n", "");
                    UserKey = UserKey.Replace("\n", "");

                    // 设置用户公钥
                    mCertEncryptService.GetType().InvokeMember("SetUserKey", BindingFlags.SetProperty, null, mCertEncryptService, new object[] { UserKey });

                    // The key is reset to "" only after a successful encryption. If the component
                    // reports failure or throws, the file's key stays set on mCertEncryptService
                    // for the next call.
                    if (Convert.ToString(mCertEncryptService.GetType().InvokeMember("DataEncryptPublicKey", BindingFlags.InvokeMethod, null, mCertEncryptService, new object[] { sOriginalString })) == "True")
                    {
                        var tmpValue = mCertEncryptService.GetType().InvokeMember("GetEncryptValue", BindingFlags.GetProperty, null, mCertEncryptService, new object[] { }).ToString();
                        // 重置为空
                        mCertEncryptService.GetType().InvokeMember("SetUserKey", BindingFlags.SetProperty, null, mCertEncryptService, new object[] { "" });
                        return tmpValue.ToString();
                    }

                    return "";
                }
                catch (Exception e)
                {
                    // 输出异常日志信息
                    ShowLog("签名返回错误:" + e.Message + Environment.NewLine + "堆栈信息:" + e.StackTrace);

                    return "";
                }
            }
            else
            {
                // 输出信息
                ShowLog("读取证书");

                try
                {
                    // Relies on a key already held by the component, for example one left by an
                    // earlier key-file call.
                    if (Convert.ToString(mCertEncryptService.GetType().InvokeMember("DataEncryptPublicKey", BindingFlags.InvokeMethod, null, mCertEncryptService, new object[] { sOriginalString })) == "True")
                    {
                        return mCertEncryptService.GetType().InvokeMember("GetEncryptValue", BindingFlags.GetProperty, null, mCertEncryptService, new object[] { }).ToString().ToString();
                    }

                    return "";
                }
                catch (Exception ex)
                {
                    // 输出异常日志信息
                    ShowLog("签名返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);

                    return "";
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string sOriginalString)
        {
            try
            {
                // The same success test as the other calls: only a result that converts to "True"
                // leads to reading GetDecryptValue; anything else returns "".
                if (Convert.ToString(mCertEncryptService.GetType().InvokeMember("DataDecryptPriveteKey", BindingFlags.InvokeMethod, null, mCertEncryptService, new object[] { sOriginalString })) == "True")
                {
                    return mCertEncryptService.GetType().InvokeMember("GetDecryptValue", BindingFlags.GetProperty, null, mCertEncryptService, new object[] { }).ToString().ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                // 输出异常日志信息
                ShowLog("解密失败失败:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 根据证书类型 输出前台调用的接口
        /// </summary>
        /// <returns>JS字符串</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // A missing setting comes back as null and becomes "", which leaves the script source
            // site-relative ("/Scripts/..."). A set value is prefixed to the path exactly as
            // written.
            string ServerHttpIPPort = ConfigurationManager.AppSettings["ServerHttpIPPort"];

            if (string.IsNullOrEmpty(ServerHttpIPPort))
                ServerHttpIPPort = "";

            StringBuilder sb = new StringBuilder();
            // Emitted inside an HTML comment, so the browser does not load that script.
            sb.AppendLine("<!--<script src=\"/js/jquery-1.9.0.js\" type=\"text/javascript\"></script>-->");
            sb.AppendLine("<script language='JavaScript' type='text/javascript' src='" + ServerHttpIPPort + "/Scripts/ePublic/ePublic35/ePublic351.js'></script>");
            // Everything appended from here to the closing tag is JavaScript that runs in the
            // browser through ActiveX objects, not on the server.
            sb.AppendLine("<script language='JavaScript' type='text/javascript'>");

            //证书列表信息


            sb.AppendLine("    var m_sEpClientDN = \"\";");




            //定义CERT签名方法signData（计算证书的DN）   
            sb.AppendLine("  function getUserDN() {");

            // getUserDN repeats on the client what GetCertConext does on the server: it selects
            // type 0 on an OscaCert.Cert object, with an empty SetPara, and returns GetSource.
            sb.AppendLine("   var m_sUserDN = \"\";");
            sb.AppendLine("   var objCert= new ActiveXObject(\"OscaCert.Cert\");");
            sb.AppendLine("    objCert.SetCertType(0);");
            sb.AppendLine("    objCert.SetPara(\"\");");
            sb.AppendLine("    m_sUserDN = objCert.GetSource();");
            sb.AppendLine("    return m_sUserDN;");
            sb.AppendLine("  }");


            // 获取证书文件
            sb.AppendLine("     function signDataNonServer(nSignType, strToSign,sPath) {");
            sb.AppendLine("       var result= '' ;");

            // signDataNonServer reads the certificate from the file at sPath. If the read fails,
            // m_strB64CertValue stays '' and is still passed on to the signer.
            sb.AppendLine("        var objCert= new ActiveXObject(\"OscaCert.Cert\");");
            sb.AppendLine("             var m_strB64CertValue = '' ;");
            sb.AppendLine("             var readOk = objCert.FileCertRead(sPath, 0);");
            sb.AppendLine("               if(readOk == true){");
            sb.AppendLine("                     m_strB64CertValue = objCert.GetSource();");
            sb.AppendLine("               }");
            sb.AppendLine("      var objSignature = new ActiveXObject(\"EpSignCms.SignData\");");
            sb.AppendLine("       objSignature.SetSourceFile(sPath);");
            // This is the three-argument SetSignData form with the certificate value first. A
            // false result returns "".
            sb.AppendLine("       if(objSignature.SetSignData(m_strB64CertValue,strToSign, 1)){");
            sb.AppendLine(" 		 return objSignature.GetSignValue();");
            sb.AppendLine(" 	 }");
            sb.AppendLine(" 	 return \"\";");
            sb.AppendLine("   }");

            //使用当前账号的CERT签名文件的方法
            sb.AppendLine("     function signData(nSignType, strToSign) {");
            sb.AppendLine("        var objSignature= new ActiveXObject(\"EpSignCms.SignData\");");
            // Same two-argument call shape as the server-side SignData, with the constant 1.
            sb.AppendLine("       if(objSignature.SetSignData(strToSign, 1)){");
            sb.AppendLine(" 		 return objSignature.GetSignValue();");
            sb.AppendLine(" 	 }");

            sb.AppendLine(" 	 return \"\";");
            sb.AppendLine("   }");


            //根据当前账户指定的证书签名方法signData（一个参数的方法）
            sb.AppendLine("     function signData1(strToSign) {");
            sb.AppendLine("       var result= '';");
            sb.AppendLine("       var strB64CertValue = '';");
            // Delegates to signData with the fixed type 2.
            sb.AppendLine("       strB64CertValue = signData(2,strToSign);");
            sb.AppendLine("       return strB64CertValue;");
            sb.AppendLine("   }");




            //签名并返回被签名的结果，然后保存到指定位置
            sb.AppendLine("     function signDataToFile(nSignType, strToSign,sPath) {");
            sb.AppendLine("       var result= '';");

            // The signature comes from the file-based signer, so an unreadable certificate file
            // still leads to an attempted signature.
            sb.AppendLine("       var strB64CertValue = signDataNonServer(nSignType, strToSign,sPath);");

            sb.AppendLine("       var fso = new ActiveXObject(\"Scripting.FileSystemObject\");");
            // The output path is sPath plus ".rnd", so "a.pdf" gives "a.pdf.rnd". The true
            // argument overwrites an existing file, and WriteLine adds a trailing line break after
            // the signature.
            sb.AppendLine("       var file = fso.CreateTextFile(sPath + \".rnd\", true);");
            sb.AppendLine("       file.WriteLine(strB64CertValue);");
            sb.AppendLine("       file.Close();");

            sb.AppendLine("       return strB64CertValue;");
            sb.AppendLine("   }");

            sb.AppendLine("   </script>");

            // The builder is returned unconverted so callers can append to it or render it.
            return sb;
        }
		#endregion

		#region 兼容以前版本写的方法
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Appends six string-table entries in this fixed order, each followed by a newline.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(2853612));
            sb.AppendLine(StringTable.StringTable.GetString2(2853828));
            sb.AppendLine(StringTable.StringTable.GetString2(2854044));
            sb.AppendLine(StringTable.StringTable.GetString2(2854264));
            sb.AppendLine(StringTable.StringTable.GetString2(113762));
            sb.AppendLine(StringTable.StringTable.GetString2(2804438));
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
		{
			// Always returns an empty name.
			return "";
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "证书接口35";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so callers get no script from this method.
            return new StringBuilder();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            object objProvider = null;

            try
            {
                // A new provider is created on every call from a CLSID held in the string table,
                // and it is never stored in a field, so this method does not depend on CertInit. A
                // null result from GetHbDeviceNum makes ToString throw, and the method then
                // returns "".
                objProvider = Activator.CreateInstance(System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2615568))));
                return objProvider.GetType().InvokeMember("GetHbDeviceNum", BindingFlags.InvokeMethod, null, objProvider, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取设备号返回错误:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);

                return "";
            }
            finally
            {
                // Clears only the local reference; the next call creates a fresh provider.
                objProvider = null;
            }
        }

        /// <summary>检测USBKEY是否需要修改口令 </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string KeyPin)
        {
            // Returns 1 for any KeyPin, including null.
            return 1;
        }

        /// <summary>得到证书类型 </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Always returns 0.
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Each call builds a new dictionary with three distinct keys; Add throws on a
            // duplicate key. The href value contains a {0} placeholder that a caller fills through
            // string.Format.
            var dic = new Dictionary<string, string>();
            dic.Add("driver", "com.gtoa.certplugin.GTOAPlugin");
            dic.Add("href", @"https://{0}:10819/");
            dic.Add("classid", @"CLSID:BBC8542E-E148-4466-92A0-E2CC91A6062B");
            return dic;
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CertificateClient12()
        {
            // Construction sets only the ProgID list. The COM component fields stay null until
            // CertInit runs.
            registeredOleObjectNames = new string[] { StringTable.StringTable.GetString2(554286), StringTable.StringTable.GetString2(299186) };
        }
    }
}
