using System;

namespace Brivetor.NetSign.Agent
{
    internal class TransUtil
    {

        /// <summary>
        /// The two values are mutually exclusive; NSMessage defaults to plain mode.
        /// </summary>
        public const int COMMUNICATE_ENCRYPT_MODE = 0;	//Communication Encryption Mode constants
        public const int COMMUNICATE_PLAIN_MODE = 1;	//Communicate clear mode constant

        public const bool DATA_ZIP_MODE = true;			//Zip mode type constants
        public const bool DATA_UNZIP_MODE = false;		//Unzip mode constants

        public const int DEFAULT_MAX_THREADS = 200;	//Thread pool capacity

        public const String HARD = "hard";  //Hardware CSP
        public const String SOFT = "soft";  //Software CSP

        public const String REQUEST = "request";    //Request type
        public const String RESPONSE = "response";  //Response Type


        /*********************************业务处理常量**************/
        public const String ATTACHED_VERIFY = "AttachedVerifyProcessor";//Attached Signature
        public const String DETACHED_VERIFY = "DetachedVerifyProcessor";//Detached signature
        public const String RAW_Verify = "RAWVerifyProcessor";//Get the original signature

        public const String ATTACHED_SIGN = "AttachedSignProcessor";//Attached signature processing constants
        public const String DETACHED_SIGN = "DetachedSignProcessor";//Detached signature processing constants
        public const String RAW_SIGN = "RAWSignProcessor";//Processing original constant signature

        public const String MAKE_ENVELOPE = "MakeEnvelopedMSGProcessor";//Envelop constant
        public const String MAKE_MS_ENVELOPE = "MakeMSEnvelopedMSGProcessor";//Constant encapsulating the PKCS7
        public const String DECRYPT_ENVELOPE = "DecryptoEnvelopedMSGProcessor";//Decrypt constant packets
        public const String DECRYPT_MS_ENVELOPE = "DecryptoMSEnvelopedMSGProcessor";//Constant deciphering the PKCS7 package

        /*********************************System handles constants**************/

        public const String ADD_DC_SERVER = "AddNewDCServerProcessor";//Add a dual-channel server constant
        public const String ADD_SERVER = "AddNewServerProcessor";//Add Server constant
        public const String GEN_P10_REQUEST = "GenerateP10RequestProcessor";//Generate a key pair constant
        public const String Get_SYS_INFO = "GetSystemInfoProcessor";//Get system information processor constants
        public const String IMPORT_JKS_CERT = "ImportJKSCertProcessor";//Import CA certificate constants
        public const String MODIFY_DC_SERVER = "ModifyDCServerProcessor";//Change the two-channel server constant
        public const String MODIFY_SERVER = "ModifyServerProcessor";//Constant change server
        public const String REMOVE_DC_SERVER = "RemoveDCServerProcessor";//Constant delete a dual-channel server
        public const String REMOVE_SERVER = "RemoveServerProcessor";//Server constant is deleted
        public const String SHUTDOWN_SYS = "ShutdownSystemProcessor";//Constant shutdown signature server
        public const String START_DEBUG = "StartDebugProcessor";//Debugging constant open
        public const String STARTUP_DC_SERVER = "StartupDCServerProcessor";//Activation constants two Server
        public const String STARTUP_SERVER = "StartupServerProcessor";//Constant start server
        public const String STOP_DC_SERVER = "StopDCServerProcessor";//Stop constant two Server
        public const String STOP_DEBUG = "StopDebugProcessor";//Constant disable debug
        public const String STOP_SERVER = "StopServerProcessor";//Constant stop server


        /*
          * Generate Java Time String
          * */
        internal static String JavaTime2String (double javaTime)
        {
            return TransUtil.JAVA_TIME.ToUniversalTime().AddMilliseconds(javaTime).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
        }

        /*
         * Datetime type converted to Java time type
         * */
        internal static double Date2JavaTime (DateTime dt)
        {
            // This returns the milliseconds elapsed between the epoch (local time) and the date.
            return  (dt - JAVA_TIME).TotalMilliseconds;
        }


        /*
         * Java time type converted to millisecond time type
         * */
        internal static double JavaTime2MSTime (String javaTime)
        {
            // JAVA_TIME.Millisecond is always 0 here because the epoch has no milliseconds, so the
            // result equals the parsed input.
            return JAVA_TIME.Millisecond + Convert.ToDouble(javaTime);
        }

        /* convert bytes to (ass)numbers */
        internal static int Bytes2int (byte[] bs, int index, int count)
        {
            // Numbers are sent as ASCII decimal text, not binary. Int32.Parse throws on spaces or
            // non-digits, and on values beyond int range.
            return Int32.Parse(System.Text.Encoding.Default.GetString(bs, index, count));
        }

        internal static int Bytes2int (byte[] bs)
        {
            return Int32.Parse(System.Text.Encoding.Default.GetString(bs));
        }
        /// <summary>
        /// The Unix epoch converted to local time, so all conversions above produce local
        /// wall-clock times. It is computed once, when the type is initialized.
        /// </summary>
        internal static DateTime JAVA_TIME = new DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).ToLocalTime();
    }
}
