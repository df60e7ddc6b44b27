/*
 * Wraps two service proxies, one that checks certificates and one that shares and adds user CA
 * information, and forwards each call unchanged to the matching proxy. Both proxies are created in
 * the constructor, so an instance can be used as soon as it is built.
 */
using System;
using NorvoBex.RJSCheckService;
using NorvoBex.RJSUserService;

namespace CaCertClient
{
    class CaCertClient2
    {
        private ICheckCertValidServiceService cv_service;
        private IUserCaInfoServiceService uci_service;

        public CaCertClient2()
        {
            this.cv_service = new ICheckCertValidServiceService();
            this.uci_service = new IUserCaInfoServiceService();
            // Both proxies get the same timeout of 5000, set once here for every later call.
            this.cv_service.Timeout = 5000;
            this.uci_service.Timeout = 5000;
        }

        /// <summary>
        /// No argument is checked here; all four go straight to the check service, and its result
        /// is returned as given.
        /// </summary>
        public checkResult CheckCert(String macAddr, String hostIp, String base64Cert, String base64Signature)
        {
            return this.cv_service.checkCert(macAddr, hostIp, base64Cert, base64Signature);
        }

        public userCaInfoShareReturn ShareUserCaInfo(String appId, String data, String signdata)
        {
            return this.uci_service.shareUserCaInfo(appId, data, signdata);
        }

        public string AddUserInformation(userCaInfoBean userBean)
        {
            return this.uci_service.addUserInformation(userBean);
        }

        /// <summary>
        /// The user information arrives as one string rather than a bean and is passed on without
        /// parsing.
        /// </summary>
        public string AddUserInformationByJson(String userInfo)
        {
            return this.uci_service.addUserInformationByJson(userInfo);
        }
    }
}
