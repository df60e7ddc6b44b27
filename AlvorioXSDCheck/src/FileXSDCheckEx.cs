using System.IO;

namespace AlvorioXSDCheck.Extern
{
    /// <summary>
    /// The maker's bill-code check of a bid list (missing from the parts), as 007's XSDHelper calls it for
    /// Guangdong: the list is checked against a named encoding rule set (SetXmFileName) for a unit
    /// project's quota library and range (SetDwgcInfo), and passes when the check finds nothing. The
    /// rule sets are data of the maker's that no part holds; a rule set this library does not hold
    /// passes no file, so every list is reported as not passed and the caller's own failure path runs.
    /// </summary>
    public class FileXSDCheckEx
    {
        private string ruleSet;
        private string quotaLibrary;
        private string range;

        /// <summary>Forgets the rule set and unit project of an earlier check.</summary>
        public void Reset()
        {
            ruleSet = null;
            quotaLibrary = null;
            range = null;
        }

        /// <summary>Names the encoding rule set the list is checked by.</summary>
        public void SetXmFileName(string name)
        {
            ruleSet = name;
        }

        /// <summary>The unit project's quota library and range.</summary>
        public void SetDwgcInfo(string library, string codeRange)
        {
            quotaLibrary = library;
            range = codeRange;
        }

        /// <summary>
        /// True when the list passes the rule set; passMessage is the report a passed list gives. A
        /// missing list, or a rule set that is not held, does not pass.
        /// </summary>
        public bool XSDCheckQD(string qdFile, string passMessage)
        {
            if (string.IsNullOrEmpty(qdFile) || !File.Exists(qdFile))
            {
                return false;
            }
            // No encoding rule set is held (ruleSet names one of the maker's), so none can pass the list.
            return false;
        }
    }
}
