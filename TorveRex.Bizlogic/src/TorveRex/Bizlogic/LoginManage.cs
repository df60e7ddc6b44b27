using NorvoBex;
using TorveRex.Bizlogic.@global;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// How the user logs in to the region (written for the build: 026's home windows call
    /// TBContext.LoginManage.IsHLJCA() before opening the order and invoice pages, the first commit
    /// holds no copy).
    /// </summary>
    public class LoginManage
    {
        /// <summary>
        /// Whether the region's CA (BasicDB.Bid_CAType) is one of Heilongjiang's: those users order
        /// and invoice on the province's expert pages.
        /// </summary>
        public bool IsHLJCA()
        {
            switch ((AlvorioCAType.EpCATypes)BasicDB.Instance.Bid_CAType)
            {
                case AlvorioCAType.EpCATypes.HLJDQCA:
                case AlvorioCAType.EpCATypes.HLJHRBCA:
                case AlvorioCAType.EpCATypes.HLJSCA:
                case AlvorioCAType.EpCATypes.HLJSHTCA:
                    return true;
                default:
                    return false;
            }
        }
    }
}
