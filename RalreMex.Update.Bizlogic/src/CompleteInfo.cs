using System;

namespace RalreMex.Update.Bizlogic
{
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

        public string RowGuid
        {
            get
            {
                string result = this.row_ID;
                return result;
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
                string result = this.remark;
                return result;
            }
            set
            {
                this.remark = value;
            }
        }
        public string UpdateDate
        {
            get
            {
                string result = this.updateDate;
                return result;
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
                string result = this.content;
                return result;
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
                string result = this.isImportant;
                return result;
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
                string result = this.isMust;
                return result;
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
                string result = this.isQiYong;
                return result;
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
                string result = this.path;
                return result;
            }
            set
            {
                this.path = value;
            }
        }
        public string Size
        {
            get
            {
                string result = this.fileSize;
                return result;
            }
            set
            {
                this.fileSize = value;
            }
        }
        public string Version
        {
            get
            {
                string result = this.version;
                return result;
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
                string result = this.oper;
                return result;
            }
            set
            {
                this.oper = value;
            }
        }
        public string Md5
        {
            get
            {
                string result = this.md5;
                return result;
            }
            set
            {
                this.md5 = value;
            }
        }
    }
}
