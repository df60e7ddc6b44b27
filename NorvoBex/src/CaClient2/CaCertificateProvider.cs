/*
 * Connects the host CA framework to a hardware key through the certreqLib types. It lazily loads
 * and caches the key's signing and encryption certificates, reads their fields, signs and verifies
 * PKCS#7 data, and seals or opens envelopes around a key string. The two certificate caches are
 * the shared state: CertInit or an Ensure method must fill them before the getters that read
 * signCert or encryptCert directly, or those getters hit null and return the empty string.
 * Verification treats the original text as base64 of its UTF-8 bytes, and envelope opening
 * reverses the same encoding. It also emits browser script that writes a device identifier into a
 * hidden #idDevice input.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using NorvoBex;

#pragma warning disable 1591

namespace CaClient2
{
    /// <summary>
    /// Most members catch their own exceptions, log the message and stack trace, and return a
    /// default such as 0 or the empty string. GetDeviceNum is the exception: it logs and then
    /// rethrows.
    /// </summary>
    internal class CaCertificateProvider : NorvoBex.CommonCA
    {
        private object sdkObject;

        /// <summary>
        /// Holds the last PIN that CheckUserPin accepted. A rejected PIN resets it.
        /// </summary>
        private string pin = "";

        private string secondPin = "";

        /// <summary>
        /// GetProgID hands out this array itself, so a caller that changes its entries also changes
        /// what later calls return.
        /// </summary>
        private string[] progIds = new string[]
        {
            "",
            ""
        };

        /// <summary>
        /// The first signing certificate found on the key. It is null until EnsureSignCertificate
        /// runs, and becomes null again after CAClose.
        /// </summary>
        private certreqLib.ICertificateX signCert;

        /// <summary>
        /// The first encryption certificate found on the key. It is null until
        /// EnsureEncryptCertificate runs, and becomes null again after CAClose.
        /// </summary>
        private certreqLib.ICertificateX encryptCert;

        /// <summary>
        /// Collections that produced the cached certificates. Each is replaced only when its
        /// certificate is reloaded.
        /// </summary>
        private certreqLib.ICertificateCollectionX signCerts;

        private certreqLib.ICertificateCollectionX encryptCerts;

        /// <summary>
        /// Rebuilt on every DataVerify or DataVerifyOnServer call, so it only holds the signature
        /// checked last.
        /// </summary>
        private certreqLib.IPKCS7SigX pkcs7;

        /// <summary>
        /// Recreated by each GetEncryptSK call to base64-encode the key string before sealing.
        /// </summary>
        private certreqLib.Base64XClass base64;

        public override int CAType()
        {
            return 362;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        public override int CAInit(int provider)
        {
            try
            {
                // Returns 1 without touching the key. Certificates are loaded later, on demand.
                return 1;
            }
            catch (Exception ex)
            {

                WriteLog(NorvoBex.CABase.LogLevel.Error, "******CAInit" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
            }
            return 0;
        }

        public override void CAClose()
        {
            // With the cached certificates dropped, the next Ensure call reloads them from the
            // key. The collections and the last PKCS#7 object are kept.
            signCert = null;
            encryptCert = null;
            base64 = null;
        }

        public void EnsureSignCertificate()
        {
            // Loads only once. Later calls reuse the cached certificate until CAClose clears it,
            // even if another key has been inserted since.
            if (signCert == null)
            {
                // Filters the key's certificates by key usage 32 and the given interface and name
                // settings, loads the matches, and keeps the entry at index 0.
                signCerts = new certreqLib.CertificateCollectionXClass();
                signCerts.CF_KeyUsage = 32;
                signCerts.CryptoInterface = 1;
                signCerts.SKFCSPNamesForFindCertificate = "8.8.8.8";
                signCerts.Load();
                signCert = signCerts.GetAt(0);
            }
        }

        /// <summary>
        /// Same lazy load as the signing path, but it filters on key usage 16. GetEncryptSK does
        /// not replace this cache when it reads a certificate from a file.
        /// </summary>
        public void EnsureEncryptCertificate()
        {
            if (encryptCert == null)
            {
                encryptCerts = new certreqLib.CertificateCollectionXClass();
                encryptCerts.CF_KeyUsage = 16;
                encryptCerts.CryptoInterface = 1;
                encryptCerts.SKFCSPNamesForFindCertificate = "8.8.8.8";
                encryptCerts.Load();
                encryptCert = encryptCerts.GetAt(0);
            }
        }

        public override int CertInit(int provider, string certSN, string option)
        {
            try
            {
                // Signing loads first. If it throws, the encryption certificate is not tried and 0
                // is returned, but a signing certificate that was already cached stays in place.
                EnsureSignCertificate();
                EnsureEncryptCertificate();
                return 1;
            }
            catch (Exception ex2)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******CertInit" + ex2.Message + Environment.NewLine + "堆栈：" + ex2.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Reads the cache without loading it. Before CertInit or an Ensure call, the null
                // reference is caught here and the empty string is returned.
                return signCert.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******GetCertSN" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Takes the last comma-separated part of the subject, then the text between its
                // first and second equals signs. For "CN=Li, O=Acme" the last part is " O=Acme",
                // which gives "Acme" after Trim. If the last part has no equals sign, index 1
                // throws and the result is the empty string.
                string[] parts = signCert.Subject.Split(new char[]
                {
                    ','
                });
                return parts[parts.Length - 1].Split(new char[]
                {
                    '='
                })[1].ToString().Trim();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******GetCertUnitName" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Returned as the library formats it; nothing is parsed here.
                return signCert.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******GetCertValidDate" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string mode)
        {
            try
            {
                // Returns the issuer of the cached signing certificate, under the same cache rule
                // as GetCertSN.
                return signCert.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******GetCertDN" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the cached signing certificate's content. Nothing is loaded here.
                return signCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******GetCertContext" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string data, short flags)
        {
            try
            {
                // Loads the certificate if needed, so signing works without a prior CertInit. The
                // 0 is passed to the library unchanged.
                EnsureSignCertificate();
                return signCert.PKCS7String(data, 0).ToString();
            }
            catch (Exception ex)
            {
                // On failure the log records the original data along with the stack trace, and the
                // caller gets the empty string.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******SignData" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace + "\r\nSignData原文：" + data);
                return "";
            }
        }

        public override string DataVerify(string data, string signature, string p7Base64, short flags, string certBase64, short realLocalRight, short certOnly)
        {
            try
            {
                // This load runs before verification. If the key's certificates fail to load, the
                // result is "0" even though the check itself uses only p7Base64.
                EnsureSignCertificate();
                // The content is compared as base64 of its UTF-8 bytes; for "ab" that is "YWI=".
                // The signature package is loaded first, and its content is then set to this text
                // before Verify.
                string base64Data = ToBase64("UTF-8", data);
                pkcs7 = new certreqLib.PKCS7SigXClass();
                pkcs7.Load(p7Base64);
                pkcs7.ContentAsString = base64Data;
                // A Verify result of 0 counts as success and gives "1"; any other result gives
                // "0".
                if (pkcs7.Verify() == 0)
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******DataVerify" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace + "\r\nDataVerify原文：" + data + "，原文签名：" + signature + "，P7Base64：" + p7Base64);
                return "0";
            }
        }

        private string ToBase64(string charset, string text)
        {
            // The charset lookup and GetBytes run outside the try, so an unknown charset or null
            // text throws to the caller. Only a failure in the base64 step falls back to returning
            // the text unchanged.
            string result = "";
            byte[] textBytes = Encoding.GetEncoding(charset).GetBytes(text);
            try
            {
                result = Convert.ToBase64String(textBytes);
                return result;
            }
            catch
            {
                result = text;
            }
            return result;
        }

        public override string DataVerifyOnServer(string data, string signature, string p7Base64)
        {
            try
            {
                // Prepares the content the same way as DataVerify, but does not load the key's
                // certificates.
                string base64Data = ToBase64("UTF-8", data);
                pkcs7 = new certreqLib.PKCS7SigXClass();
                pkcs7.Load(p7Base64);
                pkcs7.ContentAsString = base64Data;
                // The codes run the other way from DataVerify. Verify returning 0 gives "0", any
                // other result gives "1", and an exception also gives "1".
                if (pkcs7.Verify() == 0)
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******DataVerifyOnServer" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Reads the cached encryption certificate from the key. Before it is loaded, the result
        /// is the empty string.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return encryptCert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******GetCertEncrypt" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Seals the key string in an envelope. If certPath exists, the envelope goes to the
        /// certificate in that PEM file. Otherwise it goes to the key's encryption certificate. The
        /// file certificate is used only for this call and does not replace the cached
        /// encryptCert.
        /// </summary>
        public override string GetEncryptSK(string key, string certPath)
        {
            string result = "";
            // File.Exists is false for a null or empty path as well as for a missing file, so all
            // those cases seal with the key's encryption certificate.
            if (File.Exists(certPath))
            {
                ShowLog("提取文件证书");
                // Removing the PEM header, footer and line breaks leaves the bare base64 body that
                // CreateCertificateBase64 reads.
                string certText = File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certText = certText.Replace("\r", "");
                certText = certText.Replace("\n", "");
                try
                {
                    base64 = new certreqLib.Base64XClass();
                    certreqLib.CertificateCollectionXClass certificateCollectionXClass = new certreqLib.CertificateCollectionXClass();
                    certreqLib.ICertificateX fileCert = certificateCollectionXClass.CreateCertificateBase64(certText);
                    // The library base64-encodes the key string before sealing. GetDecryptSK
                    // decodes this after EnvOpen.
                    result = fileCert.EnvSeal(base64.EncodeString(key));
                    return result;
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "******EnvSeal" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                    // A failure with the file certificate returns the empty string. It does not
                    // fall back to the key's certificate.
                    return "";
                }
            }
            ShowLog("提取UKey证书");
            try
            {
                new certreqLib.CertificateCollectionXClass();
                base64 = new certreqLib.Base64XClass();
                // Loads the encryption certificate if needed, so this path works without a prior
                // CertInit.
                EnsureEncryptCertificate();
                result = encryptCert.EnvSeal(base64.EncodeString(key));
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******EnvSeal" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
            return result;
        }

        public override string GetDecryptSK(string envelope)
        {
            try
            {
                // Loads the encryption certificate if needed, opens the envelope with it, and
                // decodes the opened text as base64 of UTF-8 bytes.
                EnsureEncryptCertificate();
                string base64String = encryptCert.EnvOpen(envelope);
                return FromBase64("UTF-8", base64String);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******GetDecryptSK" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        private string FromBase64(string charset, string base64String)
        {
            string result = "";
            // Base64 decoding runs outside the try, so malformed input throws to the caller, where
            // GetDecryptSK returns the empty string. Only a failure in the charset step returns
            // the base64 string unchanged.
            byte[] decodedBytes = Convert.FromBase64String(base64String);
            try
            {
                result = Encoding.GetEncoding(charset).GetString(decodedBytes);
                return result;
            }
            catch (Exception)
            {
                result = base64String;
            }
            return result;
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            bool isSecureConnection = HttpContext.Current.Request.IsSecureConnection;
            if (HttpContext.Current != null)
            {
                string.Concat(new string[]
                {
                    HttpContext.Current.Request.ApplicationPath,
                    "WebUploader/CA/",
                    DateTime.Now.Millisecond.ToString(),
                    ".js"
                });
            }
            // The millisecond value, 0 to 999, is appended as a query string, so the script URL
            // usually changes between page loads.
            js.AppendLine("<script src=\"/Alvorio/ClientID.aspx?getRandomForca=" + DateTime.Now.Millisecond + "\"></script>");
            js.AppendLine("<script type=\"text/javascript\">");
            js.AppendLine("    var aazz=0;");
            // Relies on jQuery's $ being on the page. Adds the hidden #idDevice input only when
            // the page has none, so the later writes always have a target.
            js.AppendLine("    if($(\"#idDevice\").length==0){$(\"body\").append(\"<input type='hidden' id='idDevice' value='' />\")}");
            js.AppendLine("    var idRead=0");
            // Polls every 500 ms. Each tick renders a small triangle with WebGL, reads one pixel
            // back, turns its bytes into an id string, and asks navigator.getHardwareInfo for a
            // value based on it.
            js.AppendLine("    var idReads = setInterval(function () {");
            js.AppendLine("        idRead++;");
            js.AppendLine("            var id=\"\";");
            js.AppendLine("            if (isCanvasSupported() && window.HTMLCanvasElement) {");
            js.AppendLine("                var canvas = document.createElement(\"canvas\");");
            js.AppendLine("                var gl;");
            // An exception from getContext ends only the current tick; the next tick tries again.
            js.AppendLine("                try { gl = canvas.getContext(\"experimental-webgl\"); } catch (e) { return \"\"; }");
            js.AppendLine("                if (!gl) { try { gl = canvas.getContext(\"webgl\"); } catch (e) { return \"\"; } }");
            js.AppendLine("                var b = gl.createBuffer();");
            js.AppendLine("                gl.bindBuffer(gl.ARRAY_BUFFER, b);");
            js.AppendLine("                var f = new Float32Array([-.2, -.9, 0, .4, -.26, 0, 0, .732134444, 0]);");
            js.AppendLine("                gl.bufferData(gl.ARRAY_BUFFER, f, gl.STATIC_DRAW);");
            js.AppendLine("                b.itemSize = 3;");
            js.AppendLine("                b.numItems = 3;");
            js.AppendLine("                var p = gl.createProgram(),");
            js.AppendLine("                    s = gl.createShader(gl.VERTEX_SHADER);");
            js.AppendLine("                gl.shaderSource(s, \"attribute vec2 p;varying vec2 uv;void main(){gl_Position=vec4(p,0,1);uv=p*(1., -1.)+(.5);}\");");
            js.AppendLine("                gl.compileShader(s);");
            js.AppendLine("                var q = gl.createShader(gl.FRAGMENT_SHADER);");
            js.AppendLine("                gl.shaderSource(q, \"precision lowp float;varying vec2 uv;void main(){gl_FragColor=vec4(uv,0,1);}\");");
            js.AppendLine("                gl.compileShader(q);");
            js.AppendLine("                gl.attachShader(p, s);");
            js.AppendLine("                gl.attachShader(p, q);");
            js.AppendLine("                gl.linkProgram(p);");
            js.AppendLine("                gl.useProgram(p);");
            js.AppendLine("                (p.vertexPosAttrib = gl.getAttribLocation(p, \"attrVertex\")), (p.offsetUniform = gl.getUniformLocation(p, \"uniformOffset\"));");
            js.AppendLine("                gl.enableVertexAttribArray(p.vertexPosArray);");
            js.AppendLine("                gl.vertexAttribPointer(p.vertexPosAttrib, b.itemSize, gl.FLOAT, !1, 0, 0);");
            js.AppendLine("                gl.uniform2f(p.offsetUniform, 1, 1);");
            js.AppendLine("                gl.drawArrays(gl.TRIANGLE_STRIP, 0, b.numItems);");
            // One pixel in RGBA format gives four bytes.
            js.AppendLine("                var t = new Uint8Array(1 * 1 * 4);");
            js.AppendLine("                gl.readPixels(0, 0, 1, 1, gl.RGBA, gl.UNSIGNED_BYTE, t);");
            // Releases the WebGL context once the pixel has been read, when the browser offers the
            // extension.
            js.AppendLine("                var flt = gl.getExtension(\"WEBGL_lose_context\");");
            js.AppendLine("                if (flt != null) {");
            js.AppendLine("                    flt.loseContext();}");
            // JSON.stringify of a Uint8Array gives indexed keys, and the regex strips them. For
            // example, {"0":12,"1":34,"2":0,"3":255} becomes {12,34,0,255}.
            js.AppendLine("                    id=(JSON.stringify(t).replace(/\"[0-9]+\":/g, \"\"));}");
            // This branch runs only when the browser exposes navigator.getHardwareInfo and it
            // returns a non-empty value. Otherwise polling continues.
            js.AppendLine("            if (window.navigator.getHardwareInfo && window.navigator.getHardwareInfo.hardwareinfo(id)!=\"\") {");
            js.AppendLine("               document.getElementById(\"idDevice\").value=window.navigator.getHardwareInfo.hardwareinfo(id);");
            // The click lets page code listening on #idDevice react once a value has been written.
            js.AppendLine("               document.getElementById(\"idDevice\").click();");
            js.AppendLine("               clearInterval(idReads);console.log(window.navigator.getHardwareInfo.hardwareinfo(id));");
            js.AppendLine("               document.getElementById(\"idDevice\")");
            js.AppendLine("               }");
            // After ten ticks, about five seconds, an error marker is written and clicked instead,
            // and polling stops.
            js.AppendLine("            if(idRead==10){");
            js.AppendLine("               document.getElementById(\"idDevice\").value=\"idDevice_err5\";");
            js.AppendLine("               document.getElementById(\"idDevice\").click();");
            js.AppendLine("               clearInterval(idReads);");
            js.AppendLine("               }");
            js.AppendLine("       }, 500)");
            js.AppendLine("    function isCanvasSupported() {");
            js.AppendLine("            var a = document.createElement('canvas');");
            js.AppendLine("            return !(!a.getContext || !a.getContext('2d'));");
            js.AppendLine("        }");
            js.AppendLine("    function getWebGLCanvas() {");
            js.AppendLine("        var b = document.createElement(\"canvas\");");
            js.AppendLine("        var f;");
            // Tries three context names in turn and returns false when none is available.
            js.AppendLine("        return (f = b.getContext(\"experimental-webgl\")) ? f : (f = b.getContext(\"webgl\")) ? f : (f = b.getContext(\"moz-webgl\")) ? f : !1;");
            js.AppendLine("    }");
            // Runs the same one-pixel render as the polling tick, then writes the extension's
            // result straight into #idDevice.
            js.AppendLine("    function getWebGLFingerprint(a) {");
            js.AppendLine("        var b, f;");
            js.AppendLine("        if (f = getWebGLCanvas()) {");
            js.AppendLine("            var id= undefined;");
            js.AppendLine("            var c = f.createBuffer();");
            js.AppendLine("            f.bindBuffer(f.ARRAY_BUFFER, c);");
            js.AppendLine("            var d = new Float32Array([- .2, -.9, 0, .4, -.26, 0, 0, .732134444, 0]);");
            js.AppendLine("            f.bufferData(f.ARRAY_BUFFER, d, f.STATIC_DRAW);");
            js.AppendLine("            c.itemSize = 3;");
            js.AppendLine("            c.numItems = 3;");
            js.AppendLine("            var q = f.createProgram(), e = f.createShader(f.VERTEX_SHADER);");
            js.AppendLine("            f.shaderSource(e, \"attribute vec2 p;varying vec2 uv;void main(){gl_Position=vec4(p,0,1);uv=p*(1., -1.)+(.5);}\");");
            js.AppendLine("            f.compileShader(e);");
            js.AppendLine("            var g = f.createShader(f.FRAGMENT_SHADER);");
            js.AppendLine("            f.shaderSource(g, \"precision lowp float;varying vec2 uv;void main(){gl_FragColor=vec4(uv,0,1);}\");");
            js.AppendLine("            f.compileShader(g);");
            js.AppendLine("            f.attachShader(q, e);");
            js.AppendLine("            f.attachShader(q, g);");
            js.AppendLine("            f.linkProgram(q);");
            js.AppendLine("            f.useProgram(q);");
            js.AppendLine("            (q.vertexPosAttrib = f.getAttribLocation(q, \"attrVertex\")), (q.offsetUniform = f.getUniformLocation(q, \"uniformOffset\"));");
            js.AppendLine("            f.enableVertexAttribArray(q.vertexPosArray);");
            js.AppendLine("            f.vertexAttribPointer(q.vertexPosAttrib, c.itemSize, f.FLOAT, !1, 0, 0);");
            js.AppendLine("            f.uniform2f(q.offsetUniform, 1, 1);");
            js.AppendLine("            f.drawArrays(f.TRIANGLE_STRIP, 0, c.numItems);");
            js.AppendLine("            var h = new Uint8Array(1 * 1 * 4);");
            js.AppendLine("            f.readPixels(0, 0, 1, 1, f.RGBA, f.UNSIGNED_BYTE, h);");
            js.AppendLine("            var flt = f.getExtension(\"WEBGL_lose_context\");");
            js.AppendLine("            if (flt != null) {");
            js.AppendLine("                flt.loseContext();");
            js.AppendLine("            }");
            js.AppendLine("            id=(JSON.stringify(h).replace(/\"[0-9]+\":/g, \"\"));");
            js.AppendLine("            var fingerprint=window.navigator.getHardwareInfo.hardwareinfo(id);");
            js.AppendLine("            document.getElementById(\"idDevice\").value=fingerprint;");
            js.AppendLine("        }");
            js.AppendLine("    }");
            // This runs once right away, in addition to the polling above. It writes to #idDevice
            // without firing the click.
            js.AppendLine("    getWebGLFingerprint();");
            js.AppendLine("</script>");
            return js;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // The only content is a line break; no element is emitted.
            html.AppendLine("");
            return html;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// The script paths are relative to the application path plus "/". A trailing "/" on the
        /// application path is trimmed first, so the root gives a single leading "/".
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            string appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            js.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "epointform/formiframe/js/clientinfo.js\"></script>");
            js.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "main/plugin/popup_prompt/popup_prompt.js\"></script>");
            js.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "epointsform/CA_DaYing/js/rsa/shandong/index.js\" charset=\"utf_8\"></script>");
            return js;
        }

        public override string ZhengShuType()
        {
            return "GMO";
        }

        public override string GetDeviceNum()
        {
            string result;
            try
            {
                // Loads the signing certificate if needed and reads the device serial from it.
                EnsureSignCertificate();
                result = signCert.DeviceSN;
            }
            catch (Exception ex)
            {
                // Rethrows after logging, so the caller gets the exception rather than an empty
                // value.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******GetDeviceNum" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                throw ex;
            }
            return result;
        }

        public override int CheckUserPin(string userPin)
        {
            try
            {
                EnsureSignCertificate();
                // The library's result is converted to int. A result of 0 means the PIN was
                // accepted: it is kept in pin and 1 is returned. Any other result clears pin and
                // returns 0. An exception, including a failed key load, returns 2.
                if (Convert.ToInt32(signCert.VerifyPIN(userPin)) != 0)
                {
                    pin = "";
                    return 0;
                }
                pin = userPin;
                return 1;
            }
            catch (Exception ex2)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "******CheckUserPin" + ex2.Message + Environment.NewLine + "堆栈：" + ex2.StackTrace);
                return 2;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
#pragma warning restore 1591
}
