namespace TorveRex.Bizlogic
{
    /// <summary>
    /// The program's shared constants (written for the build: 026's main windows and home desks
    /// use them, the first commit holds no copy). The theme numbers are the values of the
    /// ThemeType / FrmHomeType settings of Frame_Config ("1", "3", … as frmScreen reads them).
    /// </summary>
    public class Global
    {
        public const string theme1 = "1";
        public const string theme2 = "2";
        public const string theme3 = "3";
        public const string theme4 = "4";
        public const string theme5 = "5";
        public const string theme6 = "6";
        public const string theme7 = "7";
        public const string theme8 = "8";
        public const string theme9 = "9";
        public const string theme10 = "10";
        public const string theme11 = "11";
        public const string theme12 = "12";
        public const string theme13 = "13";

        /// <summary>
        /// The messages the dongle runtime sends to its callback (the codes 023's BaseForm
        /// handles: 257 plugged, 258 unplugged, 514 a licence arrives, 515 it ends).
        /// </summary>
        public enum EPPROTSERVICE_MSG : uint
        {
            EPMSG_DOG_PLUGED = 257,
            EPMSG_DOG_UNPLUGED = 258,
            EPMSG_PROT_PLY_ARRIVED = 514,
            EPMSG_PROT_PLY_END = 515,
        }
    }
}
