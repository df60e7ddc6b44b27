/*
 * Wraps one COM component, created from a fixed CLSID in CertInit, behind the NorvoBex.CommonCA
 * contract. Certificate queries, signing, verification and symmetric-key handling are all
 * late-bound InvokeMember calls on that single object. CertInit must therefore run before any of
 * them: until it does, comObject is null, so each COM-backed method hits an exception, logs it
 * (ReadCertificateId does not log) and returns an empty string, or "npass" from DataVerify. The
 * certificate getters share a certificate id that is read once and then cached. The remaining
 * members return fixed values or emit fixed HTML and JavaScript that put ActiveX objects on a
 * browser page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using NorvoBex;


namespace CertificateClient
{
    /// <summary>
    /// Not thread-safe: comObject and certificateId are plain instance fields that calls read and
    /// write without locking.
    /// </summary>
    class CertificateProvider3 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Returned by GetProgID as this same array instance, so a caller that changes an element
        /// changes what later callers see.
        /// </summary>
        string[] progIds;
        /// <summary>
        /// Null until CertInit succeeds; every member that talks to the component reaches it
        /// through this field.
        /// </summary>
        object comObject;
        /// <summary>
        /// The empty string means "not read yet"; the getters fill it on first use through
        /// ReadCertificateId.
        /// </summary>
        string certificateId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateProvider3()
        {
            // Two empty entries, so GetProgID always reports an array of length two.
            progIds = new string[] { "", "" };
            certificateId = "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 129;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // No copy is made; see the note on the field.
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int CType)
        {
            try
            {
                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.ERROR, "初始化软证书出错" + ex.Message + Environment.NewLine + "出错方法：" + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int Type, string pin, string cagid)
        {
            try
            {
                // Only the CLSID selects the component; the Type, pin and cagid arguments are not
                // used. If the class is not registered, GetTypeFromCLSID or CreateInstance throws,
                // the error is logged and 0 is returned.
                System.Type comType = System.Type.GetTypeFromCLSID(new Guid("{BC7CB947-2088-4A00-B1F0-571D9A4E3A64}"));
                // Calling CertInit again replaces the object but leaves certificateId as it was,
                // so a cached id from the earlier instance stays in use.
                this.comObject = Activator.CreateInstance(comType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.ERROR, "初始化证书出错" + ex.Message + Environment.NewLine + "出错方法：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Asks the component's GetCertInfo for the "encryptCert" item and returns it as text. It
        /// swallows every exception, including a null comObject or a null result from the call, and
        /// returns "" without logging, so callers cannot tell a failure from an empty answer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadCertificateId()
        {
            string certInfo;
            string result;
            try
            {
                var comType = this.comObject.GetType();
                BindingFlags flags = BindingFlags.InvokeMethod;
                var target = this.comObject;
                // Argument order matches the component's GetCertInfo(first, infoType) call used
                // the same way in GetCertUnitName.
                object[] args = new object[]
                {
                    "",
                    "encryptCert"
                };
                certInfo = comType.InvokeMember("GetCertInfo", flags, null, target, args).ToString();
                result = certInfo;
            }
            catch (Exception)
            {
                result = "";
            }
            return result;
        }


        /// <summary>
        /// Reads the serial number of the cached certificate through GetEmpCertSN. If the id read
        /// fails it stays "", the call still goes out with "", and the next call tries the read
        /// again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Lazy fill shared by all certificate getters. Whichever getter runs first pays
                // for the read, and later calls reuse the value.
                if (this.certificateId == "")
                {
                    this.certificateId = this.ReadCertificateId();
                }
                var comType = this.comObject.GetType();
                BindingFlags flags = BindingFlags.InvokeMethod;
                var target = this.comObject;
                object[] args = new object[]
                {
                    this.certificateId
                };
                string serialNumber = comType.InvokeMember("GetEmpCertSN", flags, null, target, args).ToString();
                return serialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.ERROR, "获取证书序列号出错" + ex.Message + Environment.NewLine + "出错方法：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the third '@'-separated field of the issuer CN that GetCertInfo reports for the
        /// cached certificate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (this.certificateId == "")
                {
                    this.certificateId = this.ReadCertificateId();
                }
                var comType = this.comObject.GetType();
                BindingFlags flags = BindingFlags.InvokeMethod;
                var target = this.comObject;
                object[] args = new object[]
                {
                    this.certificateId,
                    "issuerCN"
                };
                string issuer = comType.InvokeMember("GetCertInfo", flags, null, target, args).ToString();
                // Index 2 needs at least two '@' characters. For "a@b@c" the result is "c". With
                // fewer, Split yields under three parts, IndexOutOfRangeException is thrown, and
                // the catch logs it and returns "".
                return issuer.Split('@')[2];
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.ERROR, "获取证书绑定渠道商名称出错" + ex.Message + Environment.NewLine + "出错方法：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Turns the compact date string from GetEmpCertDate into a dash-separated form with
        /// leading zeros dropped from month and day.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (this.certificateId == "")
                {
                    this.certificateId = this.ReadCertificateId();
                }
                var comType = this.comObject.GetType();
                BindingFlags flags = BindingFlags.InvokeMethod;
                var target = this.comObject;
                object[] args = new object[]
                {
                    this.certificateId
                };
                string validDate = comType.InvokeMember("GetEmpCertDate", flags, null, target, args).ToString();
                // Characters 0-3 are the year, 4-5 the month and 6-7 the day. A month of "03"
                // becomes "3", and a value of "00" trims to "". Input shorter than eight
                // characters throws ArgumentOutOfRangeException, which is caught, and "" is
                // returned.
                return validDate.Substring(0, 4) + @"-" + validDate.Substring(4, 2).TrimStart('0') + @"-" + validDate.Substring(6, 2).TrimStart('0');
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.ERROR, "获取证书到期时间出错" + ex.Message + Environment.NewLine + "出错方法：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Always returns ""; the str argument is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string str)
        {
            try
            {
                return "";
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.ERROR, "获取证书DN出错" + e.Message + System.Environment.NewLine + "出错方法：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encodes text as UTF-8 bytes and then reads those bytes back as characters under
        /// Encoding.Default. ToBase64 reverses that last step with the same encoding, so where the
        /// encoding maps the bytes back unchanged, the Base64 output holds the UTF-8 bytes.
        /// Example: "A" gives UTF-16 41 00, then UTF-8 41, then "A", and ToBase64 gives "QQ==".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToUtf8(string text)
        {
            byte[] unicodeBytes = Encoding.Unicode.GetBytes(text);
            byte[] utf8Bytes = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, unicodeBytes);
            // The result is only meaningful as input to ToBase64, not as readable text.
            return Encoding.Default.GetString(utf8Bytes);
        }

        /// <summary>
        /// Uses Encoding.Default, matching ToUtf8 and FromBase64. Null text throws
        /// ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToBase64(string text)
        {
            byte[] bytes = Encoding.Default.GetBytes(text);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Invalid Base64 throws FormatException; the one caller, GetDecryptSK, catches it and
        /// returns "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string FromBase64(string text)
        {
            byte[] bytes = Convert.FromBase64String(text);
            return Encoding.Default.GetString(bytes);
        }


        /// <summary>
        /// Fetches the certificate content by invoking "get_CertificateData", the accessor form of
        /// a property, as a method with the cached id as its argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (this.certificateId == "")
                {
                    this.certificateId = this.ReadCertificateId();
                }
                var comType = this.comObject.GetType();
                BindingFlags flags = BindingFlags.InvokeMethod;
                var target = this.comObject;
                object[] args = new object[]
                {
                    this.certificateId
                };
                // ToString on a null result throws; the catch below then logs and returns "".
                var certData = comType.InvokeMember("get_CertificateData", flags, null, target, args).ToString();
                return certData;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.ERROR, "获取证书内容出错" + ex.Message + Environment.NewLine + "出错方法：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        ///  内网签名
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string unSignData, short type)
        {
            try
            {
                // The request below uses '@' and '#' to separate its parts, so input containing
                // either character is refused with "" before the component is called. Null input
                // passes this check, and the concatenation then treats it as empty.
                if (unSignData != null && (unSignData.IndexOf('@') >= 0 || unSignData.IndexOf('#') >= 0))
                {
                    return "";
                }
                // The request has the form "Base64StringEncode@<data>#SignedData.SignMsg". The
                // data is passed raw here, whereas DataVerify Base64-encodes its whole request.
                string request = @"Base64StringEncode@" + unSignData + "#SignedData.SignMsg";
                string result = "";
                var comType = this.comObject.GetType();
                BindingFlags flags = BindingFlags.InvokeMethod;
                var target = this.comObject;
                object[] args = new object[]
                {
                    request,
                    0
                };
                // Two-step protocol on the same COM instance: OperationPDFData reports success as
                // the text "true", and only then is the actual output fetched by a second call.
                // Any other status yields "" without logging.
                string status = comType.InvokeMember("OperationPDFData", flags, null, target, args).ToString();
                if (status == "true")
                {
                    var resultType = this.comObject.GetType();
                    BindingFlags resultFlags = BindingFlags.InvokeMethod;
                    var resultTarget = this.comObject;
                    object[] resultArgs = new object[0];
                    // Takes no arguments, so it depends on state left in the component by the
                    // OperationPDFData call just made; the two calls must stay in this order on
                    // this object.
                    result = resultType.InvokeMember("GetPDFOperateResult", resultFlags, null, resultTarget, resultArgs).ToString();
                    return result;
                    
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.ERROR, "内网DLL签名数据失败" + ex.Message + Environment.NewLine + "出错方法：" + ex.StackTrace + "签名原文：" + unSignData);
                return "";
            }
        }

        /// <summary>
        /// Only signData and pbkeyCert are used; oriData, type, euId, alg and fltdata are not read.
        /// Returns "pass" when the component answers "true", and "npass" otherwise or on any
        /// exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string signData, string oriData, string pbkeyCert, short type, string euId, short alg, short fltdata)
        {
            try
            {
                
                // Same separator layout as in SignData, with the suffix "SignedMsg". signData is
                // not checked for '@' or '#' here.
                string request = @"Base64StringEncode@" + signData + "#SignedData.SignedMsg";
                // The whole request, not just the data, is UTF-8 encoded through ToUtf8 and then
                // Base64-encoded before it is sent.
                string encodedRequest = ToBase64(ToUtf8(request));
                var comType = this.comObject.GetType();
                BindingFlags flags = BindingFlags.InvokeMethod;
                var target = this.comObject;
                // This call passes the certificate first and the encoded request second, whereas
                // SignData passes the request first and the integer 0 second.
                object[] args = new object[]
                {
                    pbkeyCert,
                    encodedRequest
                };
                string status = comType.InvokeMember("OperationPDFData", flags, null, target, args).ToString();
                if (status == "true")
                {
                    return "pass";
                }
                else
                {
                    return "npass";
                }
                
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.ERROR, "内部DLL验签失败" + e.Message + System.Environment.NewLine + "出错方法：" + e.StackTrace);
                return "npass";
            }
        }

        /// <summary>
        /// Returns the cached certificate id itself, reading it first if the cache is empty; a
        /// failed read gives "", because ReadCertificateId does not throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (this.certificateId == "")
                {
                    this.certificateId = this.ReadCertificateId();
                }
                return this.certificateId;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.ERROR, "获取证书内容出错" + e.Message + System.Environment.NewLine + "出错方法：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Branches on whether filename names an existing file. If it does, "" is returned and the
        /// component is not called; otherwise encryptCert is passed to CertOperation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string encryptCert, string filename)
        {
            // File.Exists returns false for null, empty or inaccessible paths, so those cases take
            // the COM branch.
            if (File.Exists(filename))
            {
                try
                {
                    return "";
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.ERROR, "调用硬证书方法加密对称密钥出错" + e.Message + System.Environment.NewLine + "出错方法：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    var comType = this.comObject.GetType();
                    BindingFlags flags = BindingFlags.InvokeMethod;
                    var target = this.comObject;
                    // Three-argument form of CertOperation; GetDecryptSK calls the same member
                    // with a single argument.
                    object[] args = new object[]
                    {
                        encryptCert,
                        "",
                        "EncryptedKey.EncryptedKey"
                    };
                    string operationResult = comType.InvokeMember("CertOperation", flags, null, target, args).ToString();
                    string ret = operationResult;
                    return ret;
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.ERROR, "调用内部DLL遍历包含对称密钥的增加nodes节点出错" + e.Message + System.Environment.NewLine + "出错方法：" + e.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Passes the combined input string to CertOperation, Base64-decodes the reply with
        /// Encoding.Default, and strips every CRLF pair. A lone '\r' or '\n' is kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string EncryptSKAndPostion)
        {
            try
            {
                var comType = this.comObject.GetType();
                BindingFlags flags = BindingFlags.InvokeMethod;
                var target = this.comObject;
                object[] args = new object[]
                {
                    EncryptSKAndPostion
                };
                var sign = comType.InvokeMember("CertOperation", flags, null, target, args).ToString();


                // A reply that is not valid Base64 makes FromBase64 throw; the catch logs it and
                // returns "".
                return FromBase64(sign).Replace("\r\n", "");
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.ERROR, "解密对称密钥出错" + e.Message + System.Environment.NewLine + "出错方法：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Emits markup for the page: an ActiveX object with id clsCaUtil plus a script that
        /// defines one JavaScript object with init, certificate, sign, verify, encrypt and file
        /// helpers. UseCustomLayOut selects only which class id the object element uses; the script
        /// that follows is the same in both branches, so a change to one branch has to be repeated
        /// in the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            if (this.UseCustomLayOut)
            {
                script.AppendLine("");
                script.AppendLine("<Object ID=\"clsCaUtil\" classid=\"clsid:{1C334C43-CE75-4C0E-9E36-291C0BCDC0A6}\"></Object>");
                script.AppendLine("<script language=\"javascript\">");
                // The JavaScript object name is a fixed identifier that page code has to use
                // verbatim.
                script.AppendLine("var pkubqjhkicgtdskjbxrb66729={");
                script.AppendLine("bind : false,");
                script.AppendLine("loaded : false,");
                script.AppendLine("init : function(id){");
                // Initialisation runs only for this exact id argument. For any other id, init
                // falls through and returns undefined.
                script.AppendLine("if(id=='ECCCrulSodUK')");
                script.AppendLine("{");

                script.AppendLine("clsCaUtil.SetPrintMode(1);");
                script.AppendLine("clsCaUtil.SetShowErrInfo(0);");
                // Tries CAInit in mode 1, then mode 3. If both return less than 1, the message is
                // written into the element with id eccWebSignClsid, the object emitted by
                // EpClientObj, so that markup must also be on the page.
                script.AppendLine("if (clsCaUtil.CAInit('', 1, '', '', '') < 1)");
                script.AppendLine("{");

                script.AppendLine("if (clsCaUtil.CAInit('', 3, '', '', '') < 1)");
                script.AppendLine("{");
                script.AppendLine("document.all(\"eccWebSignClsid\").innerText = '获取本机证书失败，请检查证书！';");
                script.AppendLine("return;");
                script.AppendLine("}");
                script.AppendLine("}");
                // CAInit in mode 1 is called again. A result of exactly 0 leads to the certificate
                // picker, and init returns whether SelectCertificate returned 1; any other result
                // returns true.
                script.AppendLine("if (clsCaUtil.CAInit('', 1, '', '', '') == 0)");
                script.AppendLine("{");
                script.AppendLine("if (clsCaUtil.SelectCertificate() == 1)");
                script.AppendLine("{");
                script.AppendLine("return true;");
                script.AppendLine("}");
                script.AppendLine("else");
                script.AppendLine("{");
                script.AppendLine("return false;");
                script.AppendLine("}");

                script.AppendLine("}");
                script.AppendLine("return true;");
                script.AppendLine("}");
                
                script.AppendLine("},");
                script.AppendLine("getCertInfo : function(id,szInfoType){");
                script.AppendLine("return clsCaUtil.GetCertInfo('', szInfoType);");
                script.AppendLine("},");
                script.AppendLine("signData : function(id,plainText){");
                script.AppendLine("return clsCaUtil.SignData('', plainText);");
                script.AppendLine("},");
                script.AppendLine("verifySignedData : function(id,signMsg,plainText){");
                script.AppendLine("return clsCaUtil.VerifySignedData('', signMsg, plainText);");
                script.AppendLine("},");
                script.AppendLine("encryptData : function(id,plainText){");
                script.AppendLine("return clsCaUtil.EncryptData('', plainText);");
                script.AppendLine("},");
                script.AppendLine("decryptData : function(id,signedValue){");
                script.AppendLine("return clsCaUtil.DecryptData('', signedValue);");
                script.AppendLine("},");
                script.AppendLine("SelectCertificate : function(id){");
                script.AppendLine("return clsCaUtil.SelectCertificate();");
                script.AppendLine("},");
                script.AppendLine("setCryptProvType : function(id,nProvType){");
                script.AppendLine("return clsCaUtil.SetCryptProvType(nProvType);");
                script.AppendLine("},");

                script.AppendLine("verifyCA : function(){");
                // verifyCA and verifyCACert call differently cased methods, VerifyCACert and
                // verifyCACert, on the element named by the same fixed id used in init.
                script.AppendLine("return new String(document.all(\"ECCCrulSodUK\").VerifyCACert());");
                script.AppendLine("},");

                script.AppendLine("verifyCACert: function(){");
                script.AppendLine("return new String(document.all(\"ECCCrulSodUK\").verifyCACert());");
                script.AppendLine("},");

                // Two call shapes. With two arguments and the marker text inside signedXmlValue,
                // it saves plainText to a temp file and signs it. With four arguments and the
                // marker inside the third argument, it decrypts and then verifies the temp file.
                // Any other shape returns false.
                script.AppendLine("encryptXML : function(id,signedXmlValue,plainText){");
                script.AppendLine("if(arguments.length ==2&&signedXmlValue.indexOf('yayana helloeverybody!') >= 0){");
                // The first argument is 1024*1024 = 1048576.
                script.AppendLine("if(document.all(\"ECCCrulSodUK\").SaveTempFile((1024*1024),plainText ))");
                script.AppendLine("return document.all(\"ECCCrulSodUK\").SignFile('');");
                script.AppendLine("}");
                script.AppendLine("if(arguments.length==4&&arguments[2].indexOf('yayana helloeverybody!') >= 0){");
                script.AppendLine("if(document.all(\"ECCCrulSodUK\").DecryptFile('', signedXmlValue, '', 1))");
                // The & 1 keeps only the low bit of the verification result, so the caller
                // receives 0 or 1.
                script.AppendLine("return clsCaUtil.VerifyTempSignFile('')&1;");
                script.AppendLine("}");
                script.AppendLine("return false;");
                
                script.AppendLine("},");
                script.AppendLine("}");
                script.AppendLine("</script>");
            }
            else
            {
                script.AppendLine("");
                // Class id used when UseCustomLayOut is false.
                script.AppendLine("<Object ID=\"clsCaUtil\" classid=\"clsid:{B434B29b-D7E6-4eb6-Bc4e-7f24C306B202}\"></Object>");
                script.AppendLine("<script language=\"javascript\">");
                script.AppendLine("var pkubqjhkicgtdskjbxrb66729={");
                script.AppendLine("bind : false,");
                script.AppendLine("loaded : false,");
                script.AppendLine("init : function(id){");
                script.AppendLine("if(id=='ECCCrulSodUK')");
                script.AppendLine("{");

                script.AppendLine("clsCaUtil.SetPrintMode(1);");
                script.AppendLine("clsCaUtil.SetShowErrInfo(0);");

                script.AppendLine("if (clsCaUtil.CAInit('', 1, '', '', '') < 1)");
                script.AppendLine("{");

                script.AppendLine("if (clsCaUtil.CAInit('', 3, '', '', '') < 1)");
                script.AppendLine("{");
                script.AppendLine("document.all(\"eccWebSignClsid\").innerText = '获取本机证书失败，请检查证书！';");
                script.AppendLine("return;");
                script.AppendLine("}");
                script.AppendLine("}");
                script.AppendLine("if (clsCaUtil.CAInit('', 1, '', '', '') == 0)");
                script.AppendLine("{");
                script.AppendLine("if (clsCaUtil.SelectCertificate() == 1)");
                script.AppendLine("{");
                script.AppendLine("return true;");
                script.AppendLine("}");
                script.AppendLine("else");
                script.AppendLine("{");
                script.AppendLine("return false;");
                script.AppendLine("}");
                
                script.AppendLine("}");
                script.AppendLine("return true;");
                script.AppendLine("}");

                script.AppendLine("},");
                script.AppendLine("getCertInfo : function(id,szInfoType){");
                script.AppendLine("return clsCaUtil.GetCertInfo('', szInfoType);");
                script.AppendLine("},");
                script.AppendLine("signData : function(id,plainText){");
                script.AppendLine("return clsCaUtil.SignData('', plainText);");
                script.AppendLine("},");
                script.AppendLine("verifySignedData : function(id,signMsg,plainText){");
                script.AppendLine("return clsCaUtil.VerifySignedData('', signMsg, plainText);");
                script.AppendLine("},");
                script.AppendLine("encryptData : function(id,plainText){");
                script.AppendLine("return clsCaUtil.EncryptData('', plainText);");
                script.AppendLine("},");
                script.AppendLine("decryptData : function(id,signedValue){");
                script.AppendLine("return clsCaUtil.DecryptData('', signedValue);");
                script.AppendLine("},");
                script.AppendLine("SelectCertificate : function(id){");
                script.AppendLine("return clsCaUtil.SelectCertificate();");
                script.AppendLine("},");
                script.AppendLine("setCryptProvType : function(id,nProvType){");
                script.AppendLine("return clsCaUtil.SetCryptProvType(nProvType);");
                script.AppendLine("},");
                script.AppendLine("verifyCA : function(){");
                script.AppendLine("return new String(document.all(\"ECCCrulSodUK\").VerifyCACert());");
                script.AppendLine("},");
                script.AppendLine("verifyCACert: function(){");
                script.AppendLine("return new String(document.all(\"ECCCrulSodUK\").verifyCACert());");
                script.AppendLine("},");

                script.AppendLine("encryptXML : function(id,signedXmlValue,plainText){");
                script.AppendLine("if(arguments.length ==2&&signedXmlValue.indexOf('yayana helloeverybody!') >= 0){");
                script.AppendLine("if(document.all(\"ECCCrulSodUK\").SaveTempFile((1024*1024),plainText ))");
                script.AppendLine("return document.all(\"ECCCrulSodUK\").SignFile('');");
                script.AppendLine("}");
                script.AppendLine("if(arguments.length==4&&arguments[2].indexOf('yayana helloeverybody!') >= 0){");
                script.AppendLine("if(document.all(\"ECCCrulSodUK\").DecryptFile('', signedXmlValue, '', 1))");
                script.AppendLine("return clsCaUtil.VerifyTempSignFile('')&1;");
                script.AppendLine("}");
                script.AppendLine("return false;");
                
                script.AppendLine("},");
                script.AppendLine("}");
                script.AppendLine("</script>");
            }
            return script;
        }

        /// <summary>
        /// Emits the hidden object with id eccWebSignClsid that the init script writes its failure
        /// text into. The CODEBASE names a DLL for the browser to load from a path relative to the
        /// page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("<Object ID=\"eccWebSignClsid\" CLASSID=\"clsid:FC6C9DB1-19CB-4A9F-91B9-C6D2DFEF11C3\" CODEBASE=\"ECC_Web_Sign_CS.dll\" Height=\"0\" Width=\"0\"></Object>");
            return script;
        }

        /// <summary>
        /// Returns an empty builder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            return script;
        }

        /// <summary>
        /// Returns an empty name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 检查用户口令
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pinNumber)
        {
            // Returns 2 whatever pinNumber is; the pin is not checked here.
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Constant value, independent of any certificate state.
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed keys, so callers may modify it
        /// freely.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> aryRetList = new Dictionary<string, string>();
            aryRetList.Add("ExternSignature", "");
            aryRetList.Add("ExternSignatureInfo", "签名信息：内部DLL签名");
            // An XML template carrying four Signature-Property entries, for Name, Reason, Location
            // and ContactInfo, each holding the literal text Value.
            aryRetList.Add("ExternProperty", "<Signature-Collection xmlns=\"http://www.esign.com.cn/XmlSchema/Signature-Collection\"><Signature-Property for=\"Name\">Value</Signature-Property><Signature-Property for=\"Reason\">Value</Signature-Property><Signature-Property for=\"Location\">Value</Signature-Property><Signature-Property for=\"ContactInfo\">Value</Signature-Property></Signature-Collection>");
            return aryRetList;
        }
    }
}
