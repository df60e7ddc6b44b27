using DSkin.Controls;
using TorveRex.Bizlogic;

namespace TorveRex.Pro.Base
{
    /// <summary>
    /// The base of the login panels the home windows and desks place (written for the build: 026's
    /// main windows and desks use it, the first commit holds no copy).
    /// </summary>
    public class HomeLoginBase : DSkinUserControl
    {
        /// <summary>The program's context; set before the panel is shown.</summary>
        public TBContext TBContext { get; set; }
    }
}
