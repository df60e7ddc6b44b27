/*
 * Defines the payload for uploading a version record: CommitDataEnity groups control, machine,
 * browser and custom sections, and Custom carries plain string fields for JSON serialization.
 */
using System;

namespace CommunicationUnits
{
    public class Custom
    {
        //for json serialize/deserialize
        public String area { get; set; }
        public String version { get; set; }
        public String epcaVersion { get; set; }
        public String lastCheckTime { get; set; }
        public String dogNum { get; set; }
    }

    /// <summary>
    /// 上传版本记录实体类
    /// </summary>
    public class CommitDataEnity
    {
        /// <summary>
        /// 控件信息
        /// </summary>
        public Control Control {get; set;}
        /// <summary>
        /// 电脑信息
        /// </summary>
        public Machine Machine {get; set;}
        /// <summary>
        /// 浏览器信息
        /// </summary>
        public Detail Detail {get; set;}
        /// <summary>
        /// 自定义参数
        /// </summary>
        public Custom Custom {get;set;}

        /// <summary>
        /// Creates every section up front, so callers can set sub-properties on a new record
        /// without null checks.
        /// </summary>
        public CommitDataEnity(){
            this.Control = new Control();
            this.Machine = new Machine();
            this.Detail = new Detail();
            this.Custom = new Custom();
        }
    }
}
