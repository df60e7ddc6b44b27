using System;

namespace NorvoBex
{
    /// <summary>
    /// ComFunction, continued: the separators of the bid-file creators and the members of
    /// CommonCA.12 whose scheme the parts don't hold (see ComFunction.cs).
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
        /// same separator that CommonCA.12 holds as C_SpiltStr.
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
    }
}
