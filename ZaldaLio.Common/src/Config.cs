/*
 * Holds process-wide settings as static fields: database connection parts, the login user, the
 * server address, a debug flag, the application path and key and password strings. The static
 * constructor runs before any member is first used, so every string starts empty rather than null.
 * Error reads IsDebug to decide how much detail to log, and reads AppPath to place its log folder.
 * Any value one caller assigns is seen by all other callers, with no locking or validation.
 */
namespace ZaldaLio.Common {
	using System.Windows.Forms;

	public class Config
	{
		private static string _cs;

		private static string _dn;

		private static string _dp;

		private static string _dpn;

		private static string _dsn;

		private static string _dt;

		private static string _dui;

		/// <summary>
		/// 是否Debug状态
		/// </summary>
		private static bool _isd;

		private static string _loginUserCode;

		private static string _su;

		public static string AppPath;

		/// <summary>
		/// DES密钥
		/// </summary>
		public static string DESKeyCode;

		/// <summary>
		/// ZIP密码，默认为空
		/// </summary>
		public static string ZipPassword;

		public static string ConnectionString
		{
			get => _cs;
			set => _cs=value;
		}

		/// <summary>
		/// 数据库名
		/// </summary>
		public static string DbName
		{
			get => _dn;
			set => _dn=value;
		}

		public static string DbPassword
		{
			get => _dp;
			set => _dp=value;
		}

		public static string DbProviderName
		{
			get => _dpn;
			set => _dpn=value;
		}

		/// <summary>
		/// 服务器名称或IP
		/// </summary>
		public static string DbServerName
		{
			get => _dsn;
			set => _dsn=value;
		}

		/// <summary>
		/// 数据库类型
		/// </summary>
		public static string DbType
		{
			get => _dt;
			set => _dt=value;
		}

		public static string DbUserId
		{
			get => _dui;
			set => _dui=value;
		}

		public static bool IsDebug
		{
			get => _isd;
			set => _isd=value;
		}

		/// <summary>
		/// 登录用户编号
		/// </summary>
		public static string LoginUserCode
		{
			get => _loginUserCode;
			set => _loginUserCode=value;
		}

		/// <summary>
		/// 服务器地址。
		/// </summary>
		public static string ServerUrl
		{
			get => _su;
			set => _su=value;
		}

		static Config()
		{
			_cs="";
			_dn="";
			_dp="";
			_dpn="";
			_dsn="";
			_dt="";
			_dui="";
			_loginUserCode="";
			_su="";
			// AppPath is captured once here, and Error builds its log folder path from it.
			AppPath=Application.StartupPath;
			DESKeyCode="12345678";
			ZipPassword="";
		}

		public enum SelectDbType
		{
			Oracle,
			MsSql,
			Access,
			MySql,
			SQLite,
			DB2,
			FoxPro,
			SqlServerCe
		}

		public enum SelectTableType
		{
			表,
			视图,
			过程,
			函数,
			触发器
		}
	}
}
