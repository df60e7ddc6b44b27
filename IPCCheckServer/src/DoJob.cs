/*
 * Runs named environment checks and repairs in this process and reports each result to a remoting
 * queue object hosted by a server process. The constructor sets up logging and gets the
 * ChannelQueue proxy that every public method then writes to. Check sequences call CheckAndPackMsg
 * for each action: it gets a ChkMsg from CheckEngine, maps its boolean to "0" or "1", records the
 * message in ckMap and queues it. Repairs go through RepairAndPackMsg in the same way, using
 * AutoRepair. Each run ends by queuing an "End" message, and the boolean sequences then scan ckMap
 * to choose their return value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

using NorvoBex;

using IPCCheckServer.Bizlogic;
using IPCCheckServer.CheckBizlogic;
using IPCCheckServer.Certificates;

using log4net;

using MessageObject;
using MessageObject.Bizlogic;

namespace IPCCheckServer
{
	public class DoJob
	{
		/// <summary>
		/// Results recorded by action name, which the check sequences read after sending "End".
		/// Entries are added with Dictionary.Add and are never removed, so an action name can be
		/// recorded only once per instance. A second record under the same name, from a repeated
		/// run or a repeated action, throws ArgumentException.
		/// </summary>
		public Dictionary<string, IpcMsg> ckMap;

		public ILog logger
		{
			get;
			set;
		}

		/// <summary>
		/// Remoting proxy to the server's queue. Every result, list and end marker leaves this
		/// process through its SendQueueMsg.
		/// </summary>
		public ChannelQueue obj
		{
			get;
			set;
		}

		public DoJob()
		{
			this.ckMap = new Dictionary<string, IpcMsg>();
		    // Logging is configured before the named logger is fetched, so the logger picks up the
		    // configured level and tool name.
		    Bizlogic.LogConfig.InitLog4netCfg(DetectionContext.Instance.LogLevel, DetectionContext.Instance.TOOL_NAME + "---检测进程");
			this.logger = LogManager.GetLogger("IPCCheckServerLogger");
			this.obj = DoJob.ConnectServer();
		}

		public static ChannelQueue ConnectServer()
		{
			// Registers an IPC client channel under its default name. Registering a second channel
			// with the same name in one application domain throws, so only the first construction
			// in a process gets past this line.
			ChannelServices.RegisterChannel(new IpcClientChannel(), false);
			// Activator.GetObject only builds a proxy for the URL made from PRODUCT_NAME_EN. No
			// server is contacted until the first SendQueueMsg, so a missing server shows up there
			// rather than here.
			return (ChannelQueue)Activator.GetObject(typeof(ChannelQueue), "ipc://" + DetectionContext.Instance.PRODUCT_NAME_EN + "Server/ipcServer");
		}

		/// <summary>
		/// Logs only the PIN's length, not its value. Any failure from the check or the queue is
		/// logged and swallowed, so the caller never sees an exception.
		/// </summary>
		public void CheckUserPin(string pin)
		{
		    logger.Info("进入检测UserPin方法" + pin.Length.ToString());
			Dictionary<string, string> pinParams = new Dictionary<string, string>();
			try
			{
				pinParams.Add("CheckUserPin", pin);
				this.CheckUserPinMsg(pinParams);
			}
			catch (Exception e)
			{
				this.logger.Error("CheckUserPin-->异常", e);
			}
		}

		/// <summary>
		/// Queues the two certificate strings under "GetCAInfo", keyed by the CertType names
		/// MobileCert and WGCert. On any exception it queues rtnResut "1" with the exception text
		/// and no extends, so the receiver always gets exactly one GetCAInfo reply.
		/// </summary>
		public void GetCertInfo()
		{
			string mobilecert = "";
			string wgcert = "";
			try
			{
			    // When MobileCertEnc is non-empty, both values come from the context, sign for
			    // MobileCert and enc for WGCert, and the CA library is not touched.
			    if (DetectionContext.Instance.MobileCertEnc != "")
			    {
			        mobilecert = DetectionContext.Instance.MobileCertSign;
			        wgcert = DetectionContext.Instance.MobileCertEnc;
			    }
			    else
			    {
			        // Otherwise the CA library is initialised with CAType parsed as an int, the
			        // two certificates are read and the library is closed again. A non-numeric
			        // CAType throws FormatException, which takes the error path.
			        AlvoRioCA.CAInit(int.Parse(DetectionContext.Instance.CAType));
			        AlvoRioCA.EpCertInit(0, "", "");
			        mobilecert = AlvoRioCA.GetCertConext();
			        wgcert = AlvoRioCA.GetCertEncrypt();
			        AlvoRioCA.EpCAClose();
			    }
				
				IpcMsg caInfoMsg = new IpcMsg
				{
					msgHead = "GetCAInfo",
					msgType = "GetCAInfo",
					rtnResut = "0",
					rtnExtends = new Dictionary<string, string>
					{
						{
							CertType.MobileCert.ToString(), 
							mobilecert
						}, 
						{
							CertType.WGCert.ToString(), 
							wgcert
						}
					}
				};
				this.obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("GetCAInfo", caInfoMsg));
			}
			catch (Exception ex)
			{
				this.logger.Error(MethodInfo.GetCurrentMethod().DeclaringType.ToString(), ex);
				IpcMsg errorMsg = new IpcMsg
				{
					msgHead = "GetCAInfo",
					msgType = "GetCAInfo",
					rtnResut = "1",
					rtnExtends = null,
					rtnMsg = ex.Message
				};
				this.obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("GetCAInfo", errorMsg));
			}
		}

		private string GetCertVersion()
		{
		    return "v2.0";
		}

		/// <summary>
		/// Runs the full check sequence and returns true only if no ckMap entry reports IsTrue().
		/// The PIN, device, certificate and signing block runs only when checktype is "1" and a PIN
		/// is given. The environment, firewall, network, OS and extension checks always run.
		/// extParams is passed as state only to the extension checks.
		/// </summary>
		public bool DoCheckAction_Normal(string m_pin = "", string checktype = "", string extParams = "")
		{
		    var Bizlogic = CheckEngine.Instance();
			Dictionary<string, string> pinParams = new Dictionary<string, string>();
			this.logger.Info("开始调用Bizlogic项目中的两个类的检测方法。。。。");
			
		    if (checktype == "1" && m_pin != "")
			{
				pinParams.Add("CheckUserPin", m_pin);
				// CheckPOSControl is skipped when SpecialControls equals that exact string. All
				// other PIN-path checks still run.
				if (DetectionContext.Instance.SpecialControls != "POS程序")
				{
					this.CheckAndPackMsg("CheckPOSControl", null, pinParams, true);
				}
				this.logger.Info("---开始设备检测--");
				this.logger.Debug("进入设备检测CheckDevices(logger)");
				this.CheckAndPackMsg("CheckDevices", null, null, true);
				this.logger.Debug("进入软加密锁检测CheckSoftDevice(logger)");
				this.CheckAndPackMsg("CheckSoftDevice", null, null, true);
				this.logger.Debug("CheckCertDriver");
				this.CheckAndPackMsg("CheckCertDriver", null, null, true);
				this.logger.Debug("进入证书检测CheckCertificates(logger)");
				this.CheckAndPackMsg("CheckCertificates", null, null, true);
				this.logger.Debug("进入证书存储位置检测CheckCertStore(logger)");
				this.CheckAndPackMsg("CheckCertStore", null, null, true);
			    this.logger.Debug("进入数字证书已被浏览器保存检测CheckBrowserExist(logger)");
			    this.CheckAndPackMsg("CheckBrowserExist", null, null, true);
			    this.logger.Debug("进入证书有效期检测CheckCertValidity(logger)");
			    this.CheckAndPackMsg("CheckCertValidity", null, null, true);
				this.logger.Info("---开始签名检测--");
			    // When HasSign is "1", both CheckSign and CheckSignInterface are skipped entirely,
			    // and neither appears in ckMap or the queue.
			    if (!DetectionContext.Instance.HasSign.Equals("1"))
			    {
				this.logger.Debug("进入CheckSign(logger, dic)");
				ChkMsg chkMsg = this.CheckAndPackMsg("CheckSign", null, pinParams, true);
				this.logger.Debug("CheckSign(logger, dic)结束");
				// CheckSignInterface runs for real when CheckSign passed with rtnMsg other than
				// "1", or when rtnMsg contains "https". For example, a pass with rtnMsg "1" and no
				// "https" falls through to the pre-filled pass below.
				if (chkMsg.rtnResut && !chkMsg.rtnMsg.Equals("1"))
				{
					this.CheckAndPackMsg("CheckSignInterface", null, pinParams, true);
				}
				else if (chkMsg.rtnMsg.Contains("https"))
				{
					this.CheckAndPackMsg("CheckSignInterface", null, pinParams, true);
				}
				else
				{
					this.logger.Info("验签直接通过");
					// A ready-made passing ChkMsg makes CheckAndPackMsg skip the engine and queue
					// CheckSignInterface as "0" with an empty message.
					this.CheckAndPackMsg("CheckSignInterface", new ChkMsg
					{
						rtnResut = true,
						rtnMsg = ""
					}, null, true);
			    }
			    }
				this.logger.Debug("进入CheckDevices_Simple(logger)");
				this.CheckAndPackMsg("CheckDevices_Simple", null, null, true);
			}
			// A repair failure is only logged, so the environment checks below still run.
			try
			{
			    PreRepair();
			}
			catch
			{
				this.logger.Error("修环境错误");
			}
			this.logger.Info(DateTime.Now.ToString() + "---开始环境检测--");
			this.logger.Debug("进入客户端环境检测CheckEnvironment(logger)");
			this.CheckAndPackMsg("CheckEnvironment", null, null, true);
			this.logger.Debug("进入客户端语言检测CheckLanguage(logger)");
			this.CheckAndPackMsg("CheckLanguage", null, null, true);
			this.logger.Debug("进入evn文件检测CheckEvnFile(logger)");
			this.CheckAndPackMsg("CheckEvnFile", null, null, true);
			this.logger.Info("---结束环境检测--");
			this.CheckAndPackMsg("CheckSecurityInfo", null, null, true);
			this.logger.Info("---开始防火墙检测--");
			this.logger.Debug("进入防火墙检测CheckFirewallInfo(logger)");
			this.CheckAndPackMsg("CheckFirewallInfo", null, null, true);
			this.logger.Debug("进入防火墙安装检查CheckFirewall(logger)");
			this.CheckAndPackMsg("CheckFirewall", null, null, true);
			this.logger.Debug("进入防火墙可用性检查CheckFirewallValidity(logger)");
			this.CheckAndPackMsg("CheckFirewallValidity", null, null, true);
			this.logger.Debug("进入https网站连通性检测CheckHttpsUrl(logger)");
			this.CheckAndPackMsg("CheckHttpsUrl", null, null, true);
			this.logger.Debug("进入网站、软件连通性检测CheckNetworkUrl(logger)");
			this.CheckAndPackMsg("CheckNetworkUrl", null, null, true);
			this.logger.Debug("进入RepairIE(logger)");
			this.CheckAndPackMsg("RepairIE", null, null, true);
			this.logger.Debug("进入杀毒软件清除s123环境CheckProtectSoftware(logger)");
			this.CheckAndPackMsg("CheckProtectSoftware", null, null, true);
			this.logger.Debug("进入RepairBrowser(logger)");
			this.CheckAndPackMsg("RepairBrowser", null, null, true);
			this.logger.Debug("进入防火墙清除s123环境CheckFirewallInfo2(logger)");
			this.CheckAndPackMsg("CheckFirewallInfo2", null, null, true);
			this.logger.Debug("进入防火墙安装检查CheckFirewall2(logger)");
			this.CheckAndPackMsg("CheckFirewall2", null, null, true);
			this.logger.Debug("进入防病毒刷新CheckAntivirus(logger)");
			this.CheckAndPackMsg("CheckAntivirus", null, null, true);
			// This is the only call here that passes isCACheck false to the IsCheckDes_CN gate.
			this.CheckAndPackMsg("CheckLowerIntegritySoftDog", null, null, false);
			this.logger.Info("---结束防火墙检测--");
			this.logger.Info("---开始保护信息检测--");
			this.logger.Info("进入保护信息检测CheckSecurityInfo2(logger)");
			this.CheckAndPackMsg("CheckSecurityInfo2", null, null, true);
			this.logger.Info("---开始操作系统检测--");
			this.CheckAndPackMsg("CheckOSInfo", null, null, true);
			// Runs every class name returned by CheckEngine as its own action, with the extParams
			// string as state. Each name must differ from the built-in action names, or ckMap.Add
			// throws.
			foreach (string className in CheckEngine.GetGetExtendCheckClassName())
			{
				this.CheckAndPackMsg(className, null, extParams, true);
			}
			// Closes the CA library after the checks when HasControl is not "1" and the PIN path
			// was requested.
			if (!DetectionContext.Instance.HasControl.Equals("1") && checktype == "1")
			{
				AlvoRioCA.EpCAClose();

			}
			Thread.Sleep(500);
			DoJob.SendEndKeys(this.obj);
			this.logger.Info("检测完成！");
			// The scan happens after "End" has been queued, so the return value does not affect
			// what the receiver was sent.
			foreach (KeyValuePair<string, IpcMsg> item in ckMap)
			{
				if (item.Value.IsTrue())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Static so it can be used with any queue proxy. It queues the "End" marker with msgHead
		/// "DoCheckAction" and rtnResut "0" to close a check or repair run.
		/// </summary>
		public static void SendEndKeys(ChannelQueue obj)
		{
			obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("End", new IpcMsg
			{
				msgHead = "DoCheckAction",
				msgType = "End",
				rtnResut = "0",
				rtnMsg = ""
			}));
		}

		/// <summary>
		/// Has the same shape as the End marker but uses key and type "ExceptionEnd", and writes to
		/// the queue passed in rather than this.obj.
		/// </summary>
		public void SendExceptionKeys(ChannelQueue obj)
		{
			obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("ExceptionEnd", new IpcMsg
			{
				msgHead = "DoCheckAction",
				msgType = "ExceptionEnd",
				rtnResut = "0",
				rtnMsg = ""
			}));
		}

		/// <summary>
		/// Reports the device number under "GetDeviceNum". Exceptions from the CA lookup are logged
		/// with the stack trace and queued as rtnResut "1" with the exception message.
		/// </summary>
		public void CheckExistCA()
		{
			string deviceNum = "";
			try
			{
				// Polls every 500 ms until GetDeviceNum returns a non-null, non-empty string, so
				// the call blocks while no device number is available.
				for (;;)
				{
					deviceNum = this.GetDeviceNum();
					if (deviceNum != null && deviceNum != "")
					{
						break;
					}
					Thread.Sleep(500);
				}
				string projcetNum = this.GetProjcetNum();
				if (!projcetNum.Equals("0") && projcetNum.Equals("1"))
				{
					this.obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("GetDeviceNum", new IpcMsg
					{
						msgHead = "CheckCertificates_SZData",
						msgType = "GetDeviceNum",
						rtnResut = "1",
						rtnMsg = "无法找到工程号，将可能无法正确检测数字证书状态"
					}));
				}
				// Queues success with the device number itself as rtnMsg.
				this.obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("GetDeviceNum", new IpcMsg
				{
					msgHead = "CheckCertificates_SZData",
					msgType = "GetDeviceNum",
					rtnResut = "0",
					rtnMsg = deviceNum
				}));
			}
			catch (Exception ex)
			{
				this.logger.Error("GetDeviceNum" + ex.Message + ex.StackTrace);
				this.obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("GetDeviceNum", new IpcMsg
				{
					msgHead = "CheckCertificates_SZData",
					msgType = "GetDeviceNum",
					rtnResut = "1",
					rtnMsg = ex.Message
				}));
			}
		}

		private string GetProjcetNum()
		{
			return "0";
		}

		/// <summary>
		/// Chooses the CA implementation by CAType. A Controls["中文名称"] value containing "YKABI",
		/// compared in upper case, selects the licence-key variant. A missing Controls key throws
		/// KeyNotFoundException, which CheckExistCA reports as failure.
		/// </summary>
		private string GetDeviceNum()
		{
			CABase caInstance = AlvoRioCA.GetCAInstance(Convert.ToInt32(DetectionContext.Instance.CAType));
			if (DetectionContext.Instance.Controls["中文名称"].ToUpper().Contains("YKABI"))
			{
				return caInstance.GetDeviceNumWithLic(DetectionContext.Instance.LicenseKey.ToString());
			}
			return caInstance.GetDeviceNum();
		}

		private string CopyPDFFile(string dicPath, string fileName)
		{
			string sourcePath = Path.Combine(dicPath, fileName);
			FileInfo fileInfo = new FileInfo(sourcePath);
			if (!Directory.Exists(fileInfo.DirectoryName))
			{
				Directory.CreateDirectory(fileInfo.DirectoryName);
			}
			FileOpi.CreateDir(fileInfo.DirectoryName + "\\", false);
			string copyPath = fileInfo.DirectoryName + "\\" + Guid.NewGuid().ToString() + ".pdf";
			File.Copy(sourcePath, copyPath);
			return copyPath;
		}

		/// <summary>
		/// Asks the CA implementation selected by CAType to repair and logs the result. The caller
		/// catches any exception it raises.
		/// </summary>
		private void PreRepair()
		{
		    NorvoBex.CABase eca = AlvoRioCA.GetCAInstance(Convert.ToInt32(DetectionContext.Instance.CAType));
		   var repair = eca.Repair4D2(1);
			this.logger.Info("修复Repair结果" + repair.ToString());
		}

		/// <summary>
		/// Works like CheckAndPackMsg but calls AutoRepair and has no gate. The repair result is
		/// recorded and queued under the action name, with msgHead "DoCheckAction".
		/// </summary>
		private ChkMsg RepairAndPackMsg(string ActionName, object state = null)
		{
			ChkMsg chkMsg = CheckEngine.Instance().AutoRepair(this.logger, ActionName, state);
			KeyValuePair<string, IpcMsg> queueMsg = new KeyValuePair<string, IpcMsg>(ActionName, new IpcMsg
			{
				msgHead = "DoCheckAction",
				msgType = ActionName,
				rtnResut = (chkMsg.rtnResut ? "0" : "1"),
				rtnMsg = chkMsg.rtnMsg,
				rtnExtends = chkMsg.rtnExtends
			});
			this.ckMap.Add(queueMsg.Key, queueMsg.Value);
			this.obj.SendQueueMsg(queueMsg);
			return chkMsg;
		}

		/// <summary>
		/// Runs CheckPOSControl with the given state and queues the result with msgHead
		/// "CheckPOSControl" and no extends. It records under the same ckMap key as the sequences'
		/// CheckPOSControl step.
		/// </summary>
		private ChkMsg CheckUserPinMsg(object state)
		{
			ChkMsg chkMsg = CheckEngine.Instance().AutoCheck(this.logger, "CheckPOSControl", state);
			KeyValuePair<string, IpcMsg> queueMsg = new KeyValuePair<string, IpcMsg>("CheckPOSControl", new IpcMsg
			{
				msgHead = "CheckPOSControl",
				msgType = "CheckPOSControl",
				rtnResut = (chkMsg.rtnResut ? "0" : "1"),
				rtnMsg = chkMsg.rtnMsg
			});
			this.ckMap.Add(queueMsg.Key, queueMsg.Value);
			this.obj.SendQueueMsg(queueMsg);
			return chkMsg;
		}

		/// <summary>
		/// Central step of every check sequence. If the IsCheckDes_CN gate rejects the action,
		/// nothing is recorded or queued and the passed chkMsg, null when none was given, is
		/// returned. Otherwise a caller-supplied chkMsg is used as is; only a null one is filled by
		/// AutoCheck.
		/// </summary>
		private ChkMsg CheckAndPackMsg(string ActionName, ChkMsg chkMsg = null, object state = null, bool isCACheck = true)
		{
			if (!DetectionContext.IsCheckDes_CN(isCACheck, ActionName))
			{
				return chkMsg;
			}
			if (chkMsg == null)
			{
				chkMsg = CheckEngine.Instance().AutoCheck(this.logger, ActionName, state);
			}
			// rtnResut is inverted into a code: true becomes "0" and false becomes "1". For
			// example, a failed CheckFirewall is queued as ("CheckFirewall", rtnResut "1", its
			// message and extends).
			KeyValuePair<string, IpcMsg> queueMsg = new KeyValuePair<string, IpcMsg>(ActionName, new IpcMsg
			{
				msgHead = "DoCheckAction",
				msgType = ActionName,
				rtnResut = (chkMsg.rtnResut ? "0" : "1"),
				rtnMsg = chkMsg.rtnMsg,
				rtnExtends = chkMsg.rtnExtends
			});
			// Records before sending, so the entry exists even if SendQueueMsg then throws.
			this.ckMap.Add(queueMsg.Key, queueMsg.Value);
			this.obj.SendQueueMsg(queueMsg);
			return chkMsg;
		}

		/// <summary>
		/// Runs repairs for three actions and then sends "End". Running it twice on one instance
		/// throws at the first repeated ckMap key.
		/// </summary>
		public void DoEnvironmentRepair()
		{
			this.logger.Debug("进入浏览器参数修复RepairIE(logger)");
			this.RepairAndPackMsg("CheckFirewall", null);
			this.RepairAndPackMsg("CheckHttpsUrl", null);
			this.RepairAndPackMsg("CheckNetworkUrl", null);
			DoJob.SendEndKeys(this.obj);
			this.logger.Debug("RepairIE(logger)结束");
		}

		public void GetCheckList()
		{
			DataTable checkList = CheckEngine.GetCheckList();
			// Sorts by the order number (column xh) so the receiver gets the checks in run order.
			checkList.DefaultView.Sort = "xh asc";
			checkList = checkList.DefaultView.ToTable();
			// The sorted table is wrapped in a DataSet and converted to XML, and the XML text
			// travels as rtnMsg.
			string rtnMsg = FileOpi.ConvertDataSetToXML(new DataSet
			{
				Tables = 
				{
					checkList
				}
			});
			this.obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("GetCheckList", new IpcMsg
			{
				msgHead = "GetCheckList",
				msgType = "GetCheckList",
				rtnResut = "0",
				rtnMsg = rtnMsg
			}));
		}

		/// <summary>
		/// Repairs one named item and closes the run with "End". checkitem becomes the ckMap key,
		/// so each name can be repaired once per instance.
		/// </summary>
		public void DoEnvironmentRepair_Single(string checkitem)
		{
			this.logger.Debug("进入修复(logger)");
			this.RepairAndPackMsg(checkitem, null);
			DoJob.SendEndKeys(this.obj);
			this.logger.Debug("修复(logger)结束");
		}

		public void CheckExistMCA()
		{
			try
			{
				// CheckALVELIOInit must return 1 for the serial lookup to run; any other value is
				// reported as failure "1" with an empty message.
				if (CheckCertificates.CheckALVELIOInit() == 1)
				{
					string rtnMsg = "";
					string mobileCertSign = DetectionContext.Instance.MobileCertSign;
					string certText = "";
					// A missing certificate file is still reported as success, with an empty
					// serial number.
					if (File.Exists(mobileCertSign))
					{
						StreamReader certReader = new StreamReader(mobileCertSign, Encoding.UTF8);
						certText = certReader.ReadToEnd();
						certReader.Close();
						// The file is read as UTF-8 text and re-encoded with Encoding.Default
						// before parsing. SerialNumber gives the certificate's serial as a
						// hexadecimal string.
						X509Certificate2 certificate = new X509Certificate2(Encoding.Default.GetBytes(certText));
						rtnMsg = certificate.SerialNumber;
					}
					this.obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("GetMCertSN", new IpcMsg
					{
						msgHead = "GetMCertSN",
						msgType = "GetMCertSN",
						rtnResut = "0",
						rtnMsg = rtnMsg
					}));
				}
				else
				{
					this.obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("GetMCertSN", new IpcMsg
					{
						msgHead = "GetMCertSN",
						msgType = "GetMCertSN",
						rtnResut = "1",
						rtnMsg = ""
					}));
				}
			}
			catch (Exception ex)
			{
				this.logger.Error("GetMCertSN" + ex.Message + ex.StackTrace);
				this.obj.SendQueueMsg(new KeyValuePair<string, IpcMsg>("GetMCertSN", new IpcMsg
				{
					msgHead = "GetMCertSN",
					msgType = "GetDeviceNum",
					rtnResut = "1",
					rtnMsg = ex.Message
				}));
			}
		}

		/// <summary>
		/// Sequence for the ALVELIO mode: environment, firewall and network checks only, with no PIN,
		/// device or signing steps. It sends "End" without the pause used in the normal run.
		/// </summary>
		public bool DoCheckAction_ALVELIO()
		{
		    var Bizlogic = CheckEngine.Instance();
			this.CheckAndPackMsg("CheckAntivirusSoftware", null, null, true);
			this.CheckAndPackMsg("CheckSharedFolder", null, null, true);
			this.CheckAndPackMsg("CheckCleanFile", null, null, true);
			this.CheckAndPackMsg("CheckWindowsFile", null, null, true);
			this.logger.Debug("进入防火墙检测CheckFirewallInfo(logger)");
			this.CheckAndPackMsg("CheckFirewallInfo", null, null, true);
			this.logger.Debug("进入防火墙安装检查CheckFirewall(logger)");
			this.CheckAndPackMsg("CheckFirewall", null, null, true);
			this.logger.Debug("进入防火墙可用性检查CheckFirewallValidity(logger)");
			this.CheckAndPackMsg("CheckFirewallValidity", null, null, true);
			this.logger.Debug("进入https网站连通性检测CheckHttpsUrl(logger)");
			this.CheckAndPackMsg("CheckHttpsUrl", null, null, true);
			this.logger.Debug("进入网站、软件连通性检测CheckNetworkUrl(logger)");
			this.CheckAndPackMsg("CheckNetworkUrl", null, null, true);
			this.logger.Debug("进入杀毒软件清除s123环境CheckProtectSoftware(logger)");
			this.CheckAndPackMsg("CheckProtectSoftware", null, null, true);
			this.logger.Debug("进入防火墙清除s123环境CheckFirewallInfo2(logger)");
			this.CheckAndPackMsg("CheckFirewallInfo2", null, null, true);
			this.logger.Debug("进入RepairBrowser(logger)");
			this.CheckAndPackMsg("RepairBrowser", null, null, true);
			this.logger.Debug("进入防火墙安装检查CheckFirewall2(logger)");
			this.CheckAndPackMsg("CheckFirewall2", null, null, true);
			this.logger.Debug("进入防病毒刷新CheckAntivirus(logger)");
			this.CheckAndPackMsg("CheckAntivirus", null, null, true);
			DoJob.SendEndKeys(this.obj);
			this.logger.Info("检测完成！");
			foreach (KeyValuePair<string, IpcMsg> item in ckMap)
			{
				if (item.Value.IsTrue())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Follows the normal sequence's PIN block, but CheckPOSControl always runs. It skips
		/// PreRepair, the extension checks, the CA close and the pause before "End", and adds four
		/// OpBid-specific checks after CheckSecurityInfo. The return rule on ckMap is the same.
		/// </summary>
		public bool DoCheckAction_OpBid(string m_pin = "", string checktype = "")
		{
		    var Bizlogic = CheckEngine.Instance();
			Dictionary<string, string> pinParams = new Dictionary<string, string>();
			this.logger.Info("开始调用Bizlogic项目中的两个类的检测方法。。。。");
			if (checktype == "1" && m_pin != "")
			{
				pinParams.Add("CheckUserPin", m_pin);
				this.CheckAndPackMsg("CheckPOSControl", null, pinParams, true);
				this.logger.Info("---开始设备检测--");
				this.logger.Debug("进入设备检测CheckDevices(logger)");
				this.CheckAndPackMsg("CheckDevices", null, null, true);
				this.logger.Debug("进入软加密锁检测CheckSoftDevice(logger)");
				this.CheckAndPackMsg("CheckSoftDevice", null, null, true);
				this.logger.Debug("CheckCertDriver");
				this.CheckAndPackMsg("CheckCertDriver", null, null, true);
				this.logger.Debug("进入证书检测CheckCertificates(logger)");
				this.CheckAndPackMsg("CheckCertificates", null, null, true);
				this.logger.Debug("进入证书存储位置检测CheckCertStore(logger)");
				this.CheckAndPackMsg("CheckCertStore", null, null, true);
			  this.logger.Debug("进入数字证书已被浏览器保存检测CheckBrowserExist(logger)");
			        this.CheckAndPackMsg("CheckBrowserExist", null, null, true);
			  this.logger.Debug("进入证书有效期检测CheckCertValidity(logger)");
			        this.CheckAndPackMsg("CheckCertValidity", null, null, true);
				this.logger.Info("---开始签名检测--");
				if (!DetectionContext.Instance.HasSign.Equals("1"))
				{
				this.logger.Debug("进入CheckSign(logger, dic)");
				// If the gate skips CheckSign, chkMsg is null here, so the checks on it below
				// depend on CheckSign passing the gate.
				ChkMsg chkMsg = this.CheckAndPackMsg("CheckSign", null, pinParams, true);
				this.logger.Debug("CheckSign(logger, dic)结束");
				if (chkMsg.rtnResut && !chkMsg.rtnMsg.Equals("1"))
				{
					this.CheckAndPackMsg("CheckSignInterface", null, pinParams, true);
				}
				else if (chkMsg.rtnMsg.Contains("https"))
				{
					this.CheckAndPackMsg("CheckSignInterface", null, pinParams, true);
				}
				else
				{
					this.logger.Info("验签直接通过");
					this.CheckAndPackMsg("CheckSignInterface", new ChkMsg
					{
						rtnResut = true,
						rtnMsg = ""
					}, null, true);
				}
				}
				this.logger.Debug("进入CheckDevices_Simple(logger)");
				this.CheckAndPackMsg("CheckDevices_Simple", null, null, true);
			}
			this.logger.Debug("进入客户端环境检测CheckEnvironment(logger)");
			this.CheckAndPackMsg("CheckEnvironment", null, null, true);
			this.logger.Debug("进入客户端语言检测CheckLanguage(logger)");
			this.CheckAndPackMsg("CheckLanguage", null, null, true);
			this.logger.Debug("进入evn文件检测CheckEvnFile(logger)");
			this.CheckAndPackMsg("CheckEvnFile", null, null, true);
			this.logger.Info("---结束环境检测--");
			this.CheckAndPackMsg("CheckSecurityInfo", null, null, true);
			this.CheckAndPackMsg("CheckOpBidEnvironment", null, null, true);
			this.CheckAndPackMsg("CheckOpBidSoftware", null, null, true);
			this.CheckAndPackMsg("CheckOpBidPlugin", null, null, true);
			this.CheckAndPackMsg("CheckOpBidFile", null, null, true);
			this.logger.Debug("进入防火墙检测CheckFirewallInfo(logger)");
			this.CheckAndPackMsg("CheckFirewallInfo", null, null, true);
			this.logger.Debug("进入防火墙安装检查CheckFirewall(logger)");
			this.CheckAndPackMsg("CheckFirewall", null, null, true);
			this.logger.Debug("进入防火墙可用性检查CheckFirewallValidity(logger)");
			this.CheckAndPackMsg("CheckFirewallValidity", null, null, true);
			this.logger.Debug("进入https网站连通性检测CheckHttpsUrl(logger)");
			this.CheckAndPackMsg("CheckHttpsUrl", null, null, true);
			this.logger.Debug("进入网站、软件连通性检测CheckNetworkUrl(logger)");
			this.CheckAndPackMsg("CheckNetworkUrl", null, null, true);
			this.logger.Debug("进入杀毒软件清除s123环境CheckProtectSoftware(logger)");
			this.CheckAndPackMsg("CheckProtectSoftware", null, null, true);
			this.logger.Debug("进入防火墙清除s123环境CheckFirewallInfo2(logger)");
			this.CheckAndPackMsg("CheckFirewallInfo2", null, null, true);
			this.logger.Debug("进入防火墙安装检查CheckFirewall2(logger)");
			this.CheckAndPackMsg("CheckFirewall2", null, null, true);
			this.logger.Debug("进入防病毒刷新CheckAntivirus(logger)");
			this.CheckAndPackMsg("CheckAntivirus", null, null, true);
			// CheckOSInfo runs last, after the antivirus step, which is later than in the normal
			// sequence.
			this.CheckAndPackMsg("CheckOSInfo", null, null, true);
			DoJob.SendEndKeys(this.obj);
			this.logger.Info("检测完成！");
			foreach (KeyValuePair<string, IpcMsg> item in ckMap)
			{
				if (item.Value.IsTrue())
				{
					return false;
				}
			}
			return true;
		}
	}
}
