/*
 * Adapts a COM certificate control to the NorvoBex.CommonCA contract, both on the server through
 * late-bound reflection and in the browser by emitting HTML and JavaScript for the same control.
 * CertInit must run first. It creates the control from its CLSID and stores it in caControl, and
 * the certificate, signing, verification and cryptography methods all call through it with
 * InvokeMember. The certificate number is read lazily into certId by the first method that needs
 * it and reused afterwards. Most public methods catch failures, log them through WriteLog and
 * return an empty string, "0" or 0 instead of throwing. EpClientObj emits the OBJECT tag whose ID,
 * TrustAutoNetActive, the script from EpClientJS looks up.
 */
namespace CaClient
{
    /// <summary>
    /// 山东易通
    /// </summary>
    class ComCaClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later calls see. The constructor fills it with two empty strings.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Late-bound COM control, null until CertInit succeeds. A method that invokes through it
        /// before then gets a NullReferenceException inside its try block and returns its failure
        /// value.
        /// </summary>
        private object caControl;
        /// <summary>
        /// Cached certificate number from ReadCertSn. An empty string means it has not been read
        /// yet, so a failed read, which also yields "", is retried on the next call.
        /// </summary>
        private string certId;

        public ComCaClient()
        {
            progIds = new string[] { "", "" };
            certId = "";
        }

        public override int CAType()
        {
            return 129;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        public override int CAInit(int flag)
        {
            try
            {
                // Nothing in this block can throw, so initialisation always reports 1. The control
                // itself is created later, in CertInit.
                return 1;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|CAInit Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Leaves caControl and certId as they are; nothing is released or reset here.
        /// </summary>
        public override void CAClose()
        {
        }

        public override int CertInit(int flag, string certName, string password)
        {
            try
            {
                // Resolves the COM class for this CLSID, the same one named in the OBJECT tag from
                // EpClientObj. If the class is not registered, CreateInstance throws and the catch
                // returns 0.
                System.Type controlType = System.Type.GetTypeFromCLSID(new System.Guid("A38AB03C-3362-42A5-A4B7-45BC145085E9"));
                // Each call replaces the previous instance but does not clear certId, so a number
                // cached from an earlier control keeps being used.
                caControl = System.Activator.CreateInstance(controlType);
                return 1;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|CertInit Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                return 0;
            }
        }

        public string ReadCertSn()
        {
            try
            {
                // Asks the control for the certificate number, passing a fixed string literal and
                // an empty string. Any exception, including a null caControl, is swallowed without
                // logging and gives "", which callers treat as not yet read.
                return caControl.GetType().InvokeMember("GetCertNumsByJsStr", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[]
				{
					"ç­¾å??è????????ç??",
					""
				}).ToString();
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // GetCertUnitName, GetCertValidDate, GetCertConext and GetCertEncrypt share this
                // lazy load, so whichever runs first fills certId for the rest.
                if (certId == "")
                {
                    certId = ReadCertSn();
                }
                // Calls GetCertInfo with only the certificate number and returns the control's
                // reply as text, unchanged.
                return caControl.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[]
				{
					certId
				}).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|GetCertSN Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (certId == "")
                {
                    certId = ReadCertSn();
                }
                return caControl.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[]
				{
					certId,
					"2.5.4.3"
				}).ToString().Split(new char[]
				{
					'@'
				})[2];
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|GetCertUnitName Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (certId == "")
                {
                    certId = ReadCertSn();
                }
                // The reply is expected to begin with eight digits in year, month, day order.
                string validDate = caControl.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[]
				{
					certId
				}).ToString();
                // Builds year-month-day from the first eight characters and strips leading zeros
                // from month and day, so a reply starting "12340305" gives "1234-3-5". A reply
                // shorter than eight characters makes Substring throw, which is logged and gives
                // "". A field of "00" becomes empty.
                validDate = validDate.Substring(0, 4) + "-" + validDate.Substring(4, 2).TrimStart(new char[]
                {
                    '0'
                }) + "-" + validDate.Substring(6, 2).TrimStart(new char[]
                {
                    '0'
                });
                return validDate;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|GetCertValidDate Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string certName)
        {
            try
            {
                return "";
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|GetCertDN Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                return "";
            }
        }

        public static string ToUtf8(string text)
        {
            // Takes the UTF-8 bytes of text and decodes them with Encoding.Default rather than
            // UTF-8. DataVerify passes the result straight to ToBase64, which turns the characters
            // back into bytes with the same Default encoding.
            byte[] unicodeBytes = System.Text.Encoding.Unicode.GetBytes(text);
            byte[] utf8Bytes = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.UTF8, unicodeBytes);
            return System.Text.Encoding.Default.GetString(utf8Bytes);
        }

        public string ToBase64(string text)
        {
            // Base64 of the text's bytes under Encoding.Default; FromBase64 reverses it with the
            // same encoding.
            return System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(text));
        }

        public string FromBase64(string text)
        {
            // Throws FormatException for input that is not valid Base64; GetDecryptSK's own catch
            // handles that case.
            var bytes = System.Convert.FromBase64String(text);
            return System.Text.Encoding.Default.GetString(bytes);
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public override string GetCertConext()
        {
            try
            {
                if (certId == "")
                {
                    certId = ReadCertSn();
                }
                // Returns the control's Base64 reply for the cached certificate number unchanged;
                // a null caControl or empty number ends in the catch or in whatever the control
                // returns.
                return caControl.GetType().InvokeMember("GetAllCertInfoByBase64", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[]
				{
					certId
				}).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|GetCertConext Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                return "";
            }
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public override string SignData(string data, short signType)
        {
            try
            {
                // DataVerify and the browser-side EpClient_CreatePKCS7 add the same <InData>
                // wrapper, so signatures made here and in the page cover identical text.
                string inData = "<InData>" + data + "</InData>";
                string result = "";
                // The control returns "0" on success, and the signature is then fetched with a
                // separate XMLSignText call. Both calls must stay in this order on the same
                // instance, because the second reads state left by the first.
                string signCode = caControl.GetType().InvokeMember("SignData", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[]
				{
					inData,
					0
				}).ToString();
                if ("0" == signCode)
                {
                    result = caControl.GetType().InvokeMember("XMLSignText", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[0]).ToString();
                    return result;
                }
                // Any code other than "0" returns the empty string, the same value an exception
                // produces.
                return result;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|SignData Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace + System.Environment.NewLine + "|IN|" + data);
                return "";
            }
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public override string DataVerify(string data, string inData, string signValue, short signType, string certInfo, short hashType, short verifyType)
        {
            try
            {
                // Wraps the data exactly as SignData does, converts it to UTF-8 and Base64-encodes
                // it before the control checks it against signValue.
                string wrapped = "<InData>" + data + "</InData>";
                string encoded = ToBase64(ToUtf8(wrapped));
                if (caControl.GetType().InvokeMember("ValidateSignature", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[]
				{
					signValue,
					encoded
				}).ToString() == "0")
                {
                    // Success is reported as the string "true" and failure as "0", so callers must
                    // test for "true" rather than for a non-zero value.
                    return "true";
                }
                return "0";
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|DataVerify Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace + System.Environment.NewLine + "|IN|" + data + System.Environment.NewLine + "|InData|" + inData + System.Environment.NewLine + "|SignValue|" + signValue);
                return "0";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                if (certId == "")
                {
                    certId = ReadCertSn();
                }
                // The value handed out here is the cached certificate number itself, or "" when it
                // could not be read.
                return certId;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|GetCertEncrypt Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string data, string certPath)
        {
            string result;
            // Encryption through the control only happens when certPath does not name an existing
            // file.
            if (System.IO.File.Exists(certPath))
            {
                try
                {
                    result = "";
                }
                catch (System.Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "|GetEncryptSK Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("jiami4");
                    // Encrypt receives the data, an empty string and the string "0". The reply is
                    // returned unchanged, and any exception, including a null caControl, yields
                    // "".
                    result = caControl.GetType().InvokeMember("Encrypt", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[]
					{
						data,
						"",
						"0"
					}).ToString();
                }
                catch (System.Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "|GetEncryptSK jiami4 Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public override string GetDecryptSK(string data)
        {
            try
            {
                // Decrypt returns Base64, which FromBase64 decodes with Encoding.Default. A
                // malformed reply throws inside this try and is logged.
                string decryptedBase64 = caControl.GetType().InvokeMember("Decrypt", System.Reflection.BindingFlags.InvokeMethod, null, caControl, new object[]
				{
					data
				}).ToString();
                // Only this exact header line ending in CRLF is removed; everything after it,
                // including any footer line, is kept.
                return FromBase64(decryptedBase64).Replace("-----BEGIN RANDOM-----\r\n", "");
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "|GetDecryptSK Error|" + ex.Message + System.Environment.NewLine + "|StackTrace|" + ex.StackTrace);
                return "";
            }
        }

        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder js = new System.Text.StringBuilder();
            // UseCustomLayOut picks between two script sets that define the same function names.
            // The custom set fetches the control with document.getElementById and first checks
            // that its innerHTML is non-empty; the other set uses the global TrustAutoNetActive
            // object directly.
            if (UseCustomLayOut)
            {
                // Adds the same <InData> wrapper as SignData, hands the text to the control
                // through EncryData and returns SignValue. A Sign() result of 0 shows an alert and
                // returns false.
                js.AppendLine("function EpClient_CreatePKCS7(Alvorio_plain) {");
                js.AppendLine("    Alvorio_plain=\"<InData>\"+Alvorio_plain+\"</InData>\";");
                js.AppendLine("    EpClient_obj =document.getElementById(\"TrustAutoNetActive\");");
                js.AppendLine("	myya=EpClient_obj.innerHTML ;");
                js.AppendLine("    if (myya == \"\") {");
                js.AppendLine("        alert(\"请确认控件已加载!\");");
                js.AppendLine("        return false;");
                js.AppendLine("    }");
                js.AppendLine("    EpClient_obj.EncryData = Alvorio_plain ;");
                js.AppendLine("    ret=EpClient_obj.Sign();");
                js.AppendLine("    if (ret==0)");
                js.AppendLine("    {");
                js.AppendLine("        alert(\"获取签字失败!\");");
                js.AppendLine("        return false;");
                js.AppendLine("    }");
                js.AppendLine("    return EpClient_obj.SignValue;");
                js.AppendLine("}");

                // Differs from EpClient_CreatePKCS7 only on failure. Instead of alerting, it
                // returns the JSON text {"ret":0}, so the caller must tell that string apart from
                // a signature.
                js.AppendLine("function EpClient_CreatePKCS7_5(Alvorio_plain) {");
                js.AppendLine("    Alvorio_plain=\"<InData>\"+Alvorio_plain+\"</InData>\";");
                js.AppendLine("    EpClient_obj =document.getElementById(\"TrustAutoNetActive\");");
                js.AppendLine("	myya=EpClient_obj.innerHTML ;");
                js.AppendLine("    if (myya == \"\") {");
                js.AppendLine("        alert(\"请确认控件已加载!\");");
                js.AppendLine("        return false;");
                js.AppendLine("    }");
                js.AppendLine("    EpClient_obj.EncryData = Alvorio_plain ;");
                js.AppendLine("    ret=EpClient_obj.Sign();");
                js.AppendLine("    if (ret==0)");
                js.AppendLine("    {");
                js.AppendLine("        return \"{\\\"ret\\\":0}\";");
                js.AppendLine("    }");
                js.AppendLine("    return EpClient_obj.SignValue;");
                js.AppendLine("}");

                // The pkcs1 argument is overwritten with the wrapped inData, Base64-encoded by
                // encodeBase64URI, before the control verifies it against longinfo.
                js.AppendLine("function EpClient_Verify(inData,pkcs1,longinfo,hashalg) {");

                js.AppendLine("    pkcs1=\"<InData>\"+inData+\"</InData>\";");
                js.AppendLine("    pkcs1 = encodeBase64URI(pkcs1);");
                js.AppendLine("    var EpClient_obj;");
                js.AppendLine("    EpClient_obj =document.getElementById(\"TrustAutoNetActive\");");
                js.AppendLine("	myya=EpClient_obj.innerHTML ;");
                js.AppendLine("    if (myya == \"\") {");
                js.AppendLine("        alert(\"请确认控件已加载!\");");
                js.AppendLine("        return false;");
                js.AppendLine("    }");
                // In the custom layout a return value of 1 means verified. EpClient_certsn is then
                // called, which this branch defines after EpClient_Verify.
                js.AppendLine("    var ret = EpClient_obj.VerifyBySignThumb(pkcs1,longinfo);");
                js.AppendLine("    if (ret == 1) { ret=EpClient_certsn(); return ret;  }");
                js.AppendLine("    return false;");
                js.AppendLine("}");

                js.AppendLine("function EpClient_certsn() {");
                js.AppendLine("    ret = document.getElementById(\"TrustAutoNetActive\").TBCertSignSN;");
                js.AppendLine("    return ret;");
                js.AppendLine("}");

                // Has the same body as EpClient_Verify in this set.
                js.AppendLine("function EpClient_Verify_abs(inData,pkcs1,longinfo,hashalg) {");

                js.AppendLine("    pkcs1=\"<InData>\"+inData+\"</InData>\";");
                js.AppendLine("    pkcs1 = encodeBase64URI(pkcs1);");
                js.AppendLine("    var EpClient_obj;");
                js.AppendLine("    EpClient_obj =document.getElementById(\"TrustAutoNetActive\");");
                js.AppendLine("	myya=EpClient_obj.innerHTML ;");
                js.AppendLine("    if (myya == \"\") {");
                js.AppendLine("        alert(\"请确认控件已加载!\");");
                js.AppendLine("        return false;");
                js.AppendLine("    }");
                js.AppendLine("    var ret = EpClient_obj.VerifyBySignThumb(pkcs1,longinfo);");
                js.AppendLine("    if (ret == 1) { ret=EpClient_certsn(); return ret;  }");
                js.AppendLine("    return false;");
                js.AppendLine("}");

                // Checks Alvorio_CertList before the control, then calls GetCertInfo with an empty
                // certificate id and attribute 2.5.4.41. It returns the control's CertInfo
                // property rather than the call's result.
                js.AppendLine("function GetCertDN() { ");
                js.AppendLine("    var Temp = '';");
                js.AppendLine("    var count=0; ");
                js.AppendLine("    if (Alvorio_CertList.length==0) { ");
                js.AppendLine("        alert(\"请插入数字证书\");");
                js.AppendLine("        return Temp; ");
                js.AppendLine("    }; ");
                js.AppendLine("    var EpClient_obj;");
                js.AppendLine("	EpClient_obj =document.getElementById(\"TrustAutoNetActive\");");
                js.AppendLine("	myya=EpClient_obj.innerHTML ;");
                js.AppendLine("    if (myya == \"\") {");
                js.AppendLine("        alert(\"请确认控件已加载!\");");
                js.AppendLine("        return false;");
                js.AppendLine("    }");
                js.AppendLine("    EpClient_obj.GetCertInfo('', '2.5.4.41');");
                js.AppendLine("    return EpClient_obj.CertInfo ; ");
                js.AppendLine("} ");
            }
            else
            {
                // In the non-custom set the KD_EpCertList element's length is checked before
                // signing; an empty list shows an alert and returns false.
                js.AppendLine("function EpClient_CreatePKCS7(Alvorio_plain) {");
                js.AppendLine("    CertList=document.getElementById(\"KD_EpCertList\") ;");
                js.AppendLine("    if (CertList.length==0) { ");
                js.AppendLine("        alert(\"请插入数字证书\");");
                js.AppendLine("        return false;");
                js.AppendLine("    }");
                js.AppendLine("    Alvorio_plain=\"<InData>\"+Alvorio_plain+\"</InData>\";");
                js.AppendLine("	TrustAutoNetActive.EncryData = Alvorio_plain ;");
                js.AppendLine("    ret=TrustAutoNetActive.Sign();");
                js.AppendLine("    if (ret==0)");
                js.AppendLine("    {");
                js.AppendLine("        alert(\"获取签字失败!\");");
                js.AppendLine("        return false;");
                js.AppendLine("    }");
                js.AppendLine("    return TrustAutoNetActive.SignValue;");
                js.AppendLine("}");

                // Unlike EpClient_CreatePKCS7 in this set, the list length is not checked before
                // signing. On failure it returns {"ret":0}, as in the custom set.
                js.AppendLine("function EpClient_CreatePKCS7_5(Alvorio_plain) {");
                js.AppendLine("    CertList=document.getElementById(\"KD_EpCertList\") ;");
                js.AppendLine("    Alvorio_plain=\"<InData>\"+Alvorio_plain+\"</InData>\";");
                js.AppendLine("	TrustAutoNetActive.EncryData = Alvorio_plain ;");
                js.AppendLine("    ret=TrustAutoNetActive.Sign();");
                js.AppendLine("    if (ret==0)");
                js.AppendLine("    {");
                js.AppendLine("        return \"{\\\"ret\\\":0}\";");
                js.AppendLine("    }");
                js.AppendLine("    return TrustAutoNetActive.SignValue;");
                js.AppendLine("}");

                // Sets EncryData to the wrapped, Base64-encoded inData and calls Verify(longinfo)
                // instead of VerifyBySignThumb. A result of 1 returns the signer's serial from
                // EpClient_certsn, and anything else returns 0, where the custom set returns
                // false.
                js.AppendLine("function EpClient_Verify(inData,pkcs1,longinfo,hashalg) {");
                js.AppendLine("  CertList=document.getElementById(\"KD_EpCertList\") ;");
                js.AppendLine("    pkcs1=\"<InData>\"+inData+\"</InData>\";");
                js.AppendLine("    pkcs1 = encodeBase64URI(pkcs1);");
                js.AppendLine("	TrustAutoNetActive.EncryData = pkcs1;");
                js.AppendLine("    var ret = TrustAutoNetActive.Verify(longinfo);");
                js.AppendLine("    if (ret == 1) { ret=EpClient_certsn(); return ret;  }");
                js.AppendLine("    return 0;");
                js.AppendLine("}");
                js.AppendLine("function EpClient_certsn() {");
                js.AppendLine("    ret = TrustAutoNetActive.TBCertSignSN;");
                js.AppendLine("    return ret;");
                js.AppendLine("}");

                //摘要签名验签
                js.AppendLine("function EpClient_Verify_abs(inData,pkcs1,longinfo,hashalg) {");
                js.AppendLine("  CertList=document.getElementById(\"KD_EpCertList\") ;");
                js.AppendLine("    pkcs1=\"<InData>\"+inData+\"</InData>\";");
                js.AppendLine("    pkcs1 = encodeBase64URI(pkcs1);");
                js.AppendLine("	TrustAutoNetActive.EncryData = pkcs1;");
                js.AppendLine("    var ret = TrustAutoNetActive.Verify(longinfo);");
                js.AppendLine("    if (ret == 1) { ret=EpClient_certsn(); return ret;  }");
                js.AppendLine("    return 0;");
                js.AppendLine("}");

                // Same as the custom GetCertDN, but it reads the global TrustAutoNetActive without
                // the innerHTML check.
                js.AppendLine("function GetCertDN() { ");
                js.AppendLine("    var Temp = '';");
                js.AppendLine("    var count=0; ");
                js.AppendLine("    if (Alvorio_CertList.length==0) { ");
                js.AppendLine("        alert(\"请插入数字证书\");");
                js.AppendLine("        return Temp; ");
                js.AppendLine("    }; ");
                js.AppendLine("    var EpClient_obj;");
                js.AppendLine("	TrustAutoNetActive.GetCertInfo('', '2.5.4.41');");
                js.AppendLine("    return TrustAutoNetActive.CertInfo ; ");
                js.AppendLine("} ");

            }

            return js;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder js = new System.Text.StringBuilder();

            // Zero-size OBJECT whose ID the scripts from EpClientJS look up and whose CLSID
            // matches the class CertInit creates on the server.
            js.AppendLine("<OBJECT ID=\"TrustAutoNetActive\" WIDTH=\"0\" HEIGHT=\"0\" CODEBASE=\"/upload/cdtotp_temp/DLL/AxZJCASPW.CAB#version=3,0,1,4\" CLASSID=\"CLSID:A38AB03C-3362-42A5-A4B7-45BC145085E9\"></OBJECT>");

            return js;
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // No extra script is produced for this client; the returned builder stays empty.
            System.Text.StringBuilder js = new System.Text.StringBuilder();


            return js;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override int CheckUserPin(string pin)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            System.Collections.Generic.Dictionary<string, string> signInfo = new System.Collections.Generic.Dictionary<string, string>();
            signInfo.Add("zszh", "2.5.4.3");
            signInfo.Add("firm", "2.5.4.41");
            signInfo.Add("validtime", "2.5.4.15");
            return signInfo;
        }
    }
}
