/*
 * Adapts a late-bound COM component to the NorvoBex.CommonCA contract, so certificate reading,
 * signing, verification, encryption and client-page markup all go through one shared certObject.
 * CAInit creates that object from a CLSID held in the string table. CheckUserPin and GetDeviceNum
 * each create a fresh one, replacing whatever was there, and CAClose drops it. Every device call
 * is made by InvokeMember with a method name from StringTable.GetString2, so member names and
 * argument shapes are checked only at run time. InitCertDevice runs the shared opening sequence,
 * LoginWithPin repeats it and adds a modal PIN prompt, and some operations call one of them first.
 */
using CaContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;

namespace Certificates.Client
{
    /// <summary>
    /// Each CertificateClient12 object holds its own certObject; nothing is static, so separate
    /// instances do not share a component.
    /// </summary>
    class CertificateClient12 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Null until CAInit, CheckUserPin or GetDeviceNum creates it, and null again after
        /// CAClose. Touching it while null throws NullReferenceException. The try blocks turn that
        /// into a log entry and an empty or fixed result, but LoginWithPin and InitCertDevice let
        /// it reach their caller.
        /// </summary>
        private object certObject;

        /// <summary>
        /// CA check method of CAType
        /// </summary>
        /// <returns>CaCertType = 128</returns>
        override public int CAType()
        {
            // Constant, not tied to the caType argument that CAInit receives.
            return 128;
        }

        /// <summary>
        /// Component name
        /// </summary>
        /// <returns>ProgIdList</returns>
        string[] progIds = new string[] { "", "" };
        /// <summary>
        /// Returns the progIds array itself, not a copy, so a caller that writes into it changes
        /// what later calls see; both entries are empty strings.
        /// </summary>
        override public string[] GetProgID()
        {
            return this.progIds;
        }

        /// <summary>
        /// Connect B/S SignProgId Component
        /// </summary>
        /// <param name="caType">CA type</param>
        /// <returns>1 Yes,0 No</returns>
        override public int CAInit(int caType)
        {
            try
            {
                // Guid's constructor throws FormatException if the table string is not a GUID, and
                // a failure to create the COM instance surfaces from CreateInstance. Both land in
                // the catch, which returns 0 and leaves certObject as it was.
                System.Type activatorType = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
                certObject = Activator.CreateInstance(activatorType);
                // 1 only means the instance exists; nothing has been invoked on it yet, so device
                // state is first checked by InitCertDevice.
                return 1;
            }
            catch (Exception ex)
            {
                // Every handler in this class logs the same shape: a table prefix, ex.Message, a
                // newline, the shared prefix 2245230 and ex.StackTrace.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245202) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// Free Plug-In Resource
        /// </summary>
        override public void CAClose()
        {
            // Only drops the reference; no member is invoked on the component first, and any later
            // call needing certObject fails until it is recreated.
            this.certObject = null;
        }

        /// <summary>
        /// Maps InitCertDevice's bool to 1 or 0, and turns any exception into a logged 0, including
        /// the NullReferenceException when CAInit has not succeeded.
        /// </summary>
        override public int CertInit(int mode, string param1, string param2)
        {
            try
            {
                if (InitCertDevice())
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245254) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return 0;
            }
        }

        /// <summary>
        /// Cert Login
        /// </summary>
        /// <returns>true=Success</returns>
        public bool LoginWithPin()
        {
            // Calls member 427390 with 2; a zero result skips the whole sequence and reaches the
            // final return true, so login counts as done without a prompt.
            if (Convert.ToInt32(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), BindingFlags.InvokeMethod, null, certObject, new object[] { 2 })) != 0)
            {
                // Member 427418 runs here, before the index lookup, and again on each later
                // failure exit of this method.
                this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certObject, new object[0]);
                // The index stays an object and is passed unconverted to 427508; only the
                // comparison converts it, and a negative value shows a message and returns false.
                object certIndex = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, certObject, new object[0]);
                if (Convert.ToInt32(certIndex) < 0)
                {
                    ShowLog(StringTable.StringTable.GetString2(427486));
                    return false;
                }
                this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, certObject, new object[] { certIndex });
                this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), BindingFlags.InvokeMethod, null, certObject, new object[0]);
                // A nonzero 427582 result ends with false after 427418; unlike InitCertDevice,
                // member 830762 is not called on this path.
                if (Convert.ToInt32(certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, certObject, new object[0])) != 0)
                {
                    this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certObject, new object[0]);
                    return false;
                }
                // ShowDialog is modal, so the thread blocks until the dialog closes; GetPin is
                // then read whatever way the dialog was closed.
                PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
                pinDialog.ShowDialog();
                string pin = pinDialog.GetPin();
                // Passes 2 and the entered PIN, and succeeds only when the result's text equals
                // table entry 69826 exactly. A null result throws NullReferenceException, which
                // this method does not catch.
                if (this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427602), BindingFlags.InvokeMethod, null, this.certObject, new object[] { 2, pin }).ToString() == StringTable.StringTable.GetString2(69826))
                    return true;
                // On a rejected PIN, 427418 runs, a message is shown and false returned; no retry
                // is offered.
                this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, this.certObject, new object[0]);
                ShowLog(StringTable.StringTable.GetString2(427626));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the same steps as LoginWithPin up to the 427582 check, but without the PIN prompt.
        /// True comes back both when the sequence completes and when the first call returns 0, so
        /// it does not tell which path ran. There is no try block, so COM and null errors reach the
        /// caller.
        /// </summary>
        public bool InitCertDevice()
        {
            if (Convert.ToInt32(this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), BindingFlags.InvokeMethod, null, certObject, new object[] { 2 })) != 0)
            {
                this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certObject, new object[0]);
                object certIndex = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, certObject, new object[0]);
                if (Convert.ToInt32(certIndex) < 0)
                {
                    ShowLog(StringTable.StringTable.GetString2(427486));
                    return false;
                }
                this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, certObject, new object[] { certIndex });
                this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), BindingFlags.InvokeMethod, null, certObject, new object[0]);
                if (Convert.ToInt32(certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, certObject, new object[0])) != 0)
                {
                    // On this failure exit, 830762 is issued before 427418.
                    this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(830762), BindingFlags.InvokeMethod, null, certObject, new object[0]);
                    this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certObject, new object[0]);
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Get Cert SN
        /// </summary>
        /// <returns>sn Value</returns>
        override public string GetCertSN()
        {
            try
            {
                // Fetches the object for key id 427672 with selector 7, the pair GetCertConext,
                // GetCertUnitName and SignData also use, then passes it with 3 to 427898 and
                // returns the text.
                object cert = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certObject, new object[] { StringTable.StringTable.GetString2(427672), 7 });
                return (this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, this.certObject, new object[] { cert, 3 })).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245282) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Get Cert Org Name
        /// </summary>
        /// <returns>Subject Org Name</returns>
        override public string GetCertUnitName()
        {
            try
            {
                object cert = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certObject, new object[] { StringTable.StringTable.GetString2(427672), 7 });
                // Passes the fetched object, 1, table string 427808 and 0 to 427708; unlike
                // GetCertConext, no InitCertDevice call comes first.
                return (this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, this.certObject, new object[] { cert, 1, StringTable.StringTable.GetString2(427808), 0 })).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245314) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Get certificate expire time
        /// </summary>
        /// <returns>Cert Expire time</returns>
        override public string GetCertValidDate()
        {
            try
            {
                // Uses key id 427862 with selector 8, the pair GetCertEncrypt and GetEncryptSK's
                // fallback branch also use, instead of 427672 with 7.
                object cert = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certObject, new object[] { StringTable.StringTable.GetString2(427862), 8 });
                // Keeps characters 14 to 22 of the returned text. A string shorter than 23
                // characters makes Substring throw ArgumentOutOfRangeException, which ends in the
                // catch and returns an empty string.
                string date = (this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, this.certObject, new object[] { cert, 6 })).ToString().Substring(14, 9);
                // Splits the nine kept characters 5, 2 and 2 with table entry 68788 between them.
                // That is slice positions 0–4, 5–6 and 7–8, or 14–18, 19–20 and 21–22 of the
                // original, so the result is two separators longer than the slice.
                return date.Substring(0, 5) + StringTable.StringTable.GetString2(68788) + date.Substring(5, 2) + StringTable.StringTable.GetString2(68788) + date.Substring(7, 2);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245348) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Get Cert DN
        /// </summary>
        /// <param name="sn">Cert SN</param>
        /// <returns>DN</returns>
        override public string GetCertDN(string sn)
        {
            try
            {
                // Returns a fixed table string whatever sn is; the component is not called.
                return StringTable.StringTable.GetString2(427984);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245384) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Get the sign cert content
        /// </summary>
        /// <returns>Cert content</returns>
        override public string GetCertConext()
        {
            try
            {
                this.InitCertDevice();
                // Returns the 427672/7 object's ToString directly, and runs whether InitCertDevice
                // returned true or false.
                return this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.certObject, new object[] { StringTable.StringTable.GetString2(427672), 7 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245420) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Sign Data
        /// </summary>
        /// <param name="toSignData">Data to sign</param>
        /// <param name="hashAlg">Sign Hash Alg</param>
        /// <returns>P7 String</returns>
        override public string SignData(string toSignData, short hashAlg)
        {
            try
            {
                // LoginWithPin runs first, so its sequence and any PIN dialog come before the
                // signing call; the calls below run whatever it returns.
                this.LoginWithPin();
                object cert = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certObject, new object[] { StringTable.StringTable.GetString2(427672), 7 });
                // Converts the input string through 428326; the same conversion comes before the
                // 428670 call in both branches of GetEncryptSK.
                object data = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.certObject, new object[] { toSignData });
                // Calls 428364 with the key id, 4, the fetched object and the converted data, and
                // returns the result as text.
                return (this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428364), BindingFlags.InvokeMethod, null, this.certObject, new object[] { StringTable.StringTable.GetString2(427672), 4, cert, data })).ToString();
            }
            catch (Exception ex)
            {
                // The log entry appends the whole toSignData after table entry 94638, so the
                // entry's size grows with the input.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245458) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + toSignData);

                return "";
            }
        }

        /// <summary>
        /// Verify Sign data
        /// </summary>
        /// <param name="toSignData">元数据</param>
        /// <param name="cert">Cert</param>
        /// <param name="signData">P7 String</param>
        /// <param name="signDataAlg">Hash Alg</param>
        /// <param name="signType">SignType</param>
        /// <param name="outCertAlg">证书多包信息Alg</param>
        /// <param name="outDataAlg">signData outdata</param>
        /// <returns></returns>
        override public string DataVerify(string toSignData, string cert, string signData, short signDataAlg, string signType, short outCertAlg, short outDataAlg)
        {
            try
            {
                // Passes the caller's cert and signData to 428418 as given; no device open comes
                // first, but certObject must still exist.
                object verifyResult = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428418), BindingFlags.InvokeMethod, null, this.certObject, new object[] { cert, signData });
                // string.Equals here is ordinal and case-sensitive, comparing the 428454 text with
                // toSignData; a null from 428454 throws and goes to the catch.
                if ((this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428454), BindingFlags.InvokeMethod, null, this.certObject, new object[] { verifyResult })).ToString().Equals(toSignData))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                // A mismatch returns the same entry as the catch below, so the return value alone
                // does not separate a failed comparison from an error.
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // Writes toSignData, cert and signData into the log, each after its own table
                // prefix.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245480) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + toSignData + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signData);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// Get Encrypt Cert
        /// </summary>
        /// <returns>Encrypt Cert Data</returns>
        override public string GetCertEncrypt()
        {
            try
            {
                this.InitCertDevice();
                // Returns the 427862/8 object's text; this is the same object that GetEncryptSK's
                // fallback branch passes to 428670.
                return (this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.certObject, new object[] { StringTable.StringTable.GetString2(427862), 8 })).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245502) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Encrypt data with the cert read from certFilePath, or with the own encrypt cert when the file is missing
        /// </summary>
        /// <param name="data">Data to encrypt</param>
        /// <param name="certFilePath">Cert file path</param>
        /// <returns>EncData</returns>
        override public string GetEncryptSK(string data, string certFilePath)
        {
            // Stays empty unless a 428670 call completes; each catch below returns an empty string
            // directly.
            string result = "";
            // File.Exists returns false for a null, empty or inaccessible path, so those cases
            // take the fallback branch instead of throwing.
            if (System.IO.File.Exists(certFilePath))
            {
                ShowLog(StringTable.StringTable.GetString2(2245540));
                // The read sits outside the try, so an I/O error here propagates to the caller.
                // Four table strings are then removed in turn, and the remaining text goes
                // straight to 428670 in place of a fetched object.
                string certText = System.IO.File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    object dataObject = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, certObject, new object[] { data });
                    // 101 is passed in both branches; only the first argument differs between
                    // them.
                    result = (this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, this.certObject, new object[] { certText, 101, dataObject })).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245568) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(2245598));
                try
                {
                    // Without a file, the 427862/8 object from the component is used; no
                    // InitCertDevice or LoginWithPin call comes first.
                    object encCert = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, certObject, new object[] { StringTable.StringTable.GetString2(427862), 8 });
                    object dataObject = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.certObject, new object[] { data });
                    result = (this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, this.certObject, new object[] { encCert, 101, dataObject })).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245626) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                    return "";
                }
            }
            return result;
        }

        /// <summary>
        /// Get DecryptSK
        /// </summary>
        /// <param name="encryptSK">Session Key</param>
        /// <returns>sessionKeyString</returns>
        override public string GetDecryptSK(string encryptSK)
        {
            try
            {
                // LoginWithPin comes before the 428806 call, which gets key id 427862 with 5 and
                // the caller's string.
                this.LoginWithPin();
                return (this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428806), BindingFlags.InvokeMethod, null, this.certObject, new object[] { StringTable.StringTable.GetString2(427862), 5, encryptSK })).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2245656) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Data Verify on Server
        /// </summary>
        /// <param name="p7SignData">p7SignData</param>
        /// <param name="srcData">Source Data</param>
        /// <param name="enCert">Server Cert</param>
        /// <returns></returns>
        override public string DataVerifyOnServer(string p7SignData, string srcData, string enCert)
        {
            // Returns a fixed table entry without reading any argument or calling the component.
            return StringTable.StringTable.GetString2(69826);
        }

        /// <summary>
        /// Get Cert Login Client Script
        /// </summary>
        override public StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string scriptPath = "";
            // HttpContext.Current is null outside an ASP.NET request. In that case scriptPath
            // stays empty and the second script line has nothing between its two table strings.
            if (System.Web.HttpContext.Current != null)
            {
                // DateTime.Now.Millisecond is 0 to 999, so the inserted number varies between
                // calls but can repeat; a call at .042 seconds inserts 42, not 042.
                scriptPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + System.DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
            }
            // Lines are appended in a fixed order, each ending in a newline, so the emitted script
            // follows the order of these table entries.
            script.AppendLine(StringTable.StringTable.GetString2(143060));
            script.AppendLine(StringTable.StringTable.GetString2(428880) + scriptPath + StringTable.StringTable.GetString2(429702));
            script.AppendLine(StringTable.StringTable.GetString2(430218));
            script.AppendLine(StringTable.StringTable.GetString2(437838));
            script.AppendLine(StringTable.StringTable.GetString2(438358));
            script.AppendLine(StringTable.StringTable.GetString2(438892));
            script.AppendLine(StringTable.StringTable.GetString2(439326));
            script.AppendLine(StringTable.StringTable.GetString2(2245682));
            script.AppendLine(StringTable.StringTable.GetString2(2246314));
            script.AppendLine(StringTable.StringTable.GetString2(2246660));
            script.AppendLine(StringTable.StringTable.GetString2(441018));
            script.AppendLine(StringTable.StringTable.GetString2(268398));
            script.AppendLine(StringTable.StringTable.GetString2(441768));
            script.AppendLine(StringTable.StringTable.GetString2(435580));
            script.AppendLine(StringTable.StringTable.GetString2(828918));
            script.AppendLine(StringTable.StringTable.GetString2(2247006));
            script.AppendLine(StringTable.StringTable.GetString2(829800));
            script.AppendLine(StringTable.StringTable.GetString2(151326));
            script.AppendLine(StringTable.StringTable.GetString2(118890));
            return script;
        }

        /// <summary>
        /// Get Cert Login Client Object
        /// </summary>
        override public StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Two fixed table lines; no request or device state is read.
            html.AppendLine(StringTable.StringTable.GetString2(152078));
            html.AppendLine(StringTable.StringTable.GetString2(265148));
            return html;
        }

        /// <summary>
        /// Get Cert login Client inputKeyPress,EpKeyDown Function Name
        /// </summary>
        override public string EpClientAxdName()
        {
            // Empty string whatever the state.
            return "";
        }

        /// <summary>
        /// Get ZhengShuType
        /// </summary>
        override public string ZhengShuType()
        {
            // Fixed table entry; the component is not consulted.
            return StringTable.StringTable.GetString2(69820);
        }


        /// <summary>
        /// Cert Login Client JS current js type
        /// </summary>
        override public StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder on each call.
            return new StringBuilder();
        }

        /// <summary>
        /// Check the user pin(just in offline webbrowser control)
        /// </summary>
        /// <param name="userPin"></param>
        /// <returns></returns>
        override public int CheckUserPin(string userPin)
        {
            try
            {
                // Creates a new instance on every call, replacing any certObject from CAInit, so
                // later calls on this object use this one.
                System.Type certType = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
                certObject = Activator.CreateInstance(certType);
                // InitCertDevice runs before the empty-PIN check, so its device calls happen even
                // for a null or empty userPin, which then yields 0.
                if (InitCertDevice() && !string.IsNullOrEmpty(userPin))
                {
                    // Result codes: 1 when the 427602 text equals entry 69826; 0 for a rejected or
                    // empty PIN or a failed open; 2 for any exception.
                    if ((this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427602), BindingFlags.InvokeMethod, null, this.certObject, new object[] { 2, userPin })).ToString() == StringTable.StringTable.GetString2(69826))
                        return 1;
                    this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, certObject, new object[0]);
                    return 0;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2247520) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return 2;
            }
        }

        /// <summary>
        /// Get Device Num
        /// </summary>
        override public string GetDeviceNum()
        {
            try
            {
                System.Type certType = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
                // Replaces certObject with a new instance, as CheckUserPin does.
                certObject = Activator.CreateInstance(certType);
                if (InitCertDevice())
                {
                    // Passes four fixed integers to 2247550, then turns the result into text
                    // through 428454, the same member DataVerify applies to its verify result.
                    object deviceData = certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(2247550), BindingFlags.InvokeMethod, null, certObject, new object[] { 65514, 1, 0, 1024 });
                    return (this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428454), BindingFlags.InvokeMethod, null, certObject, new object[] { deviceData })).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2247594) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2245230) + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Valid Cert
        /// </summary>
        /// <returns></returns>
        override public string CheckCert()
        {
            try
            {
                // Returns entry 11324, the value DataVerify gives on a match, without consulting
                // the component; the catch runs only if GetString2 throws.
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(69826);
            }
        }


        /// <summary>
        /// Get CA Cert Type
        /// </summary>
        /// <returns></returns>
        override public int GetCerType()
        {
            // Constant 1, separate from CAType's 128.
            return 1;
        }

        /// <summary>
        /// B/S Sign Push Data Pkg
        /// </summary>
        /// <returns>T_SignInfo</returns>
        override public Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary on each call, so callers may modify it; Add throws
            // ArgumentException if two key strings are equal.
            Dictionary<string, string> info = new Dictionary<string, string>();
            info.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
            info.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2247630));
            info.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2250138));
            return info;
        }
    }
}
