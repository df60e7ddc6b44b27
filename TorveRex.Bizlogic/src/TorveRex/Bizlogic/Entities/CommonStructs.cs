namespace TorveRex.Bizlogic.Entities
{
    public class CommonStructs
    {
        /// <summary>
        /// A struct with auto-properties: copies are independent, and parameters stays null until
        /// assigned.
        /// </summary>
        public struct WebServiceParams
        {
            /// <summary>
            /// wsdl的网络路径
            /// 例如：http://203.0.113.10:8101/service?wsdl
            /// </summary>
            public string wsdl { get; set; }
            /// <summary>
            /// 对应业务 如http://203.0.113.10:8101/service?wsdl中的QueryAllPlatformList，表示获取所有平台
            /// </summary>
            public string typeName { get; set; }
            /// <summary>
            /// 方法
            /// </summary>
            public string methodName { get; set; }
            /// <summary>
            /// 参数
            /// </summary>
            public string[] parameters { get; set; }
        }
    }
}
