using NorvoBex.GALNEVO;

namespace NorvoBex.SDLWCA
{
    /// <summary>
    /// The readable driver of CA type SDLWCA (51, SoftAppLogin), missing from the parts; its renamed
    /// twin is WhiteboardCert.WhiteboardCertClient. SDTACAImp derives from it and uses the SOF
    /// client object (g_clsGALNEVO), ClientID, CAInit and CAClose that it takes over from GALNEVOImp.
    /// </summary>
    internal class SDLWCAImp : GALNEVOImp
    {
        public override int CAType()
        {
            return 51;
        }
    }
}
