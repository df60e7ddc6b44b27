/*
 * Declares a service exposing a settable TimeStamp string, which DoHttpPost reads when this
 * service's task returns false.
 */
using System.Collections.Generic;

namespace Alvorio.QB.QingBiaoService
{
    public class Service_GetCurrentTimeStamp : Service_Base
    {
        public string TimeStamp { get; set; }
        public Service_GetCurrentTimeStamp(Dictionary<string, object> arguments)
            : base(arguments)
        {

        }
    }
}
