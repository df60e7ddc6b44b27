/*
 * String error codes grouped by their first letter: A for encryption, decryption, signing and
 * CA-init failures; C for certificate checks; F for missing files; M for mobile-certificate
 * cancellation; and P for bad parameters. The fields are public static and not readonly, so any
 * code can reassign them at runtime.
 */
namespace NorvoBex
{
    internal class EpCAErrorCode
    {
        public static string ASSEMBLYER_FINAL_DECRYPT_EXCEPTION = "A007";
        public static string ASSEMBLYER_PIN_ERROR_EXCEPTION = "A009";
        public static string ASSEMBLYER_TBR_DECRYPT_EXCEPTION = "A006";
        public static string ASSEMBLYER_TBR_ENCRYPT_EXCEPTION = "A004";
        public static string ASSEMBLYER_TBR_SIGN_EXCEPTION = "A008";
        /// <summary>
        /// A999 is the catch-all code in the A group for failures no other code covers.
        /// </summary>
        public static string ASSEMBLYER_UNKNOWN_EXCEPTION = "A999";
        public static string ASSEMBLYER_ZBB_CAINIT_EXCEPTION = "A002";
        public static string ASSEMBLYER_ZBB_ENCRYPT_EXCEPTION = "A005";
        public static string ASSEMBLYER_ZBR_CAINIT_EXCEPTION = "A001";
        public static string ASSEMBLYER_ZBR_ENCRYPT_EXCEPTION = "A003";
        /// <summary>
        /// C003 reports a certificate whose validity period has ended.
        /// </summary>
        public static string CERTER_CERT_OVERDUE = "C003";
        public static string CERTER_INPUTUNITNAME_NOTEQ_CERTUNITNAME = "C010";
        public static string CERTER_NOT_IN_ALLOW_ISSUER = "C009";
        public static string CERTER_SAE_SUBJECT_UNEQUAL = "C005";
        public static string CERTER_TBR_SC_SN_UNEQUAL = "C004";
        public static string CERTER_ZBB_EC_X509_NULL = "C006";
        public static string CERTER_ZBR_EC_X509_NULL = "C001";
        public static string CERTER_ZBR_SC_X509_NULL = "C007";
        /// <summary>
        /// This field belongs to the C group at C002, between C001 and C003.
        /// </summary>
        public static string CRETER_ATTRIBUTE_NOT_EC = "C002";
        public static string FILEER_ORG_FILE_MISS = "F001";
        public static string FILEER_ZBB_CERT_MISS = "F003";
        public static string FILEER_ZBR_CERT_MISS = "F002";
        public static string MOBILE_CERT_CANCEL_EXCEPTION = "M001";
        public static string PARAMER_CRYPT_TYPE_7WITHOUTPIN = "P005";
        public static string PARAMER_CRYPT_TYPE_NULL = "P004";
        /// <summary>
        /// P000 is the general parameter error. P001 through P006 name specific parameter problems.
        /// </summary>
        public static string PARAMER_ERROR = "P000";
        public static string PARAMER_ERROR_VERSION = "P006";
        public static string PARAMER_IO_PATH_UNEQUAL = "P003";
        public static string PARAMER_ORG_FILE_PATH_NULL = "P001";
        public static string PARAMER_OUT_FILE_PATH_NULL = "P002";
    }
}
