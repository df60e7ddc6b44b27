/*
 * Wraps a COM object created from a CLSID and reaches each of its operations through late-bound
 * InvokeMember calls, with member names supplied by StringTable. CAInit must run first to create
 * the object in _smartKey, then CertInit reads a container identifier into _containerId, which
 * most later calls pass as their first argument. Three certificate getters chain two calls: the
 * first is keyed by _containerId, and its text result feeds a second call together with a numeric
 * selector. Every call into the COM object sits in a try block that writes the message and stack
 * trace through WriteLog and falls back to 0, an empty string or a StringTable failure text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using NorvoBex;
using CertificateProviderBase = NorvoBex.CommonCA;
using Y06ZukjDxyiDQNNJxLn;

namespace SmartKeyCertificates
{
    using StringTable = Y06ZukjDxyiDQNNJxLn.StringTable;
    /// <summary>
    /// 此插件用于支持智能密码钥匙
    /// </summary>
    internal class SmartKeyCertificateProvider : CertificateProviderBase
    {
        /// <summary>
        /// Holds the object created by CAInit. It is null before CAInit succeeds and after CAClose;
        /// then each InvokeMember call below throws NullReferenceException inside its try block,
        /// and the method returns its fallback value.
        /// </summary>
        private object _smartKey = null;//保存智能密码钥匙实例
        /// <summary>
        /// Third '|'-separated field of the text read in CertInit. It stays null until CertInit
        /// succeeds and keeps its last value when a later CertInit fails.
        /// </summary>
        private string _containerId;//保存号码
        private string[] _progIds;//插件ProgID

        public SmartKeyCertificateProvider()
        {
            // Both ProgIDs are fixed at construction. GetProgID hands out this same array
            // instance, so a change one caller makes to it is seen by later callers.
            _progIds = new string[] { StringTable.o7oUlc1uaB(118576), StringTable.o7oUlc1uaB(1219420) };
        }

        public override int CAType()
        {
            //返回证书类型 30:ukey ；20：智能卡
            return  30;
        }

         public override string[] GetProgID()
        {
            //返回证书插件Prog
            return _progIds;
        }

        public override int CAInit(int iRet)
        {
            try
            {
                // GetTypeFromCLSID returns a type even when no class is registered for the CLSID.
                // A missing registration only surfaces as an exception from
                // Activator.CreateInstance, and a malformed GUID string throws FormatException;
                // both land in the catch, which returns 0.
                Type al = Type.GetTypeFromCLSID(new Guid(StringTable.o7oUlc1uaB(1218800)));
                _smartKey = Activator.CreateInstance(al);
                return 1;
            }
            catch (Exception ex)
            {
                // The log text is a method-specific StringTable prefix, the exception message, a
                // newline, a second prefix shared by every handler in this class, and then the
                // stack trace.
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1218876) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the reference, leaving the COM object to garbage collection; CAInit must run
        /// again before any other call can succeed.
        /// </summary>
        public override void CAClose()
        {
            //释放智能控件
            _smartKey = null;
        }

        public override int CertInit(int iRet, string sSN, string sPwd)
        {
            try
            {
                // Both slots hold '|', so splitting on this array is the same as splitting on '|'
                // alone.
                char[] charArray = new char[2];
                charArray[0] = '|';
                charArray[1] = '|';
                char[] chArrayD = charArray;
                //打开单个密钥
                object oResult = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84502), BindingFlags.InvokeMethod, null, _smartKey, new object[] { });
                // A separator found at position 0 gives 0, which takes the else branch, so the
                // whole text is split on '|'. Regex.Split below treats the separator text as a
                // pattern and ignores case.
                int iIndex = oResult.ToString().IndexOf(StringTable.o7oUlc1uaB(188322));
                string[] split = new string[2];
                if (iIndex > 0)
                {
                    var arr = System.Text.RegularExpressions.Regex.Split(oResult.ToString(), StringTable.o7oUlc1uaB(188322), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    split = arr[0].Split(chArrayD);
                    // Compares whole pieces before they are split on '|'; the bound arr.Length - 1
                    // keeps arr[i + 1] in range. Example: pieces "A|B|C1", "A|B|C2", "A|B|C2" give
                    // no match at i = 0 and a match at i = 1, so the container becomes "C2".
                    for (var i = 0; i < arr.Length - 1; i++)
                    {
                        // Takes the first entry that equals the entry after it. If no pair
                        // matches, the first entry is used.
                        if (arr[i] == arr[i + 1])
                        {
                            split = arr[i].Split(chArrayD);
                            break;
                        }

                    }
                }
                else
                {
                    split = oResult.ToString().Split(chArrayD);
                }
                // Example: "x|y|z|w" yields "z", and extra fields are ignored. Text with fewer
                // than three fields throws IndexOutOfRangeException here, which is logged and
                // returns 0 without changing _containerId.
                _containerId = split[2];
      

                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1218936) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            string sCertSN = "";
            try
            {
                // The first call turns _containerId into text, and the second call takes that text
                // with selector 2. GetCertValidDate and GetCertDN repeat the same first call and
                // differ only in the selector, 18 and 32.
                object oResultSN = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84138), BindingFlags.InvokeMethod, null, _smartKey, new object[] { _containerId });

                object oResultIssuerDn = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84208), BindingFlags.InvokeMethod, null, _smartKey, new object[] { oResultSN.ToString(), 2 });
                sCertSN = oResultIssuerDn.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1218968) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                sCertSN = "";
            }
            return sCertSN;
        }

        public override string GetCertUnitName()
        {
            string sCertUnitName = "";
            try
            {
                // A single call with _containerId and 1, unlike the two-step lookups in the
                // neighbouring getters.
                object oResultCommonName = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84468), BindingFlags.InvokeMethod, null, _smartKey, new object[] { _containerId, 1 });
                sCertUnitName = oResultCommonName.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1219004) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                sCertUnitName = "";
            }
            return sCertUnitName;
        }

        public override string GetCertValidDate()
        {
            string sCertDate = "";
            try
            {
                object oResultSN = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84138), BindingFlags.InvokeMethod, null, _smartKey, new object[] { _containerId });

                //证书有效期
                object oResultValidDate = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84208), BindingFlags.InvokeMethod, null, _smartKey, new object[] { oResultSN.ToString(), 18 });
                sCertDate = oResultValidDate.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1219042) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                sCertDate = "";
            }
            return sCertDate;
        }

        public override string GetCertDN(string sDN)
        {
            string sCertDN = "";
            try
            {
                object oResultSN = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84138), BindingFlags.InvokeMethod, null, _smartKey, new object[] { _containerId });

                //证书DN
                object oResultTo = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84208), BindingFlags.InvokeMethod, null, _smartKey, new object[] { oResultSN.ToString(), 32 });
                sCertDN = oResultTo.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1219082) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                sCertDN = "";
            }
            return sCertDN;
        }

        public override string GetCertConext()
        {
            string context = "";
            try
            {
                // Returns the raw result of the same first call that GetCertSN, GetCertValidDate
                // and GetCertDN use as their intermediate value.
                object oResultChain = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84138), BindingFlags.InvokeMethod, null, _smartKey, new object[] { _containerId });
                context = oResultChain.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1219122) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                context = "";
            }
            return context;
        }

        public override string SignData(string sSignData, short sigType)
        {
            string outStrB64 = "";
            try
            {
                // Arguments go as the container identifier, then the data. On failure the logged
                // text also carries sSignData after a StringTable separator, and an empty string
                // is returned.
                object oResultB64Str = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84906), BindingFlags.InvokeMethod, null, _smartKey, new object[] { _containerId, sSignData });
                outStrB64 = oResultB64Str.ToString();
                return outStrB64;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1219164) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace + StringTable.o7oUlc1uaB(12886) + sSignData);
                return "";
            }
        }

        public override string DataVerify(string strData, string strB64Cert, string strSignValue, short p_AppendCert, string p_EbSignData, short isB64, short sigType)
        {
            try
            {
                // The argument order differs from the parameter order: certificate, then data,
                // then signature value.
                object oResultSignResult = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(85068), BindingFlags.InvokeMethod, null, _smartKey, new object[] { strB64Cert, strData, strSignValue });
                // The unboxing cast needs a bool result. Any other type, or null, throws inside
                // the try, and that path returns the same StringTable text as a false result.
                var bResult = (bool)oResultSignResult;
             
                if (bResult == true)
                {
                    return  StringTable.o7oUlc1uaB(4274);
                }
                return StringTable.o7oUlc1uaB(1326);
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1219190) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                return StringTable.o7oUlc1uaB(1326);
            }
        }


        public override string GetCertEncrypt()
        {
            string outStrB64 = "";
            try
            {
                // The same member GetEncryptSK calls for its key text when the file does not
                // exist.
                object oResultB64Str = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84082), BindingFlags.InvokeMethod, null, _smartKey, new object[] { _containerId });
                outStrB64 = oResultB64Str.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1219216) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                outStrB64 = "";
            }
            return outStrB64;
        }


        public override string GetEncryptSK(string pubKey, string file)
        {
            string resultSK = "";
            // If the file exists, its text, with two StringTable substrings removed, is the key
            // material; otherwise the text from GetCertEncrypt's member is used. Both branches
            // pass that text after pubKey to the same member.
            if (File.Exists(file))
            {
                this.ShowLog(StringTable.o7oUlc1uaB(1219258));
                // The read sits outside the try, so an I/O error here reaches the caller instead
                // of producing "".
                var fileText = File.ReadAllText(file).Replace(StringTable.o7oUlc1uaB(4596), "").Replace(StringTable.o7oUlc1uaB(4654), "");
                try
                {
                    object oEnSK = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(1207352), BindingFlags.InvokeMethod, null, _smartKey, new object[] { pubKey, fileText });
                    resultSK = oEnSK.ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1219290) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                this.ShowLog(StringTable.o7oUlc1uaB(1219324));
                try
                {
                    object oPriKey = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(84082), BindingFlags.InvokeMethod, null, _smartKey, new object[] { _containerId });


                    object oEnSK = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(1207352), BindingFlags.InvokeMethod, null, _smartKey, new object[] { pubKey, oPriKey.ToString() });
                    resultSK = oEnSK.ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1219356) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                    return "";
                }
            }
            return resultSK;
        }

        public override string GetDecryptSK(string EncryptData)
        {
            try
            {
                // Unlike the other key calls, this one does not pass _containerId; only the
                // encrypted text is sent.
                object oDeSK = _smartKey.GetType().InvokeMember(StringTable.o7oUlc1uaB(1207490), BindingFlags.InvokeMethod, null, _smartKey, new object[] { EncryptData });
                return oDeSK.ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.error, StringTable.o7oUlc1uaB(1219390) + ex.Message + System.Environment.NewLine + StringTable.o7oUlc1uaB(1218908) + ex.StackTrace);
                return "";

            }
        }

        public override StringBuilder EpClientJS()
        {
            // Returns a new empty builder on every call, as EpClientJS4JS and EpClientObj also do,
            // so this provider contributes no content here.
            StringBuilder sbAlvorioJS = new StringBuilder();
            return sbAlvorioJS;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbAlvorioJS = new StringBuilder();
            return sbAlvorioJS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sbAlvorioObj = new StringBuilder();
            return sbAlvorioObj;
        }

        /// <summary>
        /// Returns 2 for any PIN without passing it to the COM object.
        /// </summary>
        public override int CheckUserPin(string PIN)
        {
            //登陆验证，更换PIN码时需要先验证旧PIN
            return 2;
        }

        public override int GetCerType()
        {
            //返回插件类型id
            return 1;
        }

    }
}
