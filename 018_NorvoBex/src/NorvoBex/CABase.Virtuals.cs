using NorvoBex.TBFile;

namespace NorvoBex
{
    /// <summary>
    /// Members of CABase that CommonCA and the drivers override but that CAbase.cs does not declare.
    /// Each is virtual: a driver that does not override one gets the plain behaviour below.
    /// </summary>
    public abstract partial class CABase
    {
        /// <summary>
        /// Whether bid-file creation decrypts each encrypted session key again to check it. Only
        /// drivers whose key can decrypt on the spot (CommonCA) say so.
        /// </summary>
        public virtual bool IsNeedTestDecrypt()
        {
            return false;
        }

        /// <summary>Session-key encryption for drivers with an extended form; plain GetEncryptSK otherwise.</summary>
        public virtual string GetEncryptSKExt(string strData, string strCertPath)
        {
            return GetEncryptSK(strData, strCertPath);
        }

        /// <summary>Session-key decryption for drivers with an extended form; plain GetDecryptSK otherwise.</summary>
        public virtual string GetDecryptSKExt(string strData)
        {
            return GetDecryptSK(strData);
        }

        /// <summary>Machine key over every adapter; the plain machine key where a driver has no other.</summary>
        public virtual string GetCurrentMachineKeyAll()
        {
            return GetCurrentMachineKey();
        }

        /// <summary>Machine key in the form one region's platform asks for (ZJ).</summary>
        public virtual string GetCurrentMachineKeyZJ()
        {
            return GetCurrentMachineKey();
        }

        /// <summary>Machine key in the form one region's platform asks for (GD).</summary>
        public virtual string GetCurrentMachineKeyGD()
        {
            return GetCurrentMachineKey();
        }

        /// <summary>Certificate details as one JSON text, for drivers that offer it; "" otherwise.</summary>
        public virtual string GetCAInit(string strData)
        {
            return "";
        }

        /// <summary>Encrypts a bid key bound to this machine, for drivers that offer it; "" otherwise.</summary>
        public virtual string GetEncryptTBKeyByAES(string OrgData, string pwd = "")
        {
            return "";
        }

        /// <summary>A driver's extra function called with a JSON request; "" where a driver has none.</summary>
        public virtual string EpCAFunction(string strJson)
        {
            return "";
        }
    }
}
