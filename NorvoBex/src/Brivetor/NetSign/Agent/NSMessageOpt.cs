/*
 * Extends the message with details about the signing and encryption certificates and a TSA time,
 * filled on the reply that DataSender returns for every NetSignAgent operation. All values are
 * stored as strings. The signing validity times are turned into formatted local dates when read,
 * while the encryption times are returned exactly as stored.
 */
using System;

namespace Brivetor.NetSign.Agent
{
	internal class NSMessageOpt : NSMessage
    {
        private String signSubject;
        private String signSerNumber;
        private String signIssuerSubject;
        private String signStartTime;
        private String signEndTime;
        private String encSubject;
        private String encSerNumber;
        private String encIssuerSubject;
        private String encStartTime;
        private String encEndTime;
        private String tsaGenerateTime;

        /// <summary>
        /// Internal, so only code in this assembly builds replies.
        /// </summary>
        internal NSMessageOpt()
        {
        }

        /// <summary>
        /// Returned exactly as stored, with no date conversion.
        /// </summary>
        public String GetTSAGenerateTime()
        {
            return tsaGenerateTime;
        }


        internal void SetTSAGenerateTime(String tsaGenerateTime)
        {
            this.tsaGenerateTime = tsaGenerateTime;
        }


        public String GetSignSubject()
        {
            return signSubject;
        }

        internal void SetSignSubject(String signSubject)
        {
            this.signSubject = signSubject;
        }


        public String GetSignSerNumber()
        {
            return signSerNumber;
        }


        internal void SetSignSerNumber(String signSerNumber)
        {
            this.signSerNumber = signSerNumber;
        }


        public String GetSignIssuerSubject()
        {
            return signIssuerSubject;
        }


        internal void SetSignIssuerSubject(String signIssuerSubject)
        {
            this.signIssuerSubject = signIssuerSubject;
        }
        public String GetSignStartTime()
        {
            return TransUtil.JavaTime2String(Convert.ToDouble(signStartTime) * 1000);
        }

        internal void SetSignStartTime(String signStartTime)
        {
            this.signStartTime = signStartTime;
        }
        /// <summary>
        /// Same seconds-to-date conversion as GetSignStartTime.
        /// </summary>
        public String GetSignEndtime()
        {
            return TransUtil.JavaTime2String(Convert.ToDouble(signEndTime) * 1000);
        }

        internal void SetSignEndTime(String signEndTime)
        {
            this.signEndTime = signEndTime;
        }
        public String GetEncSubject()
        {
            return encSubject;
        }

        internal void SetEncSubject(String encSubject)
        {
            this.encSubject = encSubject;
        }
        public String GetEncSerNumber()
        {
            return encSerNumber;
        }

        internal void SetEncSerNumber(String encSerNumber)
        {
            this.encSerNumber = encSerNumber;
        }

        public String GetEncIssuerSubject()
        {
            return encIssuerSubject;
        }

        internal void SetEncIssuerSubject(String encIssuerSubject)
        {
            this.encIssuerSubject = encIssuerSubject;
        }

        /// <summary>
        /// Unlike the signing times, this value is not converted and is returned as the raw stored
        /// string.
        /// </summary>
        public String GetEncStartTime()
        {
            return encStartTime;
        }

        internal void SetEncStartTime(String encStartTime)
        {
            this.encStartTime = encStartTime;
        }

        /// <summary>
        /// Returned raw, like GetEncStartTime.
        /// </summary>
        public String GetEncEndtime()
        {
            return encEndTime;
        }

        internal void SetEncEndTime(String encEndTime)
        {
            this.encEndTime = encEndTime;
        }
    }
}
