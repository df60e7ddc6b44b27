namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// A notice of the bid-template site (written for the build: 026's home page lists them, the first
    /// commit holds no copy); the page opens <see cref="linkurl"/> in a tab named after the notice.
    /// </summary>
    public class BqbkInfomation
    {
        public string rowguid;
        public string infotitle;
        public string linkurl;
    }
}
