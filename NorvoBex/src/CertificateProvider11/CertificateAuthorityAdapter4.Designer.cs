namespace CertificateProvider11
{
    using CaContracts;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Text.RegularExpressions;

    [Obsolete("作废，具体咨询CA组")]
    internal class CertificateAuthorityAdapter4 : NorvoBex.CommonCA
    {
        private object certComObject;
        private string certId;
        private string[] progIds;

        #region TbFileBuilder 接口实现

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 30;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int initType)
        {
            try
            {
                Type cAType = Type.GetTypeFromCLSID(new Guid("1DA0B952-B665-407D-A221-60C3A713A92F"));
                this.certComObject = Activator.CreateInstance(cAType);
                return 1;
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.CAInit.创建CTSDTSPToolItfObj对象失败。错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            this.certComObject = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int certType, string pwd, string certClassName)
        {
            try
            {
                char[] separator = new char[] { '|', '|' };
                object obj2 = this.certComObject.GetType().InvokeMember("GetMyCertList", BindingFlags.InvokeMethod, null, this.certComObject, new object[0]);

                #region 证书限定

                int index = obj2.ToString().IndexOf("||");
                string[] strArray = new string[2];
                if (index > 0)
                {
                    string[] strArray2 = Regex.Split(obj2.ToString(), @"\|\|", RegexOptions.IgnoreCase);
                    for (int i = 0; i < strArray2.Length; i++)
                    {
                        if (strArray2[i] == strArray2[i + 1])
                        {
                            strArray = strArray2[i].Split(separator);
                            break;
                        }
                    }
                }
                else
                {
                    strArray = obj2.ToString().Split(separator);
                }
                #endregion

                this.certId = strArray[2];
                return 1;
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.CertInit.获取证书列表错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                object obj2 = this.certComObject.GetType().InvokeMember("GetCertObjByID", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { this.certId });
                return this.certComObject.GetType().InvokeMember("GetCertFieldValue", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { obj2.ToString(), 2 }).ToString();
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.GetCertSN.获取证书SN错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                return this.certComObject.GetType().InvokeMember(global::StringTable.StringTable.GetString2(79542), BindingFlags.InvokeMethod, null, this.certComObject, new object[] { this.certId, 1 }).ToString();
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.GetCertUnitName.获取主题错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                object obj2 = this.certComObject.GetType().InvokeMember("GetCertObjByID", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { this.certId });
                return this.certComObject.GetType().InvokeMember("GetCertFieldValue", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { obj2.ToString(), 18 }).ToString();
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, global::StringTable.StringTable.GetString2(867950) + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string oid)
        {
            try
            {
                object obj2 = this.certComObject.GetType().InvokeMember("GetCertObjByID", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { this.certId });
                return this.certComObject.GetType().InvokeMember("GetCertFieldValue", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { obj2.ToString(), 32 }).ToString();
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.GetCertDN.获取使用者标识错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                return this.certComObject.GetType().InvokeMember("GetCertObjByID", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { this.certId }).ToString();
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.GetCertConext.获取证书上下文错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string plainData, short isFlex)
        {
            try
            {
                return this.certComObject.GetType().InvokeMember("SignString", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { this.certId, plainData }).ToString();
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.SignData.签名错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace + "签名内容：" + plainData);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string plainData, string signData, string certContext, short isFlex, string signDataEncode, short isHash, short outFmt)
        {
            try
            {
                bool flag = (bool)this.certComObject.GetType().InvokeMember("VerifySignSting", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { signData, plainData, certContext });
                if (flag) return global::StringTable.StringTable.GetString2(11324);

                return global::StringTable.StringTable.GetString2(69826);
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.DataVerify.验签错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace + "验签内容：" + plainData + ", " + signData + global::StringTable.StringTable.GetString2(94796) + certContext);
                return global::StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return this.certComObject.GetType().InvokeMember(global::StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, this.certComObject, new object[] { this.certId }).ToString();
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.GetCertEncrypt.获取加密证书错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string dataSoure, string encCertFilePath)
        {
            string obj3;
            if (File.Exists(encCertFilePath))
            {
#pragma warning disable IDE0019 // 使用模式匹配
#pragma warning disable IDE0075 // 简化条件表达式
                ShowLog("导出，证书为空，先导入证书");
                string certContext = File.ReadAllText(encCertFilePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                try
                {
                    obj3 = this.certComObject.GetType().InvokeMember("SealByEncCert", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { dataSoure, certContext }).ToString();
                }
                catch (Exception exc)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.GetEncryptSK.导出数字封装数据错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                    return "";
                }
#pragma warning restore IDE0075 // 简化条件表达式
#pragma warning restore IDE0019 // 使用模式匹配
            }
            else
            {
                ShowLog("导出，证书不为空，读取enccertobj对象进行导出");
                try
                {
                    object obj4 = this.certComObject.GetType().InvokeMember(global::StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, this.certComObject, new object[] { this.certId });
                    obj3 = this.certComObject.GetType().InvokeMember("SealByEncCert", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { dataSoure, obj4.ToString() }).ToString();
                }
                catch (Exception exc)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, global::StringTable.StringTable.GetString2(868308) + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                    return "";
                }
            }
            return obj3;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string dataSoure)
        {
            try
            {
                return this.certComObject.GetType().InvokeMember("OpensealByEncPriKey", BindingFlags.InvokeMethod, null, this.certComObject, new object[] { dataSoure }).ToString();
            }
            catch (Exception exc)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CaITRUS.GetDecryptSK.导入数字封装数据错误信息: " + exc.Message + Environment.NewLine + "堆栈：" + exc.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pwd)
        {
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateAuthorityAdapter4()
        {
            this.progIds = new string[] { global::StringTable.StringTable.GetString2(113970), global::StringTable.StringTable.GetString2(868416) };
        }
    }
}
