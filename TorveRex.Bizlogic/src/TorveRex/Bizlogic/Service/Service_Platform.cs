using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TorveRex.Bizlogic.Entities;

namespace TorveRex.Bizlogic.Service
{
    /// <summary>
    /// The Pro edition's platform service (written for the build: 026's splash calls it, the first
    /// commit holds no copy): a region's (专区) platform information, the notices of the bid-template
    /// site, and the machine's hardware report. See <see cref="Service_Base"/> for the server.
    /// </summary>
    public class Service_Platform : Service_Base
    {
        public Service_Platform(Dictionary<string, object> arguments)
            : base(arguments)
        {
        }

        /// <summary>The platform information of the region <paramref name="zhqGuid"/>; null when the server can't give it.</summary>
        public PrefectureInfo getprefectureinfo(string zhqGuid)
        {
            JObject ret = DoHttpPost("getprefectureinfo", new Dictionary<string, object> { { "prefectureguid", zhqGuid } });
            return ret == null ? null : ret.ToObject<PrefectureInfo>();
        }

        /// <summary>The notices (标前标后大家查) to show on the home page; null when the server can't give them.</summary>
        public List<BqbkInfomation> GetBqbkinformationList()
        {
            JObject ret = DoHttpPost("GetBqbkinformationList", new Dictionary<string, object>());
            if (ret == null || ret["list"] == null)
            {
                return null;
            }
            return ret["list"].ToObject<List<BqbkInfomation>>();
        }

        /// <summary>Reports the machine's hardware; whether the server took it.</summary>
        public bool PostHardwareInfo(HardwareInfo hardwareInfo)
        {
            return DoHttpPost("PostHardwareInfo", new Dictionary<string, object> { { "hardwareinfo", hardwareInfo } }) != null;
        }
        #region 026's splash: the use log
        /// <summary>Sends the main program's use log (AccessLogHelper); whether the server took it.</summary>
        public bool PostAccessLog(string log)
        {
            return DoHttpPost("PostAccessLog", new Dictionary<string, object> { { "log", log } }) != null;
        }
        #endregion
    }
}
