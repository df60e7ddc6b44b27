/*
 * Data-contract record of one update package row, with elements unqualified by namespace and
 * written in the order set on each member; the nullable date and size fields may be null.
 */
using System;
using System.Runtime.Serialization;

namespace RalreMex.Update.Bizlogic
{
    [Serializable]
    [DataContract(Namespace ="")]
    public class TBFW_UpdatePackage
    {
        [DataMember(Order=1)]
        public string BelongXiaQuCode;

        [DataMember(Order = 2)]
        public string OperateUserName;

        [DataMember(Order = 3)]
        public DateTime? OperateDate;

        [DataMember(Order = 4)]
        public int Row_ID;

        [DataMember(Order = 5)]
        public string YearFlag;

        [DataMember(Order = 6)]
        public string RowGuid;

        [DataMember(Order = 7)]
        public string Operator;

        [DataMember(Order = 8)]
        public string MD5;

        [DataMember(Order = 9)]
        public string Remark;

        [DataMember(Order = 10)]
        public string IsImportant;

        [DataMember(Order = 11)]
        public string Path;

        [DataMember(Order = 12)]
        public int? Size;

        [DataMember(Order = 13)]
        public string Version;

        [DataMember(Order = 14)]
        public DateTime? UpdateDate;

        [DataMember(Order = 15)]
        public string Content;

        [DataMember(Order = 16)]
        public string IsQiYong;

        [DataMember(Order = 17)]
        public string IsMust;

        /// <summary>
        /// IsMust and Url both have Order 17; DataContractSerializer sorts members of equal order
        /// alphabetically, so IsMust comes before Url.
        /// </summary>
        [DataMember(Order = 17)]
        public string Url;

    }
}
