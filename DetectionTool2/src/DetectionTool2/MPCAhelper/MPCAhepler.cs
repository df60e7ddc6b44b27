/*
 * Defines the Newtonsoft.Json data types for a request and a response that carry QR info with
 * signature and decryption entries, plus a result-message type. TBFileCAContext.getInstance builds
 * a request from a parameter dictionary. It computes one Unix-seconds timestamp, which the head
 * and the QR info share, and it creates a token from the name and pwd entries. The server URL and
 * the credentials are marked JsonIgnore, so serializing the context emits only head and body.
 * RefreshToken replaces the token in place using the stored credentials. QrInfo.Validate reports
 * the first incomplete entry as an RtnMsg, and IsGood on an RtnMsg is true only for code "0".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using DetectionTool2;
namespace DetectionTool2.MPCAhelper
{
	public class SignBean
	{
		public string oid;

		public string org;

		public string signed;

		public string desc;

		public SignBean()
		{
		}
	}

	public class DecryBean
	{
		public string oid;

		public string org;

		public string encryed;

		public string desc;

		public string result;

		public DecryBean()
		{
		}
	}

	public class HeadBean
	{
		public string platformcode;

		public long timestamp;

		public string token;

		public HeadBean()
		{
		}
	}

	public class CertObject
	{
		public string devicenum;

		public string dognum;

		public string signcert;

		public string decryptcert;

		public CertObject()
		{
		}
	}

	public class QrInfo
	{
		public string qrcodetype;

		public string platformcode;

		[JsonIgnore]
		public string des;

		public CertObject certobject;

		public List<SignBean> signatureobjects;

		public List<DecryBean> decryptobjects;

		public Dictionary<string, string> ext;

		public long timestamp;

		/// <summary>
		/// Returns null when every entry is complete, which includes the case where both lists are
		/// empty. Otherwise it returns a message for the first incomplete item, checking signatures
		/// before decryption entries. That message's code is "", so its IsGood is false.
		/// </summary>
		public RtnMsg Validate()
		{
			foreach (SignBean signatureObject in this.signatureobjects)
			{
				if (string.IsNullOrEmpty(signatureObject.signed))
				{
					return new RtnMsg("", "签名信息缺失，请检查数据源！");
				}
			}
			foreach (DecryBean decryptObject in this.decryptobjects)
			{
				// A decryption entry is incomplete if either its encrypted text or its result is
				// null or empty.
				if (string.IsNullOrEmpty(decryptObject.encryed) || string.IsNullOrEmpty(decryptObject.result))
				{
					return new RtnMsg("", "解密数据缺失，请检查数据源！");
				}
			}
			return null;
		}

		/// <summary>
		/// The lists and ext start out empty, so a newly built instance can be iterated by Validate
		/// or filled without null checks.
		/// </summary>
		public QrInfo()
		{
			this.signatureobjects = new List<SignBean>();
			this.decryptobjects = new List<DecryBean>();
			this.ext = new Dictionary<string, string>();
		}
	}

	public class BodyBean
	{
		public QrInfo qrinfo;

		public BodyBean()
		{
		}
	}

	public class TBFileCAContext
	{
		[JsonIgnore]
		public string mp_serverurl;

		public HeadBean head;

		public BodyBean body;

		[JsonIgnore]
		internal string AppId;

		[JsonIgnore]
		internal string AppSecret;

		/// <summary>
		/// The keys mp_serverurl, bizplatformcode, name, pwd and qrcodetype must all be present,
		/// because the dictionary indexer throws KeyNotFoundException for a missing key.
		/// </summary>
		public static TBFileCAContext getInstance(Dictionary<string, string> dicParam)
		{
			TBFileCAContext tBFileCAContext = new TBFileCAContext();
			tBFileCAContext.mp_serverurl = dicParam["mp_serverurl"];
            long unixTime;
            string platformCode;
            string token;
            DateTime now = DateTime.Now;
            now = now.ToUniversalTime();
            // 621355968000000000 is the tick count of 1970-01-01, and one tick is 100 ns, so the
            // result is whole Unix seconds. For example, a time one day after the epoch is
            // 864000000000 ticks past it, which gives 86400.
            unixTime = (now.Ticks - 621355968000000000L) / 10000000L;
            platformCode = dicParam["bizplatformcode"];
            tBFileCAContext.AppId = dicParam["name"];
            tBFileCAContext.AppSecret = dicParam["pwd"];
            // The token is built from the name entry, the UTF-8 bytes of the pwd entry and the
            // argument 120.
            token = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(new AlvorioServiceSecurity.Util.Mac(tBFileCAContext.AppId, Encoding.UTF8.GetBytes(tBFileCAContext.AppSecret)), 120L);
			tBFileCAContext.head = new HeadBean
			{
				platformcode = platformCode,
				timestamp = unixTime,
				token = token
			};
			// qrinfo gets the same timestamp and platform code as the head.
			tBFileCAContext.body = new BodyBean
			{
                qrinfo = new QrInfo
				{
					qrcodetype = dicParam["qrcodetype"],
                    timestamp = unixTime,
                    platformcode = platformCode
                }
			};
			return tBFileCAContext;
		}

		/// <summary>
		/// Needs a context created by getInstance, because AppId, AppSecret and head must already
		/// be set. Only the token changes; both timestamps keep their original values.
		/// </summary>
		public void RefreshToken()
		{
			AlvorioServiceSecurity.Util.Mac commMac = new AlvorioServiceSecurity.Util.Mac(this.AppId, Encoding.UTF8.GetBytes(this.AppSecret));
			this.head.token = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(commMac, 120L);
		}
	}

	public class StatusBean
	{
		public string code;

		public string text;

		public long timestamp;

		public string oid;

		public StatusBean()
		{
		}
	}

	public class CustomBean
	{
		public string qrcodeid;

		public string qrstatus;

		public QrInfo qrinfo;

		public CustomBean()
		{
		}
	}

	public class TBFileCAQRResponse
	{
		public StatusBean status;

		public CustomBean custom;
	}

	public class TBFileCAQuery
	{
		public HeadBean head;

		public CustomBean body;

		/// <summary>
		/// Does not use the current instance; it returns a new one with head and body set to null.
		/// </summary>
		public TBFileCAQuery getInstance()
		{
			return new TBFileCAQuery();
		}
	}

	public class RtnMsg
	{
		public string RtnCode;

		public string RtnContent;

		public RtnMsg(string code, string content)
		{
			this.RtnCode = "";
			this.RtnContent = "";
			this.RtnCode = code;
			this.RtnContent = content;
		}

		public bool IsGood
		{
			get
			{
				// This is an exact string comparison, so "00" and "" are not treated as good.
				return this.RtnCode.Equals("0");
			}
		}

		public static RtnMsg Good
		{
			get
			{
				// Each access returns a new instance.
				return new RtnMsg("0", "");
			}
		}

		public static RtnMsg Error(string code, string content)
		{
			return new RtnMsg(code, content);
		}

		public Dictionary<string, string> Dic
		{
			get
			{
				// A new dictionary is built on every call, so changing it does not affect the
				// message.
				return new Dictionary<string, string>
				{
					{
						"RtnCode",
						this.RtnCode
					},
					{
						"RtnContent",
						this.RtnContent
					}
				};
			}
		}

		public override string ToString()
		{
			return string.Format("RtnCode:{0},RtnContent:{1}", this.RtnCode, this.RtnContent);
		}
	}
}
