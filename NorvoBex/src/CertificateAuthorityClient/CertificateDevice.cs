/*
 * Implements a certificate-authority provider that does its work through a remote JSON-over-HTTP
 * signing service rather than a local device. Each user-facing operation first posts a request to
 * get a sign code and uuid. It then shows a QR-code dialog on a separate thread while the calling
 * thread polls a data endpoint until the reply stops reading "WAITING" or the dialog is cancelled.
 * Shared fields carry state between these steps: requestUuid and signCode from the first request,
 * isPolling and isDialogShowing between the poll loop and the dialog thread, and certUsage as the
 * dialog's Tag. The certificate getters fill their cached fields lazily through RequestSignCode
 * followed by InitCertificate. Encryption talks to a second endpoint in 128-character chunks, and
 * decryption sends id-tagged items and puts the results back together by id.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CaContracts;
using NorvoBex;
using NorvoBex.ZJHXCA;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SplashForm = QrCodeViewer.QrCodeForm;
using ContentEventArgs = Events.PayloadEventArgs;
using Org.BouncyCastle.Crypto.Digests;

namespace CertificateAuthorityClient {
  internal class CertificateDevice : NorvoBex.CommonCA {
    /// <summary>
    /// Returned as-is by GetProgID; the constructor sets it to a single entry.
    /// </summary>
    private string[]                                        progIds;                                 // CA厂商ID（自定义）
    /// <summary>
    /// Endpoint for the first step of getSignCode, sign and decrypt requests; a successful reply
    /// carries the signCode and uuid that the later steps depend on.
    /// </summary>
    private string                                          signUrl;                                 // 签名接口URL地址
    /// <summary>
    /// Endpoint polled repeatedly with the current uuid until the result for that uuid is ready.
    /// </summary>
    private string                                          getDataUrl;                              // 获取signCode接口URL地址
    /// <summary>
    /// Ties each poll to the request that started it; every successful first-step call overwrites
    /// it, so only the latest operation can be polled.
    /// </summary>
    private string                                          requestUuid;                             // 请求uuid
    /// <summary>
    /// Fourteen-digit local timestamp (year through second); it is regenerated for every request
    /// because it is also part of the hash input.
    /// </summary>
    private string                                          requestTime;                             // 请求时间
    /// <summary>
    /// Passed to the QR dialog's constructor in ShowQrDialog, so it must be set before the dialog
    /// thread starts.
    /// </summary>
    private string                                          signCode;                                // signCode
    /// <summary>
    /// Holds the data.certBase64 text from a successful fetch; an empty value makes GetCertConext
    /// run the full fetch flow.
    /// </summary>
    private string                                          certContent;                             // 证书原文
    private string                                          encryptCert;                             // 加密证书

    private string                                          certHolder;                              // 证书持有者
    private string                                          receivedValue;                           // 申请人证件号码
    private string                                          certSerialNumber;                        // 证书序列号
    private string                                          certValidTo;                             // 证书有效期结束时间
    private string                                          certDn;                                  // 证书可识别名

    /// <summary>
    /// Handed to the dialog as its Tag. SignData sets it to "1" and GetDecryptSK to "3".
    /// InitCertificate assigns a block of two certificate texts joined by "|||||". The constructor
    /// starts it at "0".
    /// </summary>
    private string                                          certUsage;                               // 此证书是用于加密还是签名,1:签名，2：加密

    /// <summary>
    /// Stays null until FetchCertificate builds it; CertInit reports success only when it is
    /// non-null.
    /// </summary>
    private X509Certificate2                                businessCert;                            // 系统业务证书
    /// <summary>
    /// Runs ShowQrDialog; each operation creates a new one, and the poll methods abort it in their
    /// finally blocks.
    /// </summary>
    private Thread                                          qrThread;                                // 线程
    /// <summary>
    /// Set to true before each poll starts; ShowQrDialog clears it when the dialog returns Cancel,
    /// which ends the poll loop after its current request.
    /// </summary>
    private bool                                            isPolling;                               // 是否启动线程检查接口返回值
    /// <summary>
    /// Set to true by ShowQrDialog and false by CloseQrDialog; InitCertificate waits while it is
    /// true so that two dialogs are not opened at once.
    /// </summary>
    private bool                                            isDialogShowing;                         // 当前窗口是否正在显示
    private SplashForm                                      qrCodeForm;                              // 二维码图片窗口

    public override int CAType() 
    {
      //厂商ID
      return 314;
    }

    public override int CheckPinLevel() 
    {
      return 1;
    }

    public override string[] GetProgID() 
    {
      return this.progIds;
    }

    /// <summary>
    /// Does no setup and returns 1; 0 is returned only from the exception path.
    /// </summary>
    public override int CAInit(int iLanguageFlag) 
    {
      try
      {
        
        return 1;
      }
      catch (Exception ex)
      {
        this.ShowLog("CAInit Error : " + ex.Message + Environment.NewLine + "CAInit trace :" + ex.StackTrace);
        return 0;
      }
    }

    public override void CAClose() 
    {}

    /// <summary>
    /// 获取设备ID
    /// </summary>
    /// <returns></returns>
    public override string GetDeviceNum() 
    {
      return "";
    }

    /// <summary>
    /// Ignores its arguments. It runs the sign-code request and then the whole QR-and-poll fetch,
    /// and returns 1 only if a certificate object was actually built; any failure or exception
    /// gives 0.
    /// </summary>
    public override int CertInit(int iMsg, string sKey, string sSeq) 
    {
      try
      {
        if (this.RequestSignCode())
        {
          this.InitCertificate();
          return this.businessCert != null ? 1 : 0;
        }
        else
        {
          return 0;
        }
      }
      catch (Exception ex)
      {
        this.ShowLog("CertInit Error : " + ex.Message + Environment.NewLine + "CertInit trace :" + ex.StackTrace);
        return 0;
      }
    }

    /// <summary>
    /// 获取证书信息
    /// </summary>
    /// <returns></returns>
    private bool RequestSignCode() 
    {
      // Cleared first so that a failed request cannot leave an earlier uuid behind for later
      // polling.
      this.requestUuid = "";
      this.requestTime = DateTime.Now.ToString("yyyyMMddHHmmss");
      // The hash is SM3 over app id, timestamp and secret, so the service can check it against the
      // time field sent in the same body.
      string _jsonObj = JsonConvert.SerializeObject(new BRAVITIAReq()
      {
        appid = "YOUR_APP_ID",
        time = requestTime,
        hashdata = Sm3Base64("YOUR_APP_ID" + this.requestTime + "YOUR_APP_SECRET"),
        type = "getSignCode"
      });
      // SendRequest never throws; on failure it returns text starting with "Error! Message:". That
      // text is not JSON, so the GetJsonValue call below throws, and CertInit or the getter's
      // catch handles it.
      string _result = SendRequest(this.signUrl, _jsonObj);
      if (!string.IsNullOrEmpty(_result))
      {
        // Any "success" value other than "false" (case-insensitive) counts as success; a reply
        // with no "success" key throws when ToString is called on the missing token.
        if (this.GetJsonValue(_result, "success") .ToLower().Equals ("false") )
        {
          this.ShowLog("接口返回错误: 返回JSON" + _jsonObj);
          this.ShowLog("接口返回错误: 返回信息" + _result);
          return false;
        }
        else
        {
          this.signCode = this.GetJsonValue(_result, "signCode");
          this.requestUuid = this.GetJsonValue(_result, "uuid");
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// 接口插件获取证书后提供下来
    /// </summary>
    /// <returns></returns>
    private bool FetchCertificate() 
    {
      // Starts as failed, so the loop exit and the final check treat anything that is not an
      // explicit result as failure.
      string _success = "false";
      string _text = "";
      string _errMsg = "";
      try
      {
        do
        {
          // Waits two seconds before every poll, including the first, so a result can never arrive
          // sooner than that.
          Thread.Sleep(2000);
          this.requestTime = DateTime.Now.ToString("yyyyMMddHHmmss") ;
          string _jsonObj = JsonConvert.SerializeObject(new BRAVITIAGetData()
          {
            appid = "YOUR_APP_ID",
            time = requestTime,
            hashdata = Sm3Base64("YOUR_APP_ID" + this.requestTime + "YOUR_APP_SECRET"),
            uuid = this.requestUuid
          });
          _text = SendRequest(getDataUrl, _jsonObj);
          // A reply that contains "certBase64" anywhere is decided by data.certBase64: "WAITING"
          // (any case) keeps polling, and any other value counts as success. Without that text,
          // the "success" field decides.
          if (_text.Contains("certBase64"))
          {
            _errMsg = this.GetJsonValue(_text, "data", "certBase64");
            if (!_errMsg.ToUpper().Equals("WAITING"))
            {
              _success = "true";
            }
          }
          else
          {
            _success = this.GetJsonValue(_text, "success");
          }
        }
        while (isPolling == true && _errMsg.ToUpper().Equals("WAITING") && _success.ToLower().Equals("false"));
        // Closes the dialog however the loop ended, including user cancel and server error.
        this.CloseQrDialog();
        if (_success.ToLower().Equals("false"))
        {
          this.ShowLog("获取证书信息失败：" + _errMsg);
          return false;
        }
        else
        {
          // Values come from data and data.certificateInfo; a missing key throws and ends in the
          // catch, which returns false.
          this.certContent = this.GetJsonValue(_text, "data", "certBase64");
          this.encryptCert = this.GetJsonValue(_text, "data", "EncryptData");
          this.certHolder = this.GetJsonValue(_text, "data", "certificateInfo", "sslCommonDes");
          this.certSerialNumber = this.GetJsonValue(_text, "data", "certificateInfo", "sslSerialNumber");
          this.certValidTo = this.GetJsonValue(_text, "data", "certificateInfo", "sslNotAfter");
          this.certDn = this.GetJsonValue(_text, "data", "certificateInfo", "letterName");
          // The certificate is built from the UTF-8 bytes of the certBase64 text; a format the
          // constructor rejects throws and returns false.
          this.businessCert = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(this.certContent));
          return true;
        }
      }
      catch (Exception)
      {
        return false;
      }
      finally
      {
        // Runs on every exit path, even after CloseQrDialog has already tried to abort the same
        // thread.
        this.qrThread.Abort();
      }
    }

    /// <summary>
    /// 签名
    /// </summary>
    /// <param name="_toSignData"></param>
    /// <returns></returns>
    private string PollSignResult(string _toSignData) 
    {
      string _success = "false";
      string _text = "";
      string _errMsg = "";
      try
      {
        do
        {
          this.requestTime = DateTime.Now.ToString("yyyyMMddHHmmss");
          string _jsonObj = JsonConvert.SerializeObject(new BRAVITIAGetData()
          {
            appid = "YOUR_APP_ID",
            time = this.requestTime,
            hashdata = Sm3Base64("YOUR_APP_ID" + this.requestTime + "YOUR_APP_SECRET"),
            uuid = this.requestUuid
          });
          _text = SendRequest(this.getDataUrl, _jsonObj);
          // The presence of "SignValue" in the raw text marks a reply carrying the signing result;
          // its value "WAITING" means the user has not confirmed yet.
          if (_text.Contains("SignValue"))
          {
            _errMsg = GetJsonValue(_text, "data", "SignValue");
            if (!_errMsg.ToUpper().Equals("WAITING"))
            {
              _success = "true";
            }
          }
          else
          {
            _success = GetJsonValue(_text, "success");
          }
        }
        while (isPolling == true && _errMsg.ToUpper().Equals("WAITING") && _success.ToLower().Equals("false"));
        this.CloseQrDialog();
        if (_success.ToLower().Equals("false"))
        {
          this.ShowLog("签名失败：" + _errMsg);
          return "";
        }
        else
        {
          return _text;
        }
      }
      catch (Exception _err)
      {
        WriteLog(CABase.LogLevel.Error, "数字签名失败：" + _err.Message + Environment.NewLine + "trace :" + _err.StackTrace);
        // Closes the dialog on the exception path too, so the modal window does not stay open
        // after an error.
        this.CloseQrDialog();
        return "";
      }
      finally
      {
        this.qrThread.Abort();
      }
    }

    /// <summary>
    /// 解密
    /// </summary>
    /// <param name="_toSignData"></param>
    /// <returns></returns>
    private string PollDecryptResult(string _toSignData) 
    {
      string _success = "false";
      string _text = "";
      string _errMsg = "";
      try
      {
        do
        {
          this.requestTime = DateTime.Now.ToString("yyyyMMddHHmmss") ;
          string _jsonObj = JsonConvert.SerializeObject(new BRAVITIAGetData()
          {
            appid = "YOUR_APP_ID",
            time = requestTime,
            hashdata = Sm3Base64("YOUR_APP_ID" + this.requestTime + "YOUR_APP_SECRET"),
            uuid = this.requestUuid
          });
          _text = SendRequest(this.getDataUrl, _jsonObj);
          if (_text.Contains("dataList"))
          {
            _errMsg = this.GetJsonValue(_text, "data", "dataList");
            if (!_errMsg.ToUpper().Equals("WAITING"))
            {
              _success = "true";
            }
          }
          else
          {
            _success = this.GetJsonValue(_text, "success");
          }
        }
        while (this.isPolling == true && _errMsg.ToUpper().Equals("WAITING") && _success.ToLower().Equals("false"));
        this.CloseQrDialog();
        if (_success.ToLower().Equals("false"))
        {
          this.ShowLog("签名失败：" + _errMsg);
          return "";
        }
        else
        {
          return _text;
        }
      }
      catch (Exception _err)
      {
        WriteLog(CABase.LogLevel.Error, "视频解密失败：" + _err.Message + Environment.NewLine + "trace :" + _err.StackTrace);
        this.CloseQrDialog();
        return "";
      }
      finally
      {
        this.qrThread.Abort();
      }
    }

    /// <summary>
    /// 证书初始化
    /// </summary>
    private void InitCertificate() 
    {
      // Set before the dialog thread starts so that a Cancel from the dialog can switch it off.
      isPolling = true;
      do
      {
        // Waits in 500 ms steps while an earlier dialog is still marked as showing; the wait ends
        // only when CloseQrDialog clears the flag.
        Thread.Sleep(500);
      }
      while (isDialogShowing == true);
      certUsage =
"-----BEGIN CERTIFICATE-----\r\nMIIEbDCCA0SgAwIBAgIIbXmGL2U7oMkwDQYJKoZIhvcNAQEFBQAwODELMAkGA1UEBhMCQ04xDDAK\r\nBgNVBAoMA1pKQzESMBAGA1UECwwJQ0ZDQVRPUERSQTAeFw0yMzEyMjUxNDI5NTRaFw0yNTEyMjUxNDI5NTRaMGsxCzAJBgNVBAYTAkNO\r\nMQ8wDQYDVQQIDAbkuK3ogZQxDzANBgNVBAcMBuS4reiBlDEwMC4GA1UECgwn576e5aSnKOS4reWbvSniuZXmn6XliKgr5Yqo5oCB5L+h\r\n5oGv6K6p5YagMFwwDQYJKoZIhvcNAQEBBQADSwAwSAJBAO7O8qCmkYp1w0vNmLc9Ti+tR7/qd+l56TDB9vla9LHIh2SEzVrJImPdJW97\r\nAKNiDLNI3zbFHD/G/mRe6FS/9SECAQOjggHQMIIBzDAfBgNVHSMEGDAWgBTPotfXH0hmqsLePClJFjumzPuLlTCBlgYIKwYBBQUHAQEE\r\ngYkwgYYwRAYIKwYBBQUHMAGGOGh0dHA6Ly8xODEuMTMuNy43OC8wM0FwcGxldElNQUdlWC9PQ1NQLmh0bT9vaWQ9MSZlZT0xMDA4NjA8\r\nBggrBgEFBQcwAoYwaHR0cDovLzE4MS4xMy43LjU4LzAzQXBwbGV0SU1BR2VYL2NlcnRNYW4uY2VyMBAGCiqBHIbvOgoCAQEEAgUgMBAG\r\nCiqBHIbvOgoCAQEEAgUgMCYGA1UdJQQfMB0GCCsGAQUFBwMEBgUqgxQCBggqgwFYBQUGCEqDAVgEMBEGA1UdIAQKBghggQWBdQoCMDsG\r\nA1UdHwQ0MDIwMKAuoCyGKmh0dHA6Ly93d3cuemp3eWNhLmdvdi5jbi9HZXRDUkwvQ0ZDQVRPUERSQS5jcmwwCwYDVR0PBAQDAgbAMBYG\r\nCiqBHIbvOgoBBgEECAwGZnNkZndrMB0GA1UdDgQWBBQX37Fv9phUuHE5TpO/4SRBTr0+VzANBgkqhkiG9w0BAQUFAAOCAgEAYNtJx8s9\r\nz58BpoLeNnHxAhWOVq7nhfaLSn1xiSWS0kyJgtkiviBGi5ygn07pcViFkPl9K/+gWUnQjJo86JbGN6JYzRDnL/+fMl33H3Sqyun4BP0I\r\nk04LI9CHbJsepA24eTKySQPmkKtDwrbd16yKaGgzvlKfUHmthxZ1DyWHvCxFbXCQknlCv1OB9QbjivHE+E0XWJC+NOxy/HqVPaM8InNX\r\n/Zi47/ZRzKRfBDbtLwRadLaUO+8AKK5+Fjfy54pfTBrKSYimvv/8iwXV4AosO1c+YwaltQERPq1ow8AW3tdAdPJpG6BHKKanQPkv\r\npsb9dIp1mIRaUrmeyTpQ96wzYZ2YKUEFzq4szunYSZxyd0xj6Ek4kHxMXLOiHT1780cmQqalr5JK9qgIvzaZGeCRaQ/qFb5a1X/+J1Kp\r\nhaO/iSOAo2f4wwIEHlXxB1aFFQ1X6ZJkIjUkU2RrO5ImaiGo2dLXzznREuo2K3zceAj2ksCOOuzNQdLDjfUoIQrr83wOpyVU6Doqltw\r\nPAtPFq1p3t7bHw42pUuHJiXvWrN2Sr+dSwwxp7iJqP+YEWxEz56P35sQ+zGPlO85epIgJpCwkI2rPQKfaQZHQSA4Z8HpKRM4LwUAVKgc\r\natG0Oe+t+soDbcEu3Cxgf9Yv0KRHY1bbaCcmc4xVXtyWLQ0jhgcg=\r\n-----END CERTIFICATE-----\r\n|||||-----BEGIN CERTIFICATE-----\r\nMIIFUzCCAzugAwIBAgIINYYZkWgx8m0wDQYJKoZIhvcNAQEFBQAwQjELMAkGA1UEBhMCQ04xDDAKBgNVBAoMA1pKQzEcMBoGA1UECwwT\r\nWkpHR1pZWlRydXN0Q0FSb290MTEwMDQGA1UEAwwtWkpHR1pZWlRoZWJlaUNlcnRpZmljYXRpb25hbmRUcnVzdENoYWluQ0F2MzAeFw0x\r\nODA3MTYwNDM5MTlaFw0zNjA3MTYyMzU5NTlaMEMxCzAJBgNVBAYTAkNOMQwwCgYDVQQKDANaSkMxHTAbBgNVBAsMFENlcnRpZmljYXRp\r\nb24gQXV0aG9yaXR5MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAouY8iRrEL1FHIKCGADWChclrranjU2fCqWK1Ih2t4k8S\r\nSTSfs5gOUHunhdA37g+aXTZBvAgADTArcKdFqXxIf3UXI1v6QNCICa8dlZdrIQUnxX3gY3eZTwd7l16iR4QCBIw/ZctOPruqzJsNRuPy\r\n6PQ9wIfrGK9N5NUr6tFMPd3Uqx6A4gk8cX8TD2uOriO1K/2HXqLbB7AK8DewlcYifv3RE7PcKngTVWXBfpgRHWuVkG2LEXn+xAhqeu3B\r\nYb67KU+cv2nqqo6R8Rn9Wz+TwCdFzXz+Ifmr9jcwOcEiSpGGUB8Q4SD7/wJD8nQNvMmccX8CW3fPpOQLNLAs9gXVTYpMcA8oVO17H26m\r\n3NQNP/Ll04sEEMeZpv9XFyJOgMGU7DajWaQXbL/7aqSPoE1WuNZi+VpwrnQDYyGIdBtGvAvKoDfRBWSQkFT5KCOy8lt6V/ctUVk2\r\nmJLKRc1mn+593MnJX1ltbmC7S9DmIySNjQ9p50s3O9tlq1EVgwIekPXxxYT7zGJ8EZ6FBge6jJsY4o+sTvdiEAaiTK8I090TUNAnn49C\r\n2ENFIBsIYuYvpH1o+HkU5NXagT4yO2ALLht7iOIQshsjC2QAovKg1nwOI1HqCITlG1eYVQA7EKF3HXeyfEyEubtyH6EIIqPftf+9vMd2\r\nl4eYRgLUoBkS7qDUCAwEAAaOBmDCBlTAfBgNVHSMEGDAWgBSw4IwBLFgkxLb58YyCBTgTBvTy/DAUBgNVHSAEDTALMAkGB2CBBoF1AgQw\r\nHwYDVR0lBBgwFgYIKwYBBQUHAwkGCiqBHIbvOgoCAQIBMA4GA1UdDwEB/wQEAwIBBjATBgwqgRyG7zoKAQEBAwADBggqhkiG9w0DBDAO\r\nBgNVHQEBAf8EBAMCAYYwDQYJKoZIhvcNAQEFBQADggEBAIIHSXMOEDTgP1UsO5QEhcrWddCt69EDFoLlp78fszP8uNXc2ukYkXQw94nM\r\n0MpeoXS6PRsv0/4+gXP2CgDwGALaVei65So38wlX/Tw+EeXhcsBqZHGnN6vkRPtjXAemJMfv35H6zBVP3d3LMFil2V3Ys9ilYRGjnj0O\r\nUcP7K4KgHwS4EmdLsrbQJm/e43dy6PXm37g2cB82xyg9Ny9rX9lG0l7orYn+exXGlzTphOYCpmyPkzin+JXybgZT+UZ4fjoar9myZ6Y1\r\ntkrApCdDTbey7nQsCNyubPH1e3ii7W3AGnnaI6xdueaFwwAcfs+gtlh0kEt4SF65YsgiFrImOKk=\r\n-----END CERTIFICATE-----";
      // The dialog runs on its own thread because ShowDialog blocks until the form closes, while
      // this thread has to keep polling.
      qrThread = new Thread(new ThreadStart(ShowQrDialog));
      qrThread.Start();
      // The bool result is discarded; callers check businessCert or the cached certificate fields
      // instead.
      this.FetchCertificate();
    }

    /// <summary>
    /// 证书初始化 超时处理
    /// </summary>
    private void CloseQrDialog() 
    {
      // Setting DialogResult on a modal form closes it. Any exception, for example when the dialog
      // thread has not created the form yet, is swallowed so that closing never interrupts the
      // caller.
      try
      {
        this.isDialogShowing = false;
        this.qrCodeForm.DialogResult = DialogResult.Cancel;
        this.qrThread.Abort();
      }
      catch (Exception)
      {}
    }

    /// <summary>
    /// 开启线程显示图片
    /// </summary>
    private void ShowQrDialog() 
    {
      // The form is created on the dialog thread, so it is owned by that thread; signCode and
      // certUsage must be set before the thread starts.
      this.qrCodeForm = new SplashForm(signCode);
      this.qrCodeForm.Tag = certUsage;
      this.isDialogShowing = true;
      // A Cancel result, whether from the user or from CloseQrDialog setting DialogResult, stops
      // polling after the poll request in progress.
      if (this.qrCodeForm.ShowDialog() == DialogResult.Cancel)
      {
        this.isPolling = false;
      }
    }
    
    /// <summary>
    /// 字符串转Unicode
    /// </summary>
    /// <param name="src"></param>
    /// <returns></returns>
    private string ToUnicodeHex(string src) {
        StringBuilder _builder = new StringBuilder();
        string _srcCopy = src;
        
        foreach (char _char in _srcCopy)
        {
            _builder.Append(Convert.ToInt32(_char).ToString("x4"));
        }
        return _builder.ToString();
    }

    /// <summary>
    /// 字符串SM3摘要
    /// </summary>
    /// <param name="_clearTxt"></param>
    /// <returns></returns>
    private static string Sm3Base64(string _clearTxt)
    {
            byte[] _data = Encoding.Default.GetBytes(_clearTxt);
            SM3Digest _sm3 = new SM3Digest();
            _sm3.BlockUpdate(_data, 0, _data.Length);
            byte[] _out = new byte[_sm3.GetDigestSize()];
            _sm3.DoFinal(_out, 0);
            return Convert.ToBase64String(_out);
        }

    /// <summary>
    /// 发起post请求
    /// </summary>
    /// <param name="_url"></param>
    /// <param name="_data"></param>
    /// <param name="_method"></param>
    /// <returns></returns>
    private static string SendRequest(string _url, string _data, string _method = "POST")
    {
      try
      {
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(_url);
        req.Method = _method;
        req.ContentType = "application/json";

        // For a GET the content type is switched to form encoding; every call in this class uses
        // the default POST.
        if (_method.ToLower() == "get")
        {
          req.ContentType = "application/x-www-form-urlencoded";
        }
        req.Proxy = null;
        req.UserAgent = "Web Client 1.0.0";

        
        req.Headers.Add("Ebm-Date", "Mon, 29 May 2023 10:42:19 +0800");//用到时，设置为+8小时的时间
        req.Headers.Add("appId", "YOUR_SERVICE_APP_ID");//应用ID
        req.Accept = "application/vnd.custom-ebmapi.v1.4.0+json";//访问的接口版本信息

       // The ServicePointManager settings below are process-wide and are reassigned on each call,
       // so they affect every other HTTP request in the process. The last SecurityProtocol
       // assignment is the one that takes effect.
       if (_url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            req.ProtocolVersion = System.Net.HttpVersion.Version10;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;
            ServicePointManager.CheckCertificateRevocationList = true;
            ServicePointManager.DefaultConnectionLimit = 100;
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
        else
        {
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
                        
         if (!string.IsNullOrEmpty(_data))
         {

        using (var streamWriter = new StreamWriter(req.GetRequestStream()))
        {
            streamWriter.Write(_data);
            streamWriter.Flush();
            streamWriter.Close();
        }

         }
          // Reads the whole response with the StreamReader's default UTF-8 decoding; the using
          // block disposes the reader and the response stream under it.
          using (var streamReader = new StreamReader(((HttpWebResponse)req.GetResponse()).GetResponseStream()))
        {
            return streamReader.ReadToEnd();
        }
      }
      catch (Exception ex)
      {
        return "Error! Message:" + ex.Message + "";
      }
    }
    /// <summary>
    /// Accepts a server certificate only when the platform reported no SSL policy errors.
    /// </summary>
    private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

    /// <summary>
    /// 解析json
    /// </summary>
    /// <param name="_originResult"></param>
    /// <param name="_strKey"></param>
    /// <param name="_strChildKey"></param>
    /// <param name="_strChildChildKey"></param>
    /// <param name="_strChildChildChildKey"></param>
    /// <param name="_strChildChildChildChildKey"></param>
    /// <returns></returns>
    private string GetJsonValue
      (string _originResult, string _strKey, string _strChildKey = "", string _strChildChildKey = "",
       string _strChildChildChildKey = "", string _strChildChildChildChildKey = "")
    {
      JObject _jObject = JObject.Parse(_originResult);
      if (string.IsNullOrEmpty(_strChildKey))
      {
        return _jObject[_strKey].ToString();
      }
      else if (!string.IsNullOrEmpty(_strChildChildKey))
      {
        return _jObject[_strKey][_strChildKey][_strChildChildKey].ToString();
      }
      if (!string.IsNullOrEmpty(_strChildChildChildKey))
      {
        return _jObject[_strKey][_strChildKey][_strChildChildKey][_strChildChildChildKey].ToString();
      }
      else
      {
        return _jObject[_strKey][_strChildKey].ToString();
      }
    }

    /// <summary>
    /// Lazy getter: only an empty cache triggers the full sign-code, QR and poll flow. The cached
    /// value is returned afterwards, and it can still be "" if the fetch failed.
    /// </summary>
    public override string GetCertSN() 
    {
      try
      {
        if (string.IsNullOrEmpty(this.certSerialNumber))
        {
          if (!this.RequestSignCode())
          {
            return "";
          }
          else
          {
            InitCertificate();
          }
        }
        return this.certSerialNumber;
      }
      catch (Exception ex)
      {
        this.ShowLog("GetCertSN Error : " + ex.Message + Environment.NewLine + "GetCertSN trace :" + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Same lazy pattern, returning certificateInfo.sslCommonDes from the fetch.
    /// </summary>
    public override string GetCertUnitName() 
    {
      try
      {
        if (string.IsNullOrEmpty(this.certHolder))
        {
          if (!this.RequestSignCode())
          {
            return "";
          }
          else
          {
            InitCertificate();
          }
        }
        return this.certHolder;
      }
      catch (Exception ex)
      {
        this.ShowLog("GetCertUnitName Error : " + ex.Message + Environment.NewLine + "GetCertUnitName trace :" + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Same lazy pattern, returning the certificateInfo.sslNotAfter text exactly as the service
    /// sent it.
    /// </summary>
    public override string GetCertValidDate() 
    {
      try
      {
        if (string.IsNullOrEmpty(this.certValidTo))
        {
          if (!this.RequestSignCode())
          {
            return "";
          }
          else
          {
            InitCertificate();
          }
        }
        return this.certValidTo;
      }
      catch (Exception ex)
      {
        this.ShowLog("GetCertValidDate Error : " + ex.Message + Environment.NewLine + "GetCertValidDate trace :" + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Ignores sDNType and always returns the cached certificateInfo.letterName, fetching it first
    /// if it is empty.
    /// </summary>
    public override string GetCertDN(string sDNType) 
    {
      try
      {
        if (string.IsNullOrEmpty(this.certDn))
        {
          if (!this.RequestSignCode())
          {
            return "";
          }
          else
          {
            InitCertificate();
          }
        }
        return this.certDn;
      }
      catch (Exception ex)
      {
        this.ShowLog("GetCertValidDate Error : " + ex.Message + Environment.NewLine + "GetCertValidDate trace :" + ex.StackTrace);
        return "";
      }
    }

    public override string GetCertSubject() 
    {
      //系统暂无此方法需求预留
      return "";
    }

    /// <summary>
    /// Same lazy pattern, returning the raw certBase64 text from the fetch.
    /// </summary>
    public override string GetCertConext() 
    {
      try
      {
        if (string.IsNullOrEmpty(this.certContent))
        {
          if (!this.RequestSignCode())
          {
            return "";
          }
          else
          {
            InitCertificate();
          }
        }
        return this.certContent;
      }
      catch (Exception ex)
      {
        this.ShowLog("GetCertConext Error : " + ex.Message + Environment.NewLine + "GetCertConext trace :" + ex.StackTrace);
        return "";
      }
    }

    /// <summary>
    /// Ignores iOriginType. The sign request carries hashData, the hex form of sData, and toBeSign,
    /// the SM3 Base64 of that same hex form. For example, "AB" gives hashData "00410042" and
    /// toBeSign Sm3Base64("00410042"). The time field and the hash each read DateTime.Now
    /// separately.
    /// </summary>
    public override string SignData(string sData, short iOriginType) 
    {
      try
      {
        BRAVITIASignReq _data = new BRAVITIASignReq
        {
          appid = "YOUR_APP_ID",
          time = DateTime.Now.ToString("yyyyMMddHHmmss")
        };
        _data.hashdata = Sm3Base64("YOUR_APP_ID" + DateTime.Now.ToString("yyyyMMddHHmmss") + "YOUR_APP_SECRET");
        _data.type = "sign";
        reqData _reqData = new reqData();
        _reqData.hashData = this.ToUnicodeHex(sData);
        _reqData.toBeSign = Sm3Base64(this.ToUnicodeHex(sData));
        _data.reqData = _reqData;
        string _jsonObj = JsonConvert.SerializeObject(_data);
        string _result = SendRequest(this.signUrl, _jsonObj);
        if (!string.IsNullOrEmpty(_result))
        {
          if (this.GetJsonValue(_result, "success") .ToLower().Equals ("false") )
          {
            return "";
          }
          else
          {
            // Replaces the stored signCode and uuid so that the dialog and the poll both refer to
            // this sign request.
            this.signCode = this.GetJsonValue(_result, "signCode");
            this.requestUuid = this.GetJsonValue(_result, "uuid");
          }
        }
        else
        {
          return "";
        }
        // isPolling must be true before the dialog thread starts, or the poll loop would run only
        // once.
        isPolling = true;
        certUsage= "1";
        qrThread = new Thread(new ThreadStart(ShowQrDialog));
        qrThread.Start();
        string _SignResult = PollSignResult(this.requestUuid);
        if (string.IsNullOrEmpty(_SignResult))
        {
          return "";
        }
        else
        {
          // The signature is data.SignValue from the completed poll reply.
          string _result1 = GetJsonValue(_SignResult, "data", "SignValue");
          qrThread.Abort();
          return _result1;
        }
      }
      catch (Exception e)
      {
        this.ShowLog("SignData Error : " + e.Message + System.Environment.NewLine + "SignData trace :" + e.StackTrace + " data is : " + sData);
        return "";
      }
    }
    
    public override string DataVerify
      (string _pbyClearText, string _pbySignature, string _skid, short _iOriginType, string _pbyCert, short _iSF, short _iResult)
    { 
      try
      {
          return "false";
      }
      catch (Exception e)
      {
        this.ShowLog("DataVerify Error : " + e.Message + Environment.NewLine + "DataVerify trace :" + e.StackTrace + " _pbyClearText is : " + _pbyClearText + " _pbySignature : " + _pbySignature + " _skid : " + _skid);
        return "false";
      }
    }
    
    public override string DataVerifyOnServer(string _clearText, string _signData, string _skid)
    {
       try
      {
        return "false";
      }
      catch (Exception ex)
      {
        WriteLog(CABase.LogLevel.Error, "DataVerifyOnServer Error : " + ex.Message + Environment.NewLine + "DataVerifyOnServer trace :" + ex.StackTrace);
        return "false";
      }
    }
    
    /// <summary>
    /// Same lazy pattern for data.EncryptData; GetEncryptSK may also have overwritten the field
    /// from a file.
    /// </summary>
    public override string GetCertEncrypt() 
    {
      try
      {
        if (string.IsNullOrEmpty(this.encryptCert))
        {
          if (!this.RequestSignCode())
          {
            return "";
          }
          else
          {
            InitCertificate();
          }
        }
        return this.encryptCert;
      }
      catch (Exception ex)
      {
        this.ShowLog("GetCertEncrypt Error : " + ex.Message + Environment.NewLine + "GetCertEncrypt trace :" + ex.StackTrace);
        return "";
      }
    }
    
    /// <summary>
    /// If a file exists at _keyPath, its certificate text with the markers and line breaks removed
    /// replaces encryptCert. The method then calls the encryption endpoint in order: set
    /// credentials, query certificate info, register certificate details, and encrypt each chunk.
    /// It returns the Base64 results joined by ★.
    /// </summary>
    public override string GetEncryptSK(string _plain, string _keyPath)
    {
      if (File.Exists(_keyPath))//存储加密证书
      {
        this.ShowLog("[IX]GetEncryptSK 存储证书");
        string _certStr = File.ReadAllText(_keyPath);
        _certStr = _certStr.Replace("\r", "").Replace("\n", "");
        _certStr = _certStr.Replace("-----BEGIN CERTIFICATE-----", "");
        _certStr = _certStr.Replace("-----END CERTIFICATE-----", "");
        this.encryptCert = _certStr;
      }
      string _message = "";
      string _cipher = "";
      Encoding _encoding = Encoding.UTF8;
      string _url = "https://203.0.113.20:11514";

      string _jsonObj= "";
      string _result= "";
      BRAVITIAEncryFunc _func;
      BRAVITIAEncryparam _param;

      _func = new BRAVITIAEncryFunc() { funcName = "setAppIdAndSecret" };
      _param = new BRAVITIAEncryparam();
      _param.appid = "YOUR_APP_ID";
      _param.secret = "YOUR_APP_SECRET";
      _func.param = _param;
      _jsonObj = JsonConvert.SerializeObject(_func);
        _result = SendRequest(_url, _jsonObj);
       
        // A failed reply is not fatal here; only success replies are logged and the sequence
        // carries on.
        if (!GetJsonValue(_result, "success").Equals("false"))
        {
          this.ShowLog("[IX]GetEncryptSK 返回：" + _result);
        }

      _func = new BRAVITIAEncryFunc() { funcName = "getCertBasicInformation" };
      _param = new BRAVITIAEncryparam();
      _param.certType = "enc";
      _func.param = _param;
      _jsonObj = JsonConvert.SerializeObject(_func);
        _result = SendRequest(_url, _jsonObj);
        
        if (!GetJsonValue(_result, "success").Equals("false"))
        {
          this.ShowLog("[IX]GetEncryptSK 返回：" + _result);
        }

      // Falls back to the QR fetch only when neither the file nor an earlier fetch supplied the
      // certificate.
      if (string.IsNullOrEmpty(this.encryptCert))
      {
        if (!this.RequestSignCode())
        {
          return "";
        }
        else
        {
          InitCertificate();
        }
      }

      // Parsed from the UTF-8 bytes of the stored Base64 text; a parse failure is not caught in
      // this method.
      X509Certificate2 _cert = new X509Certificate2(System.Text.Encoding.UTF8.GetBytes(this.encryptCert));

      string _validFrom = _cert.NotAfter.ToString();
      string _validTo = _cert.NotBefore.ToString();
      string _issuer = _cert.Issuer;
      string _serialNumber = _cert.SerialNumber;

      string _commonName = "";
      string _uniscid = "";
      // When the extension with this OID is present, its raw bytes read as UTF-8 become uniscid;
      // the last match wins, and with no match the value stays "".
      foreach (X509Extension _extension in _cert.Extensions)
      {
        if (_extension.Oid.Value == "1.3.6.1.5.5.7.1.2")
        {
          _uniscid = System.Text.Encoding.UTF8.GetString(_extension.RawData);
        }
      }
      string _subject;
      _subject = _cert.Subject;
      // Takes the text between "CN=" and the next comma, or the end of the string. For example,
      // "CN=Foo, O=Bar" gives start 0 and end 6, so Substring(3, 3) = "Foo". A subject with no
      // "CN=" makes IndexOf throw.
      int _startIndex = _subject.IndexOf("CN=");
      int _endIndex = _subject.IndexOf(",", _startIndex);
      if (_endIndex == -1)
      {
        _commonName = _subject.Substring(_startIndex + 3, _subject.Length - _startIndex - 3);
      }
      else
      {
        _commonName = _subject.Substring(_startIndex + 3, _endIndex - _startIndex - 3);
      }

      _func = new BRAVITIAEncryFunc() { funcName = "setWebCertInformation" };
      _param = new BRAVITIAEncryparam();
      // The same certificate text is registered as both the signing and the encryption
      // certificate.
      _param.SignCert = this.encryptCert;
      _param.EncCert = this.encryptCert;
      _param.qrCodeType = "none";
      ZJHXcertdata _certData = new ZJHXcertdata();
      _certData.uniscid = _uniscid;
      _certData.commonName = _commonName;
      _certData.issuerCn = _issuer;
      _certData.finalDate = _validFrom;
      _certData.serialNumber = _serialNumber;
      _certData.givenName = _commonName;
      _certData.startDate = _validTo;
      _certData.zch = _uniscid;
      _param.certdata = _certData;
      _func.param = _param;
      _jsonObj = JsonConvert.SerializeObject(_func);
        _result = SendRequest(_url, _jsonObj);
        
        if (!GetJsonValue(_result, "success").Equals("false"))
        {
          this.ShowLog("[IX]GetEncryptSK 返回：" + _result);
        }
List<string> _textList = new List<string>();

      // Splits into 128-character pieces. For example, 300 characters give two full chunks (0–127
      // and 128–255) plus a 44-character remainder from 256. Exactly 256 gives two chunks with no
      // remainder, and 128 or fewer (even an empty string) gives one chunk.
      if (_plain.Length > 128)
      {
        string _text = "";
        int i = 0;
        for (; i < _plain.Length / 128; i++)
        {
          _text = _plain.Substring(i * 128, 128);
          _textList.Add(_text);
        }
        if (i * 128 < _plain.Length)
        {
          _text = _plain.Substring(i * 128, _plain.Length - (i * 128));
          _textList.Add(_text);
        }
      }
      else
      {
        _textList.Add(_plain);
      }
      foreach (string _text in _textList)
      {
        _func = new BRAVITIAEncryFunc() { funcName = "encrypt" };
        _param = new BRAVITIAEncryparam();
        // Each chunk is sent as the Base64 of its UTF-8 bytes in the key field.
        byte[] bytes = _encoding.GetBytes(_text);
        _param.key = Convert.ToBase64String(bytes);
        _func.param = _param;
        _jsonObj = JsonConvert.SerializeObject(_func);
        _result = SendRequest(_url, _jsonObj);
        if (!GetJsonValue(_result, "success").Equals("false"))
        {
          this.ShowLog("[BRAVITIA]GetEncryptSK 返回：" + _result);
        }
        // encryResult is Base64-encoded once more so that the ★ separator cannot clash with the
        // ciphertext; GetDecryptSK reverses this per piece.
        _message = GetJsonValue(_result, "encryResult");

        _message = Convert.ToBase64String(_encoding.GetBytes(_message));
        _cipher = _cipher + _message + "★";
      }
      // Removes the separator left after the last piece, so n chunks give n pieces separated by
      // n−1 ★ characters.
      return _cipher.TrimEnd('★');
    }
    
    /// <summary>
    /// Reverses GetEncryptSK's joining. Each ★-separated piece is Base64-decoded to a JSON object
    /// and tagged with a fresh 32-hex-digit id. All pieces go in one decrypt request, and the
    /// decrypted texts are concatenated in the original piece order.
    /// </summary>
    public override string GetDecryptSK(string _cipher)
    {
      JArray _jsonArray = new JArray();

      try
      {
        Dictionary<string, Object> _dic;
        if (_cipher.Contains("★"))
        {
          string[] _arr = _cipher.Split(new string[] { "★" }, StringSplitOptions.None);
          foreach (string _ciphers in _arr)
          {
            byte[] bytes = Convert.FromBase64String(_ciphers);
            string result = Encoding.GetEncoding("UTF-8").GetString(bytes).Replace("\r", "").Replace("\n", "");
            
            // A piece that already has an "id" key makes Dictionary.Add throw, and the catch
            // returns "".
            _dic = JsonConvert.DeserializeObject<Dictionary<string, Object>>(result);
            _dic.Add("id", System.Guid.NewGuid().ToString("N"));
            _jsonArray.Add(JsonConvert.DeserializeObject(JsonConvert.SerializeObject(_dic)));
          }
        }
        else
        {
          byte[] bytes = Convert.FromBase64String(_cipher);
          string result = Encoding.GetEncoding("UTF-8").GetString(bytes).Replace("\r", "").Replace("\n", "");
          _dic = JsonConvert.DeserializeObject<Dictionary<string, Object>>(result);
          _dic.Add("id", System.Guid.NewGuid().ToString("N"));
          _jsonArray.Add(JsonConvert.DeserializeObject(JsonConvert.SerializeObject(_dic)));

        }
        BRAVITIADecReq _data = new BRAVITIADecReq
        {
          appid = "YOUR_APP_ID",
          time = DateTime.Now.ToString("yyyyMMddHHmmss")
        };
        _data.hashdata = Sm3Base64("YOUR_APP_ID" + DateTime.Now.ToString("yyyyMMddHHmmss") + "YOUR_APP_SECRET");
        _data.type = "decrypt";
        // The whole id-tagged array goes in one request, so the user confirms all chunks with a
        // single scan.
        _data.reqData = _jsonArray;
        String _jsonObj = JsonConvert.SerializeObject(_data);
        string _result = SendRequest(this.signUrl, _jsonObj);
        if (!string.IsNullOrEmpty(_result))
        {
          if (this.GetJsonValue(_result, "success") .ToLower().Equals ("false"))
          {
            return "";
          }
          else
          {
            this.signCode = this.GetJsonValue(_result, "signCode");
            this.requestUuid = this.GetJsonValue(_result, "uuid");
          }
        }
        else
        {
          return "";
        }
        isPolling = true;
        // Marks this dialog as a decryption, as opposed to a sign ("1").
        certUsage = "3";
        qrThread = new Thread(new ThreadStart(ShowQrDialog));
        qrThread.Start();
        string _DecryptResult = PollDecryptResult(this.requestUuid);
        if (string.IsNullOrEmpty(_DecryptResult))
        {
          return "";
        }
        else
        {
          // The two-key lookup data.dataList must be a JSON array, or JArray.Parse throws.
          JArray _jsonResult = JArray.Parse(GetJsonValue(_DecryptResult, "data", "dataList", "", "", ""));
          string _message = "";
          // Goes through the sent items in their original order and, for each, every result whose
          // text contains its id. This puts the chunks back in order whatever order the service
          // returned them in; each text field is Base64-decoded with Encoding.Default.
          foreach (JObject _json in _jsonArray)
          {
            string _id = _json.GetValue("id").ToString();
            foreach (JToken _json1 in _jsonResult)
            {
              if (_json1.ToString().Contains(_id))
              {
                string _decryText = _json1["text"].ToString();
                _decryText = Encoding.Default.GetString(Convert.FromBase64String(_decryText));
                _message += _decryText;
              }
            }

          }
          qrThread.Abort();
          return _message;
        }
      }
      catch (Exception e)
      {
        this.ShowLog("SignData Error : " + e.Message + System.Environment.NewLine + "SignData trace :" + e.StackTrace);
        return "";
      }
    }
    
    /// <summary>
    /// Builds page-side JavaScript. ShowQrModel comes from the app settings (default "0") and can
    /// be overridden by the ExtInfo key "showqrmodel"; "appname" gives the element id used in
    /// clearEventPath. When UseCustomLayOut is true, the builder comes back empty.
    /// </summary>
    public override StringBuilder EpClientJS() 
    {
      StringBuilder sBuilder = new StringBuilder();
      string _showQrUrl = ConfigurationManager.AppSettings["ShowQrModel"];
      if (string.IsNullOrEmpty(_showQrUrl))
      {
        _showQrUrl = "0";
      }
      string _appName = "";
      if (ExtInfo != null)
      {
        foreach (string _key in ExtInfo.Keys)
        {
          if (_key == "appname")
          {
            _appName = ExtInfo[_key].ToString();
          }
          else if (_key == "appid")
          {
            string _appid = ExtInfo[_key].ToString();
          }
          else if (_key == "showqrmodel")
          {
            _showQrUrl = ExtInfo[_key].ToString();
          }
        }
      }
      if (!this.UseCustomLayOut)
      {
        sBuilder.AppendLine("");
        // The two values are pasted directly inside single-quoted JS string literals, so they must
        // not contain a single quote or a line break.
        sBuilder.AppendLine(
        @"var isOpen = 0, isClose=0;
            function clearEventPath() {
            document.execCommand('ClearAuthenticateUser');//擺除數字認可登錄QQ插件(保證在打開IE隨機帶起登錄QQ)
            document.getElementById('"
             + _appName +"').style.clear = 'both';" +
            @"}
            var showQrModel = '" + _showQrUrl + "';");
        // Inside these verbatim strings, "" produces one double quote in the script. appendSplitBr
        // wraps text into 220-character div rows: for example, 500 characters give two full rows
        // plus a 60-character row, while text under 220 characters is returned bare.
        sBuilder.AppendLine(
            @"function SignDataByOrigin(sOriData) {
            //_SignDataByOrigin( sOriData );下面是操作控件加簽
            return '';  
            }

            function SignData(_dataClear) {            
            //  return _SignData(_dataClear); //下面是操作控件加簽
            return '';
            }

            function VerifyDataPkcs7(sCert, sClearText, sPkcs7Sign) {
            return true;
            //return _VerifyDataPkcs7(sCert, sClearText, sPkcs7Sign); //下面是操作控件 验签
            }

            function appendSplitBr(_text) {
              var _textLength = _text.length;
              var _reallyWidth = 220; //每行展示长度
              var _divStr=""<div style='font-size:12px;color:gray;width:""+_reallyWidth+""px;word-break:break-all;'>"";
              var _newText="""";
              if (_textLength === 0) {
                return """";
              } else if (_textLength < _reallyWidth) {
                _newText = _text;
              } else {
                var _row = parseInt(_textLength / _reallyWidth);
                for (i = 0; i < _row; i++) {
                  _newText += _divStr+_text.slice(i * _reallyWidth, (i + 1) * _reallyWidth)+""</div>"";
                }
                _newText += _divStr+_text.slice(_row * _reallyWidth, _textLength)+""</div>"";
              }
              return _newText;
            }");
        // Builds callback objects whose handlers log each result and store it in localStorage
        // under EPSOFTERROR, with the argument serialized as jsonString.
        sBuilder.AppendLine(
            @"function LaunchApp(jsonObj) {
              return {
                completeCb: function(res) {
                  console.log(res)
                  localStorage.setItem(""EPSOFTERROR"", ""[0]Complete："" + res);
                },
                errorCb: function(res) {
                  console.log(res)
                  localStorage.setItem(""EPSOFTERROR"", ""[0]Error："" + res);
                },
                jsonString: JSON.stringify(jsonObj)
              }
            }

            function LaunchAppComplete(jsonObj) {
              return {
                cancelCb: function(res) {
                  console.log(res);
                  localStorage.setItem(""EPSOFTERROR"", ""[0]取消："" + JSON.stringify(res));
                },
                completeCb: function(res) {
                  console.log(res);
                  localStorage.setItem(""EPSOFTERROR"", ""[0]完成："" + JSON.stringify(res));
                },
                errorCb: function(res) {
                  console.log(res);
                  localStorage.setItem(""EPSOFTERROR"", ""[0]Error："" + JSON.stringify(res));
                },
                jsonString: JSON.stringify(jsonObj)
              }
            }
            function _onBackCallback() {
              console.log(""appbackcb0701"")
            }
            //根据文件路径读取文件数据，以字符串形式返回，文件以base64编码
            function _FileToString(_fileName) {
              return '';
            }
            //根据接收到的数据，生成本地文件，并返回本地文件名,base64解码
            function _ReceiveToFile(receiveMsg_a) {
             return '';
            }
");
        // Reassigns these global functions as stubs, so any earlier definitions on the page are
        // replaced by these empty results, with GetZhengShuType returning 2.
        sBuilder.AppendLine(
            @"SignDataByOrigin = function(sOriData)
            {
              return '';                    
            };
            GetZhengShuType = function()
            {
              return 2;
            };
            EncryptData = function(sData) {
              return '';
            };
            DecryptData = function(sData) {
              return '';
            };
            ClearCert = function() {
              return '';
            };");
      }
      return sBuilder;
    }

    public override StringBuilder EpClientObj() 
    {
      return new StringBuilder();
    }

    public override string EpClientAxdName() 
    {
      return "";
    }

    public override string ZhengShuType() 
    {
      return "CERT";
    }

    public override StringBuilder EpClientJS4JS() 
    {
      return new StringBuilder();
    }
    
    public override int CheckUserPin(string sPin) 
    {
      return 1;
    }
    
    public override int GetCerType() 
    {
      return 1;
    }
    
    public override bool NeedRootCheck() 
    {
      return false;
    }
    
    public override Dictionary<string, string> T_SignInfo() 
    {
      return new Dictionary<string, string>()
      {
        { "SignInfoKey1", "SignInfoValue1" },
        { "SignInfoKey2", "SignInfoValue2" },
        { "SignInfoKey3", "SignInfoValue3" }
      };
    }

    public override string GetCertSKID() 
    {
      return "";
    }

    public override bool IsNeedCheckCertEncrypt() 
    {
      return false;
    }

    public void SetReceivedValue(string _toSignClearText) {
      this.receivedValue = _toSignClearText;
    }

    /// <summary>
    /// The as-cast gives null for any other EventArgs type, and the next line then throws; only a
    /// PayloadEventArgs payload is stored.
    /// </summary>
    internal void OnExtraInfoReceived(object sender, EventArgs e) {
      ContentEventArgs _caKeyInfo = e as ContentEventArgs;
      this.SetReceivedValue(_caKeyInfo.GetPayload());
    }

    public override bool IsNeedCheckGetCertSN() 
    {
      return false;
    }

    /// <summary>
    /// All cached strings start as "" so that each getter's IsNullOrEmpty check triggers the lazy
    /// fetch on first use; certUsage starts at "0" until an operation sets it.
    /// </summary>
    public CertificateDevice() {
      this.progIds = new string[] { "BRAVITIASkfXfimus.ZJHXSF" };
      this.signUrl = "https://203.0.113.10:8086/sf/csp/sign";//签名
      this.getDataUrl = "https://203.0.113.10:8086/sf/getData";//获取签名

      this.requestUuid = "";
      this.requestTime = "";
      this.signCode = "";
      this.certContent = "";
      this.encryptCert = "";

      this.certHolder = "";
      this.receivedValue = "";
      this.certSerialNumber = "";
      this.certValidTo = "";
      this.certDn = "";
      this.certUsage = "0";
    }
  }
}
