// Stands in for the Sense4 / Sense5 (SenseLock "全新锁") dongle readers that TorveRex.exe calls
// (frmScreen.CheckSoft, Sense5.GetDogsInfo) and DalleRen.exe (GetHuiYuanInfo). The dongle SDK and its driver can't be had here. The
// stand-in answers as a machine with no dongle plugged in: no dongle is found, no serial number and no
// validity date are read. It grants nothing: the callers' licence, expiry and clock checks stay in force.
using System.Collections.Generic;

namespace TorveRex
{
    /// <summary>Reader of the older Sense4 dongle.</summary>
    public class Sense4
    {
        /// <summary>Looks for a dongle whose number is <paramref name="dogNum"/>; with no dongle
        /// plugged in none is found, <paramref name="strDogNum"/> stays as passed.</summary>
        public static bool GetDogsInfo(ref string strDogNum, string dogNum)
        {
            return false;
        }

        /// <summary>The number of the plugged-in dongle; empty with no dongle plugged in.</summary>
        public static string GetDogNum()
        {
            return "";
        }

        /// <summary>The validity date stored in the dongle; none without a dongle.</summary>
        public string GetProductYXQ(string dogNum, bool showMessage)
        {
            return "";
        }
    }

    /// <summary>Reader of the Sense5 ("全新锁") dongles.</summary>
    public class Sense5New
    {
        /// <summary>Reads every plugged-in dongle of the module's kind; none without a dongle.</summary>
        public static List<ReadDog5NewResult> GetDogsYXQ(Dictionary<string, string> module)
        {
            return new List<ReadDog5NewResult>();
        }
    }

    /// <summary>What reading one dongle gave.</summary>
    public class ReadDog5NewResult
    {
        /// <summary>Serial number of the dongle.</summary>
        public string zy { get; set; }
        public bool IfReadSuccess { get; set; }
        public string ErrorMsg { get; set; }
        /// <summary>The validity period stored in the dongle.</summary>
        public string startDate { get; set; }
        public string endDate { get; set; }
    }
}
