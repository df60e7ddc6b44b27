/*
 * Wraps a COM object, created from a class ID and driven by late binding, behind the
 * NorvoBex.CommonCA provider interface, so callers can open a key device, read certificate fields,
 * sign, verify and exchange session keys. CAInit, or DataVerifyOnServer, stores the instance in
 * _control. Most certificate, signing, verification and decryption methods first run OpenDevice,
 * which may open the device and ask for the PIN in a modal dialog, and then call COM methods by
 * name through InvokeMember. Member names and most literal strings come from
 * StringTable.GetString2 lookups by number. Most failures are caught, written with WriteLog, and
 * reported as 0 or an empty string; CAClose drops the COM reference.
 */
using System;
using LogLevel = NorvoBex.CABase.LogLevel;

namespace CertificateCom2
{
    /// <summary>
    /// The Obsolete attribute, with no error flag, only makes the compiler warn at each use of this
    /// class; the class still runs normally.
    /// </summary>
    [System.Obsolete("作废，具体咨询CA组")]
    class ComCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Holds the COM instance for every method. CAInit sets it, DataVerifyOnServer creates it
        /// on demand, and CAClose sets it back to null. While it is null, _control.GetType() throws
        /// NullReferenceException, and the try blocks turn that into a logged 0 or empty result.
        /// </summary>
        private object _control = null;


        /// <summary>
        /// Filled once by the constructor with two entries. GetProgID returns this same array
        /// reference, so if a caller writes into it, every later caller sees the change.
        /// </summary>
        string[] _progID = null;

        /// <summary>
        /// Get CA Company Type
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Returns a fixed code that does not depend on instance state, so neither the
            // constructor's work nor CAInit needs to have run.
            return 36;
        }


        /// <summary>
        /// Get Interface CLSID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Never null after construction, because the constructor always assigns a two-element
            // array.
            return _progID;
        }



        /// <summary>
        /// Get Key Module Exchange <br/>
        /// Init UKey Device
        /// </summary>
        /// <param name="iDevType">0:Key 1:Simulate 2:CSP</param>
        /// <returns></returns>
        public override int CAInit(int iDevType)
        {
            // iDevType is not used here. Each call creates a new COM instance and replaces any
            // earlier one. A looked-up string that is not a GUID makes the Guid constructor throw
            // FormatException, and a class that cannot be created makes CreateInstance throw; both
            // end in the catch, which returns 0.
            try
            {
                //create object
                Type controlType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
                _control = Activator.CreateInstance(controlType);

                return 1;
            }
            catch (Exception ex)
            {
                // Every handler in the class logs the same shape: a per-method prefix plus the
                // message, a newline, then entry 575444 followed by the stack trace.
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(575414) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Close module
        /// </summary>
        public override void CAClose()
        {
            // Only the reference is dropped; nothing is called on the COM object first. After
            // this, every method except CAInit and DataVerifyOnServer fails inside its catch until
            // CAInit runs again.
            _control = null;
        }
        /// <summary>
        /// Init Certification
        /// </summary>
        /// <returns>1:success 0:failure</returns>
        public override int CertInit(int iDevType, string strCertTimeFlag, string password)
        {
            try
            {
                // All three parameters are ignored, and OpenDevice always runs with 0, so any PIN
                // comes from the dialog rather than from password. True maps to 1 and false to 0,
                // and an exception such as a null _control is logged and gives 0.
                return this.OpenDevice(0) ? 1 : 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(575470) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// Init Certification Device
        /// </summary>
        /// <returns></returns>
        public bool OpenDevice(int iDevType)
        {
            // A probe call with argument 2 decides whether the full open sequence runs: it runs
            // when the probe returns nonzero or iDevType is 1. Otherwise the method returns true
            // without touching the device again. Convert.ToInt32 turns a null result into 0.
            // Example: probe 0 with iDevType 0 returns true at once; probe 5 runs the sequence
            // below.
            if (Convert.ToInt32(_control.GetType().InvokeMember(StringTable.StringTable.GetString2(427390),
                System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { 2 })) != 0 || iDevType == 1)
            {
                // The same argument-less call at entry 427418 is made again on each later failure
                // exit, so it runs both before the open and to undo a partly finished open.
                _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427418),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { });

                // A negative result means the open failed. Otherwise lRet is passed, still as the
                // raw object, to the call at entry 427508.
                Object lRet = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427448),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { });
                // Only values below zero count as failure here, so 0 goes on to the next step.
                if (Convert.ToInt32(lRet) < 0) //打开设备失败
                {
                    this.ShowLog(StringTable.StringTable.GetString2(427486));
                    return false;
                }

                _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427508),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { lRet });

                // This call's result is not checked; the next call's return value decides success.
                _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427548),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { });




                // Any nonzero result is a failure. The 427418 call runs before false is returned.
                if (Convert.ToInt32(_control.GetType().InvokeMember(StringTable.StringTable.GetString2(427582),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { })) != 0)
                {
                    //登记设备失败
                    _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427418),
                        System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { });
                    return false;
                }
                // ShowDialog blocks the calling thread until the dialog closes, and GetPin is read
                // only after that. Each time the full sequence runs, the dialog appears again, so
                // every caller of OpenDevice can prompt the user.
                PinDialogs.PinDialog io = new PinDialogs.PinDialog();
                io.ShowDialog();
                string pin = io.GetPin();





                // The PIN is passed with the same 2 that the probe call used.
                object pinResult = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427602),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { 2, pin });

                // Success means the result's text equals entry 69826. A null result makes ToString
                // throw, and that exception goes to the caller's catch.
                if (pinResult.ToString() == StringTable.StringTable.GetString2(69826))
                {
                    return true;
                }
                else
                {
                    // On a rejected PIN, the 427418 call runs and a message is shown before false
                    // is returned.
                    _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427418),
                        System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { });
                    this.ShowLog(StringTable.StringTable.GetString2(427626));

                    return false;//验证证书用户PIN码失败                
                }
            }
            else
            {
                // A probe result of zero with iDevType other than 1 counts as success with no
                // further device calls.
                return true;
            }
        }

        /// <summary>
        /// Get Certification Serial Number
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // The boolean result is discarded, so the calls below run whether or not the open
                // succeeded.
                this.OpenDevice(0);
                // Gets the certificate object with the selector pair (427672, 7), the same pair
                // used by GetCertUnitName, GetCertConext and SignData.
                object objCertDes = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427640),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { StringTable.StringTable.GetString2(427672), 7 });

                // Reads field 3 of that certificate object. A null result makes ToString throw,
                // which the catch turns into "".
                return _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427898),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[]{objCertDes,
                3
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(575500) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Get Unit Certification
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                this.OpenDevice(0);
                // Gets the same (427672, 7) certificate object as GetCertSN.
                object objCertDes = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427640),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { StringTable.StringTable.GetString2(427672),7 });

                // This lookup takes four arguments, with 1, entry 575534 and 0 following the
                // certificate object.
                return _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427708),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[]{objCertDes,1
                ,StringTable.StringTable.GetString2(575534),0}).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(575552) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Get Certification End Time
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                this.OpenDevice(0);
                // Uses the other selector pair (427862, 8), shared with GetCertEncrypt and the
                // device branch of GetEncryptSK.
                object objCertDes = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427640),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { StringTable.StringTable.GetString2(427862), 8 });

                // Takes 9 characters starting at index 14 of field 6. A text shorter than 23
                // characters throws ArgumentOutOfRangeException, and the caller gets "".
                string validDate = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427898),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { objCertDes, 6 }).ToString().Substring(14, 9);
                // Splits the 9 characters as 5, 2 and 2 and joins them with entry 68788. Example:
                // slice "ABCDEFGHI" becomes "ABCDE", separator, "FG", separator, "HI".
                return validDate.Substring(0, 5) + StringTable.StringTable.GetString2(68788) + validDate.Substring(5, 2) + StringTable.StringTable.GetString2(68788) + validDate.Substring(7, 2);

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(575588) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Get Certification DN
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string strKeyContainerName)
        {
            try
            {
                // Returns one fixed looked-up string whatever strKeyContainerName is, without
                // touching the COM object; the try covers only the lookup.
                return StringTable.StringTable.GetString2(575626);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(575814) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                return "";

            }

        }

        /// <summary>
        /// Get Certification Relative Information
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                this.OpenDevice(0);
                // Returns the text of the (427672, 7) certificate object directly, with no field
                // extraction.
                return _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427640),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { StringTable.StringTable.GetString2(427672), 7 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(575852) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// Server Sign Base64
        /// </summary>
        /// <param name="strSourceData"></param>
        /// <param name="iFormat">0:2002 1:2007</param>
        /// <returns></returns>
        public override string SignData(string strSourceData, short iFormat)
        {
            try
            {
                this.OpenDevice(0);
                // iFormat is not used; signing always works on the (427672, 7) certificate object.
                object objCertDes = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427640),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { StringTable.StringTable.GetString2(427672), 7 });

                // Converts the source data with the call at entry 428326, the same call
                // GetEncryptSK applies to strPub.
                object objContext = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(428326),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { strSourceData });

                // The signature comes from four arguments: entry 427672, mode 4, the certificate
                // object and the converted data.
                return _control.GetType().InvokeMember(StringTable.StringTable.GetString2(428364),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[]{
                StringTable.StringTable.GetString2(427672), 4, objCertDes, objContext
                }).ToString();

            }
            catch (Exception ex)
            {
                // The full source data is added to the log, so the log grows with the input size.
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(575892) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace
                    + StringTable.StringTable.GetString2(94638) + strSourceData);
                return "";
            }

        }
        /// <summary>
        /// Local Validate
        /// </summary>
        /// <param name="signedData"></param>
        /// <param name="SourceData"></param>
        /// <param name="strCertSN"></param>
        /// <param name="iHashType"></param>
        /// <param name="strCertBase64"></param>
        /// <param name="iCertBase64Type">0:CSP 1:Key 2:C# Encode</param>
        /// <param name="iFormat">0:2002 1:2007</param>
        /// <returns></returns>
        public override string DataVerify(string signedData, string SourceData, string strCertBase64, short iHashType, string strCertSN, short iCertBase64Type, short iFormat)
        {
            try
            {
                // iHashType, strCertSN, iCertBase64Type and iFormat are unused. The check runs
                // 428418 on the source data and certificate, runs 428454 on that result, and
                // compares the text to signedData with case-sensitive ordinal Equals.
                this.OpenDevice(0);

                object objCertDer = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(428418),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { SourceData, strCertBase64 });

                if (_control.GetType().InvokeMember(StringTable.StringTable.GetString2(428454),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { objCertDer }).ToString().Equals(signedData))
                {
                    // A match returns entry 11324; a mismatch returns 69826.
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(575916) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace
                    + StringTable.StringTable.GetString2(94760) + signedData
                    + StringTable.StringTable.GetString2(94774) + SourceData
                    + StringTable.StringTable.GetString2(94796) + strCertBase64);
                // Any exception returns the same value as a mismatch.
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Local Validate Cert Sign
        /// </summary>
        /// <param name="signedData"></param>
        /// <param name="SourceData"></param>
        /// <param name="strCertBase64"></param>
        /// <returns></returns>


        public override string DataVerifyOnServer(string signedData, string SourceData, string strCertBase64)
        {
            // Creates the COM object on demand with the same class ID as CAInit. It does not call
            // OpenDevice, so no PIN is asked for, and with no try block any exception reaches the
            // caller.
            if (_control == null)
            {
                Type controlType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
                _control = Activator.CreateInstance(controlType);
            }
            // Uses the same two-step computation and comparison as DataVerify.
            object objCertDer = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(428418),
                System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { SourceData, strCertBase64 });

            if (_control.GetType().InvokeMember(StringTable.StringTable.GetString2(428454),
                System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { objCertDer }).ToString().Equals(signedData))
            {
                // A match returns entry 69826 and a mismatch returns 11324; these two values are
                // swapped compared with DataVerify.
                return StringTable.StringTable.GetString2(69826);
            }
            else
            {
                return StringTable.StringTable.GetString2(11324);
            }
        }
        /// <summary>
        /// Get Cert Encrypt
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                this.OpenDevice(0);
                // Returns the text of the (427862, 8) certificate object, the same object
                // GetCertValidDate reads its date field from.
                return _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427640),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { StringTable.StringTable.GetString2(427862),
                8 
                }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(575940) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Encrypted SK Base64 <br/>
        /// </summary>
        /// <param name="strPub">Others Cert PubKey</param>
        /// <param name="strCertData">Decrypted Base64</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strPub, string strCertData)
        {
            string retdata;

            // Chooses the input source. If strCertData names an existing file, the file text is
            // used and OpenDevice is not called, so _control must already exist. Otherwise the
            // device certificate is used. File.Exists returns false for a null or empty string,
            // which selects the device branch.
            if (System.IO.File.Exists(strCertData))
            {
                this.ShowLog(StringTable.StringTable.GetString2(575980));

                // Reads the whole file. IO exceptions here are outside the try and reach the
                // caller.
                String strBase64 = System.IO.File.ReadAllText(strCertData);
                // Each Replace removes every occurrence of one looked-up string from the file text
                // before the text is passed to the COM call.
                strBase64 = strBase64.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                strBase64 = strBase64.Replace(StringTable.StringTable.GetString2(80340), "");
                strBase64 = strBase64.Replace(StringTable.StringTable.GetString2(80346), "");

                try
                {
                    // strPub is converted with the same 428326 call that SignData applies to the
                    // data.
                    object objPublicKey = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(428326),
                        System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { strPub });

                    // Mode 101 is used in both branches; only the first argument differs, file
                    // text here and the certificate object in the device branch.
                    retdata = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(428670),
                        System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { strBase64, 101, 
                    objPublicKey }).ToString();

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(576010) + ex.Message
                        + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                    return "";
                }

            }

            else
            {
                this.ShowLog(StringTable.StringTable.GetString2(576042));
                try
                {
                    this.OpenDevice(0);

                    // The device branch uses the (427862, 8) certificate object in place of file
                    // text.
                    object objContext = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(427640),
                        System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { StringTable.StringTable.GetString2(427862), 
                    8 });


                    object objPublicKey = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(428326),
                        System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { strPub });

                    retdata = _control.GetType().InvokeMember(StringTable.StringTable.GetString2(428670),
                        System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[] { 
                    objContext, 101, objPublicKey }).ToString();

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(576072) + ex.Message
                        + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                    return "";
                }

            }

            // retdata is assigned in the try of whichever branch ran; each catch returns "" first,
            // so this line is reached only on success.
            return retdata;
        }

        /// <summary>
        /// Get SK By Base64
        /// </summary>
        /// <param name="strContext">ContextData</param>
        /// <returns></returns>
        public override string GetDecryptSK(string strContext)
        {
            try
            {
                this.OpenDevice(0);

                // Decrypts strContext with entry 427862 and mode 5.
                return _control.GetType().InvokeMember(StringTable.StringTable.GetString2(428806),
                    System.Reflection.BindingFlags.InvokeMethod, null, _control, new Object[]{
                        StringTable.StringTable.GetString2(427862),5, strContext
                    }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(576104) + ex.Message
                    + Environment.NewLine + StringTable.StringTable.GetString2(575444) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Client JS
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Both branches emit the same leading lines and the same trailing nine lines; they
            // differ only in the middle block of lines.
            System.Text.StringBuilder htmlContext = new System.Text.StringBuilder();

            if (UseCustomLayOut)
            {
                htmlContext.AppendLine(StringTable.StringTable.GetString2(576132));
                // Stays empty outside an HTTP request, for example when HttpContext.Current is
                // null in a background thread.
                String random = "";
                if (System.Web.HttpContext.Current != null)
                {
                    // DateTime.Now.Millisecond is 0 to 999. Example: application path "/app" and
                    // millisecond 42 give "/app", entry 143306, "42", then entry 143346.
                    random = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + System.DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
                }

                htmlContext.AppendLine(StringTable.StringTable.GetString2(143406));
                // The value from random goes between two fixed pieces. When there is no request,
                // the two pieces are joined directly.
                htmlContext.AppendLine(StringTable.StringTable.GetString2(144190) + random + StringTable.StringTable.GetString2(145018));

                // Middle block used when UseCustomLayOut is true.
                htmlContext.AppendLine(StringTable.StringTable.GetString2(576276));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(576692));

                htmlContext.AppendLine(StringTable.StringTable.GetString2(577116));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(577428));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(160936));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(577738));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(161800));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(578156));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(578792));
                // From here to the end of the branch the lines match the default branch exactly.
                htmlContext.AppendLine(StringTable.StringTable.GetString2(149926));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(579336));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(579678));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(150402));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(150928));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(580206));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(102530));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(580572));
            }
            else
            {
                htmlContext.AppendLine(StringTable.StringTable.GetString2(576132));
                String random = "";
                if (System.Web.HttpContext.Current != null)
                {
                    random = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + System.DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
                }

                htmlContext.AppendLine(StringTable.StringTable.GetString2(143406));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(144190) + random + StringTable.StringTable.GetString2(145018));

                // Middle block used when UseCustomLayOut is false.
                htmlContext.AppendLine(StringTable.StringTable.GetString2(145536));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(146032));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(146534));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(146938));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(97972));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(147688));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(297682));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(148524));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(149240));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(149926));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(579336));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(579678));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(150402));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(150928));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(580206));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(102530));
                htmlContext.AppendLine(StringTable.StringTable.GetString2(580572));
            }

            return htmlContext;
        }
        /// <summary>
        /// Client Obj
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            // Builds three fixed lines from the table and reads no instance state.
            System.Text.StringBuilder htmlContext = new System.Text.StringBuilder();


            htmlContext.AppendLine(StringTable.StringTable.GetString2(152078));
            htmlContext.AppendLine(StringTable.StringTable.GetString2(104264));
            htmlContext.AppendLine(StringTable.StringTable.GetString2(104472));
            return htmlContext;
        }

        /// <summary>
        /// CLient Js for Js
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder htmlContext = new System.Text.StringBuilder();

            // Returns an empty builder rather than null, so callers can append to or read it
            // without a null check.
            return htmlContext;
        }

        /// <summary>
        /// Axd Name
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // An empty string rather than null.
            return "";
        }


        /// <summary>
        /// Cert File Extension
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Returns one fixed table entry that does not depend on instance state.
            return StringTable.StringTable.GetString2(69820);
        }


        /// <summary>
        /// Get User Pin Validate
        /// </summary>
        /// <param name="pin"></param>
        /// <returns></returns>
        public override int CheckUserPin(string pin)
        {
            // Ignores pin and makes no device call; the result is always 2.
            return 2;
        }

        /// <summary>
        /// Get User Cert Type
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Always 1, with no device access.
            return 1;
        }

        /// <summary>
        /// Only fills _progID; creating an instance does not touch the COM object, which is created
        /// by CAInit or DataVerifyOnServer.
        /// </summary>
        public ComCaProvider()
        {
            this._progID = new string[2]{
                StringTable.StringTable.GetString2(209538),StringTable.StringTable.GetString2(580760)};
        }
    }
}
