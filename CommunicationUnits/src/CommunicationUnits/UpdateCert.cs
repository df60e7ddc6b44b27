/*
 * Wraps the certificate-update and payment services as static calls. Each call fills a request
 * object, serializes it to JSON with Newtonsoft.Json, sends it through CertRest and deserializes
 * the reply into a ResultEnity. Certificate status and update requests go through DoCertUpdate,
 * and payment, order query and log requests go through DoPay. Three methods accept only status
 * code 200 and throw the server's code and text for anything else. getCAStatus reports the same
 * check as a bool, and queryOrder skips the code check and reads a pay flag instead. No method
 * carries state from one call to the next, so they can be called in any order.
 */
using CommunicationUnits.Util;
using Newtonsoft.Json;
using System;
using UpdateCertUnits;

namespace CommunicationUnits
{
    /// <summary>
    ///获取更新证书的状态类
    /// </summary>
    public class UpdateCert
    {
        /// <summary>
        /// Computed once by the static initializer the first time the class is used, not on each
        /// request.
        /// </summary>
        private static string CertSecret = TokenIssuing.TokenProvider.CreateAccessToken();
        private static string convertId = "";

        /// <summary>
        /// 获取更新证书的状态
        /// </summary>
        /// <param name="deviceNum">终端号</param>
        /// <param name="signatureCert">终端签名证书</param>
        /// <param name="dogNum">加密锁号</param>
        /// <param name="encryptionCert">加密证书</param>
        /// <returns>返回证书状态</returns>
        public static CertStatusCustomEnity getCertStatus(string deviceNum, string signatureCert, string dogNum, string encryptionCert)
        {
            /*获取证书状态服务*/
            bool _isuccess = false;
            int _statusCode = 0;
            // After the try block this and its status are non-null, because a null reply or a
            // missing status throws inside the try and is rethrown.
            ResultEnity<CertStatusCustomEnity, StatusEnity> responseData = null;
            String getResult = "";
            DeviceDataEnity deviceData = new DeviceDataEnity();
            deviceData.deviceNum = deviceNum;
            deviceData.signatureCert = signatureCert;
            deviceData.dogNum = dogNum;
            deviceData.encryptionCert = encryptionCert;
            // Newtonsoft uses DeviceDataEnity's property names as the JSON field names, so
            // renaming those properties changes the request body.
            string jsonObj = JsonConvert.SerializeObject(deviceData);

            try
            {
                // The returned text must deserialize into a ResultEnity with a status part and a
                // custom part.
                getResult = CertRest.DoCertUpdate("/getCertStatus", jsonObj);
                responseData = (ResultEnity<CertStatusCustomEnity, StatusEnity>)JsonConvert.DeserializeObject(getResult, typeof(ResultEnity<CertStatusCustomEnity, StatusEnity>));
                // Convert.ToInt32 accepts the code as a number or as numeric text. A null code
                // becomes 0, which fails the 200 check below and ends in the thrown exception.
                // Non-numeric text throws FormatException.
                _statusCode = Convert.ToInt32(responseData.status.code);
            }
            catch (Exception ex)
            {
                // Transport, parse and null-reference failures all reach the caller unchanged,
                // with no retry.
                throw ex;
            }

            // The cast never fails for unknown numbers: 404 becomes an unnamed StatusCode value
            // that simply differs from 成功.
            EnumClass.StatusCode code = (EnumClass.StatusCode)_statusCode;
            // Only 200 counts as success. 401, 307 and 503 have names but take the same failure
            // path as any other code.
            if (code == EnumClass.StatusCode.成功)/*请求访问成功的情况下，获取相关属性*/
            {
                _isuccess = true;
            }
            else
            {
                _isuccess = false;
            }

            if (_isuccess)
            {
                // custom is returned exactly as deserialized, so it is null if the reply left it
                // out.
                return responseData.custom;
            }
            else
                throw new Exception("请求访问失败，返回状态码:" + responseData.status.code + "\n 返回状态信息:" + responseData.status.text);
        }

        /// <summary>
        /// 更新证书并下载(用户按照自己的需要提供非对称加密密钥对，上传p10文件，由服务端完成证书请求，下载新证书到本地)
        /// </summary>
        /// <param name="deviceNum">终端号</param>
        /// <param name="signatureCert">终端签名证书</param>
        /// <param name="encryptionCert">加密证书</param>
        /// <param name="dogNum">加密锁号</param>
        /// <param name="dn">申请证书标题名</param>
        /// <param name="p10">证书请求(P10)</param>
        /// <returns>更新结果</returns>
        public static UpdateCertCustomEnity updateAndDownloadCert(string deviceNum, string signatureCert, string encryptionCert, string dogNum, string dn, string p10)
        {
            bool _isuccess = false;
            int _statusCode = 0;
            ResultEnity<UpdateCertCustomEnity, StatusEnity> responseData = null;
            String getResult = "";

            // DeviceDataEnity_P10 adds DistinguishedName and Pkcs10Request to the device fields.
            // dn and p10 are passed through as given, with no encoding or validation here.
            DeviceDataEnity_P10 deviceData = new DeviceDataEnity_P10();
            deviceData.deviceNum = deviceNum;
            deviceData.signatureCert = signatureCert;
            deviceData.encryptionCert = encryptionCert;
            deviceData.dogNum = dogNum;
            deviceData.DistinguishedName = dn;
            deviceData.Pkcs10Request = p10;
            string jsonObj = JsonConvert.SerializeObject(deviceData);

            try
            {
                // Same flow as getCertStatus, but sent to /updateAndDownloadCert and read as
                // UpdateCertCustomEnity.
                getResult = CertRest.DoCertUpdate("/updateAndDownloadCert", jsonObj);
                responseData = (ResultEnity<UpdateCertCustomEnity, StatusEnity>)JsonConvert.DeserializeObject(getResult, typeof(ResultEnity<UpdateCertCustomEnity, StatusEnity>));
                _statusCode = Convert.ToInt32(responseData.status.code);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            EnumClass.StatusCode code = (EnumClass.StatusCode)_statusCode;
            if (code == EnumClass.StatusCode.成功)/*请求访问成功的情况下，获取相关属性*/
            {
                _isuccess = true;
            }
            else
            {
                _isuccess = false;
            }

            if (_isuccess)
            {
                return responseData.custom;
            }
            else
                throw new Exception("请求访问失败，返回状态码:" + responseData.status.code + "\n 返回状态信息:" + responseData.status.text);
        }

        /// <summary>
        /// 链接微信支付
        /// </summary>
        /// <param name="deviceNum"></param>
        /// <param name="signatureCert"></param>
        /// <param name="encryptionCert"></param>
        /// <param name="dogNum"></param>
        /// <param name="dn"></param>
        /// <param name="renewalDuration"></param>
        /// <param name="paywaycode"></param>
        /// <param name="endtime"></param>
        /// <returns></returns>
        public static ZhiFuCustomEnity SubmitPayment(string deviceNum, string signatureCert, string encryptionCert, string dogNum, string dn, string renewalDuration, string paywaycode,string endtime)
        {
            bool _isuccess = false;
            int _statusCode = 0;
            ResultEnity<ZhiFuCustomEnity, StatusEnity> responseData = null;
            String getResult = "";

            // Maps each parameter one-to-one onto ZhiFuDataEnity. renewalDuration, paywaycode and
            // endtime are strings passed through unparsed, so the service decides their formats.
            ZhiFuDataEnity deviceData = new ZhiFuDataEnity() { 
            deviceNum =deviceNum,
            signatureCert =signatureCert,
            encryptionCert=encryptionCert,
            dogNum=dogNum,
            DistinguishedName = dn,
            renewalDuration = renewalDuration,
            paywaycode=paywaycode,
            endtime=endtime
            };

            string jsonObj = JsonConvert.SerializeObject(deviceData);

            try
            {
                // Uses CertRest.DoPay with /doPayPlugin; the certificate methods above use
                // DoCertUpdate instead.
                getResult = CertRest.DoPay("/doPayPlugin", jsonObj);
                responseData = (ResultEnity<ZhiFuCustomEnity, StatusEnity>)JsonConvert.DeserializeObject(getResult, typeof(ResultEnity<ZhiFuCustomEnity, StatusEnity>));
                _statusCode = Convert.ToInt32(responseData.status.code);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            EnumClass.StatusCode code = (EnumClass.StatusCode)_statusCode;
            if (code == EnumClass.StatusCode.成功)/*请求访问成功的情况下，获取相关属性*/
            {
                _isuccess = true;
            }
            else
            {
                _isuccess = false;
            }

            if (_isuccess)
            {
                return responseData.custom;
            }
            else
                throw new Exception("请求访问失败，返回状态码:" + responseData.status.code + "\n 返回状态信息:" + responseData.status.text);
        }


        /// <summary>
        /// 查询支付订单
        /// </summary>
        /// <param name="merchantorderno"></param>
        /// <param name="paywaycode"></param>
        /// <returns></returns>
        public static OrderCustomEnity queryOrder(string merchantorderno, string paywaycode)
        {
            bool paystatus = false;
            // Parsed with the one-argument ResultEnity, and only its status, typed as
            // PayStatusEnity, is read.
            ResultEnity<PayStatusEnity> responseData = null;
            OrderCustomEnity order = new OrderCustomEnity();
            String getResult = "";

            OrderDataEnity deviceData = new OrderDataEnity()
            {
                merchantorderno=merchantorderno,
                paywaycode = paywaycode
            };

            string jsonObj = JsonConvert.SerializeObject(deviceData);

            try
            {
                getResult = CertRest.DoPay("/queryOrder", jsonObj);
                responseData = (ResultEnity<PayStatusEnity>)JsonConvert.DeserializeObject(getResult, typeof(ResultEnity<PayStatusEnity>));
                // No status code is checked here, so a reply with paystatus false still returns
                // normally. Convert.ToBoolean turns null into false and throws on text other than
                // true or false.
                paystatus = Convert.ToBoolean(responseData.status.paystatus);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            /*请求访问成功的情况下，获取相关属性*/
            order.paystatus = paystatus;
            // text is copied whether or not payment succeeded, so the caller gets the server's
            // message in both cases.
            order.text = responseData.status.text;
            return order;
        }

        /// <summary>
        /// 发送登陆以及系统相关日志
        /// </summary>
        /// <param name="status"></param>
        /// <param name="logs"></param>
        /// <param name="deviceNum"></param>
        /// <param name="signatureCert"></param>
        /// <returns></returns>
        public static bool getCAStatus(string status, string logs, string deviceNum, string signatureCert)
        {
            bool _isuccess = false;
            int _statusCode = 0;
            ResultEnity<StatusEnity> responseData = null;
            String getResult = "";
            /*主要参数对象*/
            CAStatusEnity caStatusEnity = new CAStatusEnity() {
            status=status,
            logs=logs,
            deviceNum=deviceNum,
            signatureCert=signatureCert
            };
            string jsonObj = JsonConvert.SerializeObject(caStatusEnity);

            try
            {
                // Log sending also goes through DoPay, to /sendLog.
                getResult = CertRest.DoPay("/sendLog", jsonObj);
                responseData = (ResultEnity<StatusEnity>)JsonConvert.DeserializeObject(getResult, typeof(ResultEnity<StatusEnity>));
                _statusCode = Convert.ToInt32(responseData.status.code);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            EnumClass.StatusCode code = (EnumClass.StatusCode)_statusCode;
            if (code == EnumClass.StatusCode.成功)/*请求访问成功的情况下，获取相关属性*/
            {
                _isuccess = true;
            }
            else
            {
                _isuccess = false;
            }
            // A non-200 code gives false instead of an exception, but transport and parse failures
            // still propagate from the catch above.
            return _isuccess;
        }
    }
}
