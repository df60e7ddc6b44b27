/*
 * Adapts one vendor's signing-key COM component to the host's CommonCA plugin contract, wrapping
 * certificate lookup, detached signing and verification, envelope encryption and decryption, and
 * the client-side script and markup it emits. CAInit creates the shared vctk object, and every
 * other method except CheckCert expects it to be set already. Each cert operation re-selects a
 * certificate with SetCert, and the code treats a false (zero) result as success. The key PIN is
 * cached in pinCode and filled on demand by GetPinCode, from a 3DES-encrypted registry value keyed
 * by the device number or else from a dialog.
 */
using System;

namespace CaPlugins
{
	internal class JitVctkCa : NorvoBex.CommonCA
	{
        public override int CAType()
        {
            return 168;
        }

        private string[] progIds;
        private string signConfig;
        private string encryptConfig;
        private string decryptConfig;
        private string pinCode;
        private JITComVCTKExLib.JITVCTKExClass vctk;

        public JitVctkCa()
        {
            // Both ProgIDs are empty, so the host gets a two-element array with no names in it.
            progIds = new string[] { "", "" };
            // signConfig and decryptConfig load the same resource id, so signing and decryption
            // start the component from the same configuration.
            signConfig = Resources.ResourceStrings.GetString(610092);
            encryptConfig = Resources.ResourceStrings.GetString(610462);
            decryptConfig = Resources.ResourceStrings.GetString(610092);
            // An empty pinCode means no PIN is cached yet; SignData and GetDecryptSK check for it
            // before asking GetPinCode.
            pinCode = "";
        }

        /// <summary>
        /// Registry subkey under HKEY_CURRENT_USER where ReadStoredPin looks for a value named by
        /// the device number.
        /// </summary>
        public static string pinRegistryPath = Resources.ResourceStrings.GetString(144268);

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Returns 1 when the COM object is created and 0 after logging the failure. Calling other
        /// cert methods after a 0 leaves vctk null, and their catch blocks then return empty
        /// results.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                vctk = new JITComVCTKExLib.JITVCTKExClass();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(96076) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
            }
            return 0;

        }

        public override void CAClose()
        {
            // Dropping the reference means later calls fail until CAInit runs again, except
            // CheckCert, which recreates the object.
            vctk = null;
        }

        public override int CertInit(int d, string e, string i)
        {

            try
            {
                vctk.Initialize(signConfig);
                vctk.SetCertChooseType(1);
                // A true (nonzero) SetCert result is handled as failure and yields 0; a false
                // result yields 1.
                if (Convert.ToBoolean(vctk.SetCert(Resources.ResourceStrings.GetString(410048), "", "", "", Resources.ResourceStrings.GetString(592750), "")))
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(96136) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
                return 0;
            }


        }


        public override string GetCertSN()
        {
            try
            {
                // Each getter repeats the SetCert call before GetCertInfo, so it does not depend
                // on which certificate an earlier call selected.
                if (!Convert.ToBoolean(vctk.SetCert(Resources.ResourceStrings.GetString(410048), "", "", "", Resources.ResourceStrings.GetString(592750), "")))
                {
                    // The value for info selector 2 is lowercased before it is returned.
                    return vctk.GetCertInfo(Resources.ResourceStrings.GetString(410048), 2, "").ToLower();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(96172) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
                return "";
            }

        }

        public override string GetCertUnitName()
        {

            try
            {
                if (Convert.ToBoolean(vctk.SetCert(Resources.ResourceStrings.GetString(410048), "", "", "", Resources.ResourceStrings.GetString(592750), "")))
                {
                    return "";
                }
                // Info selector 0 is the text searched for the name markers here and in
                // IsPersionalKey.
                string certInfo = vctk.GetCertInfo(Resources.ResourceStrings.GetString(410048), 0, "");
                // IsPersionalKey fetches the same info again, so it relies on the certificate
                // SetCert just selected.
                if (IsPersionalKey())
                {
                    // The offset 3 skips the marker. If the marker is found at index 10, the
                    // substring starts at 13 and the text up to the next comma is returned. If it
                    // is missing, IndexOf gives -1 and the substring starts at index 2.
                    int nameStart = certInfo.ToString().IndexOf(Resources.ResourceStrings.GetString(23468)) + 3;
                    return certInfo.ToString().Substring(nameStart).Split(new char[]
                    {
                        ','
                    })[0];
                }
                // For unit keys the marker is skipped with an offset of 2. The same -1 case starts
                // the substring at index 2.
                int unitStart = certInfo.ToString().IndexOf(Resources.ResourceStrings.GetString(410260)) + 2;
                return certInfo.ToString().Substring(unitStart).Split(new char[]
                    {
                        ','
                    })[0];
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(96212) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
                return "";
            }

        }

        public override string GetCertValidDate()
        {
            try
            {
                if (!Convert.ToBoolean(vctk.SetCert(Resources.ResourceStrings.GetString(410048), "", "", "", Resources.ResourceStrings.GetString(592750), "")))
                {
                    return vctk.GetCertInfo(Resources.ResourceStrings.GetString(410048), 6, "");
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(96254) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string d)
        {

            try
            {
                if (!Convert.ToBoolean(vctk.SetCert(Resources.ResourceStrings.GetString(410048), "", "", "", Resources.ResourceStrings.GetString(592750), "")))
                {
                    return vctk.GetCertInfo(Resources.ResourceStrings.GetString(410048), 1, "");
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(96294) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
                return "";
            }

        }

        public override string GetCertConext()
        {
            try
            {
                if (!Convert.ToBoolean(vctk.SetCert(Resources.ResourceStrings.GetString(410048), "", "", "", Resources.ResourceStrings.GetString(592750), "")))
                {
                    return vctk.GetCertInfo(Resources.ResourceStrings.GetString(410048), 8, "");
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(593092) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// Returns "" when the subkey is missing or the value is absent, since ToString on a null
        /// value throws and the empty catch swallows it. The subkey is opened writable even though
        /// it is only read.
        /// </summary>
        public static string ReadRegistryValue(Microsoft.Win32.RegistryKey d, string e, string i)
        {
            string result = "";
            Microsoft.Win32.RegistryKey registryKey = d.OpenSubKey(e, true);
            if (registryKey != null)
            {
                try
                {
                    result = registryKey.GetValue(i).ToString();
                }
                catch
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Fills pinCode only once. Later calls return the cached value until SignData clears it
        /// after a rejected PIN.
        /// </summary>
        public string GetPinCode()
        {
            try
            {
                if (pinCode == "")
                {
                    // GetDeviceNum rethrows COM failures; the outer catch turns them into an empty
                    // PIN.
                    var devicenum = GetDeviceNum();
                    if (devicenum == null)
                    {
                        return "";
                    }
                    string storedPin = "";
                    // The registry lookup is tried only when a file relative to the application
                    // startup folder exists. Otherwise the user is always prompted.
                    if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + Resources.ResourceStrings.GetString(125358)))
                    {
                        storedPin = ReadStoredPin(devicenum);
                        // pinCode takes the stored value even when it is empty, and the prompt
                        // below then overwrites it.
                        pinCode = storedPin;
                    }
                    if (storedPin == "")
                    {
                        if (storedPin == "")
                        {
                            // Modal dialog; whatever GetPin returns after it closes, including an
                            // empty string, becomes the cached PIN.
                            var pinInputForm = new PinDialogs.PinInputForm();
                            pinInputForm.ShowDialog();
                            pinCode = pinInputForm.GetPin();
                        }
                    }
                }
                return pinCode;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Any failure, including decryption of a malformed stored value, yields "".
        /// </summary>
        public static string ReadStoredPin(string d)
        {
            try
            {
                string storedValue = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, pinRegistryPath, d);
                if (storedValue != "")
                {
                    // The 3DES key is the device number padded or cut to 8 characters: "A12"
                    // becomes "A1200000" and "0123456789" becomes "01234567".
                    return NorvoBex.ComFunction.Decrypt3DES(storedValue, d.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public override string SignData(string d, short e)
        {
            // These three setup calls come before the try block, so their exceptions reach the
            // caller instead of being logged.
            vctk.Initialize(signConfig);
            vctk.SetCertChooseType(1);
            vctk.SetCert(Resources.ResourceStrings.GetString(410048), "", "", "", Resources.ResourceStrings.GetString(592750), "");
            string result;

            try
            {
                if (pinCode == "")
                {
                    pinCode = GetPinCode();
                }

                // When SetPinCode does not return the resource-4504 result, the cache is cleared
                // so the next call fetches the PIN again. Signing is still attempted with the
                // current state.
                if (vctk.SetPinCode(pinCode).ToString() != Resources.ResourceStrings.GetString(4504))
                {
                    pinCode = "";
                }
                // Produces a detached signature over d with an empty first argument to
                // DetachSignStr.
                return vctk.DetachSignStr("", d).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(96372) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {

            try
            {
                // i is passed as the first argument and d as the second. A component result equal
                // to resource 4504 maps to resource 4400, any other result maps to 4504, and an
                // exception gives "".
                if (vctk.VerifyDetachedSignStr(i, d).ToString() == Resources.ResourceStrings.GetString(4504))
                {
                    return Resources.ResourceStrings.GetString(4400);
                }
                return Resources.ResourceStrings.GetString(4504);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(96410) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the fixed resource-4504 string without checking anything.
        /// </summary>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            return Resources.ResourceStrings.GetString(4504);
        }


        public override string GetCertEncrypt()
        {
            try
            {
                // Selects a certificate with resource 410184, the same id GetEncryptSK uses when
                // no certificate file is given, instead of the 410048 id the other getters use.
                if (!Convert.ToBoolean(vctk.SetCert(Resources.ResourceStrings.GetString(410184), "", "", "", Resources.ResourceStrings.GetString(592750), "")))
                {
                    return vctk.GetCertInfo(Resources.ResourceStrings.GetString(410184), 8, "");
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(593130) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// If e names an existing file, that certificate file encrypts d. Otherwise the key's
        /// certificate selected by resource 410184 is used. Exceptions in the file branch are not
        /// caught here.
        /// </summary>
        public override string GetEncryptSK(string d, string e)
        {
            if (System.IO.File.Exists(e))
            {
                ShowLog(Resources.ResourceStrings.GetString(593164));
                vctk.Initialize(decryptConfig);
                // Four resource-defined substrings are removed from the file text so that
                // SetCertByBase64 receives only the remaining content.
                var vmCerFileContent = System.IO.File.ReadAllText(e).Replace(Resources.ResourceStrings.GetString(752), "").Replace(Resources.ResourceStrings.GetString(810), "");
                vmCerFileContent = vmCerFileContent.Replace(Resources.ResourceStrings.GetString(864), "");
                vmCerFileContent = vmCerFileContent.Replace(Resources.ResourceStrings.GetString(870), "");

                vctk.SetCertByBase64(vmCerFileContent);
                return vctk.EncryptEnvelopStr("", d);
            }
            ShowLog(Resources.ResourceStrings.GetString(593194));
            try
            {
                vctk.Initialize(encryptConfig);
                vctk.SetCertChooseType(1);
                vctk.SetCert(Resources.ResourceStrings.GetString(410184), "", "", "", Resources.ResourceStrings.GetString(592750), "");
                return vctk.EncryptEnvelopStr("", d);
            }
            catch
            {
                return "";
            }
        }

        public override string GetDecryptSK(string d)
        {
            try
            {
                vctk.Initialize(decryptConfig);
                vctk.SetCertChooseType(1);
                // Unlike the other SetCert calls, the fifth argument here is empty.
                vctk.SetCert(Resources.ResourceStrings.GetString(410048), "", "", "", "", "");

                if (pinCode == "")
                {
                    pinCode = GetPinCode();
                }
                vctk.SetPinCode(pinCode);
                // The decrypted data is read with GetData only when DecryptEnvelop returns the
                // resource-4504 result; any other result gives "".
                if (vctk.DecryptEnvelop(d).ToString() == Resources.ResourceStrings.GetString(4504))
                {
                    return vctk.GetData().ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, Resources.ResourceStrings.GetString(593224) + ex.Message + Environment.NewLine + Resources.ResourceStrings.GetString(96108) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Needs a live ASP.NET request, since HttpContext.Current supplies the application path.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // The current millisecond (0 to 999) is placed between two resource pieces, so the
            // path differs between calls; it is inserted twice into the script below.
            string scriptPath = System.Web.HttpContext.Current.Request.ApplicationPath + Resources.ResourceStrings.GetString(12524) + System.DateTime.Now.Millisecond + Resources.ResourceStrings.GetString(12564);
            script.AppendLine(Resources.ResourceStrings.GetString(593258));
            script.AppendLine(Resources.ResourceStrings.GetString(593324));
            script.AppendLine(Resources.ResourceStrings.GetString(593766));
            script.AppendLine(Resources.ResourceStrings.GetString(595018));
            script.AppendLine(Resources.ResourceStrings.GetString(595354));
            script.AppendLine(Resources.ResourceStrings.GetString(596410));
            script.AppendLine(Resources.ResourceStrings.GetString(597492));
            script.AppendLine(Resources.ResourceStrings.GetString(598498));
            script.AppendLine(Resources.ResourceStrings.GetString(599516));
            script.AppendLine(Resources.ResourceStrings.GetString(104470));
            script.AppendLine(Resources.ResourceStrings.GetString(73492));
            script.AppendLine(Resources.ResourceStrings.GetString(599872));
            script.AppendLine(Resources.ResourceStrings.GetString(600280) + scriptPath + Resources.ResourceStrings.GetString(601030));
            script.AppendLine(Resources.ResourceStrings.GetString(601708));
            script.AppendLine(Resources.ResourceStrings.GetString(602160));
            script.AppendLine(Resources.ResourceStrings.GetString(603142) + scriptPath + Resources.ResourceStrings.GetString(603534));
            script.AppendLine(Resources.ResourceStrings.GetString(604364));
            script.AppendLine(Resources.ResourceStrings.GetString(605644));
            script.AppendLine(Resources.ResourceStrings.GetString(606420));
            script.AppendLine(Resources.ResourceStrings.GetString(607122));
            script.AppendLine(Resources.ResourceStrings.GetString(608362));
            script.AppendLine(Resources.ResourceStrings.GetString(609142));
            return script;
        }

        /// <summary>
        /// Returns three fixed resource lines with nothing computed.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.AppendLine(Resources.ResourceStrings.GetString(609800));
            html.AppendLine(Resources.ResourceStrings.GetString(83030));
            html.AppendLine(Resources.ResourceStrings.GetString(81968));
            return html;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return Resources.ResourceStrings.GetString(20854);
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            return script;
        }

        /// <summary>
        /// Returns 1 when the control's CheckUserPin reports 1, 0 for any other result, and 2 when
        /// creating or calling the control throws.
        /// </summary>
        public override int CheckUserPin(string d)
        {

            try
            {
                // The ActiveX wrapper is initialized inside a form's control collection between
                // BeginInit and EndInit before it is called; the form is never shown.
                var axDocEdit = new AxIWEBOALib.AxDocEdit();
                var form = new System.Windows.Forms.Form();
                axDocEdit.BeginInit();
                form.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                if (axDocEdit.CheckUserPin(6, d, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception)
            {
                return 2;
            }
        }
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Exceptions from the ActiveX control reach the caller after the control is disposed in
        /// the finally block.
        /// </summary>
        public override string GetDeviceNum()
        {
            var axUftKeyCtrl = null as AxiSignaturePortalLib.AxiSignaturePortal;
            
            System.Windows.Forms.Form form = null;
            
            string deviceNum;
            
            try
            {
                axUftKeyCtrl = new AxiSignaturePortalLib.AxiSignaturePortal();
               
                axUftKeyCtrl.BeginInit();
               
                form = new System.Windows.Forms.Form();
               
                form.Controls.Add(axUftKeyCtrl);
                
                axUftKeyCtrl.EndInit();
                
                // Passes false to WebShowInternalMsg before reading the key serial with
                // WebGetKeySn.
                axUftKeyCtrl.WebShowInternalMsg(false);
              
                deviceNum = axUftKeyCtrl.WebGetKeySn();
               
                ShowLog(Resources.ResourceStrings.GetString(610022)  + deviceNum);
               
                return deviceNum;
            }
            catch (Exception ex)
            {
                throw ex;
            }          
            finally
            {
                if (axUftKeyCtrl != null)
                {
                    axUftKeyCtrl.Dispose();
                }
               
                form = null;
            }
           
        }



        /// <summary>
        /// Creates the component if CAInit has not run or CAClose has cleared it, so it can be
        /// called first.
        /// </summary>
        public override string CheckCert()
        {

            try
            {
                if (vctk == null)
                {
                    vctk = new JITComVCTKExLib.JITVCTKExClass();
                }
                vctk.Initialize(signConfig);
                vctk.SetCertChooseType(1);
                var cert = vctk.SetCert(Resources.ResourceStrings.GetString(410048), "", "", "", Resources.ResourceStrings.GetString(592750), "");
                var bCert = Convert.ToBoolean(cert);
                if (!bCert)
                {
                    var certInfo = vctk.GetCertInfo(Resources.ResourceStrings.GetString(410048), 0, "");
                    // Resource 4400 is returned only when SetCert gives false and the certificate
                    // text contains one of two resource markers. Every other path, including
                    // exceptions, returns 4504.
                    if (certInfo.Contains(Resources.ResourceStrings.GetString(610056)) || certInfo.Contains(Resources.ResourceStrings.GetString(610074)))
                    {
                        return Resources.ResourceStrings.GetString(4400);
                    }
                    return Resources.ResourceStrings.GetString(4504);
                }
                return Resources.ResourceStrings.GetString(4504);
            }
            catch (Exception)
            {
                return Resources.ResourceStrings.GetString(4504);
            }
        }



        /// <summary>
        /// The key counts as personal when the selector-0 text lacks the marker that
        /// GetCertUnitName uses for unit names. No SetCert is done here, so it reads whichever
        /// certificate was selected last.
        /// </summary>
        public override bool IsPersionalKey()
        {
            object certinfo = vctk.GetCertInfo(Resources.ResourceStrings.GetString(410048), 0, "");
            if (!certinfo.ToString().Contains(Resources.ResourceStrings.GetString(410260)))
            {
                return true;
            }
            return false;
        }
	}
}
