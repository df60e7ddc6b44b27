namespace TorveRex.Bizlogic.EntityPro
{
    /// <summary>
    /// A region's VIP product, as the login server lists them (written for the build: 026 keeps the
    /// list in TBContext.AllVipProduct and caches it in Config\App.ini; no caller reads a field).
    /// </summary>
    public class VipProductInfo
    {
    }
}
