/*
 * Wraps the CA key operations used by the bid-file and home pages. Most certificate and signing
 * members return "" or null. CreateTBFile hands its work to cbase when one is set, otherwise it
 * returns a code "0" result. CAParamInstance copies the CA service settings out of BasicDB.
 */
using System.Collections.Generic;
using NorvoBex;
using TorveRex.Bizlogic.@global;
using TorveRex.Bizlogic.Common;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
namespace TorveRex.Bizlogic
{
    public class TBCABase
    {
        /// <summary>
        /// Nothing in this class sets cbase. CreateTBFile works only after a caller assigns it.
        /// </summary>
        public CABase cbase = null;
        public int CAType = 0;
        /// <summary>
        /// 电子签章编号
        /// </summary>
        /// <returns></returns>
        public string GetCertSN()
        {
            return "";
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        /// <returns></returns>
        public string GetCertUnitName()
        {
            return "";
        }

        /// <summary>
        /// 组织机构代码
        /// </summary>
        /// <returns></returns>
        public string GetUnitOrgNum()
        {
            return "";
        }

        public string GetCertConext()
        {
            return "";
        }
        public string EpSignData(string strData, string CurrentAcion = "")
        {
            return "";
        }
        public string[] EpSignData(string[] strData, string CurrentAcion = "")
        {
            // The array overload returns null rather than an empty array.
            return null;
        }

        public Dictionary<string, string> CAParamInstance()
        {
            // A new dictionary is built on each call, so it reflects BasicDB's values at the
            // moment of the call.
            Dictionary<string, string> mapParam = new Dictionary<string, string>();
            mapParam["MP_ServerURL"] = BasicDB.Instance.MP_ServerURL;
            mapParam["MP_ActiveCodeURL"] = BasicDB.Instance.MP_ActiveCodeURL;
            mapParam["AppCode"] = BasicDB.Instance.AppKey;
            mapParam["AppSecret"] = BasicDB.Instance.AppSecret;
            mapParam["PlatFormCode"] = "";
            return mapParam;

        }

        public bool IsOldQGCA { get; set; }

        public virtual string GetRecognitionInfo(string key)
        {
            return "";
        }

        #region 026's advanced home windows
        /// <summary>The key's unit name (GetCertUnitName), as the order and invoice pages read it.</summary>
        public string CertUnitName
        {
            // Re-reads GetCertUnitName on every access and caches nothing.
            get { return GetCertUnitName(); }
        }
        #endregion

        #region The bid-file page (024's GenTouBiaoFile)
        /// <summary>Makes the encrypted bid file through the key's CA (cbase.CreateTBFile); without a key's CA, code "0" and why.</summary>
        public NorvoBex.TBFile.RtnMsg CreateTBFile(Dictionary<string, string> paramTable)
        {
            // Checking before delegating gives callers a result message instead of a
            // null-reference exception when no key's CA is present.
            if (cbase == null)
                return new NorvoBex.TBFile.RtnMsg("0", "未检测到CA锁");
            return cbase.CreateTBFile(paramTable);
        }

        /// <summary>This machine's key (AlvoRioCA.GetCurrentMachineKey2).</summary>
        public string GetCurrentMachineKey2()
        {
            return AlvoRioCA.GetCurrentMachineKey2();
        }
        #endregion
    }
}
