/*
 * Process-wide settings held in static properties; the static constructor sets four of them to
 * empty strings.
 */
namespace MessageObject.Helpers
{
    public class Gloab
    {
        static Gloab()
        {
            CheckMode = "";
            MobileCertEnc = "";
            MobileCertSign = "";
            ServiceNumber = "";
        }

        public static string CheckMode { get; set; }
        public static string MobileCertEnc { get; set; }

        public static string MobileCertSign { get; set; }

        public static string ServiceNumber { get; set; }

        /// <summary>
        /// The static constructor does not set this one, so it stays null until assigned.
        /// </summary>
        public static string BztDogNum { get; set; }
    }
}
