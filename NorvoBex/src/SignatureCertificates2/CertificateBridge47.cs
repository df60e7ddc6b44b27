using System;
using System.Text;
using NorvoBex;
using AxIWEBOALib;
using System.Runtime.InteropServices;
namespace SignatureCertificates2
{
    class CertificateBridge47 : NorvoBex.CommonCA
    {
        string[] EpCryptoCSPProgIDList = new string[]{"WBJFFCtrl.CSPApi.1", ""};
        object EpCryptoCSPApi = null;
        bool EpCryptoCSPLoginSucResult = false;
        string sSignDataFunction = "";
        string DataDecryptData = "";
        public override int CAType()
        {
            return 78;
        }
        public override string[] GetProgID()
        {
            return EpCryptoCSPProgIDList;
        }
        public override int CAInit(int iCAType)
        {
            try
            {
                Guid gDispidofApi = new Guid("BDCDA874-310D-49AA-B914-19C6CC0E8F7B");
                Type ApiType = Type.GetTypeFromCLSID(gDispidofApi);
                EpCryptoCSPApi = Activator.CreateInstance(ApiType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CAInit时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return 0;
            }
        }
        public override void CAClose()
        {
            EpCryptoCSPApi = null;
        }
        public override int CertInit(int iType, string Certificate, string signData)
        {
            try
            {
                if ((EpCryptoCSPLoginSucResult == false))
                {
                    EpCryptoCSPLoginSucResult = Convert.ToBoolean(EpCryptoCSPApi.GetType().InvokeMember("EnumDev", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"", "", ""}));
                }
                if (string.IsNullOrEmpty(DataDecryptData))
                {
                    DataDecryptData = EpCryptoCSPApi.GetType().InvokeMember("EnumDev", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"", "", ""}).ToString();
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CertInit时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                return EpCryptoCSPApi.GetType().InvokeMember("GetInfo", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"1"}).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetCertSN时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                string temp = EpCryptoCSPApi.GetType().InvokeMember("GetInfo", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"4"}).ToString();
                return temp.Split('@')[1].Split('|')[0].ToString().Substring(1);
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetCertUnitName时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                return EpCryptoCSPApi.GetType().InvokeMember("GetInfo", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"5"}).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetCertValidDate时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string RdnType)
        {
            try
            {
                return EpCryptoCSPApi.GetType().InvokeMember("GetInfo", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{StringTable.StringTable.GetString2(94454)}).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetCertDN时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                return EpCryptoCSPApi.GetType().InvokeMember("GetInfo", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"2"}).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetCertConext时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return "";
            }
        }
        public override string SignData(string signData, short AlgID)
        {
            try
            {
                if ((EpCryptoCSPLoginSucResult == false))
                {
                    EpCryptoCSPLoginSucResult = Convert.ToBoolean(EpCryptoCSPApi.GetType().InvokeMember("EnumDev", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"", "", ""}));
                }
                return EpCryptoCSPApi.GetType().InvokeMember("Sign", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{signData, "Sign", true}).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "SignData时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace + "待签名值：" + signData);
                return "";
            }
        }
        public override string DataVerify(string sourceStr, string signDataValueStr, string certStr, short sourceStrType, string derCert, short DataVerifyType, short AlgID)
        {
            try
            {
                sSignDataFunction = EpCryptoCSPApi.GetType().InvokeMember("GetInfo", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"SignDataFunction"}).ToString();
                return Convert.ToBoolean(EpCryptoCSPApi.GetType().InvokeMember("CheckCert", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{certStr, sSignDataFunction})) == true ? "true" : "false";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "DataVerify时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace + "原文：" + sourceStr + "签名值：" + signDataValueStr + "证书：" + certStr);
                return "false";
            }
        }
        public override string DataVerifyOnServer(string sourceStr, string signDataValueStr, string certStr)
        {
            try
            {
                if ((EpCryptoCSPApi == null))
                {
                    Guid gDispidofApi = new Guid("BDCDA874-310D-49AA-B914-19C6CC0E8F7B");
                    Type ApiType = Type.GetTypeFromCLSID(gDispidofApi);
                    EpCryptoCSPApi = Activator.CreateInstance(ApiType);
                }
                return Convert.ToBoolean(EpCryptoCSPApi.GetType().InvokeMember("CheckCert", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{certStr, "Sign"})) == true ? "true" : "false";
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "上_DataVerify时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return "false";
            }
        }
        public override string GetCertEncrypt()
        {
            try
            {
                return EpCryptoCSPApi.GetType().InvokeMember("SetSignType", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"2"}).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetCertConext时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetEncryptSK(string encryptCert, string cardNO)
        {
            string result;
            if (System.IO.File.Exists(cardNO))
            {
                ShowLog("_01_GetEncryptSK文件路径存在");
                //读文本进行加解密
                string testStr111111 = System.IO.File.ReadAllText(cardNO).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                testStr111111 = testStr111111.Replace("\r\n\r", "");
                testStr111111 = testStr111111.Replace("\r\n", "");
                try
                {
                    DataDecryptData = EpCryptoCSPApi.GetType().InvokeMember("EnumDev", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{testStr111111, ""}).ToString();
                    result = EpCryptoCSPApi.GetType().InvokeMember("Encrypt1", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{encryptCert, ""}).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "GetEncryptSK时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog("_01_GetEncryptSK文件路径不存在");
                try
                {
                    DataDecryptData = EpCryptoCSPApi.GetType().InvokeMember("EnumDev", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"", "", ""}).ToString();
                    result = EpCryptoCSPApi.GetType().InvokeMember("Encrypt1", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{encryptCert, ""}).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "GetEncryptSK时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }
        public override string GetDecryptSK(string encryptValue)
        {
            try
            {
                DataDecryptData = EpCryptoCSPApi.GetType().InvokeMember("EnumDev", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{"", "", ""}).ToString();
                return EpCryptoCSPApi.GetType().InvokeMember("Decrypt1", System.Reflection.BindingFlags.InvokeMethod, null, EpCryptoCSPApi, new object[]{encryptValue, ""}).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetDecryptSK时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return "";
            }
        }
        public override StringBuilder EpClientJS()
        {
            var sb = new StringBuilder();
            sb.AppendLine("<object id=\"EipClientCSP\" classid=\"clsid:6EA99B5F-DA0F-46E0-96B9-85BE3B87C113\">");
            sb.AppendLine("</object>");
            sb.AppendLine("<script language=\"javascript\" type=\"text/javascript\">");
            sb.AppendLine("\t\t\tfunction CheckInstall(){");
            sb.AppendLine("\t\t\t    try{EipClientCSP.WBJ_DEV_WEBINIT(21);");
            sb.AppendLine("\t\t\t    return true;");
            sb.AppendLine("\t\t\t    }catch(exx){");
            sb.AppendLine("\t\t\t        document.getElementById(\'switching\').click(); ");
            sb.AppendLine("\t\t\t    }﻿");
            sb.AppendLine("\t\t\t}");
            sb.AppendLine("\t\t\tfunction getDeviceType()");
            sb.AppendLine("\t\t\t{");
            sb.AppendLine("\t\t\t\tvar flag = EipClientCSP.WebDevInitTest(22);");
            sb.AppendLine("\t\t\t\tif(flag == \'1\'){");
            sb.AppendLine("\t\t\t\t\tdocument.getElementById(\'dev_type_hidden\').value=\'vfusion\';");
            sb.AppendLine("\t\t\t\t}else{");
            sb.AppendLine("\t\t\t\t\tdocument.getElementById(\'dev_type_hidden\').value=\'wbjca\';");
            sb.AppendLine("\t\t\t\t}");
            sb.AppendLine("\t\t\t\t");
            sb.AppendLine("\t\t\t}");
            sb.AppendLine("\t\t\t//获取设备标识");
            sb.AppendLine("\t\t\tfunction getDevId(){");
            sb.AppendLine("\t\t\t var obj = EipClientCSP;");
            sb.AppendLine("\t\t\t obj.WebUseActiveX = true; ");
            sb.AppendLine("\t\t\t obj.WebShowCertBox = true;");
            sb.AppendLine("\t\t\t obj.WebUseCtrlUSB = false;");
            sb.AppendLine("\t\t\t obj.WebCheckOCXUpdate = false;");
            sb.AppendLine("\t\t\t obj.WebCheckVKBUpdate = false;");
            sb.AppendLine("");
            sb.AppendLine("\t\t\t obj.WebDevPath = \"\";");
            sb.AppendLine("\t\t\t obj.WebSetAlertMsg(\"数据加解密设备未连接，请插入数据加密设备!请正确安装安全EsafenetManage+,校验OCX,使用USB控制设备允许此操作！ \");");
            sb.AppendLine("\t\t\t var res = obj.WebUserPin(\"\",\"\",\"\",1);");
            sb.AppendLine("\t\t\t");
            sb.AppendLine("\t\t\t    return obj.WebDevIDStr;");
            sb.AppendLine("\t\t\t}");
            sb.AppendLine("\t\t</script>");
            return sb;
        }
        public override StringBuilder EpClientObj()
        {
            var sb = new StringBuilder();
            sb.AppendLine("<object id=\"EipClientCSP\" classid=\"clsid:6EA99B5F-DA0F-46E0-96B9-85BE3B87C113\">");
            sb.AppendLine("</object>");
            return sb;
        }
        /// <summary>
        /// 获取驱动名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        public override string ZhengShuType()
        {
            return "02";
        }

        public override int CheckUserPin(string p)
        {
            AxDocEdit m_dcOfficeEdit = null;
            System.Windows.Forms.Form frm = null;
            try
            {
                m_dcOfficeEdit = new AxDocEdit();
                frm = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(m_dcOfficeEdit)).BeginInit();
                frm.Controls.Add(m_dcOfficeEdit);
                ((System.ComponentModel.ISupportInitialize)(m_dcOfficeEdit)).EndInit();
                if (m_dcOfficeEdit.CheckUserPin(4, p, "Signer") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "验证用户PIN时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                if (frm != null)
                {
                    frm.Close();
                }
                if (m_dcOfficeEdit != null)
                {
                    m_dcOfficeEdit.Dispose();
                }
            }
        }

        public override string GetDeviceNum()
        {
            AxiSignaturePortalLib.AxiSignaturePortal m_dcOfficeEdit = null;
            try
            {
                m_dcOfficeEdit = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(m_dcOfficeEdit)).BeginInit();
                System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
                frm.Controls.Add(m_dcOfficeEdit);
                ((System.ComponentModel.ISupportInitialize)(m_dcOfficeEdit)).EndInit();
                m_dcOfficeEdit.WebShowInternalMsg(false);
                string keySn = m_dcOfficeEdit.WebGetKeySn();
                if (string.IsNullOrEmpty(keySn))
                {
                    return "";
                }
                return keySn;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetDeviceNum时发生错误：" + ex.Message + Environment.NewLine + "堆栈详细信息：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
                if (m_dcOfficeEdit != null)
                {
                    m_dcOfficeEdit.Dispose();
                }
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

    }
}
