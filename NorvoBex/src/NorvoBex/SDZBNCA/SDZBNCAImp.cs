/*
 * Checks a signature against a signature-verification server reached through a COM object, and
 * supplies a fixed set of signing values. DataVerifyOnServer reads the server address from
 * configuration, builds a client and a Base64 encoder from one factory object, encodes the
 * original text, and asks the server to check it against the certificate and signature. Every
 * outcome is turned into the string "0" or "1".
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using ESCAClient.CAInterface; //define the interface of unified CA access interface
using System.Configuration;


namespace NorvoBex.SDZBNCA
{
    /// <summary>
    /// 功能: UKey PFX认证
    /// 版本：2013.02.19
    /// </summary>
    class SDZBNCAImp : SDDZCA.SDDZCAImp
    {
        /// <summary>
        /// Returns the enum value as an int, so callers can compare it with other CA type values.
        /// </summary>
        public override int CAType()
        {
            return (int)ESIntegrationData.ENUM_CATYPE.MINOTIXKeyDllPFX;
        }

        #region 对CA合法性（数字信封/验签/时间戳）进行验证
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The setting must have the form "host:port". If it is missing, the null causes an
                // exception, and if it has no colon, index [1] is out of range; both end in the
                // catch block and return "1".
                string CAVerifyURL = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
                // The COM class is found only by its CLSID. Because there is no compile-time type,
                // every later call on the factory, client and encoder goes through reflection
                // InvokeMember.
                Type svsFactoryType = Type.GetTypeFromCLSID(new Guid("EC336339-69E2-411A-8DE3-7FF7798F8307"));
                object svsFactory = Activator.CreateInstance(svsFactoryType);

                object svsClient = svsFactory.GetType().InvokeMember("CreateSVSClientXInstance", System.Reflection.BindingFlags.InvokeMethod, null, svsFactory, new object[] { });

                // The host is the text before the first colon and the port the text after it,
                // passed as a string rather than a number.
                svsClient.GetType().InvokeMember("ServerAddress", System.Reflection.BindingFlags.SetProperty, null, svsClient, new object[] { CAVerifyURL.Split(':')[0] });
                svsClient.GetType().InvokeMember("ServerPort", System.Reflection.BindingFlags.SetProperty, null, svsClient, new object[] { CAVerifyURL.Split(':')[1] });

                object base64Encoder = svsFactory.GetType().InvokeMember("CreateBase64XInstance", System.Reflection.BindingFlags.InvokeMethod, null, svsFactory, new object[] { });

                // Only the original text is Base64-encoded here; Cer and Ds are sent to the server
                // exactly as given.
                string encodedOrgDate = base64Encoder.GetType().InvokeMember("EncodeString", System.Reflection.BindingFlags.InvokeMethod, null, base64Encoder, new object[] { OrgDate }).ToString();

                // Only the status text "200" counts as a pass and returns "0". Any other status
                // returns "1".
                if (svsClient.GetType().InvokeMember("SVSVerifyPKCS1", System.Reflection.BindingFlags.InvokeMethod, null, svsClient, new object[] { Cer, Ds, encodedOrgDate }).ToString() == "200")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                // Errors such as failing to create the COM object, bad configuration or a failed
                // call are logged with the stack trace and return "1", the same as a failed
                // verification.
                WriteLog(CABase.LogLevel.Error, "SDZBNCA服务器验签异常：" + ex.Message + Environment.NewLine + "SDZBNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        #endregion
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Each call builds a new dictionary holding the same three fixed entries, so callers
            // may change the result without affecting later calls.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIDQjCCAqugAwIBAgIQYpRwn20fOT2jEIyoY7hu6DANBgkqhkiG9w0BAQUFADAfMQswCQYDVQQGEwJDTjEQMA4GA1UEAxMHR09MRCBDQTAeFw0xNTAxMTUwNjIyNTZaFw0xNjAxMTUwNjIyNTZaMGcxCzAJBgNVBAYTAkNOMQswCQYDVQQIEwJTRDEOMAwGA1UEBxMFamluYW4xETAPBgNVBAoeCFFsUXGNRG6QMRMwEQYDVQQLEwpBMDAwMDAwMDA4MRMwEQYDVQQDHgqDsYKcTwFOGlFrMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDYuZH/cxS5Q6l650wTB88w24HDEXqnB2Q363RSjWTu6UDelQOmoauwiBtlg1pnzdV9AjJ7cOVJDKecgjudYf7JCPIR631QCcdeC+M2LBV05FQxmprJicNOzJXrzJKx/vTj9kWoHUhAJVWn+v5Jc8OMSiA4b9ERrGpV1xiOuNL6wwIDAQABo4IBNTCCATEwHwYDVR0jBBgwFoAUOl6rwnTM/EkMofUqtWpsGPUmVA0wHQYDVR0OBBYEFFmRNKJHVO9qEmQwiCmGH+HfNEhrMAsGA1UdDwQEAwIHgDAMBgNVHRMEBTADAQEAMIHTBgNVHR8EgcswgcgwRqBEoEKkQDA+MQswCQYDVQQGEwJDTjEQMA4GA1UEAxMHR09MRCBDQTEMMAoGA1UECxMDQ1JMMQ8wDQYDVQQDEwZjcmw1XzgwfqB8oHqGeGxkYXA6Ly8yMjEuMjE0LjUuODA6MzkwL0NOPWNybDVfOCxPVT1DUkwsQ049R09MRCBDQSxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDANBgkqhkiG9w0BAQUFAAOBgQDLOHhDx8GCKiD4eTZbzNXAcJpXH65VUE5ya0NZUMPYu/ozRgMcZ6bLKRGOqMB4XNENfShpOhbsl8lk1vFOsAX6pFp55j9eMYHOIqft1pBz+uw/ejWrrAt5xUEX/+KFlOdHm8hyyC4XzaL22uRWBYjaXu8FxH2husxKi+avbwpvFQ==");
            dic.Add("数据签名值", "y7H15P/l25OvEjNvE0/jXRG3cAk0q5pgOroLPTFweacxTG+9iB+0OYUTGh9oorjwLI/kxCFncWrhDvczE1aqPsNDQt3SL6M9Fd4zhIXSJMGyUoCNq+cgXfXWfwEnW6SbkVGOGUcA0CT2y7TQ9veim1lsp09WVLcFTTddacwVOiY=");
            return dic;
        }
    }
}
