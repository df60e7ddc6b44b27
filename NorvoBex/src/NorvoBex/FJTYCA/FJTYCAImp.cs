/*
 * Implements the CommonCA members for one certificate provider. Most certificate queries, signing
 * and verification return fixed values, and only encryption and decryption do real work. Those two
 * hand data to an external handler registered for a custom URI scheme: each call writes its input
 * into a fresh GUID-named folder under the application base directory, launches the scheme with a
 * Base64-encoded JSON list of file paths, polls for the handler's output files, and deletes the
 * folder in a finally block. The browser-side methods emit JavaScript that adds matching functions
 * to EpCaObj.prototype, and several of those functions reach the same scheme by setting
 * location.href.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Management;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace NorvoBex.FJTYCA
{
    /// <summary>
    /// ShowLog, called in every catch block, is not declared here and is inherited from CommonCA;
    /// each catch logs the message and stack trace and then returns that method's failure value.
    /// </summary>
    class FJTYCAImp : CommonCA
    {

        /// <summary>
        /// GetProgID returns this empty array, so callers get zero ProgIDs rather than null.
        /// </summary>
        private string[] ProgIDS = { };


        #region 继承来的方法

        public override int CAType()
        {
            return 189;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Returns 1 without using CAType or any device; 0 is returned only from the catch branch,
        /// the same convention CertInit uses.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
        }
        /// <summary>
        /// Returns 1 and ignores CertType and both certificate strings.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA证书初始化异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// This query and the three after it return the literal "11" (GetCertDN ignores WhichDN);
        /// on an exception each returns an empty string instead.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return "11";
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                return "11";
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                return "11";

            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return "11";
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns a fixed Base64 certificate string as the signing certificate; GetCertEncrypt
        /// returns a different fixed string for the encryption certificate.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return "MIIETzCCAzegAwIBAgIUXmEiweVk+6Emwy6Q9glTh04ymTgwDQYJKoZIhvcNAQEFBQAwZzELMAkGA1UEBhMCQ04xGTAXBgNVBAoTEEZ1amlhbiBTaG91emhvbmcxHzAdBgNVBAsTFkluZm9ybWF0aW9uIERlcGFydG1lbnQxHDAaBgNVBAMTE0Z1amlhbiBTaG91emhvbmcgQ0EwHhcNMTkwMzExMDkyMzAxWhcNMjAwMzEwMDkyMzAxWjB0MRswGQYDVQQLDBI5MTM1MDUwMDY2NjY2NjY4OTAxJDAiBgNVBAoMG+e7n+S4gOekvuS8muS/oeeUqOS7o+eggeWPtzEPMA0GA1UECAwG56aP5bu6MQswCQYDVQQGDAJDTjERMA8GA1UEAwwI5rWL6K+VR0cwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQCtHACSrNLelgMpmG9Z8DFHCcMjhPIViKG7j3Huy+vMGNDJtPSMahgWsvMZT3uX3LIWy4pnccU7hmS11MW2TN/u8qsg4h9X9ziwZV981YE3Sm3+SZ7d2VH8f9ulGCperr9FWuNp4tQ4ABDW87k4l4wDc9uYccdmob+JcdLvVNh+GIbe4e0Yy7xEg5/D/4u0+f8Mqc5lo5zdbGjVAHfCY9LoDyR01WI0XM6Ci9/lluWCxJHj9KPXQeAtOkccQlVD/fQMcTFgbcI0tb6iOK3cHCD3IzudKXBMdhE2plyqEYovFir/oIv3tbsQXfzguiHVMa+ZdbjCV+jrYHNAPhIGArONAgMBAAGjgeUwgeIwJgYFKlYVAQEEHQwbMUA1MDAzR1MwOTEzNTA1MDA2NjY2NjY2ODkwMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMB0GA1UdDgQWBBReD89SfKHA9/RwTePWHufz7+NzlDAWBgNVHSUBAf8EDDAKBggrBgEFBQcDCDBpBgNVHR8BAf8EXzBdMFugWaBXhlVodHRwOi8vdG9wY2EuaXRydXMuY29tLmNuL3B1YmxpYy9pdHJ1c2NybD9DQT00QUMxMTk3OTM0OTk3MkE4NDM1ODNBQUY4ODBEQTZDOEYyNTBCODU3MA0GCSqGSIb3DQEBBQUAA4IBAQCdk5zOO67liW+r7LT6OpYsWBJxqoF+yN0TewgzRn69HqzUBTzaDtBpbYy5lZk2B0SxrHOLS0kExQyVu3t9h8Kfok92YSQXXA4Xh0c0l7NBZDJ1ijgmndJ+VmZqQvNlxK/lZWStZ/+pfBb0qmWTvddQc8GolLAauGhIMM62OLPatMUPnIaqwdpCy5fC9BJPnvZba5CCODxA3E/TRzYR/VYy99PnR0flMRtwxHXHPFAPYlc0DtRYW6mdJEJET4V50dTE7beyPfc9jp/TaxLHvSBy4cBWQndRZ1FazEETkB/dHCKrcTiljMvKoAkhuLcPSL3+oaiRWDx9HbiML7mPuk7b";
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns "11" as the signature whatever strData and nDigest are; the catch log appends
        /// the original text so a failed input can be identified.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                return "11";
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA签名异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// The verification result is a string, "1" for success and "0" from the catch branch;
        /// strAddress, intPort and intSerVerify are not read.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                return "1";
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA验签异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Returns "0" for every server-side verification and has no try block because nothing here
        /// can throw.
        /// </summary>
        public override string DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
           return "0";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                return "MIIETzCCAzegAwIBAgIUS5KVg3saADagduQKqjP3cwWXsqYwDQYJKoZIhvcNAQEFBQAwZzELMAkGA1UEBhMCQ04xGTAXBgNVBAoTEEZ1amlhbiBTaG91emhvbmcxHzAdBgNVBAsTFkluZm9ybWF0aW9uIERlcGFydG1lbnQxHDAaBgNVBAMTE0Z1amlhbiBTaG91emhvbmcgQ0EwHhcNMTkwMzExMDkyMzAxWhcNMjAwMzEwMDkyMzAxWjB0MRswGQYDVQQLDBI5MTM1MDUwMDY2NjY2NjY4OTAxJDAiBgNVBAoMG+e7n+S4gOekvuS8muS/oeeUqOS7o+eggeWPtzEPMA0GA1UECAwG56aP5bu6MQswCQYDVQQGDAJDTjERMA8GA1UEAwwI5rWL6K+VR0cwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQDMWHzVauTTg3fFXP+6kf940jRkmdqdWy4gyYjLJAR6ah2O1Atix/2SiMDPyiEgt1rRv6LtzOzqk0EKy25qCockDzDAatEXnMmm0+axSgft8Oer4XTN78Ew8UKSSANRPZJ9ABG5j9po5xG9z/BzBWXbNXR8oJ4gRHLSeN7bxWlif9foTqx3UZXMqOu7d+xZucoXnvotcJ+DKfFETwrKsoVpBbw3MsO+9eEQXyoVzTwbEbzBbz+WF6UDSvONVr5UtRvbkuoX6M6nyhnNwM1gl+lUT/MfuHbWapS+1+KNCET0yrM1jMcqeL546CayolTxLjiaoZhUqBMeUtFE55oBLTntAgMBAAGjgeUwgeIwJgYFKlYVAQEEHQwbMUA1MDAzR1MwOTEzNTA1MDA2NjY2NjY2ODkwMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgQwMB0GA1UdDgQWBBTEjDFnb5LmB3Bc1lxpvbqG7HwxQTAWBgNVHSUBAf8EDDAKBggrBgEFBQcDCDBpBgNVHR8BAf8EXzBdMFugWaBXhlVodHRwOi8vdG9wY2EuaXRydXMuY29tLmNuL3B1YmxpYy9pdHJ1c2NybD9DQT00QUMxMTk3OTM0OTk3MkE4NDM1ODNBQUY4ODBEQTZDOEYyNTBCODU3MA0GCSqGSIb3DQEBBQUAA4IBAQCA3JJh5AHtVVUXqtZddk9kJoXVXrlYu5Q39UTlrv2se2T+LxWRdnRKeDSKc5oUf1YjnEaX4MT03wwqRuxI0Ga4znij017qjMbjCNElGfZd2J4xHEFfb0HessmirdXr9rnQxA2Pd4plJvuXiYy50jemoJI7WnIZ78ihYPAHmhPM4nxnl9ZMic+0voUBUmpX54r3Mm50YwgAgBVaIxo45hZaK69R6hNj0waSXceCPnclFCPmkRzD7SML4+/w4iBKBwnnAcrFsjL3HPstrB2m0Hb7PTupb/8HR9w2YWNiZvkgKKTXuG6vGZQyOVuPO0iJ9lOMph8tyq7LI4gYk+FAjSjb";
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密,不需要证书序列号
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Each call gets its own folder named by a GUID in "N" format (32 hex digits, no
            // hyphens), so concurrent calls never share files; the trailing backslash lets file
            // names be appended directly.
            string OutFilePath = AppDomain.CurrentDomain.BaseDirectory + Guid.NewGuid().ToString("N") + "\\";
            string OutFile = OutFilePath + "in_file_jiami.txt";
            try
            {
                Directory.CreateDirectory(OutFilePath);
                // Removes any earlier output files before the handler starts, so the polling loop
                // below can only see files produced for this call.
                if (File.Exists(OutFile))
                {
                    File.Delete(OutFile);
                }
                if (File.Exists(OutFilePath + "out_jiami.txt"))
                {
                    File.Delete(OutFilePath + "out_jiami.txt");
                }
                if (File.Exists(OutFilePath + "outparam_jiami.txt"))
                {
                    File.Delete(OutFilePath + "outparam_jiami.txt");
                }
                // File.WriteAllText with no encoding argument writes UTF-8 without a byte order
                // mark, so the handler receives the text as UTF-8 bytes.
                File.WriteAllText(OutFile, strData);
                // Backslashes are doubled so that they survive as JSON string escapes; for example
                // C:\app\x\ becomes C:\\app\\x\\ inside the JSON and decodes back to the real
                // path.
                string first = OutFilePath.Replace("\\", "\\\\");
                string second = OutFile.Replace("\\", "\\\\");
                // The JSON names four paths: an in-param file (not written by this method), the
                // input file, and the two output files whose appearance signals completion. It is
                // built with single quotes to avoid escaping and converted to double quotes on the
                // next line.
                string json = "{'in_param_file':'" + first + "inparam_jiami.txt','in_file':'" + second + "','out_file':'" + first + "out_jiami.txt','out_param_file':'" + first + "outparam_jiami.txt'}";
                json = json.Replace("'", "\"");
                // Base64 of the UTF-8 bytes keeps quotes, backslashes and non-ASCII path
                // characters out of the URI that follows.
                json = Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(json));
                // Process.Start with a URI string asks the shell to open the handler registered
                // for that scheme; it returns without waiting, so completion is detected only
                // through the output files.
                System.Diagnostics.Process.Start("FJGGFWSIGNUU://" + json);
                string Out = OutFilePath + "out_jiami.txt";
                string OutParm = OutFilePath + "outparam_jiami.txt";
                int intCount = 0;
                // Both out_jiami.txt and outparam_jiami.txt must exist. The counter rises before
                // each 3-second sleep and the method gives up when it reaches 8, so it waits about
                // 24 seconds at most and returns an empty string on timeout.
                while (!File.Exists(Out) || !File.Exists(OutParm))
                {
                    intCount += 1;
                    Thread.Sleep(3000);
                    if (intCount >= 8)
                    {
                        ShowLog("FJTYCA加密异常：操作时间过长，加密失败！");
                        return "";
                    }
                }
                // The output is read as raw bytes and returned as Base64, so binary ciphertext
                // passes through the string return type unchanged; GetDecryptSK expects Base64
                // input in the same form.
                return Convert.ToBase64String(File.ReadAllBytes(Out));
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA加密异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                // The finally block runs on every exit, including the timeout return and
                // exceptions, so no input data or result is left under the base directory.
                if (File.Exists(OutFile))
                {
                    File.Delete(OutFile);
                }
                if (File.Exists(OutFilePath + "out_jiami.txt"))
                {
                    File.Delete(OutFilePath + "out_jiami.txt");
                }
                if (File.Exists(OutFilePath + "outparam_jiami.txt"))
                {
                    File.Delete(OutFilePath + "outparam_jiami.txt");
                }
                if (Directory.Exists(OutFilePath))
                {
                    // The recursive delete also removes anything else in the folder, such as an
                    // in-param file the handler may have created.
                    Directory.Delete(OutFilePath, true);
                }
            }
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        public override string GetDecryptSK(string strData)
        {
            // Follows the same folder, JSON and polling scheme as GetEncryptSK, with file names
            // ending in "jiemi" instead of "jiami".
            string OutFilePath = AppDomain.CurrentDomain.BaseDirectory + Guid.NewGuid().ToString("N") + "\\";
            string OutFile = OutFilePath + "in_file_jiemi.txt";
            try
            {
                Directory.CreateDirectory(OutFilePath);
                if (File.Exists(OutFile))
                {
                    File.Delete(OutFile);
                }
                if (File.Exists(OutFilePath + "out_jiemi.txt"))
                {
                    File.Delete(OutFilePath + "out_jiemi.txt");
                }
                if (File.Exists(OutFilePath + "outparam_jiemi.txt"))
                {
                    File.Delete(OutFilePath + "outparam_jiemi.txt");
                }
                // The input must be Base64, such as GetEncryptSK's output; invalid Base64 makes
                // Convert.FromBase64String throw FormatException, which the catch turns into an
                // empty string.
                byte[] bytdata = Convert.FromBase64String(strData);
                File.WriteAllBytes(OutFile, bytdata);
                string second = OutFile.Replace("\\", "\\\\");
                string first = OutFilePath.Replace("\\", "\\\\");
                string json = "{'in_param_file':'" + first + "inparam_jiemi.txt','in_file':'" + second + "','out_file':'" + first + "out_jiemi.txt','out_param_file':'" + first + "outparam_jiemi.txt'}";
                json = json.Replace("'", "\"");
                json = Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(json));
                System.Diagnostics.Process.Start("FJGGFWSIGNUU://" + json);
                string Out = OutFilePath + "out_jiemi.txt";
                int intCount = 0;
                // Unlike encryption, only the main output file is awaited and the out-param file
                // is not required. The same limit applies: at most 8 sleeps of 3 seconds.
                while (!File.Exists(Out))
                {
                    intCount += 1;
                    Thread.Sleep(3000);
                    if (intCount >= 8)
                    {
                        ShowLog("FJTYCA数据解密异常：操作时间过长，解密失败~~");
                        return "";
                    }
                }
                // Returns the plaintext as text; File.ReadAllText uses a byte order mark if
                // present and otherwise reads UTF-8.
                return File.ReadAllText(Out);
            }
            catch (Exception ex)
            {
                ShowLog("FJTYCA数据解密异常：" + ex.Message + Environment.NewLine + "FJTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                if (File.Exists(OutFile))
                {
                    File.Delete(OutFile);
                }
                if (File.Exists(OutFilePath + "out_jiemi.txt"))
                {
                    File.Delete(OutFilePath + "out_jiemi.txt");
                }
                if (File.Exists(OutFilePath + "outparam_jiemi.txt"))
                {
                    File.Delete(OutFilePath + "outparam_jiemi.txt");
                }
                if (Directory.Exists(OutFilePath))
                {
                    Directory.Delete(OutFilePath, true);
                }
            }
        }

        #endregion

        #region 浏览器客户端相关方法

        /// <summary>
        /// Returns JavaScript source for the browser page, one function per AppendLine. A helper
        /// converts strings to UTF-8 bytes, and the rest are methods added to EpCaObj.prototype,
        /// which the page must define before this code runs.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // The first script, utf16to8, maps each UTF-16 code unit to one to three byte-valued
            // characters. For example, 'é' (0xE9) takes the two-byte branch and gives
            // 0xC0|(0xE9>>6&0x1F)=0xC3 and 0x80|(0xE9&0x3F)=0xA9, so $.base64.encode later
            // receives UTF-8 bytes.
            StringBuilder objStr = new StringBuilder();
            //增加对中文unicode的支持
            objStr.AppendLine("function utf16to8(str) {" +
   "var out, i, len, c;" +
   "out = '';" +
   "len = str.length;" +
   "for (i = 0; i < len; i++) {" +
               "c = str.charCodeAt(i);" +
               "if ((c >= 0x0001) && (c <= 0x007F)) {" +
                   "out += str.charAt(i);" +
               "} else if (c > 0x07FF) {" +
               "out += String.fromCharCode(0xE0 | ((c >> 12) & 0x0F));" +
               "out += String.fromCharCode(0x80 | ((c >> 6) & 0x3F));" +
               "out += String.fromCharCode(0x80 | ((c >> 0) & 0x3F));" +
               "} else {" +
               "out += String.fromCharCode(0xC0 | ((c >> 6) & 0x1F));" +
               "out += String.fromCharCode(0x80 | ((c >> 0) & 0x3F)); }" +
   "}" +
   "return out; }");
            //初始化证书控件
            objStr.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            //获取签名证书序列号
            objStr.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = ''; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //获取签名证书用户证书DN
            objStr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = '';$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            // Each getter sets a local rtn to an empty string, writes it to the value of the
            // element that $$ returns for a name made of the [PID] token plus a suffix (PublicKey,
            // EPublicKey, and so on), and returns it; the catch raises a ThrowEx message.
            objStr.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = '';$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            objStr.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = '';$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // DeviceNum matches the server-side GetDeviceNum, which also returns an empty string.
            objStr.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = ''; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");


        
            // Same empty-value pattern, writing to the element with the CK suffix.
            objStr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");


            //增加获取用户签名图片数据
            objStr.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { var rtn ='';$$('[PID]QZ').value=rtn; return rtn;}");
            //获取证书有效期
            objStr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = ''; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //获取印章信息
            objStr.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ ThrowEx('FJTYCA暂不支持公告签章。');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            //数据签名
            objStr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {" +
                 "try{ var rtn = '';$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            //数据验签
            objStr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {" +
                "try{ return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //加密
            objStr.AppendLine("EpCaObj.prototype.Encrypt = function (in_param_file,in_file,out_file,out_param_file) {" +
                "try{ var str = ''; str = '{\"in_param_file\":\"' + in_param_file +'\",\"in_file\":\"' + in_file +'\",\"out_file\":\"' + out_file + '\",\"out_param_file\":\"'+out_param_file + '\"}';var str2 = utf16to8(str); str2 = $.base64.encode(str2);location.href = 'FJGGFWSIGNUU://' +str2;return out_file;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            //解密文件
            objStr.AppendLine("EpCaObj.prototype.Decrypt2 = function (in_param_file,in_file,out_file,out_param_file) {" +
                "try{ var str = ''; str = '{\"in_param_file\":\"' + in_param_file +'\",\"in_file\":\"' + in_file +'\",\"out_file\":\"' + out_file + '\",\"out_param_file\":\"'+out_param_file + '\"}';var str2 = utf16to8(str); str2 = $.base64.encode(str2);location.href = 'FJGGFWSIGNUU://' +str2;return out_file;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Unlike Encrypt and Decrypt2, which send four file paths and return out_file at once,
            // this variant sends an operation field set to unenvelope_file together with url,
            // upload_url and params. It returns an empty string because the scheme handler runs
            // outside the page and no result is available when location.href is set.
            objStr.AppendLine("EpCaObj.prototype.Decrypt = function (url,upload_url,params) {" +
                "try{ var str = ''; str = '{\"operation\":\"unenvelope_file\",\"url\":\"' + url +'\",\"upload_url\":\"' + upload_url + '\",\"params\":\"'+params + '\"}';var str2 = utf16to8(str); str2 = $.base64.encode(str2);location.href = 'FJGGFWSIGNUU://' +str2;return '';}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            

            //证书颁发者
            objStr.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return '';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //验证PIN
            objStr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            //CPUID
            objStr.AppendLine("EpCaObj.prototype.CPUID = function () { return $$('iWebOA').GetCPUID();}");
            //取硬盘唯一标识
            objStr.AppendLine("EpCaObj.prototype.HardDeskID4WMI = function (pwd) { return $$('iWebOA').GetHardDeskID4WMI();}");
            //取得主板序列号
            objStr.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber = function () { return $$('iWebOA').GetMotherBoardSerialNumber();}");
            //取得网卡Mac地址
            objStr.AppendLine("EpCaObj.prototype.GetMac = function (type) { return $$('iWebOA').GetMac(type); }");
            //取机器唯一标识码
            objStr.AppendLine("EpCaObj.prototype.HardIDExt = function () { return $$('iWebOA').GetHardDeskIDAll(); }");
            //取得客户端版本标识
            objStr.AppendLine("EpCaObj.prototype.DriverVersion = function (code) { return $$('iWebOA').GetDevVersion(code); }");

            // The last scripts forward hardware and version queries to methods of the element $$
            // returns for 'iWebOA', so that element must be on the page; HardDeskID4WMI accepts a
            // pwd argument but does not pass it on.
            return objStr;
        }

        /// <summary>
        /// Returns an empty builder, so no object markup is emitted for this provider.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder objStr = new StringBuilder();
          
            return objStr;
        }

        /// <summary>
        /// Returns an empty control name, matching the empty EpClientObj output.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the certificate-type code as the string "2", while GetCerType returns the
        /// integer 1.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns an empty builder; all client script comes from EpClientJS.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        #endregion

        /// <summary>
        /// Returns 1 for any strPwd, which matches the client CheckPin script that also returns 1.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }

        /// <summary>
        /// Returns an empty device number, consistent with the client DeviceNum script.
        /// </summary>
        public override string GetDeviceNum()
        {
            return "";
        }

        /// <summary>
        /// Returns false, so callers are told no serial-number check is required after GetCertSN.
        /// </summary>
        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        /// <summary>
        /// Returns false, so callers are told no root-certificate check is needed for this
        /// provider.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
}
