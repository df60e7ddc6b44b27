                /*
                 * Forwards certificate validity checks and user CA information requests to two web
                 * service proxies. The constructor creates both proxies and sets their timeouts.
                 * Each public method then passes its arguments unchanged to one proxy call and
                 * returns that call's result. There is no try/catch, so any exception from a
                 * service reaches the caller directly.
                 */
                using System.Runtime.CompilerServices;
                using NorvoBex.RJSUserService;
                using NorvoBex.RJSCheckService;

                namespace CaServiceClient
{
    
    internal class CaServiceGateway
    {
        #region 私有字段
        /// <summary>
        /// 客户端对象
        /// </summary>
        private ICheckCertValidServiceService checkCertValidClient;
        private IUserCaInfoServiceService UserInfoClient;

        [MethodImpl(MethodImplOptions.NoInlining)]
public CaServiceGateway()
        {
            checkCertValidClient = new ICheckCertValidServiceService();
            // Both proxies use the same timeout value of 5000, but each is a separate instance, so
            // changing one proxy's timeout does not affect the other.
            checkCertValidClient.Timeout = 5000;
            UserInfoClient = new IUserCaInfoServiceService();
            UserInfoClient.Timeout = 5000;
        }
        #endregion

        #region Web Service 调用方法
        /// <summary>
        /// 对证书进行有效性验证
        /// </summary>
        /// <param name="name">用户身份标识</param>
        /// <param name="cert">数字证书</param>
        /// <param name="idType">身份标识类型</param>
        /// <param name="sn">证书SN号</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public checkResult CheckCertificate(string name, string cert, string idType, string sn)
        {
            // The service's result is returned as received, with no validation or null check
            // applied here.
            return checkCertValidClient.checkCert(name, cert, idType, sn);
        }

        /// <summary>
        /// 返回用户信息
        /// </summary>
        /// <param name="name">身份标识</param>
        /// <param name="type">身份类型</param>
        /// <param name="code">授权码</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public userCaInfoShareReturn ShareUserCaInfo(string name, string type, string code)
        {
            return UserInfoClient.shareUserCaInfo(name, type, code);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
public string AddUserInformation(userCaInfoBean pIbWsUserCaInfoBean)
        {
            // Bean-based and JSON-based additions both go to the same user-info proxy, and its
            // string result is passed back without being interpreted.
            return this.UserInfoClient.addUserInformation(pIbWsUserCaInfoBean);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
public string AddUserInformationByJson(string pJsonContent)
        {
            return this.UserInfoClient.addUserInformationByJson(pJsonContent);
        }
        #endregion

    }

}
