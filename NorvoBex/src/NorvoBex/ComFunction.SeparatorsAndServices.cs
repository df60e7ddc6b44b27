using System;

namespace NorvoBex
{
    /// <summary>
    /// ComFunction, continued: the separators of the bid-file creators and the members of
    /// CommonCA.Overrides.cs whose scheme the parts don't hold (see ComFunction.cs).
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>
        /// Joins several files in one path parameter ("OrgFilePath", "TBFilePath", "FileGLGuid"):
        /// 024's GenTouBiaoFile joins them with "*_@_#", and the creators split and write with it.
        /// </summary>
        public const string SPLITSTR_FILE_MULTI = "*_@_#";

        /// <summary>
        /// Joins several certificates, keys or section numbers in one value (CreateTBFile11/12); the
        /// same separator that CommonCA.Overrides.cs holds as C_SpiltStr.
        /// </summary>
        public const string C_SpiltStr = "**@@##";

        /// <summary>
        /// AES under a password, for the machine-bound bid key of CommonCA.GetEncryptTBKeyByAES.
        /// The key scheme (padding of the password, mode, IV, text form) is not in the parts and no
        /// caller decrypts it, so it is not made up: the call throws, and its one caller's catch
        /// returns "" as it does for any failure.
        /// </summary>
        public static string EncryptAES(string data, string pwd)
        {
            throw new NotSupportedException("ComFunction.EncryptAES: the key scheme is not in the parts");
        }

        /// <summary>
        /// Packs the encrypted CA-init data of CommonCA.GetCAInit. What it adds is not in the parts
        /// and no caller reads it, so the call throws, and its one caller's catch returns "".
        /// </summary>
        public static string Init(string data)
        {
            throw new NotSupportedException("ComFunction.Init: the packing is not in the parts");
        }

        /// <summary>
        /// The seal service of AlvoRioCA.GetEpSealData, MakeSeal, ModSeal and MakeNewSeal (iWebNet's
        /// "biap", "sereas", "sesews", "datanew" requests): under the given licence it encrypts a
        /// seal secret for a certificate and draws or redraws the seal picture. Its scheme is not in
        /// the parts, so it is not made up: each call throws, and iWebNet reports the failure.
        /// </summary>
        public static string GetEpSealData(int AreaType, string lic)
        {
            throw new NotSupportedException("ComFunction.GetEpSealData: the seal service is not in the parts");
        }

        public static string MakeSeal(int AreaType, string imgdata, string lic)
        {
            throw new NotSupportedException("ComFunction.MakeSeal: the seal service is not in the parts");
        }

        public static string ModSeal(int AreaType, string imgdata, string lic)
        {
            throw new NotSupportedException("ComFunction.ModSeal: the seal service is not in the parts");
        }

        public static string MakeNewSeal(string UserInfo, string SealInfo, string Lic)
        {
            throw new NotSupportedException("ComFunction.MakeNewSeal: the seal service is not in the parts");
        }

        /// <summary>
        /// The version of a region's CA driver (AlvoRioCA.GetDriverVersion, asked by iWebNet and
        /// TorveRex). Where a driver records its version is not in the parts: the call throws, as
        /// on a machine without that driver.
        /// </summary>
        public static string GetDriverVersion(string DQCode)
        {
            throw new NotSupportedException("ComFunction.GetDriverVersion: where drivers record their version is not in the parts");
        }
    }
}
