namespace ConfigStrings
{
	/// <summary>
	/// The error codes that the bid-file creators return in RtnMsg. StringResources.cs loads the
	/// codes from the hidden string table into LookupString01..; which of those each name stands
	/// for is not known, so each code here is its own name: callers can still tell the errors apart.
	/// </summary>
	internal partial class StringResources
	{
		public static readonly string BidderNameMismatch = "BidderNameMismatch";

		public static readonly string CaInitFailed = "CaInitFailed";

		public static readonly string CaReinitWarning = "CaReinitWarning";

		public static readonly string CertEncryptFailed = "CertEncryptFailed";

		public static readonly string CertFileMissing = "CertFileMissing";

		public static readonly string CertLoadFailed = "CertLoadFailed";

		public static readonly string CreateFailed = "CreateFailed";

		public static readonly string DecryptHashMismatch = "DecryptHashMismatch";

		public static readonly string DecryptVerifyFailed = "DecryptVerifyFailed";

		public static readonly string EncryptFailed = "EncryptFailed";

		public static readonly string InvalidParameter = "InvalidParameter";

		public static readonly string ListedCertEncryptFailed = "ListedCertEncryptFailed";

		public static readonly string ListedCertLoadFailed = "ListedCertLoadFailed";

		public static readonly string ListedFileMissing = "ListedFileMissing";

		public static readonly string PinMissing = "PinMissing";

		public static readonly string SerialNumberMismatch = "SerialNumberMismatch";

		public static readonly string SignFailed = "SignFailed";

		public static readonly string SubjectMismatch = "SubjectMismatch";

		public static readonly string UnitNameMismatch = "UnitNameMismatch";

		public static readonly string UnknownSkCryptType = "UnknownSkCryptType";
	}
}
