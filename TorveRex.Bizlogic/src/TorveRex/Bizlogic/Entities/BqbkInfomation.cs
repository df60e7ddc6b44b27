namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// A notice of the bid-template site (written for the build: 026's home page lists them, the first
    /// commit holds no copy); the page shows its brief content and kind, and opens
    /// <see cref="linkurl"/> in a tab named after the notice.
    /// </summary>
    public class BqbkInfomation
    {
        public string rowguid;
        public string infotitle;
        public string linkurl;
        public string briefcontent;
        /// <summary>"0" or "1": the kind of notice, which the home page marks differently.</summary>
        public string infotype;
    }
}
