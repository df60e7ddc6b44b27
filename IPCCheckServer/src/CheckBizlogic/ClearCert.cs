/*
 * Decides whether leftover certificates in the IE store need clearing, then hands that decision to
 * CheckCommon.HasCertRest and fails only when it reports a failed clear. SpecialCerts picks the
 * route: "1" skips, "0" forces certresult to false, and any other value reads the CN of the
 * current certificate through AlvoRioCA. Repair calls CheckCommon.ClearCert without any test and
 * reports success.
 */
using System;

namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// claCert CA
    /// </summary>
    [CheckMethod( GName = CheckGroup.a建议修复项, Des_CN = "证书残留检测", Xh = 5 )]
    public class ClearCert : CheckBase
    {
        public override ChkMsg Check( object state )
        {
            // No certificates in the IE store means there is nothing to clean.
            if (MessageObject.Bizlogic.CheckCommon.GetIECertCount() == 0)
            {
                return new ChkMsg() { rtnResut = true };
            }
            bool certresult = true;
            if (MessageObject.DetectionContext.Instance.SpecialCerts == "1")
            {
                return new ChkMsg() { rtnResut = true };
            }

            if (MessageObject.DetectionContext.Instance.SpecialCerts == "0")
            {
                certresult = false;
            }
            else
            {
                string CertOut = "";
                // CAType must parse as an integer, or int.Parse throws out of Check, which has no
                // catch. The CN is read only when both init calls return 1, and EpCAClose runs
                // either way.
                if (AlvoRioCA.CAInit( int.Parse( MessageObject.DetectionContext.Instance.CAType ) ) == 1)
                {
                    if (AlvoRioCA.EpCertInit( 0, "", "" ) == 1)
                    {
                        CertOut = AlvoRioCA.GetCertDN( "CN" );
                    }
                }
                AlvoRioCA.EpCAClose();
                // An empty CN, from a failed init or no certificate, passes without clearing
                // anything.
                if (CertOut == "")
                {
                    return new ChkMsg() { rtnResut = true };
                }
                else
                {
                    if (CertOut.Contains( "NJEP-CA" ))
                    {
                        return new ChkMsg() { rtnResut = true };
                    }
                    else
                    {
                        // certresult is true only when the CN contains the Chinese issuer name in
                        // this literal.
                        certresult = CertOut.Contains( "南京数字证书认证中心" );
                    }
                }
            }

            // certresult is passed on to HasCertRest, and a false return from it is the only
            // failing outcome of this check.
            if (!MessageObject.Bizlogic.CheckCommon.HasCertRest( certresult ))
            {
                return new ChkMsg() { rtnResut = false, rtnExtends = new System.Collections.Generic.Dictionary<string, string>() { { "errorMsg", "ie证书清除失败" } } };
            }
            else
                return new ChkMsg() { rtnResut = true };


        }

        public override ChkMsg Repair( object state )
        {
            MessageObject.Bizlogic.CheckCommon.ClearCert();
            return new ChkMsg() { rtnResut = true };
        }
    }
}
