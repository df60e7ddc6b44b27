/*
 * Holds four values — subject, reason, an integer result code and detail — with public getters and
 * internal setters, so only code in the same assembly can fill them in.
 */
namespace SignResults
{
    internal class SignResult
    {
        public string GetSubject()
            {
                return this.subject;
            }

        internal void SetSubject(string d)
        {
            this.subject = d;
        }

        public string GetReason()
            {
                return this.reason;
            }

        internal void SetReason(string d)
        {
            this.reason = d;
        }

        public int GetResultCode()
            {
                return this.resultCode;
            }

        internal void SetResultCode(int d)
        {
            this.resultCode = d;
        }

        public string GetDetail()
            {
                return this.detail;
            }

        internal void SetDetail(string d)
        {
            this.detail = d;
        }

        private string subject;

        private string reason;

        /// <summary>
        /// Starts at 1, so an instance whose code is never set reports 1, while the three strings
        /// start null.
        /// </summary>
        private int resultCode = 1;

        private string detail;
    }
}
