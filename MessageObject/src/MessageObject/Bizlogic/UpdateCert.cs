/*
 * Calls a certificate service at five relative paths: checking certificates, updating and
 * downloading them, requesting renewal payment, querying payment status and reporting installation
 * status. Each method copies its arguments into a request entity and serializes it with Json.NET.
 * It sends the JSON through CertRest and parses the reply into a ResultEnity. The two certificate
 * calls use DoCertUpdate and the rest use DoPay. The first three methods return the reply's custom
 * payload when status.code converts to 200 and throw otherwise; queryOrder and getCAStatus turn
 * the status into a value, and transport or parse errors reach the caller from every method.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MessageObject.DateBean;
using MessageObject.Util;
using log4net;
using System.Runtime.CompilerServices;
using CommunicationUnits;
using UpdateCertCustomEnity = UpdateCertUnits.UpdateCertCustomEnity;
using ZhiFuCustomEnity = UpdateCertUnits.ZhiFuCustomEnity;
using OrderCustomEnity = UpdateCertUnits.OrderCustomEnity;

namespace MessageObject.Bizlogic
{
    public class UpdateCert
    {
        /**
      * 检测需要更新的证书列表
      * signature    否	平台签名证书Base64字符串
      * encryption	否	平台加密证书Base64字符串
      * dogNum	是	锁号
      */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CertStatusCustomEnity getCertStatus(String deviceNum, String signatureCert, String dogNum, String encryptionCert)
        {

            bool succeeded = false;

            int code = 0;

            ResultEnity<CertStatusCustomEnity, StatusEnity> result = null;

            DeviceDataEnity devData = new DeviceDataEnity();
            devData.deviceNum = deviceNum;
            devData.signatureCert = signatureCert;
            devData.dogNum = dogNum;
            devData.encryptionCert = encryptionCert;

            string requestJson = JsonConvert.SerializeObject(devData);

            try
            {

                // If the reply text parses to nothing, result is null and the status read below
                // throws a NullReferenceException, which the catch rethrows.
                result = (ResultEnity<CertStatusCustomEnity, StatusEnity>)JsonConvert.DeserializeObject(CertRest.DoCertUpdate("certservice/cert/checkCerts", requestJson), typeof(ResultEnity<CertStatusCustomEnity, StatusEnity>));

                // Convert.ToInt32 accepts both a number and numeric text; a null code becomes 0
                // and is treated as failure, while non-numeric text throws FormatException.
                code = Convert.ToInt32(result.status.code);


            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Only exactly 200 succeeds; codes such as 201 or 0 lead to the exception below.
            if (code == 200)
            {
                succeeded = true;
            }
            else
            {
                succeeded = false;
            }


            if (succeeded)
            {
                return result.custom;
            }
            else
            {
                // The message has the form "[code]text", so code 500 with text "busy" gives
                // "[500]busy".
                throw new Exception("[" + result.status.code + "]" + result.status.text);
            }



        }

    /**
    * 获取基地支持的证书列表
    * deviceNum    是
    * signature    否	平台签名证书Base64字符串
    * dogNum	是	锁号:
    * dn	是	用户唯一标识(单位信息)
    * p10	是	证书请求(P10)
    **/
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UpdateCertCustomEnity updateAndDownloadCert(String deviceNum, String signatureCert, String encryptionCert, String dogNum, String dn, String p10)
        {

            bool succeeded = false;

            int code = 0;

            ResultEnity<UpdateCertCustomEnity, StatusEnity> result = null;

            DeviceDataEnity_P10 devData = new DeviceDataEnity_P10();
            devData.deviceNum = deviceNum;
            devData.signatureCert = signatureCert;
            devData.encryptionCert = encryptionCert;
            devData.dogNum = dogNum;
            devData.DistinguishedName = dn;
            devData.Pkcs10Request = p10;

            string requestJson = JsonConvert.SerializeObject(devData);

            try
            {
                // This call goes through DoCertUpdate to the updateAndDownloadCerts path; a
                // missing status object throws here and is rethrown.
                result = (ResultEnity<UpdateCertCustomEnity, StatusEnity>)JsonConvert.DeserializeObject(CertRest.DoCertUpdate("certservice/cert/updateAndDownloadCerts", requestJson), typeof(ResultEnity<UpdateCertCustomEnity, StatusEnity>));

                code = Convert.ToInt32(result.status.code);


            }
            catch (Exception ex)
            {
                throw ex;
            }

            if (code == 200)
            {
                succeeded = true;
            }
            else
            {
                succeeded = false;
            }


            if (succeeded)
            {
                return result.custom;
            }
            else
            {
                throw new Exception("[" + result.status.code + "]" + result.status.text);
            }



        }


    /**
   * 证书续费 
    deviceNum	否	机器码
    signature	否	平台签名证书Base64字符串
   	dn	是	用户唯一标识(单位信息)
   	renewalDuration	是	证书续费时长: 1年或多年例如  1:2019-12-01(单位：年) 等等   2:2019-12-01(单位：月)
    paywaycode	是	支付方式  wechat/alipay/unspay 微信/支付宝/银联
    endtime	否	结束时间 格式 2019-12-01
   **/
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ZhiFuCustomEnity RequestPayment(String deviceNum, String signatureCert, String encryptionCert, String dogNum, String dn, String renewalDuration, String paywaycode, String endtime)
        {
            bool succeeded = false;

            int code = 0;

            ResultEnity<ZhiFuCustomEnity, StatusEnity> result = null;

            ZhiFuDataEnity devData = new ZhiFuDataEnity();
            devData.deviceNum = deviceNum;
            devData.signatureCert = signatureCert;
            devData.encryptionCert = encryptionCert;
            devData.dogNum = dogNum;
            devData.DistinguishedName = dn;
            devData.renewalDuration = renewalDuration;
            devData.paywaycode = paywaycode;
            devData.endtime = endtime;

            string requestJson = JsonConvert.SerializeObject(devData);

            try
            {

                result = (ResultEnity<ZhiFuCustomEnity, StatusEnity>)JsonConvert.DeserializeObject(CertRest.DoPay("certservice/cert/vendCert", requestJson), typeof(ResultEnity<ZhiFuCustomEnity, StatusEnity>));

                code = Convert.ToInt32(result.status.code);


            }
            catch (Exception ex)
            {
                throw ex;
            }

            if (code == 200)
            {
                succeeded = true;
            }
            else
            {
                succeeded = false;
            }


            if (succeeded)
            {

                return result.custom;

            }
            else
            {
                // A non-200 reply becomes a plain Exception in the same "[code]text" form used by
                // the certificate calls.
                throw new Exception("[" + result.status.code + "]" + result.status.text);
            }



        }

        /**
    * 查询订单 
    merchantorderno	是	 商户订单号
    paywaycode	是	支付方式  wechat/alipay/unspay 微信/支付宝/银联

    **/

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OrderCustomEnity queryOrder(String merchantorderno, String paywaycode)
        {

            bool flag = false;

            // The single-type-argument ResultEnity carries a PayStatusEnity in its status field
            // rather than a StatusEnity.
            ResultEnity<PayStatusEnity> result = null;

            OrderCustomEnity orderCustom = new OrderCustomEnity();

            OrderDataEnity orderData = new OrderDataEnity();
            orderData.merchantorderno = merchantorderno;
            orderData.paywaycode = paywaycode;

            string json4 = JsonConvert.SerializeObject(orderData);

            try
            {

                result = (ResultEnity<PayStatusEnity>)JsonConvert.DeserializeObject(CertRest.DoPay("certservice/cert/getPayStatus", json4), typeof(ResultEnity<PayStatusEnity>));

                // Convert.ToBoolean accepts a bool or the text "true"/"false" in any case; a null
                // gives false, while any other text throws FormatException and is rethrown.
                flag = Convert.ToBoolean(result.status.paystatus);


            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Control reaches here only when parsing succeeded, so result.status is known to be
            // non-null.
            orderCustom.paystatus = flag;
            orderCustom.text = result.status.text;


            return orderCustom;



        }
        /**
  *状态同步  
  status	是	StartCA.exe启动成功: part_success,成功)
  logs	否	安装时记录的安装日志
   deviceNum	是	机器码
   signature	是	证书公钥

   **/

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool getCAStatus(String status, String logs,String deviceNum,String signatureCert)
        {
            bool succeeded = false;

            int code = 0;

            CAStatusEnity order = new CAStatusEnity();
            order.status = status;
            order.logs = logs;
            order.deviceNum = deviceNum;
            order.signatureCert = signatureCert;

            string requestJson = JsonConvert.SerializeObject(order);

            try
            {

                // The reply is parsed and its code converted in one expression, so a missing
                // status object and a non-numeric code both surface as rethrown exceptions.
                code = Convert.ToInt32(((ResultEnity<StatusEnity>)JsonConvert.DeserializeObject(CertRest.DoPay("checkcert/checkcert/ca/status/syn", requestJson), typeof(ResultEnity<StatusEnity>))).status.code);


            }
            catch (Exception ex)
            {
                throw ex;
            }

            if (code == 200)
            {
                succeeded = true;
            }
            else
            {
                succeeded = false;
            }


            return succeeded;



        }


    }
}
