/*
 * Holds one shared set of values on a single instance reached through Instance: string fields, a
 * flag, a name-to-Type dictionary, a Progress list and a GetBindedDogUserArea value. The static
 * constructor builds that instance once, before any static member is first used. The instance
 * constructor starts TypeList and OpenTBPrgInfos as empty collections, and every other field keeps
 * its default value until a caller sets it. The properties read and write their fields directly,
 * with no checks or locking, so any code holding the instance sees whatever was written last.
 * GetConnectionString is the only computed member: it builds its result from DBSourceFilePath.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Alvorio.QB.ZLGLEntity;
using Alvorio.ZTB.Common;

namespace Alvorio.QB.ZLGLCommon
{
	public class GlobalCache
	{
		/// <summary>
		/// Assigned only in the static constructor and readonly after that, so Instance returns the
		/// same object for the whole life of the process.
		/// </summary>
		private static readonly GlobalCache _instance;

		private string _userName;

		private string _userGuid;

		private string _userType;

		private string _danWeiName;

		private string _serialNo;

		private string _dogSerialNo;

		private string _dogEndDate;

		private string _macInfo;

		/// <summary>
		/// Stays false until some caller sets ReadVipSuccess, so a read before that cannot tell
		/// "failed" from "never tried".
		/// </summary>
		private bool _readVipSuccess;

		private string _callZJFilePath;

		private string _loginID;

		private string _password;

		private string _ip;

		private string _ipAreaName;

		private string _osVersion;

		private string _softwareVersion;

		private string _mac;

		private string _headPicUrl;

		private string _areaCode;

		private string _appStartupPath;

		private string _biaoDuanGuid;

		private string _rootDirPath;

		private string _dbSourceFilePath;

		/// <summary>
		/// Kept as text exactly as it was assigned; nothing in this class parses it or compares it
		/// with the local clock.
		/// </summary>
		private string _severTime;

		/// <summary>
		/// Created empty by the constructor, so callers can add entries without a null check unless
		/// something assigns null through TypeList.
		/// </summary>
		private Dictionary<string, System.Type> _typeList;

		/// <summary>
		/// Also created empty by the constructor. The getter returns this same list object, so
		/// changes a caller makes to it are seen by every other user of the cache.
		/// </summary>
		private List<Progress> _openTBPrgInfos;

		private GetBindedDogUserArea _bindedDogInfo;

		/// <summary>
		/// Gives every caller the one object built by the static constructor. The public
		/// constructor can still create separate instances, and those do not share state with this
		/// one.
		/// </summary>
		public static GlobalCache Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _instance;
			}
		}

		public string UserName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _userName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_userName = value;
			}
		}

		public string UserGuid
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _userGuid;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_userGuid = value;
			}
		}

		public string UserType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _userType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_userType = value;
			}
		}

		public string DanWeiName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _danWeiName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_danWeiName = value;
			}
		}

		public string SerialNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _serialNo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_serialNo = value;
			}
		}

		public string DogSerialNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _dogSerialNo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_dogSerialNo = value;
			}
		}

		public string DogEndDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _dogEndDate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_dogEndDate = value;
			}
		}

		public string MacInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _macInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_macInfo = value;
			}
		}

		public bool ReadVipSuccess
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _readVipSuccess;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_readVipSuccess = value;
			}
		}

		public string CallZJFilePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _callZJFilePath;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_callZJFilePath = value;
			}
		}

		public string LoginID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _loginID;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_loginID = value;
			}
		}

		public string Password
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _password;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_password = value;
			}
		}

		public string IP
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ip;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_ip = value;
			}
		}

		public string IPAreaName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ipAreaName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_ipAreaName = value;
			}
		}

		public string OSVersion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _osVersion;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_osVersion = value;
			}
		}

		public string SoftwareVersion
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _softwareVersion;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_softwareVersion = value;
			}
		}

		public string Mac
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _mac;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_mac = value;
			}
		}

		public string HeadPicUrl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _headPicUrl;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_headPicUrl = value;
			}
		}

		public string AreaCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _areaCode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_areaCode = value;
			}
		}

		public string AppStartupPath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _appStartupPath;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_appStartupPath = value;
			}
		}

		public string BiaoDuanGuid
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _biaoDuanGuid;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_biaoDuanGuid = value;
			}
		}

		public string RootDirPath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _rootDirPath;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_rootDirPath = value;
			}
		}

		public string DBSourceFilePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _dbSourceFilePath;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_dbSourceFilePath = value;
			}
		}

		public string SeverTime
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _severTime;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_severTime = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetConnectionString()
		{
			// Places DBSourceFilePath between two fixed fragments. If the path is still null, C#
			// string concatenation treats it as empty, so the result is just the two fragments
			// joined and no exception is thrown here.
			return EncryptedStrings.Get(1858) + DBSourceFilePath + EncryptedStrings.Get(1886);
		}

		public Dictionary<string, System.Type> TypeList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _typeList;
			}
			// Replaces the whole dictionary rather than merging into it, and accepts null. After a
			// null is assigned, callers that add entries through the getter will fail.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_typeList = value;
			}
		}

		public List<Progress> OpenTBPrgInfos
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _openTBPrgInfos;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_openTBPrgInfos = value;
			}
		}

		public GetBindedDogUserArea BindedDogInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _bindedDogInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_bindedDogInfo = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GlobalCache()
		{
			// Both collections are created here and not in the field declarations, so every
			// instance, the shared one included, starts with its own empty dictionary and list.
			_typeList = new Dictionary<string, System.Type>();
			_openTBPrgInfos = new List<Progress>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static GlobalCache()
		{
			_instance = new GlobalCache();
		}
	}
}
