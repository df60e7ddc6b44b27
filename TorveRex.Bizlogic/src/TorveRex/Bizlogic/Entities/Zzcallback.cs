using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorveRex.Bizlogic.Entities
{

    /// <summary>
    /// With default Newtonsoft.Json settings the property names become JSON keys, so their camel
    /// case must stay. Page counts, seal counts and status in Document are all strings; in
    /// fileSignatureStatus "0" means success and "1" failure, the reverse of a boolean reading.
    /// </summary>
    public class ZzcallbackEntity
    {
        /// <summary>
        /// ---------|交易系统编码
        /// </summary>
        public string tradingSystemCode { get; set; }
        /// <summary>
        /// ---------|回调请求类型  （回调报文下发类型，第二次为SENDDOCUMENT；第三次为GETDOCUMENT；非必填）
        /// </summary>
        public string callbackRequestType { get; set; }
        /// <summary>
        /// ---------|签署完成时间（否）
        /// </summary>
        public string completedSignatureTime { get; set; }
        /// <summary>
        /// 文件列表
        /// </summary>
        public List<Document> document { get; set; }
        /// <summary>
        /// ip地址
        /// </summary>
        public string ipAddress { get; set; }
        /// <summary>
        /// mac地址
        /// </summary>
        public string macAddress { get; set; }
        /// <summary>
        /// cpu序列号
        /// </summary>
        public string cpuSn { get; set; }
        /// <summary>
        /// 硬盘序列号
        /// </summary>
        public string hardDiskSn { get; set; }
    }
    /// <summary>
    /// 文件实体
    /// </summary>
    public class Document
    {
        /// <summary>
        /// ---------|文件名称
        /// </summary>
        public string awaitingSignatureFileName { get; set; }
        /// <summary>
        /// ---------|签署后文件名称
        /// </summary>
        public string signatureFileName { get; set; }
        /// <summary>
        /// ---------|文件原始哈希值（否）
        /// </summary>
        public string awaitingSignatureFileHash { get; set; }
        /// <summary>
        /// ---------|文件签署之后的哈希值（否）
        /// </summary>
        public string signatureFileHash { get; set; }
        /// <summary>
        /// ---------|文件的页数（否）
        /// </summary>
        public string fileTotalPages { get; set; }
        /// <summary>
        /// ---------|当前要求盖章的总个数（否）
        /// </summary>
        public string fileTotalSealCount { get; set; }
        /// <summary>
        /// ---------|文件已经盖章个数（否）
        /// </summary>
        public string fileCurrentSealCount { get; set; }
        /// <summary>
        /// ---------|文件盖章状态 0成功 ，1失败 
        /// </summary>
        public string fileSignatureStatus { get; set; }
    }
}
