/*
 * Wraps three COM components, created from class IDs held in the string table, behind the
 * NorvoBex.CommonCA contract: one reads certificate fields, one signs and verifies, and one
 * encrypts and decrypts with a certificate. CAInit must succeed before the certificate, signing
 * and envelope methods are used, because each of them invokes members on the objects it stores,
 * and CAClose drops those objects again. Every COM member is called late-bound through
 * InvokeMember, and the member names also come from the string table. Most methods catch
 * exceptions, log them through ShowLog and return an empty string, 0 or the verify-failure entry.
 * DataVerifyOnServer loads a verifier type from an assembly file on disk, and the remaining
 * overrides return fixed values or blocks of lines built from table entries.
 */
using System;
using System.Text;



namespace App.Certificates
{
    /// <summary>
    /// Overrides the CommonCA members; the concrete types of the three object fields are only known
    /// at run time, so every use of them goes through reflection.
    /// </summary>
    internal class CertificateSecurityProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Certificate-reading component. The field getters, SignData, GetEncryptSK and
        /// GetDecryptSK read from it.
        /// </summary>
        private object certReader;
        /// <summary>
        /// Signing component, used by SignData and DataVerify.
        /// </summary>
        private object signer;
        /// <summary>
        /// Envelope component, used by GetEncryptSK and GetDecryptSK.
        /// </summary>
        private object envelope;

        /// <summary>
        /// Filled by the constructor with two string-table entries. GetProgID returns this same
        /// array instance, so callers share it.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Fixed CA kind: the WXCA enum value cast to int.
        /// </summary>
        public override int CAType()
        {
            return (int)HebcaSvsClient.PKIConfig.CAType.WXCA;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Turns each CLSID string into a COM type and instantiates it. The objects are created in
        /// order, so if the second fails, the first is already stored and the others keep their
        /// previous values. A malformed CLSID throws from the Guid constructor, and an unregistered
        /// one throws from Activator.CreateInstance; either way the method logs the exception and
        /// returns 0 instead of 1.
        /// </summary>
        public override int CAInit(int nPort)
        {
            try
            {
                Type SecInstClass1 = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(3435386)));
                Type SecInstClass2 = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(3435462)));
                Type SecInstClass3 = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(3435538)));

                certReader = Activator.CreateInstance(SecInstClass1);
                signer = Activator.CreateInstance(SecInstClass2);
                envelope = Activator.CreateInstance(SecInstClass3);

                return 1;
            }
            catch (Exception ex)
            {
                // Each handler in this class builds its log the same way: its own table prefix,
                // the exception message, a newline, then the shared entry 3435642 and the stack
                // trace.
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3435614) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the references. Until CAInit runs again, the reader, signer and envelope
        /// methods hit a null reference, which their handlers log before returning their failure
        /// value.
        /// </summary>
        public override void CAClose()
        {
            certReader = null;
            signer = null;
            envelope = null;
        }

        /// <summary>
        /// Reports success as 1 without reading its arguments or touching the COM objects.
        /// </summary>
        public override int CertInit(int nPort, string bstrFriendName, string bstrUserPass)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3435666) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Reads a field in two steps: a preparing member called with an empty string, then a
        /// getter called with 0, whose result is converted with ToString. GetCertUnitName,
        /// GetCertConext and SignData use the same preparing member (entry 3435694).
        /// GetCertValidDate, GetCertEncrypt and the encryption methods use entry 3435886 instead.
        /// </summary>
        public override string GetCertSN()
        {
            string result;

            try
            {
                certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435694), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { "" });
                object objRetSN = certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435730), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { 0 });
                // If the COM getter returns null, ToString throws here, and the handler turns that
                // into an empty string.
                result = objRetSN.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3435772) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Same two-step read as GetCertSN, but with a different getter (entry 3435804).
        /// </summary>
        public override string GetCertUnitName()
        {
            string result;

            try
            {
                certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435694), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { "" });
                object objRetData = certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435804), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { 0 });
                result = objRetData.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3435852) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Uses the other preparing member. The value is returned exactly as the component renders
        /// it, with no date parsing here.
        /// </summary>
        public override string GetCertValidDate()
        {
            string result;

            try
            {
                certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435886), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { "" });
                object objRetValidTime = certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435924), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { 0 });
                result = objRetValidTime.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3435968) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                result = "";
            }

            return result;
        }


        /// <summary>
        /// Returns a fixed table entry whatever sContextName holds. No COM object is touched, so it
        /// gives the same result before CAInit as after.
        /// </summary>
        public override string GetCertDN(string sContextName)
        {
            try
            {
               return ResourceStrings.StringTable.uxNGTSVKIAB(2172092);
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436004) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the certificate context string; SignData reads the same value and hands it to
        /// the signer.
        /// </summary>
        public override string GetCertConext()
        {
            string result;

            try
            {
                certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435694), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { "" });
                object objRetData = certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(1715604), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { 0 });
                result = objRetData.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436040) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Gets the context the same way GetCertConext does, then passes context and data, in that
        /// order, to the signer's signing member. The result is returned as a string, or "" after
        /// logging on any failure.
        /// </summary>
        public override string SignData(string data, short nType)
        {
            string result;

            try
            {
                certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435694), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { "" });
                object objRetData = certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(1715604), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { 0 });
                string szCertContext = objRetData.ToString();
                object objRetSign = signer.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3436078), System.Reflection.BindingFlags.InvokeMethod, null, signer, new object[] { szCertContext, data });
                result = objRetSign.ToString();
            }
            catch (Exception ex)
            {
                // This log also appends the input data after another table entry.
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436096) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32656) + data);
                result = "";
            }

            return result;
        }

        /// <summary>
        /// The COM verify call receives sigedData, then data, then szIDOrContext. Its result goes
        /// through Convert.ToBoolean: true gives entry 4400 and false gives entry 4504. A string
        /// such as "abc" makes the conversion throw, which also ends in entry 4504.
        /// </summary>
        public override string DataVerify(string data, string sigedData, string szIDOrContext, short nSignMethod, string szSignAlgm, short nRandomSource, short nHashSource)
        {
            string result;

            try
            {
                object objRetVal = signer.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3436118), System.Reflection.BindingFlags.InvokeMethod, null, signer, new object[] { sigedData, data, szIDOrContext });
                bool isSucc = Convert.ToBoolean(objRetVal);

                if (isSucc)
                {
                    result = ResourceStrings.StringTable.uxNGTSVKIAB(4400);
                }
                else
                {
                    result = ResourceStrings.StringTable.uxNGTSVKIAB(4504);
                }
            }
            catch (Exception ex)
            {
                // The log adds data, sigedData and szIDOrContext, each after its own table label.
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436152) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32818) + data + ResourceStrings.StringTable.uxNGTSVKIAB(32832) + sigedData + ResourceStrings.StringTable.uxNGTSVKIAB(32854) + szIDOrContext);
                result = ResourceStrings.StringTable.uxNGTSVKIAB(4504);
            }

            return result;
        }

        /// <summary>
        /// Keeps DataVerify's contract but uses a managed type loaded from disk. It looks up a
        /// public method with the same table name as the signer's verify member, creates a new
        /// instance on each call with the parameterless constructor, and invokes it with the signed
        /// value, the data and the context. Exceptions from GetVerifierType are caught here too, so
        /// every failure ends as entry 4504.
        /// </summary>
        public override string DataVerifyOnServer(string data, string enveledDataSigned, string szIDOrContext)
        {
            try
            {
                Type type = GetVerifierType();
                // GetMethod by name alone throws AmbiguousMatchException if the type has overloads
                // of that name; the handler below catches it.
                System.Reflection.MethodInfo method = type.GetMethod(ResourceStrings.StringTable.uxNGTSVKIAB(3436118));
                if (method == null)
                {
                    throw new Exception(ResourceStrings.StringTable.uxNGTSVKIAB(337200));
                }
                object invoke = Activator.CreateInstance(type);
                object[] p = new object[3]
                {
                    enveledDataSigned,
                    data,
                    szIDOrContext
                };
                object ret = method.Invoke(invoke, p);
                // The null check makes a void method or a null return count as a failed
                // verification.
                if (ret != null && Convert.ToBoolean(ret))
                {
                    return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
                }
                else
                {
                    return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
                }
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436174) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
            }
        }
        /// <summary>
        /// Picks the base folder by host: the mapped web folder while an HTTP request is current,
        /// otherwise the application's startup folder.
        /// </summary>
        private Type GetVerifierType()
        {
            string path = "";
            if (System.Web.HttpContext.Current != null)
            {
                // Server.MapPath turns the table entry, a virtual path, into a physical folder of
                // the web application.
                path = System.Web.HttpContext.Current.Server.MapPath(ResourceStrings.StringTable.uxNGTSVKIAB(337406));
            }
            else
            {
                path = System.Windows.Forms.Application.StartupPath;
            }
            System.Reflection.Assembly ass = null;
            try
            {
                // Assembly.LoadFile needs an absolute path. The folder and the file-name entry are
                // joined by plain concatenation, with no separator added. On any load failure, a
                // new exception carrying only a table message replaces the original one.
                ass = System.Reflection.Assembly.LoadFile(path + ResourceStrings.StringTable.uxNGTSVKIAB(3436202));
            }
            catch
            {
                throw new Exception(ResourceStrings.StringTable.uxNGTSVKIAB(3436230));
            }
            // Assembly.GetType returns null, rather than throwing, when the name is missing, hence
            // the explicit check.
            Type mytype = ass.GetType(ResourceStrings.StringTable.uxNGTSVKIAB(3436306));
            if (mytype == null)
            {
                throw new Exception(ResourceStrings.StringTable.uxNGTSVKIAB(337562));
            }
            return mytype;
        }

        /// <summary>
        /// Reads the certificate through the second preparing member and getter entry 3436342.
        /// GetEncryptSK's fallback and GetDecryptSK read the same value and pass it to the
        /// envelope.
        /// </summary>
        public override string GetCertEncrypt()
        {
            string result;

            try
            {
                certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435886), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { "" });
                object objRetData = certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3436342), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { 0 });
                result = objRetData.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436378) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                result = "";
            }

            return result;
        }

        /// <summary>
        /// szCertContext may be a path to a certificate file. If that file exists, its text is
        /// used; otherwise the certificate comes from the reader, as in GetCertEncrypt.
        /// </summary>
        public override string GetEncryptSK(string data, string szCertContext)
        {
            string result;

            // File.Exists returns false for null, empty or invalid paths, so those inputs take the
            // reader branch.
            if (System.IO.File.Exists(szCertContext))
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436416));
                // Removes every occurrence of two table entries from the whole file text.
                // ReadAllText sits outside the try, so a read error here reaches the caller
                // instead of being logged.
                string sEncryptCerContent = System.IO.File.ReadAllText(szCertContext).Replace(ResourceStrings.StringTable.uxNGTSVKIAB(752), "").Replace(ResourceStrings.StringTable.uxNGTSVKIAB(810), "");

                try
                {
                    // The envelope's encrypt member receives the certificate text first and the
                    // data second.
                    object objRetData = envelope.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3436444), System.Reflection.BindingFlags.InvokeMethod, null, envelope, new object[] { sEncryptCerContent, data });
                    result = objRetData.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436482) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436512));

                try
                {
                    // Same read as GetCertEncrypt. Its result becomes the certificate argument of
                    // the same encrypt member.
                    certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435886), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { "" });
                    object objRetOrgCert = certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3436342), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { 0 });
                    object objRetData = envelope.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3436444), System.Reflection.BindingFlags.InvokeMethod, null, envelope, new object[] { objRetOrgCert.ToString(), data });
                    result = objRetData.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436540) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                    result = "";
                }
            }

            return result;
        }

        /// <summary>
        /// Always takes the certificate from the reader and has no file option. The envelope's
        /// other member (entry 3436570) receives that certificate and encryptedData.
        /// </summary>
        public override string GetDecryptSK(string encryptedData)
        {
            string result;

            try
            {
                certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3435886), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { "" });
                object objRetOrgCert = certReader.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3436342), System.Reflection.BindingFlags.InvokeMethod, null, certReader, new object[] { 0 });
                object objRetData = envelope.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(3436570), System.Reflection.BindingFlags.InvokeMethod, null, envelope, new object[] { objRetOrgCert.ToString(), encryptedData });
                result = objRetData.ToString();
            }
            catch (Exception ex)
            {
                ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(3436608) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(3435642) + ex.StackTrace);
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Builds a block of table lines, each ending in a newline. There are 17 lines with
        /// UseCustomLayOut set and 15 without it. Both start with entry 62018 and end with the same
        /// five entries, so a change to those shared entries affects both layouts.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strInitObject = new StringBuilder();

            if (this.UseCustomLayOut)
            {
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(62018));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3436634));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3436996));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3437358));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3437688));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3438020));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1210350));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3438294));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3438774));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3439344));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3439772));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3440128));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3440654));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3441116));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3441564));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(2177020));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(97536));
            }
            else
            {
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(62018));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3442030));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3442466));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3442908));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3443338));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3443770));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3444142));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3444462));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3445024));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3445680));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3439772));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3441116));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3441564));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(2177020));
                strInitObject.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(97536));
            }
            return strInitObject;
        }

        /// <summary>
        /// Four fixed table lines, with no branching on layout.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strInitObj = new StringBuilder();
            strInitObj.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3446264));
            strInitObj.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3446474));
            strInitObj.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3446690));
            strInitObj.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(3446916));
            return strInitObj;
        }

        /// <summary>
        /// No name is supplied; the result is always an empty string.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns a fixed table entry.
        /// </summary>
        public override string ZhengShuType()
        {
            return ResourceStrings.StringTable.uxNGTSVKIAB(13234);
        }

        /// <summary>
        /// Returns a new, empty builder rather than null, so callers can append to it.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strInitObject = new StringBuilder();
            return strInitObject;
        }

        /// <summary>
        /// Returns SUCCESS_PIN_NO_IMPORTANCE for any PIN, including null or empty, without calling
        /// any component.
        /// </summary>
        public override int CheckUserPin(string szUserPin)
        {
            return (int)HebcaSvsClient.PKIConfig.CheckUserPinRetVal.SUCCESS_PIN_NO_IMPORTANCE;
        }

        /// <summary>
        /// Fixed certificate kind: the NORMAL enum value.
        /// </summary>
        public override int GetCerType()
        {
            return (int)HebcaSvsClient.PKIConfig.CertType.NORMAL;
        }

        /// <summary>
        /// Only fills progIds. The COM objects are not created until CAInit runs.
        /// </summary>
        public CertificateSecurityProvider()
        {
            progIds = new string[] { ResourceStrings.StringTable.uxNGTSVKIAB(2281792), ResourceStrings.StringTable.uxNGTSVKIAB(2281858) };
        }
    }

}
