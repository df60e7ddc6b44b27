/*
 * Connects the program's CommonCA operations (certificate loading, field reads, signing,
 * verification, and key encryption and decryption) to one shared certificate control. CAInit
 * creates that control on a Form and must run first. CertInit then makes the load and selection
 * calls and stores their outcome in certLoaded and selectedCert, which SignData, GetEncryptSK and
 * GetDecryptSK read or refresh. Almost every control call is made by name through reflection, with
 * method names and fixed arguments fetched from StringTable, and most failures are logged and
 * turned into an empty, zero or fixed result. CheckUserPin and GetDeviceNum instead build and
 * discard their own short-lived control, and CAClose drops the shared one.
 */
using AxCryptoKitSDYCCtrlLib;
using CaContracts;
using NorvoBex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace App.CertificateKit
{
    class CryptoKitCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this array itself, so callers receive this same instance and any
        /// change they make to it is seen by later calls.
        /// </summary>
        private string[] progIds = new string[] { "", "" };

        /// <summary>
        /// Holds the converted result of the load call made in CertInit or SignData. SignData
        /// repeats that call only while this is false, and CAInit and CAClose reset it to false.
        /// </summary>
        private bool certLoaded;

        /// <summary>
        /// Holds the text returned by the selection call. CertInit treats an empty value as
        /// failure, and GetEncryptSK's fallback branch and GetDecryptSK overwrite it each time they
        /// run.
        /// </summary>
        private string selectedCert;

        /// <summary>
        /// Holds the Form that cryptoKit was added to in CAInit. CAClose clears the reference
        /// without closing the form.
        /// </summary>
        private Form hostForm;

        /// <summary>
        /// Shared control used by every reflection call below. It is null before CAInit and after
        /// CAClose. A call made then throws NullReferenceException, which the catch blocks log and
        /// turn into an empty or zero result.
        /// </summary>
        private AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl cryptoKit;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 273;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            int result;
            try
            {
                this.certLoaded = false;
                this.selectedCert = "";
                this.cryptoKit = new AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl();
                ((System.ComponentModel.ISupportInitialize)this.cryptoKit).BeginInit();
                this.hostForm = new Form();
                this.hostForm.Controls.Add(this.cryptoKit);
                ((System.ComponentModel.ISupportInitialize)this.cryptoKit).EndInit();
                result = 1;
            }
            catch (Exception ex)
            {
                // The log entry is a StringTable prefix, the exception message, a newline, a
                // second StringTable label and the stack trace. Every catch below uses this layout
                // with its own prefix, and some append the input values.
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2508584) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                result = 0;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            this.cryptoKit = null;
            this.certLoaded = false;
            this.selectedCert = "";
            this.hostForm = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            int result;
            try
            {
                // Convert.ToBoolean accepts a bool, a number or a parseable string, so a non-zero
                // numeric result becomes true.
                this.certLoaded = Convert.ToBoolean(this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(2508644),
					"",
					""
				}));
                // ToString on a null result throws, which lands in the catch and returns 0.
                this.selectedCert = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(2508644),
					"",
					""
				}).ToString();
                if (!this.certLoaded || string.IsNullOrEmpty(this.selectedCert))
                {
                    result = 0;
                }
                else
                {
                    result = 1;
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2508656) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                MessageBox.Show(StringTable.StringTable.GetString2(2508656) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                result = 0;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            string result;
            try
            {
                object serialNumber = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(81956)
				});
                // A null result makes ToString throw, so the catch returns an empty string. An
                // empty result also yields an empty string.
                if (!string.IsNullOrEmpty(serialNumber.ToString()))
                {
                    result = serialNumber.ToString();
                }
                else
                {
                    result = "";
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2508688) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            string result;
            try
            {
                result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(94336)
				}).ToString().Split(new char[]
				{
					'@'
				})[1];
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2508724) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            string result;
            try
            {
                result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(94392)
				}).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2508762) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            string result;
            try
            {
                result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(94454)
				}).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2508802) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            string result;
            try
            {
                result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(94510)
				}).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2508842) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            string result;
            try
            {
                if (!this.certLoaded)
                {
                    this.certLoaded = Convert.ToBoolean(this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
					{
						StringTable.StringTable.GetString2(2508644),
						"",
						""
					}));
                }
                result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					d
				}).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2508884) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + d);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short u)
        {
            string result;
            try
            {
                if (Convert.ToBoolean(this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94672), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					i
				})))
                {
                    result = StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    result = StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2508910) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
                result = StringTable.StringTable.GetString2(69826);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string f)
        {
            return StringTable.StringTable.GetString2(69826);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            string result;
            try
            {
                result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(94510)
				}).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2508936) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string path)
        {
            string result;
            if (File.Exists(path))
            {
                this.ShowLog(StringTable.StringTable.GetString2(2508978));
                // ReadAllText runs outside the try, so an error reading the file reaches the
                // caller instead of producing the empty-string result. Each Replace removes every
                // occurrence of its substring.
                string certText = File.ReadAllText(path).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
                certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
					{
						d,
						certText
					}).ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2509010) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                    result = "";
                }
                return result;
            }
            this.ShowLog(StringTable.StringTable.GetString2(2509044));
            try
            {
                this.selectedCert = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(2508644),
					"",
					""
				}).ToString();
                // GetCertEncrypt catches its own errors, so if it fails the control here receives
                // an empty string rather than this catch running.
                result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					d,
					this.GetCertEncrypt()
				}).ToString();
            }
            catch (Exception ex2)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2509076) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex2.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            string result;
            try
            {
                this.selectedCert = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(2508644),
					"",
					""
				}).ToString();
                result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					d
				}).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2509110) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                result = "";
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            js.AppendLine(StringTable.StringTable.GetString2(1428558));
            js.AppendLine(StringTable.StringTable.GetString2(2509140));
            js.AppendLine(StringTable.StringTable.GetString2(2509398));
            js.AppendLine(StringTable.StringTable.GetString2(1428632));
            js.AppendLine(StringTable.StringTable.GetString2(1428920));
            js.AppendLine(StringTable.StringTable.GetString2(2499104));
            js.AppendLine(StringTable.StringTable.GetString2(97148));
            js.AppendLine(StringTable.StringTable.GetString2(1430446));
            js.AppendLine(StringTable.StringTable.GetString2(1430852));
            js.AppendLine(StringTable.StringTable.GetString2(98328));
            js.AppendLine(StringTable.StringTable.GetString2(2499422));
            js.AppendLine(StringTable.StringTable.GetString2(98936));
            js.AppendLine(StringTable.StringTable.GetString2(2499780));
            js.AppendLine(StringTable.StringTable.GetString2(2500298));
            js.AppendLine(StringTable.StringTable.GetString2(2500656));
            js.AppendLine(StringTable.StringTable.GetString2(2501124));
            js.AppendLine(StringTable.StringTable.GetString2(1953084));
            js.AppendLine(StringTable.StringTable.GetString2(2501550));
            js.AppendLine(StringTable.StringTable.GetString2(2501948));
            return js;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine(StringTable.StringTable.GetString2(2503300));
            html.AppendLine(StringTable.StringTable.GetString2(104264));
            html.AppendLine(StringTable.StringTable.GetString2(369008));
            return html;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl axCryptoKitSDYCCtrl = null;
            Form controlForm = null;
            int result;
            try
            {
                axCryptoKitSDYCCtrl = new AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl();
                ((System.ComponentModel.ISupportInitialize)axCryptoKitSDYCCtrl).BeginInit();
                controlForm = new Form();
                controlForm.Controls.Add(axCryptoKitSDYCCtrl);
                ((System.ComponentModel.ISupportInitialize)axCryptoKitSDYCCtrl).EndInit();
                if (axCryptoKitSDYCCtrl.verifyPIN(pin) == 0)
                {
                    result = 0;
                }
                else
                {
                    result = 1;
                }
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2509690) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                result = 2;
            }
            finally
            {
                if (controlForm != null)
                {
                    controlForm.Close();
                    controlForm = null;
                }
                axCryptoKitSDYCCtrl = null;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl axCryptoKitSDYCCtrl = null;
            Form controlForm = null;
            string result;
            try
            {
                axCryptoKitSDYCCtrl = new AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl();
                ((System.ComponentModel.ISupportInitialize)axCryptoKitSDYCCtrl).BeginInit();
                controlForm = new Form();
                controlForm.Controls.Add(axCryptoKitSDYCCtrl);
                ((System.ComponentModel.ISupportInitialize)axCryptoKitSDYCCtrl).EndInit();
                string deviceNum = axCryptoKitSDYCCtrl.GetDevKeyNumInfo();
                axCryptoKitSDYCCtrl.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                result = deviceNum;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2509724) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2508616) + ex.StackTrace);
                // Errors are logged and then rethrown, unlike the other methods, so the caller
                // must handle them. The finally block still closes the form first.
                throw ex;
            }
            finally
            {
                if (controlForm != null)
                {
                    controlForm.Close();
                    controlForm = null;
                }
                axCryptoKitSDYCCtrl = null;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(2503592)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(2505636)
				}
			};
        }
    }
}
