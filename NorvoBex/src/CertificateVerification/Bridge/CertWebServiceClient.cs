namespace CertificateVerification.Bridge
{
    /// <summary>
    /// 服务访问类，用于提供应用系统的访问服务
    /// </summary>
    class CertWebServiceClient
    {
        private NorvoBex.SELLELIXService.WebService webService;
        /// <summary>
        /// 初始化
        /// </summary>
        public CertWebServiceClient()
        {
            webService = new NorvoBex.SELLELIXService.WebService();
            // This caps every call made through this client at 5000; a call that runs over throws,
            // and CaSignClient turns that into its failure result.
            webService.Timeout = 5000;
        }

        /// <summary>
        /// 证书认证
        /// </summary>
        /// <param name="d">证书信息</param>
        /// <returns></returns>
        public string CheckCertificate(string d)
        {
            return webService.CheckCert(d);
        }

        /// <summary>
        /// 服务端验签
        /// </summary>
        /// <param name="d">证书信息</param>
        /// <returns>错误信息，或通过</returns>
        public string VerifySignature(string d, string e,string i)
        {
            return webService.Verify(d,e,i);
        }

    }
}
