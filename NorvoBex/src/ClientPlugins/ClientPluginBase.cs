namespace ClientPlugins
{
    /// <summary>
    /// The base of SignClient.SignClientPlugin, missing from the parts. The plug-in is CA 65, the
    /// renamed twin of SDZZCAImp, which derives from GALNEVOImp (CA 27); this is GALNEVOImp under the
    /// names the plug-in reads its members by: the SOF client object that CAInit creates and the
    /// certificate id that CertInit reads.
    /// </summary>
    internal class ClientPluginBase : NorvoBex.GALNEVO.GALNEVOImp
    {
        /// <summary>The SOF client object (GALNEVOImp's g_clsGALNEVO).</summary>
        protected object SofClient
        {
            get { return g_clsGALNEVO; }
        }

        /// <summary>The certificate id (GALNEVOImp's ClientID).</summary>
        protected string CertificateId
        {
            get { return ClientID; }
        }
    }
}
