/*
 * Wraps a COM certificate component, created from a fixed class ID, so that it fits the CommonCA
 * base class, and calls the component's methods by name through late-bound InvokeMember. CAInit
 * must succeed first, because every member that calls the component goes through certComObject,
 * and CAClose clears that reference. Most certificate queries first fetch the signing list through
 * GetCertHandle and pass it, with a numeric selector, to HAOCertInfo or HAOP1Sign. Errors are
 * caught, logged through WriteLog, and returned as 0, an empty string or "FAIL" rather than
 * thrown. The class also builds browser script and object markup from StringTable entries, and
 * reads a device serial through an ActiveX control hosted on Form2.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CaContracts;
using System.Windows.Forms;
using static NorvoBex.CABase;
using NorvoBex.NMDCA;
using System.IO;
using System.Configuration;

namespace CaCertificates4
{
    /// <summary>
    /// The Obsolete attribute makes every compile-time use of this class raise a warning carrying
    /// the message text, but the class still works.
    /// </summary>
    [System.Obsolete("作废，具体咨询CA组")]
    class CertProviderAdapter : NorvoBex.CommonCA
    {



        /// <summary>
        /// Created by CAInit and set to null by CAClose. When it is null, each InvokeMember call
        /// below throws NullReferenceException, which the surrounding try blocks turn into their
        /// failure value. GetCertHandle and GetEncryptionCertificate have no try of their own, so
        /// their callers must catch.
        /// </summary>
        private object certComObject;

        /// <summary>
        /// GetProgID returns this same array instance, so a caller that changes its elements
        /// changes what later calls see.
        /// </summary>
        private string[] progIds = { "", "" };


        public override int CAType()
        {
            return 160;
        }

        public override int CAInit(int d)
        {
            try
            {

                // GetTypeFromCLSID does not fail when the class is unregistered, so a missing
                // registration shows up at CreateInstance instead. That exception falls into the
                // catch, which logs it and returns 0.
                Type v = Type.GetTypeFromCLSID(new Guid("{E44C7B90-77C5-45B1-91AB-9CA27614AFAD}"));
                certComObject = Activator.CreateInstance(v);



                // 1 signals success and 0 signals failure, the same convention CertInit uses.
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "初始化CA证书驱动失败。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        public override void CAClose()
        {



            // Only the reference is dropped, and release of the COM object is left to the runtime.
            // Any later call that uses the component fails until CAInit runs again.
            certComObject = null;

        }

        /// <summary>
        /// -- init the cert of the platform
        /// </summary>
        /// <param name="userCertType">the param is through the jsp is not useful</param>
        /// <returns>如果为1表示成功，其余均为失败</returns>
        public override int CertInit(int userCertType, string ss, string usbkey)
        {
            try
            {
                string code = "YOUR_TRANS_CODE";

                // The result of HAOTransCode is discarded, so 1 only means the call did not throw.
                // The parameters userCertType, ss and usbkey are never read.
                certComObject.GetType().InvokeMember("HAOTransCode", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { code });
                return 1;
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "NCA证书登录失败。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return 0;
            }
        }

        public string GetCertHandle()
        {

            // SDTList is called with no arguments and its result is turned into a string. That
            // string is the handle passed to HAOCertInfo and HAOP1Sign, and it is also the
            // certificate content returned by GetCertConext. If the component returns null,
            // ToString throws here.
            return certComObject.GetType().InvokeMember("SDTList", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { }).ToString();
        }

        public string GetEncryptionCertificate()
        {

            // Follows the same pattern with EncCertList. Its result is used by GetCertEncrypt and
            // by the device branch of GetEncryptSK.
            return certComObject.GetType().InvokeMember("EncCertList", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { }).ToString();
        }

        public override string GetCertSN()
        {

            try
            {
                // The handle is fetched again on every call, so each query costs two COM calls.
                // Selector 5 picks the value returned here.
                return certComObject.GetType().InvokeMember("HAOCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { GetCertHandle(), 5 }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取证书序列号错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {

            try
            {
                // Unlike the other queries, HAOCertType is called without a handle.
                return certComObject.GetType().InvokeMember("HAOCertType", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取证书使用者名称错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Only the text before the first space is kept, so a result of "part1 part2" gives
                // "part1". A result with no space is returned whole, and an empty result gives ""
                // because Split then yields a single empty element.
                return certComObject.GetType().InvokeMember("HAOCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { GetCertHandle(), 4 }).ToString().Split(new char[] { ' ' })[0];
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取证书有效期结束时间错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }


        }

        public override string GetCertDN(string s)
        {


            try
            {
                // The argument s is ignored, and selector 1 picks the value returned.
                return certComObject.GetType().InvokeMember("HAOCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { GetCertHandle(), 1 }).ToString();
            }

            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取证书主体名称错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the same string as GetCertHandle; this try catches the exceptions that
                // GetCertHandle lets through.
                return GetCertHandle();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取证书内容错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string SignData, short SignType)
        {

            // SignType is ignored. HAOP1Sign always receives the data, a freshly fetched handle
            // and the fixed arguments 0 and 1.
            try
            {
                //签名 
                return certComObject.GetType().InvokeMember("HAOP1Sign", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { SignData, GetCertHandle(), 0, 1 }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "使用证书签名错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace + Environment.NewLine + "原文：" + SignData);
                return "";
            }
        }

        public override string DataVerify(string OldData, string OldSignData, string certInfo, Int16 nOldDataType, string driver, Int16 nEncodeType, Int16 nBase64Type)
        {


            try
            {
                // Only a result whose string form is exactly "1" gives "ok"; every other result
                // gives "FAIL". Of the parameters, only OldData, OldSignData and certInfo are
                // passed on; nOldDataType, driver, nEncodeType and nBase64Type are unused.
                if (certComObject.GetType().InvokeMember("HAOP1Verify", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { OldData, OldSignData, certInfo, 0 }).ToString() == "1")
                {


                    return "ok";
                }
                else
                {
                    return "FAIL";
                }


            }
            catch (Exception ex)
            {
                // An exception also yields "FAIL", so a caller can tell a rejected signature from
                // a component error only by reading the log.
                this.WriteLog(LogLevel.Error, "本地验证失败。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace + Environment.NewLine + "原文：" + OldData + Environment.NewLine + "签名：" + OldSignData + Environment.NewLine + "证书：" + certInfo);
                return "FAIL";
            }
        }
        /// <summary>
        /// 服务器端验证
        /// </summary>
        /// <param name="OldData"></param>
        /// <param name="OldSignData"></param>
        /// <param name="certInfo"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OldData, string OldSignData, string certInfo)
        {
            // Returns "FAIL" for every input, and no verification is attempted.
            return "FAIL";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Catching here turns exceptions from GetEncryptionCertificate, which has no
                // handler of its own, into an empty string.
                return GetEncryptionCertificate();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取证书加密错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string SKID, string certContext)
        {
            // certContext is treated as a file path. If a file exists there, its certificate text
            // is used; otherwise the device's encryption certificate is used and certContext is
            // ignored.
            if (File.Exists(certContext))
            {


                try
                {
                    this.ShowLog("开始通过工具导入数据加密证书");
                    // Removes the PEM header and footer markers and keeps the Base64 body between
                    // them.
                    string tempstr = File.ReadAllText(certContext).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");


                    string tempsignp1 = "";

                    // Removing CR and LF joins the Base64 lines into one string, so "MIIB\r\nAbc"
                    // becomes "MIIBAbc".
                    tempstr = tempstr.Replace("\r", "");
                    tempstr = tempstr.Replace("\n", "");

                    // HAOP1Encrypt is called with SKID, the certificate text and 0, and its result
                    // is passed to ShowLog before being returned.
                    tempsignp1 = certComObject.GetType().InvokeMember("HAOP1Encrypt", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { SKID, tempstr, 0 }).ToString();
                    this.ShowLog(tempsignp1);
                    return tempsignp1;
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, " 1获取加密SK错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                    return "";
                }





            }
            else
            {
                try
                {
                    this.ShowLog("开始通过设备导入数据加密证书");
                    // The same call, but with the certificate string from EncCertList. Exceptions
                    // from either COM call end in the catch and return "".
                    return certComObject.GetType().InvokeMember("HAOP1Encrypt", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { SKID, GetEncryptionCertificate(), 0 }).ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "2获取加密SK错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                    return "";
                }

            }

        }

        public override string GetDecryptSK(string Enveloped)
        {

            try
            {
                // Passes the envelope and 0 to HAOP1Decrypt, the call that mirrors the
                // HAOP1Encrypt used by GetEncryptSK.
                return certComObject.GetType().InvokeMember("HAOP1Decrypt", System.Reflection.BindingFlags.InvokeMethod, null, certComObject, new object[] { Enveloped, 0 }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取解密SK错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
        }


        public override StringBuilder EpClientJS()
        {
            StringBuilder msg = new StringBuilder();
            // If the DeployDomain key is missing this is null, and string concatenation then
            // treats it as empty.
            string deployDomain = ConfigurationManager.AppSettings["DeployDomain"];

            // The domain is appended to the declared variable name and is also spliced between
            // string-table fragments on two later lines.
            msg.AppendLine("var refreshTh5" + deployDomain + " ;");
            // The script is assembled from StringTable entries in exactly this order, so
            // reordering these lines changes the emitted text.
            msg.AppendLine(StringTable.StringTable.GetString2(2048316));
            msg.AppendLine(StringTable.StringTable.GetString2(2048734));
            msg.AppendLine(StringTable.StringTable.GetString2(2049088));
            msg.AppendLine(StringTable.StringTable.GetString2(2049422));
            msg.AppendLine(StringTable.StringTable.GetString2(2049752));
            msg.AppendLine(StringTable.StringTable.GetString2(2050098));
            msg.AppendLine(StringTable.StringTable.GetString2(2050508));
            msg.AppendLine(StringTable.StringTable.GetString2(2050840));
            msg.AppendLine(StringTable.StringTable.GetString2(1261954));
            msg.AppendLine(StringTable.StringTable.GetString2(434806));
            msg.AppendLine(StringTable.StringTable.GetString2(2051266));
            msg.AppendLine(StringTable.StringTable.GetString2(1664346));
            msg.AppendLine(StringTable.StringTable.GetString2(2051738) + deployDomain + StringTable.StringTable.GetString2(2051890));
            msg.AppendLine(StringTable.StringTable.GetString2(2052126) + deployDomain + StringTable.StringTable.GetString2(2052282));
            msg.AppendLine(StringTable.StringTable.GetString2(2052498));
            msg.AppendLine(StringTable.StringTable.GetString2(118890));
            msg.AppendLine(StringTable.StringTable.GetString2(2052814));

            return msg;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder msg = new StringBuilder();

            // Emits two zero-size object tags with fixed class IDs and the ids KSInstance and
            // KSInstanceWrap, followed by one StringTable line.
            msg.AppendLine("<object classid='clsid:FCB5B632-C628-4105-B8EB-D3BBB86CEF1F' id='KSInstance' width='0' height='0' />");
            msg.AppendLine("<object classid='clsid:2F202647-730C-4FE4-A2EE-133A0F35935F' id='KSInstanceWrap' width='0' height='0' />");
            msg.AppendLine(StringTable.StringTable.GetString2(2052936));


            return msg;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder msg = new StringBuilder();


            return msg;
        }


        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "p1";
        }


        /// <summary>
        /// -- 校验PIN码是否正确
        /// -- return 0,失败已禁用;1,失败大于0次小于6次;-1,失败;2,成功
        /// 默认都为成功
        /// </summary>
        /// <param name="userPin"></param>
        /// <returns></returns>
        public override int CheckUserPin(string userPin)
        {
            // Returns 2, the success code from the summary, without looking at userPin.
            return 2;
        }

        public override string GetDeviceNum()
        {
            // Form2 is created only to reach its ActiveX control and is never shown. It is
            // constructed outside the try, so a failure here propagates to the caller instead of
            // being logged.
            AxOCXTOCHENLib.AxOcxToChen ocx = null;
            Form2 form = new Form2();
            try
            {
                ocx = form.axOcxToChen1;
                // Calls ReadSerial with the argument 4 and returns the string form of its result.
                return ocx.ReadSerial(4).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(LogLevel.Error, "获取设备号错误。错误详情：" + ex.Message + Environment.NewLine + "堆栈信息：" + ex.StackTrace);
                return "";
            }
            finally
            {
                // The control is disposed whether the read succeeded or threw. If the form's field
                // was never read, ocx stays null.
                if (ocx != null)
                {
                    ocx.Dispose();
                }
                form = null;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {

            // Returns "ok" without checking anything.
            return "ok";
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // The values are written as XPath-style paths, in which Signer[1] selects the first
            // Signer element because XPath indices start at 1.
            return new Dictionary<string, string>
       {
           {"Certificate","/ContainerSource/Certificate"},
           {"Authentication","/ContainerSource/Signer[1]/Authentication"},
           {"StampTime","/ContainerSource/Signer[1]/StampTimes/StampTime"}
       };
        }
    }
}
