using System;
using System.Collections.Generic;
using NorvoBex;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// The CA certificate's fields for the main program's pages (written for the build: 027's
    /// GetHuiYuanInfo reads the certificate's serial number, ZDYZiLiaoInfo its unit name; the first
    /// commit holds no copy). The request goes to 018's CA front end (AlvoRioCA), which picks the
    /// driver of the CA type and reads the certificate on the key; with no key plugged in the
    /// fields stay empty, and a driver's failure is the reply's ErrorInfo.
    /// </summary>
    public class ZtbCaExternalProxy
    {
        /// <summary>
        /// Reads the certificate of the key of <paramref name="KeyType"/> (its certificate kind; 0
        /// when none is set) with the driver of <paramref name="CAType"/>; <paramref name="TaskName"/>
        /// names the field asked for (GetCertSN, GetCertUnitName, GetCertValidDate, GetCertConext).
        /// </summary>
        public CaCerInfo GetCertInfo(int CAType, string KeyType, string TaskName, Dictionary<string, string> param)
        {
            CaCerInfo info = new CaCerInfo();
            try
            {
                if (AlvoRioCA.CAInit(CAType) != 1)
                {
                    info.ErrorInfo = "CA初始化失败";
                    return info;
                }
                int certType;
                int.TryParse(KeyType, out certType);
                if (AlvoRioCA.EpCertInit(certType, "", "") != 1)
                    return info;
                switch (TaskName)
                {
                    case "GetCertSN":
                        info.CertSN = AlvoRioCA.GetCertSN();
                        break;
                    case "GetCertUnitName":
                        info.CertUnitName = AlvoRioCA.GetCertUnitName();
                        break;
                    case "GetCertValidDate":
                        info.CertValidDate = AlvoRioCA.GetCertValidDate();
                        break;
                    case "GetCertConext":
                        info.CertConext = AlvoRioCA.GetCertConext();
                        break;
                    default:
                        info.ErrorInfo = "不支持的操作:" + TaskName;
                        break;
                }
            }
            catch (Exception e)
            {
                info.ErrorInfo = e.Message;
            }
            return info;
        }

        #region 026's Install
        /// <summary>
        /// Has the CA tool (EpZtbCaTool, run as ZtbExternalTool runs the maker's tools) record its
        /// data: Install calls it when the region reads its files with EpReadFile
        /// (BasicDB.IsUseEpReadFile); <paramref name="isUnInstall"/> says whether the program is
        /// being removed. "" when done, else the failure's text.
        /// </summary>
        public string RecordData(bool isUnInstall)
        {
            try
            {
                string result = ZtbExternalTool.Execute("EpZtbCaTool", "RecordData", new Dictionary<string, string> { { "IsUnInstall", isUnInstall.ToString() } });
                return ZtbExternalTool.IsFailure(result) ? result : "";
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("记录CA数据时出现异常", ex);
                return ex.Message;
            }
        }
        #endregion

        #region 026's advanced home window (frmHomePro)
        /// <summary>
        /// The serial number and unit name of the certificate on the plugged key, read with the
        /// region's CA driver (BasicDB.Bid_CAType); <paramref name="keyName"/> names the key's
        /// maker as the caller knows it. A failure is the reply's ErrorInfo.
        /// </summary>
        public CaCerInfo GetCertInfo(string keyName)
        {
            int caType = TorveRex.Bizlogic.@global.BasicDB.Instance.Bid_CAType;
            CaCerInfo info = GetCertInfo(caType, "", "GetCertSN", null);
            if (string.IsNullOrEmpty(info.ErrorInfo))
            {
                CaCerInfo unit = GetCertInfo(caType, "", "GetCertUnitName", null);
                info.CertUnitName = unit.CertUnitName;
                info.ErrorInfo = unit.ErrorInfo;
            }
            return info;
        }
        #endregion
    }
}
