/*
 * Holds one update entry as a set of string properties; Http.GetUpdateList fills a List of these
 * from the downloaded list XML through XmlSerializer, then parses Version to filter and sort them.
 */
using System;

namespace RalreMex.Update.Bizlogic
{
    /// <summary>
    /// XmlSerializer binds the public read/write properties, so XML element names must match
    /// property names such as RowGuid, Size and Operator, not the private field names.
    /// </summary>
    public class CompleteInfo
    {
        private string row_ID;
        private string remark;
        private string updateDate;
        private string content;
        private string isImportant;
        private string isMust;
        private string isQiYong;
        private string path;
        private string fileSize;
        private string version;
        private string oper;
        private string md5;

        /// <summary>
        /// RowGuid is backed by the private row_ID field; the XML element is named RowGuid.
        /// </summary>
        public string RowGuid
        {
            get
            {
                return this.row_ID;
            }
            set
            {
                this.row_ID = value;
            }
        }
        public string Remark
        {
            get
            {
                return this.remark;
            }
            set
            {
                this.remark = value;
            }
        }
        /// <summary>
        /// Kept as text; nothing here parses it as a date.
        /// </summary>
        public string UpdateDate
        {
            get
            {
                return this.updateDate;
            }
            set
            {
                this.updateDate = value;
            }
        }
        public string Content
        {
            get
            {
                return this.content;
            }
            set
            {
                this.content = value;
            }
        }
        public string IsImportant
        {
            get
            {
                return this.isImportant;
            }
            set
            {
                this.isImportant = value;
            }
        }
        public string IsMust
        {
            get
            {
                return this.isMust;
            }
            set
            {
                this.isMust = value;
            }
        }
        public string IsQiYong
        {
            get
            {
                return this.isQiYong;
            }
            set
            {
                this.isQiYong = value;
            }
        }
        public string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }
        /// <summary>
        /// Size is backed by fileSize, and the value stays text rather than being converted to a
        /// number.
        /// </summary>
        public string Size
        {
            get
            {
                return this.fileSize;
            }
            set
            {
                this.fileSize = value;
            }
        }
        /// <summary>
        /// Must be text that System.Version can parse, e.g. "1.3.0"; GetUpdateList calls new
        /// Version on it, and any other text makes that whole list call fail and return null.
        /// </summary>
        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }
        public string Operator
        {
            get
            {
                return this.oper;
            }
            set
            {
                this.oper = value;
            }
        }
        /// <summary>
        /// The value is stored as received; this class does no hashing or checking of it.
        /// </summary>
        public string Md5
        {
            get
            {
                return this.md5;
            }
            set
            {
                this.md5 = value;
            }
        }
    }
}
