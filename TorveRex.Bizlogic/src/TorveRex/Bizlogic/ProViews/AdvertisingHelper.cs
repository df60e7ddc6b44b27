using ZaldaLio.Common.BaseForm;

namespace TorveRex.Bizlogic.ProViews
{
    /// <summary>
    /// The VIP banner of the tabbed home window (written for the build: 026's frmHomeTab takes it
    /// from the region's plug-in, Main_Pro_VIP_BannerAd_&lt;area&gt;…, through TBContext.GetExtType,
    /// and this base when the region supplies none; the first commit holds no copy). A region's
    /// banner shows its adverts over the window; this base has none to show.
    /// </summary>
    public class AdvertisingHelper
    {
        public TBContext TBContext { get; set; }

        /// <summary>The home window the banner is shown over.</summary>
        public EpHomeBase frmHomeBase { get; set; }

        /// <summary>Shows the region's banner; the base shows none.</summary>
        public virtual void LoadAdvertisingInfo()
        {
        }
    }
}
