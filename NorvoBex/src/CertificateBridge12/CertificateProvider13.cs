/*
 * Implements the NorvoBex.CommonCA overrides by driving two objects: a late-bound COM object
 * created from a CLSID held in the string table, and the component exposed by a
 * CertificateClient.SignerBridge. CAInit must run first because it fills both fields, and most
 * other methods use them without a null check. Before CAInit, those methods fail inside their try
 * block and return their failure value. Most device operations first invoke the COM member named
 * by string-table entry 478102 with devName, then call a further COM member by name or set
 * component.cspName and call the component. Failures are logged with message and stack trace and
 * turned into an empty string, 0, 2 or a fixed string-table result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CertificateBridge12;
using CaContracts;
using NorvoBex;

namespace CertificateBridge12
{
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by CAInit from the bridge's Base64Ocx property and set to null by CAClose. It
        /// supplies the serial number, the signing and encryption certificates, the validity time
        /// and both TELSADEX string conversions.
        /// </summary>
        public Axbase64ocxLib.Axbase64ocx component;
        /// <summary>
        /// Holds the bridge that supplies component; only CAInit assigns it, and CAClose leaves it
        /// in place.
        /// </summary>
        private CertificateClient.SignerBridge componentHost;
        /// <summary>
        /// Late-bound COM instance created from the CLSID in entry 477984. Every call on it goes
        /// through reflection InvokeMember, so member names and argument counts are checked only at
        /// run time.
        /// </summary>
        private object icxobjType = null;
        private string[] ABOUT = new string[] {
            "HNCASignInfo 纯负载(V600)",
            "HNCASignInfo 纯负载(V700)"};
        /// <summary>
        /// Passed as the device argument to the COM calls; cspName is later set from the same
        /// string-table entry 478134.
        /// </summary>
        private string devName = StringTable.StringTable.GetString2(478134);

        public override int CAType()
        {
            return 56;
        }
        public override string[] GetProgID()
        {
            return ABOUT;
        }
        /// <summary>
        /// Returns 1 when the COM object and the bridge are both created. It logs and returns 0 if
        /// either step throws, for example when the CLSID is not registered and CreateInstance
        /// fails. If the bridge constructor throws, icxobjType stays assigned while component keeps
        /// its previous value. The parameter d is not read.
        /// </summary>
        public override int CAInit(int d)
        {
            try
            {
                Type HNCASignInfoType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(477984)));
                icxobjType = Activator.CreateInstance(HNCASignInfoType);
                componentHost = new CertificateClient.SignerBridge();
                this.component = componentHost.Base64Ocx;
                return 1;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(887894) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Clears both references, so later calls fail into their catch blocks until CAInit runs
        /// again; componentHost is not cleared.
        /// </summary>
        public override void CAClose()
        {
            icxobjType = null;
            component = null;
        }

        /// <summary>
        /// Returns 1 without reading its arguments or touching the device.
        /// </summary>
        public override int CertInit(int d, string e, string f)
        {
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(887946) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + ex.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // Calls the COM member named by entry 478102 with devName before reading the
                // serial; its return value is ignored.
                icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(478102), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName });
                this.component.cspName = StringTable.StringTable.GetString2(478134);
                // ToString is applied to the GetSn result, so a null result throws, is caught and
                // becomes "".
                return this.component.GetSn().ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(887974) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(478102), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName });
                // Takes the text returned by COM member 888006, splits it on commas, keeps the
                // seventh field and returns what follows its first '='. For
                // "a=1,b=2,c=3,d=4,e=5,f=6,g=7,h=8" the result is "7". Fewer than seven fields
                // raise IndexOutOfRangeException, which is logged and returns "". Any text after a
                // second '=' in that field is dropped.
                return icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(888006), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName }).ToString().Split(',')[6].Split('=')[1];
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(888038) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(478102), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName });
                // Fetches a value from COM member 888072 and passes its text to component.GetTime.
                // cspName is not assigned here, so the component keeps whatever value an earlier
                // call left.
                object info = icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(888072), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName });
                return this.component.GetTime(info.ToString()).ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(888112) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string uu)
        {
            try
            {
                // Returns the fixed entry 462706 for every value of uu, without any device access.
                return StringTable.StringTable.GetString2(462706);
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(888148) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(478102), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName });
                this.component.cspName = StringTable.StringTable.GetString2(478134);
                return this.component.SignCert();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(888184) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Calls the 478102 member twice, then signs InData with COM member 888222, given devName
        /// and InData; SignOption is not read. A failure log also contains InData.
        /// </summary>
        public override string SignData(string InData, short SignOption)
        {
            try
            {
                icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(478102), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName });
                icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(478102), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName });
                return icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(888222), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName, InData }).ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(888250) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace + StringTable.StringTable.GetString2(94638) + InData);
                return "";
            }
        }
        public override string DataVerify(string InData, string SignData, string Cert, short SignOption, string OriginData, short Len, short iFlag)
        {
            try
            {
                // Only InData and Cert reach COM member 888272; SignData appears only in the
                // failure log, and SignOption, OriginData, Len and iFlag are not read. A result
                // whose text equals entry 478254 yields entry 11324. Any other result, or an
                // exception, yields 69826.
                if (icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(888272), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { InData, Cert }).ToString() == StringTable.StringTable.GetString2(478254))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(888312) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace + StringTable.StringTable.GetString2(94760) + InData + StringTable.StringTable.GetString2(94774) + SignData + StringTable.StringTable.GetString2(94796) + Cert);
                return StringTable.StringTable.GetString2(69826);
            }
        }
        public override string DataVerifyOnServer(string InData, string SignData, string Cert)
        {
            try
            {
                // Creates the COM object on demand, so this method works even when CAInit has not
                // run or CAClose cleared the field.
                if (icxobjType == null)
                {
                    Type ICAXCertEnroll = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(477984)));
                    icxobjType = Activator.CreateInstance(ICAXCertEnroll);
                }
                // Here a result matching entry 478254 yields entry 69826, while any other result
                // and any exception yield 11324. Errors are logged through WriteLog at Error level
                // rather than ShowLog.
                if (icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(888272), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { InData, Cert }).ToString() == StringTable.StringTable.GetString2(478254))
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(888334) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }
        }
        public override string GetCertEncrypt()
        {
            try
            {
                // Same sequence as GetCertConext, but the component exports the encryption
                // certificate through EncCert.
                icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(478102), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName });
                component.cspName = StringTable.StringTable.GetString2(478134);
                return component.EncCert();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(888362) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                return "";
            }
        }
        public override string GetEncryptSK(string cert, string skfile)
        {
            String strEnSK = null;
            // The source depends on whether skfile names an existing file. File.Exists returns
            // false for a null, empty or inaccessible path, so those cases take the component
            // branch.
            if (System.IO.File.Exists(skfile))
            {
                ShowLog(StringTable.StringTable.GetString2(888400));
                // ReadAllText runs outside the try block, so an I/O error while reading reaches
                // the caller without being logged here.
                String strESK = System.IO.File.ReadAllText(skfile);
                // Strips four string-table fragments from the file text before it is handed to the
                // COM object.
                strESK = strESK.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                strESK = strESK.Replace(StringTable.StringTable.GetString2(80340), "");
                strESK = strESK.Replace(StringTable.StringTable.GetString2(80346), "");
                try
                {
                    // COM member 888428 receives the certificate and the stripped file text.
                    // icxobjType is used without the 478102 call first.
                    strEnSK = icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(888428), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { cert, strESK }).ToString();
                }
                catch (Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(888468) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                    strEnSK = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(888498));
                try
                {
                    this.component.cspName = StringTable.StringTable.GetString2(478134);
                    // Without a file, the component derives the result from cert alone after
                    // cspName is assigned.
                    strEnSK = this.component.TELSADEX_EnStr(cert);
                }
                catch (Exception e)
                {
                    ShowLog(StringTable.StringTable.GetString2(888526) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                    strEnSK = "";
                }
            }
            return strEnSK;
        }
        public override string GetDecryptSK(string cert)
        {
            try
            {
                // Unlike most device reads, this does not call the 478102 member first; it only
                // assigns cspName and converts cert through the component.
                this.component.cspName = StringTable.StringTable.GetString2(478134);
                return this.component.TELSADEX_DeStr(cert);
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(888556) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                return "";
            }
        }
        public override StringBuilder EpClientJS()
        {
            // Builds client script text from string-table lines. Both layouts share the first
            // three and the last seven entries, and the base-class flag UseCustomLayOut picks
            // which nine-entry middle block goes between them.
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                sb.AppendLine(StringTable.StringTable.GetString2(888582));
                sb.AppendLine(StringTable.StringTable.GetString2(475066));
                sb.AppendLine(StringTable.StringTable.GetString2(199042));
                sb.AppendLine(StringTable.StringTable.GetString2(888688));
                sb.AppendLine(StringTable.StringTable.GetString2(889156));
                sb.AppendLine(StringTable.StringTable.GetString2(889562));
                sb.AppendLine(StringTable.StringTable.GetString2(890016));
                sb.AppendLine(StringTable.StringTable.GetString2(160936));
                sb.AppendLine(StringTable.StringTable.GetString2(172144));
                sb.AppendLine(StringTable.StringTable.GetString2(161800));
                sb.AppendLine(StringTable.StringTable.GetString2(890468));
                sb.AppendLine(StringTable.StringTable.GetString2(890922));
                sb.AppendLine(StringTable.StringTable.GetString2(891352));
                sb.AppendLine(StringTable.StringTable.GetString2(891762));
                sb.AppendLine(StringTable.StringTable.GetString2(892172));
                sb.AppendLine(StringTable.StringTable.GetString2(102530));
                sb.AppendLine(StringTable.StringTable.GetString2(99328));
                sb.AppendLine(StringTable.StringTable.GetString2(468868));
                sb.AppendLine(StringTable.StringTable.GetString2(892604));
            }
            else
            {

                sb.AppendLine(StringTable.StringTable.GetString2(888582));
                sb.AppendLine(StringTable.StringTable.GetString2(475066));
                sb.AppendLine(StringTable.StringTable.GetString2(199042));
                sb.AppendLine(StringTable.StringTable.GetString2(893018));
                sb.AppendLine(StringTable.StringTable.GetString2(893568));
                sb.AppendLine(StringTable.StringTable.GetString2(894054));
                sb.AppendLine(StringTable.StringTable.GetString2(894602));
                sb.AppendLine(StringTable.StringTable.GetString2(664002));
                sb.AppendLine(StringTable.StringTable.GetString2(98328));
                sb.AppendLine(StringTable.StringTable.GetString2(664358));
                sb.AppendLine(StringTable.StringTable.GetString2(895148));
                sb.AppendLine(StringTable.StringTable.GetString2(895682));
                sb.AppendLine(StringTable.StringTable.GetString2(891352));
                sb.AppendLine(StringTable.StringTable.GetString2(891762));
                sb.AppendLine(StringTable.StringTable.GetString2(892172));
                sb.AppendLine(StringTable.StringTable.GetString2(102530));
                sb.AppendLine(StringTable.StringTable.GetString2(99328));
                sb.AppendLine(StringTable.StringTable.GetString2(468868));
                sb.AppendLine(StringTable.StringTable.GetString2(892604));
            }
            return sb;
        }
        public override StringBuilder EpClientObj()
        {
            // Returns the same four string-table lines on every call.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.StringTable.GetString2(477774));
            sb.AppendLine(StringTable.StringTable.GetString2(104264));
            sb.AppendLine(StringTable.StringTable.GetString2(104472));
            sb.AppendLine(StringTable.StringTable.GetString2(896262));
            return sb;
        }
        public override string EpClientAxdName()
        {
            // No client name is provided, and EpClientJS4JS below returns an empty builder.
            return "";
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        public override string ZhengShuType()
        {
            // Returns the fixed entry 69820.
            return StringTable.StringTable.GetString2(69820);
        }

        public override int CheckUserPin(string PIN)
        {
            try
            {
                // Creates the COM object on demand, like DataVerifyOnServer, so a PIN can be
                // checked without CAInit.
                if (icxobjType == null)
                {
                    Type httptype = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(477984)));
                    icxobjType = Activator.CreateInstance(httptype);
                }
                icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(478102), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName });
                // Result codes: 1 when COM member 478222, given devName and PIN, returns text
                // equal to entry 478254; 0 for any other result; 2 when an exception occurs.
                // Callers can therefore tell a rejected PIN apart from a failed call.
                if (icxobjType.GetType().InvokeMember(StringTable.StringTable.GetString2(478222), System.Reflection.BindingFlags.InvokeMethod, null, icxobjType, new Object[] { devName, PIN }).ToString() == StringTable.StringTable.GetString2(478254))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(896474) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(887922) + e.StackTrace);
                return 2;
            }
        }
        //本地证书类型
        public override int GetCerType()
        {
            return 1;
        }
        //显示印章签名人选择框信息
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with three fixed pairs is built on each call. The collection
            // initializer calls Add, so the three key entries must stay distinct or every call
            // throws ArgumentException.
            return new Dictionary<string, string>
            {
                {StringTable.StringTable.GetString2(122908),StringTable.StringTable.GetString2(122920) },
                {StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(896504)},
                {StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(898868)}
            };
        }
    }
}
