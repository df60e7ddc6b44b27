/*
 * Defines the numeric codes for CA types, BelveLioTypes and TB file options, the helpers that turn
 * names and key-storage modes into those codes, and AlvorioCAException, an exception that carries
 * an int code. ConvertType and ConvertPDFType parse a name case-insensitively against EpCATypes or
 * BelveLioTypes and return the member's int value. IsNeedZBRCert and IsNeedTBRCert tell, for an
 * EpCreateTBFileSKCryptType, whether each certificate kind is called for. Some option enums fix
 * their values explicitly while others rely on declaration order, so reordering the latter changes
 * the numbers they produce.
 */
using System;
using System.Runtime.CompilerServices;

namespace NorvoBex
{
	/// <summary>
	/// 证书应用类型
	/// </summary>
	public partial class AlvorioCAType
	{
		/// <summary>
		/// 证书应用类型
		/// </summary>
		public enum EpCATypes
		{
			/// <summary>
			/// Every member has an explicit value, and the run has gaps (16, 21, 24 and 25 are
			/// missing, for example), so a value cannot be found by counting members. ConvertType
			/// returns these values; for example, "bjca" gives 17.
			/// </summary>
			ZEROCA = 0,
			LNCA = 1,
			CFCA = 2,
			JSCA = 3,
			GDCA = 4,
			HNDCA = 5,
			VALLEMEX = 6,
			GXCA = 7,
			HNCA = 8,
			NMCA = 9,
			SCCA = 10,
			SDCA = 11,
			JXCA = 12,
			SNCA = 13,
			BRAVOLIX = 14,
			TALBEZA = 15,
			BJCA = 17,
			CEGN_OCA = 18,
			ZJCA = 19,
			ZYCA = 20,
			AHCA = 22,
			HNXACA = 23,
			HEBCA = 26,
			GALNEVO = 27,
			TELSADEX = 29,
			CQYBCA = 30,
			AHHNCA = 32,
			HBESCA = 33,
			GZCA = 35,
			LANLEDOR = 36,
			DYCA = 37,
			DORSARIO = 38,
			XLHTCA = 39,
			DORVOVO = 40,
			WELRIRA = 41,
			HNYZCA = 42,
			ZGDXCA = 43,
			ELRELIA = 44,
			MELRAVEL = 45,
			SDDZCA = 46,
			CYRAVEX = 47,
			NETCA = 48,
			QHCA = 49,
			SHCA = 50,
			SDLWCA = 51,
			PELBEFEN = 53,
			FJNCA = 54,
			ZALVARIO = 55,
			BTCA = 56,
			SZCA = 57,
			GFACA = 58,
			JALVONEX = 59,
			ZJGCA = 60,
			ALVOLIX = 61,
			YNCA = 62,
			AHAQCA = 63,
			HBCA = 64,
			SDZZCA = 65,
			TELROVIK = 66,
			BRAREREN = 67,
			PELNELIN = 68,
			BRIREREN = 69,
			NMCFCA = 70,
			NETCA_JG = 71,
			GZSCCA = 72,
			JSCQCA = 73,
			GZNCA = 74,
			SELBEVEX = 75,
			BJNCA = 76,
			WNCA = 77,
			SYROLIA = 78,
			LSCA = 79,
			FSCA = 80,
			DALTANO = 81,
			RALLEVO = 82,
			SCDZCA = 83,
			RALVILIN = 84,
			MIRIDEX = 85,
			HBDYCA = 86,
			TORBENOR = 87,
			HRSZCA = 88,
			GDZQCA = 89,
			GGFWCA = 90,
			JLYCCA = 91,
			OBVENO = 92,
			XJBTCA = 93,
			NORTEDOR = 94,
			ZTJCA = 95,
			ZZCA = 96,
			ELSATOR = 97,
			SELDAVIO = 98,
			QUAVILIN = 99,
			MNCA = 100,
			SCGACA = 101,
			FENVEMEX = 102,
			YCCA = 103,
			MELRITEC = 104,
			NXXBCA = 105,
			SYRATRA = 106,
			TELVALIO = 107,
			CYRATOR = 108,
			YCNCA = 109,
			HNJTCA = 111,
			ZSHWZCA = 112,
			DORTENIA = 113,
			CQGGFWCA = 114,
			HNZMDCA = 116,
			HBHRCA = 117,
			DRATADEX = 118,
			JSSQCA = 120,
			PRIDATRO = 121,
			JXNCA = 122,
			DRALEREL = 124,
			SCMSCA = 125,
			SDZBCA = 126,
			TELTAVO = 127,
			HYCA = 128,
			VALROREN = 129,
			HNNCA = 132,
			DZYYCA = 133,
			DRAMEVEX = 134,
			HLBECA = 135,
			TELRENIA = 136,
			JLCCCA = 137,
			GALVABEX = 138,
			SNNCA = 139,
			SCLSCA = 140,
			JLAXCA = 141,
			ZGDJCA = 142,
			SDNCA = 143,
			TALDARO = 144,
			COMCA = 145,
			HNXYCA = 146,
			SCLISCA = 147,
			TALVIREX = 149,
			GARDALIX = 150,
			ZALLERIO = 151,
			EVMETRO = 152,
			GDTYCA = 153,
			ELSANEX = 154,
			WELRIRIA = 155,
			SXYCCA = 156,
			HNXZCA = 157,
			ZALLENEX = 158,
			ZJSXCA = 159,
			NMDCA = 160,
			SDZBNCA = 161,
			SOLSANIA = 162,
			GZLCA = 163,
			HNYXCA = 165,
			JLSPCFCA = 166,
			SCGANCA = 167,
			ALMEVIK = 168,
			JLSYCA = 169,
			NMHTCA = 170,
			TELMEZO = 171,
			GDNCA = 172,
			LNLYCA = 173,
			SCSNCA = 174,
			ZALDANIA = 175,
			JLBCCA = 176,
			IXLETEC = 177,
			XJNCA = 178,
			HNHCCA = 179,
			DRARODOR = 180,
			THCFCA = 181,
			TORDERO = 182,
			SYDEVEL = 183,
			TELVERIA = 184,
			DZYYSJCA = 185,
			SDTACA = 186,
			NJSLCA = 187,
			XSCA = 188,
			FJTYCA = 189,
			GDTDRCA = 190,
			OldYNCA = 191,
			BRIVETRA = 192,
			ALTCA = 193,
			SDDYCA = 194,
			JLLYCA = 196,
			WHCFCA = 197,
			HNSSCA = 198,
			HZCFCA = 199,
			MSRSCA = 200,
			SCZWYCA = 201,
			BRAMEDEX = 202,
			HNZMCA = 203,
			HNXAYQCA = 204,
			FJNDNCA = 205,
			TORBEVEL = 206,
			LANRIRIO = 207,
			ZGJNCA = 208,
			PELVARIA = 209,
			BDHCA = 210,
			ZTCA = 211,
			WELNONEX = 212,
			PELVOVEX = 213,
			TXCA = 214,
			XJJYCA = 215,
			HNXAOCA = 216,
			XYZCCA = 217,
			SXNCA = 218,
			HLJDQCA = 219,
			JSGXCA = 221,
			SELVINIA = 222,
			GSNHTCA = 223,
			GZZJCA = 224,
			XJHLHTCA = 225,
			SDJNCA = 226,
			GDMZNCA = 227,
			SDYTCA = 228,
			SCESACA = 229,
			BRAVOTIA = 230,
			HNZMXACA = 231,
			HLJHRBCA = 232,
			TELVITRA = 233,
			DZYYSZCA = 234,
			HLJSCA = 235,
			CYSANO = 236,
			DRANEZA = 237,
			ZMKGCA = 238,
			FENMETRO = 239,
			XSBZBDCA = 240,
			CFCAEXCA = 241,
			CYTEVEX = 242,
			HCDLCA = 243,
			/// <summary>
			/// NewNETCA (245) and NETCA (48), like OldYNCA (191) and YNCA (62), are separate names,
			/// so a parse of "netca" matches only NETCA.
			/// </summary>
			NewNETCA = 245,
			MILARA = 246,
			SZZCCA = 247,
			ALSANEX = 248,
			HNZJTCA = 249,
			WACA = 250,
			XSBZBEXCA = 251,
			ZGHYCA = 252,
			NORRODOR = 253,
			HNHTCA = 254,
			GDHYNCA = 255,
			EPHTCA = 256,
			QHHTCA = 257,
			HNTYCA = 258,
			CYNOLIX = 259,
			CALRALIA = 260,
			LORVEBEX = 261,
			CCHTCA = 262,
			HLJSHTCA = 263,
			NJYYCA = 264,
			HNHCNCA = 265,
			EVRENOR = 266,
			QUAREREXCA = 267,
			SYLERO = 268,
			GXHTCA = 269,
			QUANORA = 270,
			HNZZGCHCA = 271,
			SCXCA = 272,
			VALRONO = 273,
			LYTMPCA = 274,
			XJBTEPHTCA = 275,
			GZTYCA = 276,
			XJHMCA = 277,
			NETNCA = 278,
			DRALAVEX = 279,
			SDYJCA = 280,
			CJEPHTCA = 281,
			ALNEDOR = 284,
			SDTZMPCA = 285,
			CCYQCA = 286,
			HNHTGCHCA = 287,
			HNZZAKCA = 288,
			YZTCA = 289,
			SYBEVEX = 291,
			GDSTCA = 292,
			JSGXNCA = 293,
			BRATAVIK = 296,
			FSNCA = 297,
			TALVIRO = 298,
			QHEPHTCA = 299,
			SXHTCA = 300,
			NETNGDCA = 301,
			XJKSCA = 302,
			DZYYZZCA = 304,
			XJYGCGCA = 305,
			SHDZYYZZCA = 306,
			TXDLLQCA = 308,
			SHCAMPCA = 310,
			FJGGFWPTCA = 311,
			XJKLMYCA = 312,
			JXMPCA = 313,
			ZJHXCA = 314,
			SDLCLXCA = 317,
			TCSZCA = 318,
			FJKTGGCA = 319,
			AZCCA = 320,
			HBYYZZCA = 321,
			JLAXNCA = 322,
			MTJTCA = 323,
			TELRALIO = 324,
			LNGGZYCA = 325,
			SCSDCA = 326,
			HBFZTZZCA = 327,
			YWZCA = 329,
			/// <summary>
			/// The main run ends at 329; iWebNetCA sits apart at 999 and the three CATest members
			/// at 1000 to 1002.
			/// </summary>
			iWebNetCA = 999,
			CATest0 = 1000,
			CATest1 = 1001,
			CATest2 = 1002
		}

		/// <summary>
		///证书缓存生命周期
		/// </summary>
		public enum CachePinLevel
		{
			/// <summary>
			/// 不缓存
			/// </summary>
			不缓存 = 0,
			/// <summary>
			/// 进程缓存
			/// </summary>
			进程缓存 = 1,
			/// <summary>
			/// 进程缓存-不支持指定位置盖章
			/// </summary>
			进程缓存不支持指定位置盖章 = 2,
			/// <summary>
			/// 全局缓存
			/// </summary>
			全局缓存 = 9
		}

		/// <summary>
		///证书类型
		/// </summary>
		public enum X509Struct
		{
			/// <summary>
			///版本号
			/// </summary>
			VERSION = 0,
			/// <summary>
			///证书序列号
			/// </summary>
			SERIALNUMBER = 1,
			/// <summary>
			///签名证书
			/// </summary>
			SIGNATURE = 2,
			/// <summary>
			///使用者
			/// </summary>
			SUBJECT = 3,
			/// <summary>
			///颁发者
			/// </summary>
			ISSUER = 4,
			/// <summary>
			///有效期 to
			/// </summary>
			NOTAFTER = 5,
			/// <summary>
			///有效期 from
			/// </summary>
			NOTBEFORE = 6
		}

        /// <summary>
        /// 证书匹配类型
        /// </summary>
        public enum EpCertType
        {
            /// <summary>
            /// 单证书
            /// </summary>
            CASingleCert = 11,
            /// <summary>
            /// 双证书
            /// </summary>
            CADoubleCert = 12,
            /// <summary>
            /// 移动端单证书
            /// </summary>
            MPSingleCert = 21,
            /// <summary>
            /// 移动端双证书
            /// </summary>
            MPDoubleCert = 22
        }

        /// <summary>
        /// DXF and SXF carry fixed values 11 and 21, so unlike the implicit-ordinal enums below,
        /// adding a member does not renumber them. Casting any other int gives an unnamed value.
        /// </summary>
        public enum EpCreateTBFileType
        {
            DXF = 11,
			SXF = 21,
        }

        /// <summary>
        /// 使用的对称密钥加密算法
        /// </summary>
        public enum EpCreateTBFileAlgorithm
        {
            /// <summary>
            /// Values are implicit ordinals, NONE = 0 through ZZFileEncryp = 5. Inserting a member
            /// shifts every later value.
            /// </summary>
            NONE, TripDes, AES, SM4, NETTripDes, ZZFileEncryp
        }

        /// <summary>
        /// 投标人身份类型
        /// </summary>
        public enum EpCreateTBFileBidderType
        {
            /// <summary>
            /// Implicit ordinals: SINGLE = 0 and MULTI = 1.
            /// </summary>
            SINGLE, MULTI
        }

        /// <summary>
        /// 投标文件时的HASH算法
        /// </summary>
        public enum EpCreateTBFileHashMode
        {
            /// <summary>
            /// Ordinals SHA1 = 0 through SHA256 = 4. Inserting or reordering changes them.
            /// </summary>
            SHA1, MD5, BCSM3, SM3, SHA256
        }
 
        /// <summary>
        /// 投标文件时对称密钥的加密算法
        /// </summary>
        public enum EpCreateTBFileEnvelopeAlgorithm
        {
            /// <summary>
            /// NONE through SM4 take 0 to 3, the same numbers as the first four
            /// EpCreateTBFileAlgorithm members, so an int cast between the two enums keeps these
            /// names. NETTripDes (4) and ZZFileEncryp (5) have no counterpart here.
            /// </summary>
            NONE, TripDes, AES, SM4
        }
 
        /// <summary>
        /// 投标文件非对称密钥的加密算法
        /// </summary>
        public enum EpCreateTBFileAsymmetric
        {
            /// <summary>
            /// RSA = 0 and SM2 = 1 by position.
            /// </summary>
            RSA, SM2
        }
 
        /// <summary>
        /// 投标时对称密钥存放方式
        /// </summary>
        public enum EpCreateTBFileSKCryptType
        {
            /// <summary>
            /// Implicit ordinals 0 to 8. IsNeedZBRCert and IsNeedTBRCert list members by name, so a
            /// new member needs no certificate until it is added there.
            /// </summary>
            NONE,
            TB,
            ZB_TB,
            TB_ZB,
            ZB,
            ZBAndZX_TB,
            ZBAndZX,
            /// <summary>
            /// TB_PIN (7) and TBAndPin (8) appear in neither certificate helper, so both helpers
            /// return false for them, as they do for NONE.
            /// </summary>
            TB_PIN,
            TBAndPin
        }

        /// <summary>
        /// Which machine key CreateTBFile11 binds a bid file to (its "MachineKeyType" parameter):
        /// CABase.GetCurrentMachineKey, GetCurrentMachineKeyExt or GetCurrentMachineKeyAll.
        /// </summary>
        public enum EpCreateTBFileMachineKeyType
        {
            /// <summary>
            /// Ordinals 0, 1 and 2 follow declaration order.
            /// </summary>
            CurrentMachineKey, CurrentMachineKeyExt, CurrentMachineKeyAll
        }

        public enum EpCreateZBFileType
        {
            ZBFile = 21, DYFile = 31, BDFile = 41
        }
        /// <summary>
        /// 制作标书上传信封的类型。
        /// </summary>
        public enum EpCreateTBFileOrgFileType
        {
            /// <summary>
            /// LogoFile = 0 and OrgFile = 1 by position.
            /// </summary>
            LogoFile, OrgFile
        }
        /// <summary>
        /// Returns true for ZB_TB, TB_ZB, ZB, ZBAndZX_TB and ZBAndZX, and false for every other
        /// member. Equals compares the boxed enum by type and value, so a value cast from an int
        /// matches by number; for example, (EpCreateTBFileSKCryptType)4 is ZB and gives true.
        /// </summary>
        public static bool IsNeedZBRCert(EpCreateTBFileSKCryptType cryType)
        {
            if (cryType.Equals(EpCreateTBFileSKCryptType.TB_ZB) || cryType.Equals(EpCreateTBFileSKCryptType.ZB) || cryType.Equals(EpCreateTBFileSKCryptType.ZBAndZX_TB) || cryType.Equals(EpCreateTBFileSKCryptType.ZB_TB) || cryType.Equals(EpCreateTBFileSKCryptType.ZBAndZX))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shares four members with IsNeedZBRCert (ZB_TB, TB_ZB, ZBAndZX_TB and ZBAndZX) and takes
        /// TB where that helper takes ZB. So TB gives true here and false there, ZB does the
        /// reverse, and the four shared modes return true from both.
        /// </summary>
        public static bool IsNeedTBRCert(EpCreateTBFileSKCryptType cryType)
        {
            if (cryType.Equals(EpCreateTBFileSKCryptType.TB_ZB) || cryType.Equals(EpCreateTBFileSKCryptType.TB) || cryType.Equals(EpCreateTBFileSKCryptType.ZBAndZX_TB) || cryType.Equals(EpCreateTBFileSKCryptType.ZB_TB)|| cryType.Equals(EpCreateTBFileSKCryptType.ZBAndZX))
            {
                return true;
            }
            return false;
        }
		/// <summary>
		/// 获取CA类型
		/// </summary>
		/// <param name="type">类型名称</param>
		/// <returns></returns>
		public static int ConvertType(string type)
		{
			// Enum.Parse with ignoreCase set to true matches any casing of a member name; for
			// example, "BjCa" gives 17. A numeric string is also accepted and returned as is, even
			// with no matching member, so "16" gives 16. An unknown name or empty text throws
			// ArgumentException, and null throws ArgumentNullException.
			return (int)Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCATypes), type, true);
		}

		public static int ConvertPDFType(string type)
		{
			// The same rules apply against BelveLioTypes, and the full name including any numeric
			// suffix must be given, so "adobe_1" gives 1 while "Adobe" throws.
			return (int)Enum.Parse(typeof(NorvoBex.AlvorioCAType.BelveLioTypes), type, true);
		}

		public enum BelveLioTypes
		{
			/// <summary>
			/// Most names end in their own value, as in Adobe_1 = 1, but ZSHDJ, SDAZTN, SDTZWY,
			/// HBZMQZ and BZT carry no suffix. In every case ConvertPDFType returns the assigned
			/// value, not the suffix or the position.
			/// </summary>
			Adobe_1 = 1,
			JG_2 = 2,
			OldXS_3 = 3,
			DJ_4 = 4,
			TG_5 = 5,
			KT_6 = 6,
			XS_9 = 9,
			BC_11 = 11,
			AZT_13 = 13,
			JM_14 = 14,
			TX_15 = 15,
			SZ_16 = 16,
			JGN_17 = 17,
			JG_YN_18 = 18,
			DJ_ZSH_19 = 19,
			DJ_RJS_20 = 20,
			GZHLHT_21 = 21,
			JR_24 = 24,
			DFZX_25 = 25,
			JG_NJCQ_26 = 26,
			AZT_WF_27 = 27,
			AH_XS_28 = 28,
			TG_ZJS_29 = 29,
			TG_ZJ_30 = 30,
			DJSM2_31 = 31,
			ZY_32 = 32,
			JG_ZALBEVAN_33 = 33,
			FJND_35 = 35,
			TZWY_36 = 36,
			JG_FJ_37 = 37,
			JS_XS_38 = 38,
			XJY_39 = 39,
			LN_XS_40 = 40,
			JG_LY_41 = 41,
			DJ_HLBR_42 = 42,
			DJ_SXB_43 = 43,
			DJ_SXYC_44 = 44,
			JG_NX_45 = 45,
			TZWY_SD_47 = 47,
			JGJD_48 = 48,
			FJTYQZ_49 = 49,
			JGZGDX_50 = 50,
			GZTDR_51 = 51,
			ZSHDJ = 52,
			SDAZTN = 53,
			SDTZWY = 54,
			HBZMQZ = 55,
			JGXY_57 = 57,
			BJCA_58 = 58,
			GDMZN_59 = 59,
			JGV9_60 = 60,
			JG_WLMQ_61 = 61,
			JG_LYYQ_62 = 62,
			AZT_SELLELIX_64 = 64,
			HX_65 = 65,
			ZTJ_DJ_66 = 66,
			HB_DJBZT_67 = 67,
			QH_XSJG_68 = 68,
			HN_DJ_69 = 69,
			SH_H5_70 = 70,
			NJYY_71 = 71,
			HCQZ_72 = 72,
			XSBZT_73 = 73,
			WZT_74 = 74,
			JG_V10_75 = 75,
			GZTY_TZWY_76 = 76,
			NETMX_77 = 77,
			WZTH5_78 = 78,
			YCCN_80 = 80,
			YST_82 = 82,
			DJBX_83 = 83,
			NJGX_86 = 86,
			SXHR_87 = 87,
			/// <summary>
			/// Declared after SXHR_87 but valued 84, since declaration order has no effect on
			/// explicit values.
			/// </summary>
			SDTZGG_84 = 84,
			SZCA_FJ_89 = 89,
			FJSZ_90 = 90,
			SXHT_91 = 91,
			XJDJ_92 = 92,
			ZSHYYD_93 = 93,
			XSH5_98 = 98,
			KTSL_100 = 100,
			FJDSJ_101 = 101,
			JGBX_102 = 102,
			ZJHXZLB_103 = 103,
			JGH5_104 = 104,
			KTGG_105 = 105,
			DZYYZZ_106 = 106,
			H5QZ_200 = 200,
			GXH5_201 = 201,
			CSH5QZ_202 = 202,
			H5HQ_203 = 203,
			IWEBNETH5_204 = 204,

            /// <summary>
            /// BZT is declared last yet valued 99, between XSH5_98 and KTSL_100.
            /// </summary>
            BZT = 99
		}
	}
	/// <summary>
	/// 一般异常
	/// </summary>
	/// <summary>The kind of fault a driver raises an AlvorioCAException for, where it names one.</summary>
	public enum ErrorType
	{
		/// <summary>
		/// ParameterError is ordinal 0, so the ErrorType constructor gives ErrorCode 0, the same
		/// code RenewalKey passes when it throws. The two cannot be told apart by ErrorCode.
		/// </summary>
		ParameterError
	}

	/// <summary>
	/// Carries an int ErrorCode next to the usual message and inner exception. The two shorter
	/// constructors both forward to the three-argument one with a null inner exception.
	/// </summary>
	public class AlvorioCAException : Exception
	{

		/// <summary>
		/// 错误代码值
		/// </summary>
		public enum ErrorCodeValue
		{
			/// <summary>
			/// 需要弹窗
			/// </summary>
			需要弹窗 = 1,
		}

		/// <summary>
		/// Backing store for ErrorCode, set by every constructor through the property.
		/// </summary>
		private int errorCode;
		/// <summary>
		/// 错误代码值
		/// </summary>
		public int ErrorCode
		{
			// The setter is public, so a handler can change the code after the exception is built.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return errorCode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				errorCode = value;
			}
		}

		/// <summary>
		/// 构造异常
		/// </summary>
		/// <param name="strErrorCode">错误编码</param>
		/// <param name="message">消息</param>
		/// <param name="innerException">内部异常</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AlvorioCAException(int strErrorCode, string message, Exception innerException)
			: base(message, innerException)
		{
			// Assigned after the base constructor has stored the message and inner exception, and
			// the value goes through the public setter.
			ErrorCode = strErrorCode;
		}

		public AlvorioCAException(int strErrorCode, string message)
			: this(strErrorCode, message, null)
		{
		}

		public AlvorioCAException(ErrorType errorType, string message)
			: this((int)errorType, message, null)
		{
		}

	}
}
