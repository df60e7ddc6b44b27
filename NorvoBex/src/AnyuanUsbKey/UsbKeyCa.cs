/*
 * Wraps a USB key ActiveX control to meet the NorvoBex.CommonCA contract: it reads certificate
 * fields, signs, verifies, encrypts and decrypts, checks PINs and emits client-side script text.
 * CAInit must run first, because most methods call the shared axCtrl field; CAClose drops that
 * field along with the cached PIN and device code. Signing and decryption share one gate. The
 * control must report a certificate, the device code is compared with the one last seen, and
 * EnsurePinVerified supplies a PIN from the cache, the registry or a dialog. GetDeviceNum and
 * CheckUserPin build their own short-lived control instances instead of using axCtrl, and
 * DataVerifyOnServer posts a form to a server through PostForm.
 */
#pragma warning disable 1591

using System;

namespace AnyuanUsbKey
{
    
    
    /// <summary>
    /// 安元 USB-Key 的 CA 接口实现。
    /// </summary>
    internal class UsbKeyCa : NorvoBex.CommonCA
    {
        
        // 安元加密锁注册表路径
        public static string RegistryPath = ResourceStrings.StringTable.uxNGTSVKIAB(90574);
        
        // 安元控件
        Axfly_OcxLib.Axfly_Ocx axCtrl;
        /// <summary>
        /// GetProgID returns this array unchanged; the constructor fills it with two empty strings
        /// and nothing else here writes to it.
        /// </summary>
        private string[] progIds;
        
        // 安元控件密码
        string storedPin;

        // 安元的设备编号
        string keyCode;

        // 构造函数
        public UsbKeyCa()
        {
            // An empty keyCode means no device has been seen yet, and SignData and GetDecryptSK
            // read it that way. An empty storedPin means no cached PIN, and EnsurePinVerified
            // reads it that way.
            progIds = new string[] { "", "" };

            // 要保存的安元控件密码
            storedPin = "";

            // 要保存的安元设备编号
            keyCode = "";
        }

        public override int CAType()
        {
            return 228;
        }

        /// <summary>
        /// Hands back the field's own array rather than a copy, so a caller that writes into it
        /// changes what later calls see.
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }
        
        // 校验密码
        public bool VerifyPin(string data)
        {
            // Uses the control created by CAInit. Only a result of 0 counts as a correct PIN; any
            // other return code gives false.
            if (axCtrl.SOF_CheckPin(data) == 0)
            {   //密码正确
                return true;
            }
            else
            {   //密码不正确
                return false;
            }
        }
        
        // 检查控件密码是否存在，如果没有要求输入
        public bool EnsurePinVerified()
        {
            try
            {
                // pin holds the registry value or the dialog entry for this call only. storedPin
                // is the cache kept between calls, filled from the registry or from a dialog entry
                // the key accepted.
                string pin = "";

                // If this file exists under the application startup folder, the client path is
                // taken. On that path the cached PIN is replaced by the one stored in the registry
                // for the connected device.
                var path = System.Windows.Forms.Application.StartupPath +
                           ResourceStrings.StringTable.uxNGTSVKIAB(90422);
                bool isClientExists = System.IO.File.Exists(path);  

                // 如果是客户端
                if (isClientExists)
                {
                    // GetDeviceNum opens its own control instance and rethrows on failure, which
                    // lands in the catch below and makes the whole check fail with an empty cache.
                    // A missing registry entry gives an empty PIN, which sends control to the
                    // dialog branch.
                    string deviceNum = GetDeviceNum();
                    pin = ReadPinFromRegistry(deviceNum);
                    storedPin = pin;
                }

                //如果我存储的PIN码不为空
                if (storedPin != "" && storedPin != null)
                {
                    // 如果密码存在，验证密码是否正确
                    bool auth = VerifyPin(storedPin);
                    //如果验证不通过
                    if (auth == false)
                    {
                        // Reached only when the key rejected the cached PIN. The user is asked
                        // once with no retry loop, so a wrong entry here ends with false.
                        PinDialogs.PinEntryDialog f = new PinDialogs.PinEntryDialog();
                        f.ShowDialog();
                        pin = f.GetPin();
                        // When the dialog's exit field equals this table entry, the method clears
                        // the cache and returns false without showing a message box, so the next
                        // call prompts again.
                        if (f.exit == ResourceStrings.StringTable.uxNGTSVKIAB(303940))
                        {
                            storedPin = "";
                            return false;
                        }
                        // An empty entry is refused before the key is touched, so VerifyPin never
                        // receives an empty PIN from this path.
                        if (pin == "")
                        {
                            storedPin = "";
                            System.Windows.Forms.MessageBox.Show(
                                ResourceStrings.StringTable.uxNGTSVKIAB(303952));
                            return false;
                        }
                        else
                        {
                            // A PIN the key accepts replaces the cache. A rejected one clears it,
                            // so the next call starts from the dialog again.
                            bool auth2 = VerifyPin(pin);
                            if (auth2 == true)
                            {
                                storedPin = pin;
                                return true;
                            }
                            else
                            {
                                storedPin = "";
                                System.Windows.Forms.MessageBox.Show(
                                    ResourceStrings.StringTable.uxNGTSVKIAB(303978));
                                return false;
                            }

                        }
                    }

                }
                else
                {
                    // Reached when no PIN is cached, for example on a first call outside the
                    // client path, or after a device change cleared the cache. The steps mirror
                    // the branch for a rejected cached PIN.
                    PinDialogs.PinEntryDialog f = new PinDialogs.PinEntryDialog();
                    f.ShowDialog();
                    pin = f.GetPin();
                    if (f.exit == ResourceStrings.StringTable.uxNGTSVKIAB(303940))
                    {
                        storedPin = "";
                        return false;
                    }
                    if (pin == "")
                    {
                        storedPin = "";
                        System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303952));
                        return false;
                    }
                    else
                    {
                        bool e = VerifyPin(pin);
                        if (e == true)
                        {
                            storedPin = pin;
                            return true;
                        }
                        else
                        {
                            storedPin = "";
                            System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303978));
                            return false;
                        }

                    }
                }
                // Reached only when the cached PIN passed VerifyPin on the first try, so no dialog
                // was shown.
                return true;
            }
            catch (Exception)
            {
                // Any exception, including one from GetDeviceNum, the registry read or the dialog,
                // clears the cache and reports failure instead of propagating.
                storedPin = "";
                return false;
            }


        }

        
        // CA初始化
        public override int CAInit(int type)
        {
            try
            {
                // The ActiveX control is added to a new Form between BeginInit and EndInit so it
                // is initialised before other methods call into it. Only the control is kept in a
                // field; the Form is held in a local.
                axCtrl = new Axfly_OcxLib.Axfly_Ocx();
                System.Windows.Forms.Form aCSFormTemp = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(this.axCtrl)).BeginInit();
                aCSFormTemp.Controls.Add(this.axCtrl);

                ((System.ComponentModel.ISupportInitialize)(this.axCtrl)).EndInit();
                return 1;
            }
            catch (Exception e)
            {
                // The log entry joins a table prefix, the exception message, a newline, a second
                // prefix and the stack trace. The other methods follow the same pattern with their
                // own prefixes. A failed setup returns 0 and success returns 1.
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(903848) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // After this, most methods that touch axCtrl throw inside their try blocks and return
            // their failure values until CAInit runs again. Clearing keyCode and the PIN makes the
            // next signing or decryption re-read the device and ask for the PIN again.
            axCtrl = null;
            storedPin = "";
            keyCode = "";
        }
        public override int CertInit(int type, string verb, string svr)
        {
            try
            {
                // 0代表成功
                if (axCtrl.GetCAProperty(99, ResourceStrings.StringTable.uxNGTSVKIAB(4504)) != 0)
                {
                    // GetCAProperty with arguments 99 and entry 4504 returning 0 is read as a
                    // certificate being present. This maps the control's 0-on-success to the
                    // 1-on-success convention that CAInit also uses.
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(903908) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Returns whatever the control reports. An exception, such as the one thrown when
                // axCtrl is null, is logged and turned into an empty string.
                string retStr = axCtrl.CertSerialNumber;
                return retStr;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(903940) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                return "";
            }

        }

        public override string GetCertUnitName()
        {
            try
            {
                string retStr = axCtrl.CommonName;
                return retStr;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(903972) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                string retStr = axCtrl.CertValidEnd;
                // Drops the last four characters of the control's CertValidEnd text, so a
                // 14-character value keeps its first 10. A value shorter than four characters
                // makes Substring throw, which is logged and returns an empty string.
                retStr = retStr.Substring(0, retStr.Length - 4);
                return retStr;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(904006) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                return "";
            }
        }
        
        public override string GetCertDN(string certcontext)
        {
            try
            {
                string retStr = axCtrl.CertIssuer;
                // Returns the CertIssuer text minus its final two characters, so a 20-character
                // value yields 18. A value shorter than two characters throws and ends as an empty
                // string.
                retStr = retStr.Substring(0, retStr.Length - 2);
                return retStr;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(904038) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                string retStr = axCtrl.Cert_qm;
                return retStr;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(904074) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                return "";
            }
        }

        /*
         * 
         * 签名数据
         * 
         * */
        public override string SignData(string data, short type)
        {
            try
            {
                // 0代表成功
                // 不等于0代表证书不存在
                if (axCtrl.GetCAProperty(99, ResourceStrings.StringTable.uxNGTSVKIAB(4504)) != 0)
                {
                    // If no certificate is reported, there is no signature and no PIN prompt.
                    return "";
                }
                else
                {
                    // keyCode records which device the cached PIN belongs to. The first call
                    // stores it. When the key reports a different code, the cached PIN is dropped
                    // so EnsurePinVerified does not try the old device's PIN on the new one.
                    if (keyCode == "")
                    {
                        keyCode = axCtrl.KeyCode;
                    }
                    else
                    {
                        if (keyCode != axCtrl.KeyCode)
                        {
                            storedPin = "";
                            keyCode = axCtrl.KeyCode;
                        }
                    }
                }
                //确保用户的PIN码可用
                if (EnsurePinVerified() == false)
                {
                    return "";
                }

                // The signature is not a return value: it is read from returnValueS after
                // SOF_SignMessage, so these two steps must stay in this order.
                axCtrl.SOF_SignMessage(data);


                string signedmsg = axCtrl.returnValueS;
                return signedmsg;
            }
            catch (Exception e)
            {
                // The input data is appended after the stack trace, so a failing call records what
                // was being signed.
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(904108) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32656) +
                    data);
                return "";
            }
        }

        /*
         * 
         * 验证数据
         * 
         * */
        public override string DataVerify(string certcontext, string encryptsk, string data, short beforechange,
            string qian, short qiantype, short lishi)
        {
            string retStr;
            try
            {
                //调用返回验证结果
                retStr = axCtrl.VerifySign_NoKey(data, certcontext, encryptsk).ToString();
                // The control's verification result is turned into text and compared with entry
                // 4504, the same entry passed to GetCAProperty. A match yields entry 4400; any
                // other result, or an exception, yields entry 4504.
                if (retStr == ResourceStrings.StringTable.uxNGTSVKIAB(4504))
                {
                    return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
                }
                else
                {
                    return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
                }
            }
            catch (Exception e)
            {
                // Besides the error, the log records certcontext, encryptsk and data for the
                // failed verification.
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(904134) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32818) +
                    certcontext + ResourceStrings.StringTable.uxNGTSVKIAB(32832) + encryptsk + ResourceStrings.StringTable.uxNGTSVKIAB(32854) + data);
                return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
            }
        }

        /*
         * 在服务器上验证签名
         * 
         * */
        public override string DataVerifyOnServer(string certcontext, string encryptsk, string qian)
        {
            try
            {
                // The form body comes from a format string taking five values in this order: the
                // two fixed table entries, certcontext, qian and encryptsk.
                string firstArg = ResourceStrings.StringTable.uxNGTSVKIAB(904160);
                string secondArg = ResourceStrings.StringTable.uxNGTSVKIAB(904180);
                string url = ResourceStrings.StringTable.uxNGTSVKIAB(904208);
                string response = string.Empty;
                string postData = string.Format(ResourceStrings.StringTable.uxNGTSVKIAB(904308),
                    firstArg, secondArg, certcontext, qian, encryptsk);
                response = PostForm(url, postData);
                // Keeps the text strictly between the first start marker (entry 116) and the first
                // end marker (entry 92362). With the start marker at index 3 and the end marker at
                // index 8, characters 4 through 7 are returned. A missing end marker, or one
                // before the start marker, gives a negative length; Substring then throws and the
                // catch runs.
                response = response.Substring(response.IndexOf(ResourceStrings.StringTable.uxNGTSVKIAB(116)) + 1,
                    response.IndexOf(ResourceStrings.StringTable.uxNGTSVKIAB(92362)) -
                    response.IndexOf(ResourceStrings.StringTable.uxNGTSVKIAB(116)) - 1);
                // A reply equal to entry 873554 maps to entry 4504, any other extracted text maps
                // to entry 4400, and an exception also maps to 4504.
                if (response.Equals(ResourceStrings.StringTable.uxNGTSVKIAB(873554)))
                {
                    return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
                }
                return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(904446) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
            }
        }

        /*
         * 向服务器提交表单数据并返回应答内容
         * 
         * */
        public static string PostForm(string url, string postData)
        {
            // 120000 ms gives the request a two-minute timeout. With no cookie container, no
            // cookies are sent or kept.
            System.Net.HttpWebRequest httpReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            httpReq.Timeout = 120000;
            httpReq.CookieContainer = null;
            // The body is encoded with the encoding named by entry 904478. ContentLength is set
            // from the encoded byte count, not the character count, so multi-byte text is declared
            // with its true length.
            byte[] encData = System.Text.Encoding.GetEncoding(ResourceStrings.StringTable.uxNGTSVKIAB(904478)).GetBytes(postData);
            httpReq.Method = ResourceStrings.StringTable.uxNGTSVKIAB(92116);
            httpReq.ContentType = ResourceStrings.StringTable.uxNGTSVKIAB(92128);
            httpReq.ContentLength = encData.Length;
            // The using block closes the request stream before GetResponse, which then completes
            // the exchange. Exceptions from either step propagate to the caller;
            // DataVerifyOnServer catches them.
            using (System.IO.Stream stmReq = httpReq.GetRequestStream())
            {
                stmReq.Write(encData, 0, encData.Length);
            }
            System.Net.HttpWebResponse httpResp = (System.Net.HttpWebResponse)httpReq.GetResponse();
            using (System.IO.Stream streamResponse = httpResp.GetResponseStream())
            {
                if (streamResponse == null)
                {
                    return string.Empty;
                }

                // The reply is decoded with the same encoding as the request body. A null response
                // stream gives an empty string.
                using (System.IO.StreamReader streamRead = new System.IO.StreamReader(streamResponse, System.Text.Encoding.GetEncoding(ResourceStrings.StringTable.uxNGTSVKIAB(904478))))
                {
                    return streamRead.ReadToEnd();
                }
            }
        }

        /**
         * 
         * 消息加密
         * 
         * */
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the control's Cert_jm property; exceptions are logged and give an empty
                // string.
                string retStr = axCtrl.Cert_jm;
                return retStr;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(904492) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string key, string certfilename)
        {
            // Chooses between two ways of encrypting key. If certfilename names an existing file,
            // its certificate is used; File.Exists is false for a null or empty name. Otherwise
            // the certificate on the plugged-in key is used.
            if (System.IO.File.Exists(certfilename))
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(904534));
                // Four table strings are removed from the file text, one after another, before the
                // text goes to Encrypt_NoKey.
                string enCertData = System.IO.File.ReadAllText(certfilename);
                enCertData = enCertData.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(752), "")
                    .Replace(ResourceStrings.StringTable.uxNGTSVKIAB(810), "");
                enCertData = enCertData.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(864), "");
                enCertData = enCertData.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(870), "");
                try
                {
                    string str = axCtrl.Encrypt_NoKey(key, enCertData);
                    // Surrounding whitespace is trimmed, so a result made only of whitespace comes
                    // back as an empty string.
                    str = str.Trim();
                    if (str.Length == 0)
                    {
                        return "";
                    }

                    return str;
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.ERROR,
                        ResourceStrings.StringTable.uxNGTSVKIAB(904566) + e.Message + System.Environment.NewLine +
                        ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(904600));
                try
                {
                    //使用当前的证书对字符串进行加密
                    axCtrl.SOF_EncryptData(key);

                    // The ciphertext is read from returnValueS after SOF_EncryptData. This branch
                    // does not call EnsurePinVerified.
                    return axCtrl.returnValueS;
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.ERROR,
                        ResourceStrings.StringTable.uxNGTSVKIAB(904632) + e.Message + System.Environment.NewLine +
                        ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);

                    return "";
                }
            }
        }

        /*
         * 
         * 消息解密
         * 
         * */
        public override string GetDecryptSK(string encryptsk)
        {
            try
            {
                // 0代表成功
                // 不等于0代表证书不存在
                if (axCtrl.GetCAProperty(99, ResourceStrings.StringTable.uxNGTSVKIAB(4504)) != 0)
                {
                    // The gate matches SignData: a certificate must be present, a changed device
                    // code drops the cached PIN, and EnsurePinVerified must succeed before
                    // decryption.
                    return "";
                }
                else
                {
                    if (keyCode == "")
                    {
                        keyCode = axCtrl.KeyCode;
                    }
                    else
                    {
                        if (keyCode != axCtrl.KeyCode)
                        {
                            storedPin = "";
                            keyCode = axCtrl.KeyCode;
                        }
                    }
                }
                //确保用户的PIN码可用
                if (EnsurePinVerified() == false)
                {
                    return "";
                }
                //解密数据
                axCtrl.SOF_DecryptData(encryptsk);
                // The decrypted text comes back through returnValueS after SOF_DecryptData, so
                // these two steps must stay in order.
                return axCtrl.returnValueS;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(904666) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);

                return "";
            }
        }

        public override System.Text.StringBuilder EpClientJS()
        {
            // Outside a web request HttpContext.Current is null and appPath stays empty. Inside
            // one, appPath is the application path, a table entry and the millisecond part of the
            // current time (0 to 999).
            string appPath = "";
            if (System.Web.HttpContext.Current != null)
            {
                appPath = System.Web.HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringTable.uxNGTSVKIAB(33814) +
                          System.DateTime.Now.Millisecond;
            }

            // Lines are appended in a fixed order, each ending with a newline. Only the last line
            // carries appPath, placed between two table entries.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(904696));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(904766));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(905152));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(905524));
            
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(905882));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(906232));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(906590));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(889334));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(435810));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(906950));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(907374));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(908226));
            
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(908680));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(909218));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(910396));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(910750));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(217480));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(911332));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(318306) + appPath + ResourceStrings.StringTable.uxNGTSVKIAB(318462));

            return sb;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Returns a new builder holding two fixed table entries, each followed by a newline.
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(911678));
            sb.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(220838));
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            return sb;
        }

        public override string ZhengShuType()
        {
	    return ResourceStrings.StringTable.uxNGTSVKIAB(13234);
        }



        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int CheckUserPin(string data)
        {
            //初始化安元控件
            Axfly_OcxLib.Axfly_Ocx axCtrlIns = new Axfly_OcxLib.Axfly_Ocx();
            // A separate control instance is created and hosted in its own Form, so this check
            // does not depend on CAInit having run.
            System.Windows.Forms.Form aCSFormTemp = new System.Windows.Forms.Form();

            ((System.ComponentModel.ISupportInitialize)(axCtrlIns)).BeginInit();
            aCSFormTemp.Controls.Add(axCtrlIns);
            ((System.ComponentModel.ISupportInitialize)(axCtrlIns)).EndInit();
            try
            {
                // 0代表成功
                // 不等于0代表证书不存在
                if (axCtrlIns.GetCAProperty(99, ResourceStrings.StringTable.uxNGTSVKIAB(4504)) != 0)
                {
                    // Returns 0 both when no certificate is reported and when the key rejects the
                    // PIN, 1 when the key accepts it, and 2 when an exception occurs.
                    return 0;
                }
                else
                {
                    // 校验用户密码  0成功
                    int rett = axCtrlIns.SOF_CheckPin(data);
                    // cA插件校验成功
                    if (rett == 0)
                    {
                        // A PIN accepted here becomes the cached PIN that EnsurePinVerified tries
                        // before prompting, unless the client path replaces it from the registry.
                        // A rejection clears the cache.
                        storedPin = data;
                        return 1;
                    }
                    else
                    {
                        storedPin = "";
                        return 0;
                    }
                    
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(911900) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);

                return 2;
            }
            finally
            {
                axCtrlIns = null;
                aCSFormTemp = null;
            }
        }

        public override string CheckCert()
        {
            try
            {
                // The lookup of entry 4400 is the only statement in the try block, so the catch
                // runs only if that lookup throws.
                return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
            }
            catch
            {
                return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
            }
        }

        public override string GetDeviceNum()
        {
            string deviceNum = "";

            // 初始化安元控件
            Axfly_OcxLib.Axfly_Ocx axCtrlInstance = new Axfly_OcxLib.Axfly_Ocx();
            System.Windows.Forms.Form cSFormTemp = new System.Windows.Forms.Form();
            ((System.ComponentModel.ISupportInitialize) (axCtrlInstance)).BeginInit();
            cSFormTemp.Controls.Add(axCtrlInstance);
            ((System.ComponentModel.ISupportInitialize) (axCtrlInstance)).EndInit();

            try
            {
                /*
                *
                *  获取控件属性参数,版本信息，控件ID，硬件信息
                *
                */
                // 0代表成功
                // 不等于0代表证书不存在
                if (axCtrlInstance.GetCAProperty(99, ResourceStrings.StringTable.uxNGTSVKIAB(4504)) != 0)
                {
                    // If no certificate is reported, the device number is an empty string.
                    return "";
                }

                // KeyCode is the same property that SignData and GetDecryptSK compare with
                // keyCode. A null value becomes an empty string, so callers never receive null.
                deviceNum = axCtrlInstance.KeyCode;
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.ERROR,
                    ResourceStrings.StringTable.uxNGTSVKIAB(911930) + e.Message + System.Environment.NewLine +
                    ResourceStrings.StringTable.uxNGTSVKIAB(903880) + e.StackTrace);
                // Exceptions are logged and rethrown, so callers such as EnsurePinVerified must
                // catch them.
                throw e;
            }
            finally
            {
                axCtrlInstance = null;
                cSFormTemp = null;
            }

        }

        /// <summary>
        /// 返回签名信息的说明
        /// </summary>
        /// <returns>T_SignInfo.</returns>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so the three table keys
            // must all differ.
            System.Collections.Generic.Dictionary<string, string> retStrDes = new System.Collections.Generic.Dictionary<string, string>();
            retStrDes.Add(ResourceStrings.StringTable.uxNGTSVKIAB(29190), ResourceStrings.StringTable.uxNGTSVKIAB(29202));
            retStrDes.Add(ResourceStrings.StringTable.uxNGTSVKIAB(29214), ResourceStrings.StringTable.uxNGTSVKIAB(911966));
            retStrDes.Add(ResourceStrings.StringTable.uxNGTSVKIAB(31974), ResourceStrings.StringTable.uxNGTSVKIAB(913914));
            return retStrDes;
        }

        #region 注册表中的PIN码读取

        /// <summary>
        /// 从注册表读取设备对应的PIN码.
        /// </summary>
        /// <param name="deviceNum">The device num.</param>
        /// <returns>System.String.</returns>
        public static string ReadPinFromRegistry(string deviceNum)
        {
            try
            {
                string regValue;
                // The value is read from HKEY_CURRENT_USER under RegistryPath, named by the device
                // number.
                regValue = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, RegistryPath, deviceNum);
                // An empty string means no stored entry. Otherwise the value goes to Decrypt3DES
                // with an 8-character string made by right-padding the device number with '0' and
                // cutting it to 8: "AB12" gives "AB120000" and "ABCDEFGHIJ" gives "ABCDEFGH".
                if (regValue != "")
                {
                    string pin = NorvoBex.ComFunction.Decrypt3DES(regValue,
                        deviceNum.PadRight(8, '0').Substring(0, 8));
                    return pin;
                }

                return "";
            }
            catch (Exception)
            {
                // Any failure, including one inside Decrypt3DES, yields an empty PIN, which
                // EnsurePinVerified treats as no cached PIN.
                return "";
            }
        }

        /// <summary>
        /// 读取注册表中的值.
        /// </summary>
        /// <param name="curUser">The current user.</param>
        /// <param name="path">The path.</param>
        /// <param name="deviceNum">The device num.</param>
        /// <returns>System.String.</returns>
        public static string ReadRegistryValue(Microsoft.Win32.RegistryKey curUser,
            string path, string deviceNum)
        {
            string retValue = "";

            // A missing subkey makes OpenSubKey return null, and the method then returns an empty
            // string.
            Microsoft.Win32.RegistryKey myReg = curUser.OpenSubKey(path, true);
            if (myReg != null)
            {
                try
                {
                    // A missing value makes GetValue return null, and the exception from ToString
                    // is swallowed. Absent values and read errors therefore both come back as an
                    // empty string.
                    retValue = myReg.GetValue(deviceNum).ToString();
                }
                catch (Exception)
                {
                }
            }

            return retValue;
        }

        #endregion
    }
}
