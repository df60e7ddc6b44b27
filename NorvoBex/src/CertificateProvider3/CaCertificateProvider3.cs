/*
 * Adapts a COM component, created from a class ID in CAInit, to the NorvoBex.CommonCA contract.
 * Certificate lookups, signing, verification and envelope encryption and decryption are each
 * forwarded as late-bound InvokeMember calls on comObject. Three fields carry state between calls:
 * comObject, the lazily read certificateId and the PIN cached after the dialog. CAInit has to
 * succeed before most methods run, because they dereference comObject; their exceptions are
 * caught, logged and turned into empty strings or 0. The remaining members build page script text
 * or host ActiveX controls on a Form that is never shown.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.IO;
using System.Web;

namespace CertificateProvider3
{
    /// <summary>
    /// The attribute makes the compiler warn at each use of the class, but the class still compiles
    /// and runs as usual.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class CaCertificateProvider3 : NorvoBex.CommonCA
    {

        /// <summary>
        /// Empty strings mean "not known yet" to every method below. The two ProgIDs that GetProgID
        /// hands out are read from the string table here.
        /// </summary>
        public CaCertificateProvider3()
        {
            userPin = "";
            certificateId = "";
            progIds = new string[] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(114026) };
        }

        /// <summary>
        /// An empty value makes SignData and GetDecryptSK show the PIN dialog. Both clear it again
        /// when the COM login call returns anything but 1, so the next call asks for the PIN again.
        /// </summary>
        private string userPin;

        /// <summary>
        /// Filled only by ReadCertificateId. An empty value makes the lookup methods read it before
        /// they use it.
        /// </summary>
        private string certificateId;

        /// <summary>
        /// Stays null until CAInit or DataVerifyOnServer creates it, and CAClose sets it back to
        /// null.
        /// </summary>
        private object comObject;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return (int)NorvoBex.CABase.CALibrary.SHUGUANG;
        }

        private string[] progIds;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int flag)
        {
            try
            {
                // new Guid throws on a malformed string, and CreateInstance throws if the class is
                // not registered. Both cases fall into the catch, so the caller gets 0 instead of
                // 1.
                Type oType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(105406)));
                comObject = Activator.CreateInstance(oType);


                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(917954) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the reference is dropped. Afterwards, calls that reach comObject throw
            // NullReferenceException inside their try blocks and return their failure value,
            // except DataVerifyOnServer, which recreates the object.
            comObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int flag, string certpath, string certpwd)
        {
            try
            {
                // certpath and certpwd are not used. Clearing both caches makes the next operation
                // read the certificate id again and ask for the PIN again.
                userPin = "";
                certificateId = "";



                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918006) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return 0;

            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadCertificateId()
        {
            ShowLog(StringTable.StringTable.GetString2(918034));
            try
            {
                string s;
                // Calls a parameterless COM method and parses its string result. The parsed id is
                // stored in certificateId and also returned. On any exception the method returns
                // "" and leaves certificateId as it was.
                s = (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918066), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { })).ToString();
                ShowLog(StringTable.StringTable.GetString2(918092) + s);
                // If the first marker is missing, IndexOf returns -1 and Substring(0, -1) throws
                // ArgumentOutOfRangeException, which the catch turns into "".
                int strPos = s.IndexOf((StringTable.StringTable.GetString2(450380)));

                string tc = s.Substring(0, strPos);
                // Keeps everything from two characters past the start of the second marker up to
                // the end of tc. Example: tc has length 10 and the marker starts at index 3, so
                // the start is 5 and the length is 10-3-2=5, which keeps characters 5 to 9. If the
                // marker is missing, the start becomes -1+2=1 and the length becomes tc.Length-1,
                // so only the first character is dropped.
                certificateId = tc.Substring(tc.IndexOf((StringTable.StringTable.GetString2(450390))) + 2, tc.Length - tc.IndexOf((StringTable.StringTable.GetString2(450390))) - 2);

                return certificateId;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(918132) + ex.Message);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The return value of ReadCertificateId is ignored and the field is used instead.
                // If the read fails, the field stays empty and the empty id is still passed to the
                // COM call below.
                if (certificateId == "")
                {
                    ReadCertificateId();
                }

                // Gets a certificate object for the id. A result whose string form is empty means
                // no certificate was found, so the method logs that and returns "".
                object oCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918144), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certificateId });

                if (oCert.ToString() == "")
                {
                    ShowLog(StringTable.StringTable.GetString2(450442));
                    return "";
                }

                // Asks a second COM method for item 2 of that certificate object. GetCertValidDate
                // calls the same method with 12.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { oCert, 2 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918176) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (certificateId == "")
                {
                    ReadCertificateId();
                }
                // Here a different COM method takes the id itself, not a certificate object,
                // together with selector 1.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918208), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certificateId, 1 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918234) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return "";
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {

            try
            {
                if (certificateId == "")
                {
                    ReadCertificateId();
                }

                object oCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918144), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certificateId });


                // Same certificate-object route as GetCertSN, but with selector 12 and without the
                // empty-result check.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { oCert, 12 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918268) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return "";
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string dnType)
        {
            try
            {
                // dnType is ignored, and the result is always the same string-table entry.
                return StringTable.StringTable.GetString2(918304);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918378) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return "";

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (certificateId == "")
                {
                    ReadCertificateId();
                }
                // Returns the string form of the certificate object that GetCertSN and
                // GetCertValidDate query.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918144), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certificateId }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918414) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string strContext, short signType)
        {
            try
            {
                // The modal dialog blocks until it closes, and whatever GetPin returns is cached
                // as is.
                if (userPin == "")
                {
                    PinDialogs.PinDialog oFrmPin = new PinDialogs.PinDialog();
                    oFrmPin.ShowDialog();
                    userPin = oFrmPin.GetPin();
                }


                // ReadCertificateId is called again on every signing, which also refreshes
                // certificateId, and its result is passed with the PIN to the login method.
                // Convert.ToInt32 turns a null result into 0, so a null also counts as failure.
                // Any value but 1 clears the PIN.
                if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918452), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { ReadCertificateId(), userPin })) != 1)
                {
                    ShowLog(StringTable.StringTable.GetString2(450660));
                    userPin = "";
                    return "";
                }

                // Normally the read inside the login call has already set certificateId. This runs
                // again only if that read failed.
                if (certificateId == "")
                {
                    ReadCertificateId();
                }
                // signType is not used. Only the certificate id and strContext are passed to the
                // signing method.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105314), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certificateId, strContext }).ToString();
            }
            catch (Exception ex)
            {
                // The input text is added to the end of the error log entry.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918474) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + strContext);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string context, string sign, string orgContext, short signType, string certData, short checksourceflag, short checkcertflag)
        {
            try
            {
                object oRet;
                // certData, signType and the two check flags are not used. The COM method gets
                // sign, context and orgContext in that order.
                oRet = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918496), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { sign, context, orgContext });
                // The method returns one of two string-table entries, depending on whether the COM
                // result matches the first one. A null result throws at ToString, and the catch
                // then returns the second entry.
                if (oRet.ToString() == (StringTable.StringTable.GetString2(11324)))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);

                }
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918532) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + context + StringTable.StringTable.GetString2(94774) + sign + StringTable.StringTable.GetString2(94796) + orgContext);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string context, string sign, string orgContext)
        {
            try
            {
                object oRet;
                // This method does not need CAInit, because it creates the COM object itself when
                // none exists.
                if (comObject == null)
                {
                    Type oType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(105406)));
                    comObject = Activator.CreateInstance(oType);
                }

                oRet = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918496), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { sign, context, orgContext });
                // In this method, a result equal to entry 11324 gives entry 69826. Any other
                // value, a null result or an exception gives 11324.
                if (oRet != null)
                {

                    if (Convert.ToString(oRet) == (StringTable.StringTable.GetString2(11324)))
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                    else
                    {
                        return StringTable.StringTable.GetString2(11324);

                    }
                }
                else
                {
                    return StringTable.StringTable.GetString2(11324);
                }


            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918554) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (certificateId == "")
                {
                    ReadCertificateId();
                }
                // Fetches the encryption certificate for the current id. GetEncryptSK's fallback
                // branch passes the result of this same method, as an object, to its encryption
                // call.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918582), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certificateId }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918630) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string plainText, string EncryptCertStr)
        {

            string strResult;

            // EncryptCertStr is read as a file path only when a file by that name exists.
            // Otherwise it is ignored, and the certificate for the current id is used.
            if (File.Exists(EncryptCertStr))
            {
                ShowLog(StringTable.StringTable.GetString2(918668));

                string certResult;



                // Four string-table entries are removed from the file text, each Replace removing
                // every occurrence. The read happens outside the try, so I/O exceptions reach the
                // caller.
                certResult = File.ReadAllText(EncryptCertStr).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");

                certResult = certResult.Replace(StringTable.StringTable.GetString2(80340), "");
                certResult = certResult.Replace(StringTable.StringTable.GetString2(80346), "");



                try
                {
                    // Both branches call the same encryption method, with the certificate first
                    // and the plaintext second. Any exception gives "".
                    strResult = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918696), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certResult, plainText }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918742) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                    strResult = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(918772));
                // This logs certificateId before the lazy read below, so the log can show an empty
                // value.
                ShowLog(StringTable.StringTable.GetString2(918800) + certificateId);

                if (certificateId == "")
                {
                    ReadCertificateId();
                }

                try
                {
                    object oCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918582), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certificateId });
                    // Here the certificate object is passed as is, without converting it to a
                    // string first.
                    strResult = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918696), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { oCert, plainText }).ToString();

                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918828) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                    strResult = "";
                }



            }

            return strResult;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string cipherText)
        {
            try
            {
                // Same PIN caching as SignData: the dialog runs only while no PIN is cached.
                if (userPin == "")
                {
                    PinDialogs.PinDialog oFrmPin = new PinDialogs.PinDialog();
                    oFrmPin.ShowDialog();
                    userPin = oFrmPin.GetPin();
                }

                if (certificateId == "")
                {
                    ReadCertificateId();
                }


                ShowLog(StringTable.StringTable.GetString2(918858) + certificateId);
                // Unlike SignData, decryption stops with "" when no certificate id could be read.
                if (certificateId == "")
                {
                    ShowLog(StringTable.StringTable.GetString2(450866));
                    return "";
                }


                // The login uses the cached id. A result other than 1 is logged and clears the PIN
                // so the next call asks again.
                object oResult = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918452), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certificateId, userPin });
                if (Convert.ToInt32(oResult) != 1)
                {
                    ShowLog(StringTable.StringTable.GetString2(427626) + oResult.ToString());
                    userPin = "";
                    return "";
                }

                ShowLog(StringTable.StringTable.GetString2(918858) + certificateId);
                // Decrypts cipherText with the private key of the certificate id once the login
                // has succeeded.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918884), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[] { certificateId, cipherText }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(918930) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder loSigObject = new StringBuilder();
            string appPath = "";


            // HttpContext.Current is null outside an ASP.NET request. In that case appPath stays
            // empty and the script lines below are built without a path prefix.
            if (HttpContext.Current != null)
            {
                appPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(918956);
            }



            // UseCustomLayOut is inherited. The two branches differ in several lines, but both
            // insert appPath into two lines and end with the same entries.
            if (UseCustomLayOut)
            {
                loSigObject.AppendLine(StringTable.StringTable.GetString2(918986));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(919086));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(199042));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(919656));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(920132));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(920434));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(920718));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(921014));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(921276));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(226696));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(921502));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(391392));
                // appPath, the request's application path plus a fixed suffix, is placed between
                // two string-table entries.
                loSigObject.AppendLine(StringTable.StringTable.GetString2(921902) + appPath + StringTable.StringTable.GetString2(922030));

                loSigObject.AppendLine(StringTable.StringTable.GetString2(922690));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(923068));

                loSigObject.AppendLine(StringTable.StringTable.GetString2(923522) + appPath + StringTable.StringTable.GetString2(923652));

                loSigObject.AppendLine(StringTable.StringTable.GetString2(924614));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(924892));

            }
            else
            {


                loSigObject.AppendLine(StringTable.StringTable.GetString2(925260));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(919086));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(199042));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(925362));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(925910));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(926290));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(926664));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(733814));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(98328));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(317490));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(927052));

                loSigObject.AppendLine(StringTable.StringTable.GetString2(391392));

                // The same appPath insertion as in the custom layout, but between different
                // entries.
                loSigObject.AppendLine(StringTable.StringTable.GetString2(927530) + appPath + StringTable.StringTable.GetString2(927726));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(922690));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(923068));

                loSigObject.AppendLine(StringTable.StringTable.GetString2(923522) + appPath + StringTable.StringTable.GetString2(923652));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(924614));
                loSigObject.AppendLine(StringTable.StringTable.GetString2(924892));
            }

            return loSigObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder loSigObject = new StringBuilder();


            // Always returns the same two string-table entries, whatever the state.
            loSigObject.AppendLine(StringTable.StringTable.GetString2(307944));
            loSigObject.AppendLine(StringTable.StringTable.GetString2(928534));
            return loSigObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Returns an empty name.
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns a fixed string-table entry.
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder.
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string PinPass)
        {
            try
            {
                // The ActiveX wrapper is added to a Form between BeginInit and EndInit, so the
                // control is initialized before it is called. This path does not use comObject.
                AxIWEBOALib.AxDocEdit DocEdit1 = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form tmpForm1 = new System.Windows.Forms.Form();

                ((System.ComponentModel.ISupportInitialize)(DocEdit1)).BeginInit();
                tmpForm1.Controls.Add(DocEdit1);
                ((System.ComponentModel.ISupportInitialize)(DocEdit1)).EndInit();

                // The result has three values: 1 when the control accepts the PIN, 0 when it does
                // not, and 2 when an exception is thrown.
                if (DocEdit1.CheckUserPin(11, PinPass, "") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(928746) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                return 2;

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen DocEdit1 = null;

            try
            {

                // Hosts the control the same way as CheckUserPin, reads the serial with argument
                // 4, and disposes the control once the read succeeds.
                DocEdit1 = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(DocEdit1)).BeginInit();
                System.Windows.Forms.Form tmpForm1 = new System.Windows.Forms.Form();
                tmpForm1.Controls.Add(DocEdit1);
                ((System.ComponentModel.ISupportInitialize)(DocEdit1)).EndInit();
                string strTmp;


                strTmp = DocEdit1.ReadSerial(4);
                DocEdit1.Dispose();

                return strTmp;

            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(928776) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(917982) + ex.StackTrace);
                // Unlike the other methods, this one logs the exception and then rethrows it, so
                // callers get the exception instead of a fallback value.
                throw ex;
            }
            finally
            {


            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Always returns 1.
            return 1;
        }
    }
}
