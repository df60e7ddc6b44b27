/*
 * Wraps a COM certificate component, created from a class id, behind the NorvoBex.CommonCA
 * overrides. Every COM call is late-bound through InvokeMember, with member names and fixed
 * arguments fetched from StringTable by number. CAInit stores the created object in caObject.
 * CertInit, SignData and GetEncryptSK share the initialized flag and the certInfo cache, and
 * CAClose resets the object and the flag. Each method that calls the component catches exceptions
 * and returns an empty string, 0, 2 or a fixed table string instead of throwing. Two ActiveX
 * controls are hosted in unshown Forms for PIN checks and key serial reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Management;
using System.Windows.Forms;
using log4net;

namespace CertificateBridge41
{
    /// <summary>
    /// 海博CA
    /// </summary>
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// certInfo starts as the empty string, so the first IsNullOrEmpty check in CertInit or
        /// GetEncryptSK triggers the read from the component.
        /// </summary>
        public CertificateProvider13()
        {
            certInfo = "";
        }

        public override int CAType()
        {
            return 286;
        }

        /// <summary>
        /// Both ProgIDs are resolved once, when the instance is built. GetProgID hands out this
        /// same array, so a caller that writes into it changes what later calls return.
        /// </summary>
        private string[] progIds = new string[] { StringTable.StringTable.GetString2(363464), StringTable.StringTable.GetString2(3450804) };
        public override string[] GetProgID()
        {
            return progIds;
        }

        private object caObject = null;//集成对象
        /// <summary>
        /// On success it returns 1 and on any failure it returns 0 after logging. A repeated call
        /// replaces caObject but leaves initialized as it was; only CAClose clears that flag.
        /// </summary>
        public override int CAInit(int flag)
        {
            try
            {
                // A malformed GUID string throws FormatException in the Guid constructor. A class
                // that cannot be created fails in CreateInstance. Either way the catch below
                // handles it and caObject keeps its previous value.
                System.Type type = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
                caObject = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3449306) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Drops the reference and clears the initialized flag, so the object created by a later
        /// CAInit is initialized again. The certInfo cache keeps its value.
        /// </summary>
        public override void CAClose()
        {
            caObject = null;
            initialized = false;
        }

        /// <summary>
        /// CertInit
        /// </summary>
        public override int CertInit(int mode, string value1, string value2)
        {
            // Initialization is done at most once per CAInit and the certificate-info read at
            // most once per instance: initialized stays true after the first success until
            // CAClose, and certInfo stays set once non-empty.
            try
            {
                // If the init member returns false, initialized stays false and the next CertInit
                // or SignData tries again. If caObject is null (no CAInit yet, or after CAClose),
                // GetType throws and the method returns 0.
                if (!initialized)
                    initialized = Convert.ToBoolean(caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "", "", "" }));

                // The read is repeated on every call while the result is empty. If the member
                // returns null, ToString throws and the method returns 0, even though initialized
                // may already have been set true just above.
                if (string.IsNullOrEmpty(certInfo))
                    certInfo = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "", "", "" }).ToString();

                // The return value reflects only the init result, not whether the certificate-info
                // read produced text.
                return initialized ? 1 : 0;

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3449366) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // The same one-argument member serves GetCertUnitName, GetCertValidDate, GetCertDN
                // and GetCertConext; only the table string passed as the selector differs. A null
                // caObject or a null result ends in the catch and returns "".
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(81956) }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3449398) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Split('@')[1] keeps the text between the first and second '@'. For "x@y@z" that
                // gives "y". If the value has no '@', index 1 is out of range, the catch logs it
                // and the method returns "".
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(94336) }).ToString().Split('@')[1];
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3449434) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                //证书有效期
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(169374) }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3449472) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string item)
        {
            try
            {
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(94454) }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3449512) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3449552) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Set only from the component's init result, in CertInit and SignData, and cleared only by
        /// CAClose.
        /// </summary>
        bool initialized = false;
        /// <summary>
        /// Filled lazily by CertInit and by both branches of GetEncryptSK, and kept until the
        /// instance is discarded.
        /// </summary>
        private string certInfo;
        /// <summary>
        /// Runs the init step lazily, so signing works without a prior CertInit. The sign member
        /// gets the data, a table string and false. Signing is still attempted when init returned
        /// false, and any failure yields "".
        /// </summary>
        public override string SignData(string data, short flag)
        {
            try
            {
                if (!initialized)
                    initialized = Convert.ToBoolean(caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "", "", "" }));
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { data, StringTable.StringTable.GetString2(94602), false }).ToString();
            }
            catch (Exception ex)
            {
                // The log entry appends the input data after the stack trace.
                ShowLog(StringTable.StringTable.GetString2(3449594) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data);
                return "";
            }
        }
        /// <summary>
        /// The component's verify member receives certString, a table string and originText. Its
        /// boolean result picks one of two table strings, and an exception returns the same string
        /// as a false result.
        /// </summary>
        public override string DataVerify(string originText, string encryptionData, string certString, short flag1, string extra, short flag2, short flag3)
        {
            try
            {
                if (Convert.ToBoolean(caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { certString, StringTable.StringTable.GetString2(169840), originText })))
                    return StringTable.StringTable.GetString2(11324);
                else
                    return StringTable.StringTable.GetString2(69826);

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3449620) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + originText + StringTable.StringTable.GetString2(94774) + encryptionData + StringTable.StringTable.GetString2(94796) + certString);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// If caObject is still null, the component is created here, so this works without CAInit.
        /// That object stays in caObject for later calls, while initialized is left untouched. An
        /// exception returns the same table string as a false verify result.
        /// </summary>
        public override string DataVerifyOnServer(string originText, string encryptionData, string certString)
        {
            try
            {
                //无LIB2必须先创建对象
                if (caObject == null)
                {
                    Type ocxType = System.Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
                    caObject = Activator.CreateInstance(ocxType);
                }
                //验签 origindata 原始数据 certdata 证书值
                if (Convert.ToBoolean(caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { certString, StringTable.StringTable.GetString2(169840), originText })))
                    return StringTable.StringTable.GetString2(69826);
                else
                    return StringTable.StringTable.GetString2(11324);

            }
            catch (Exception ex)
            {
                // Logs through WriteLog at Error level, unlike the ShowLog used by the other
                // methods.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(3449646) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// 对称加密解密用证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Uses the same selector string as GetCertConext but passes it to a different
                // member.
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { StringTable.StringTable.GetString2(94510) }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3449678) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If a file exists at sFilePath, the cleaned file text is passed to the encrypt member
        /// along with the data. Otherwise a different member is called with the data alone.
        /// File.Exists also returns false for a null or empty path, which sends the call to the
        /// second branch. Either branch returns "" on any exception.
        /// </summary>
        public override string GetEncryptSK(string data, string sFilePath)
        {
            string sResult;
            if (File.Exists(sFilePath))
            {
                //证书源码
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(3449720));
                    // Removes every occurrence of four table strings, applied in sequence. If one
                    // of them contains another, changing the order changes the result. A file that
                    // disappears or is locked after the Exists check throws here and is caught
                    // below.
                    string sCertConext = File.ReadAllText(sFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                    sCertConext = sCertConext.Replace(StringTable.StringTable.GetString2(80340), "");
                    sCertConext = sCertConext.Replace(StringTable.StringTable.GetString2(80346), "");
                    // If this certificate-info read throws, the encrypt call is skipped and the
                    // method returns "".
                    if (string.IsNullOrEmpty(certInfo))
                        certInfo = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "", "", "" }).ToString();
                    // The second argument is the same table string used by the verify and decrypt
                    // calls. The last argument is the same one used by the no-file branch.
                    sResult = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(169776), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { sCertConext, StringTable.StringTable.GetString2(169840), data, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(3449752) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                    sResult = "";
                }
            }
            else
            {
                try
                {
                    ShowLog(StringTable.StringTable.GetString2(3449786));
                    // Same lazy certInfo fill as the file branch, so a failure here also skips the
                    // encrypt call.
                    if (string.IsNullOrEmpty(certInfo))
                        certInfo = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { "", "", "" }).ToString();
                    sResult = caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { data, StringTable.StringTable.GetString2(95072) }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(3449818) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                    sResult = "";
                }
            }

            return sResult;


        }

        public override string GetDecryptSK(string data)
        {
            try
            {
                // Passes the data with the same table string used by DataVerify and GetEncryptSK.
                return caObject.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), System.Reflection.BindingFlags.InvokeMethod, null, caObject, new object[] { data, StringTable.StringTable.GetString2(169840) }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(3449852) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3449338) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 输出js代码段
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Each table string becomes one line of output in append order, so inserting or moving
            // an AppendLine changes the emitted script. A new builder is returned on every call.
            StringBuilder szClientJs = new StringBuilder();
            szClientJs.AppendLine(StringTable.StringTable.GetString2(169996));

            szClientJs.AppendLine(StringTable.StringTable.GetString2(3449882));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(3450210));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(95964));

            szClientJs.AppendLine(StringTable.StringTable.GetString2(347686));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(348090));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(419396));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(419796));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(2016452));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(420586));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(2499422));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(421200));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(3450572));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(421596));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(418646));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(101508));
            szClientJs.AppendLine(StringTable.StringTable.GetString2(419038));

            szClientJs.AppendLine(StringTable.StringTable.GetString2(102236));

            szClientJs.AppendLine(StringTable.StringTable.GetString2(103716));

            return szClientJs;
        }

        public override StringBuilder EpClientObj()
        {
            // Builds three lines from table strings into a new builder on every call.
            StringBuilder szClientObj = new StringBuilder();
            szClientObj.AppendLine(StringTable.StringTable.GetString2(422094));
            szClientObj.AppendLine(StringTable.StringTable.GetString2(104472));
            szClientObj.AppendLine(StringTable.StringTable.GetString2(369008));



            return szClientObj;
        }

        /// <summary>
        /// 调用Docedit获取设备验证PIN
        /// </summary>
        /// <param name="pin"></param>
        /// <returns></returns>
        public override int CheckUserPin(string pin)
        {
            // The control has to be added to a Form between BeginInit and EndInit so that its
            // ActiveX instance is created before the method is called. The Form is never shown.
            AxIWEBOALib.AxDocEdit o = null;
            try
            {
                o = new AxIWEBOALib.AxDocEdit();
                Form f = new Form();
                ((System.ComponentModel.ISupportInitialize)(o)).BeginInit();
                f.Controls.Add(o);
                ((System.ComponentModel.ISupportInitialize)(o)).EndInit();
                // Only an exact return of 1 from the control counts as a correct PIN; any other
                // value gives 0.
                if (o.CheckUserPin(4, pin, StringTable.StringTable.GetString2(104678)) == 1)
                {
                    return 1;
                }
                else
                    return 0;
            }
            catch
            {
                // Any exception, such as a control that cannot be created, returns 2, not 0.
                // Callers can therefore tell a failed check from a rejected PIN. Nothing is
                // logged.
                return 2;
            }
            finally
            {
                o = null;
            }
        }

        public override string GetDeviceNum()
        {
            AxiSignaturePortalLib.AxiSignaturePortal axiSignaturePortal = null;

            try
            {
                //获取设备序号
                axiSignaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(axiSignaturePortal)).BeginInit();
                Form f = new Form();
                f.Controls.Add(axiSignaturePortal);
                ((System.ComponentModel.ISupportInitialize)(axiSignaturePortal)).EndInit();
                // Internal messages are switched off before the serial number is read.
                axiSignaturePortal.WebShowInternalMsg(false);
                return axiSignaturePortal.WebGetKeySn();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(684742) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(675990) + ex.StackTrace);
                return "";
            }
            finally
            {
                // The null check covers a constructor that threw before assignment. Otherwise the
                // control is disposed on both the success and the failure path.
                if (axiSignaturePortal != null)
                    axiSignaturePortal.Dispose();
            }
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on every call. If two of the table keys resolved to the
            // same text, the initializer would throw ArgumentException.
            return new Dictionary<string, string>
            {
                {StringTable.StringTable.GetString2(122908),StringTable.StringTable.GetString2(122920)},
                {StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(422730)},
                {StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(424614)}
            };
        }

        public override int GetCerType()
        {
            return 1;
        }

    }
}
