/*
 * Implements a certificate-authority plugin on the CommonCA base by passing work to two ActiveX
 * controls hosted on hidden forms: a signing control for certificate queries, detached signing and
 * verification, and a security-tool control that wraps and unwraps session keys. CAInit must run
 * first, since it creates both forms and stores their controls in the fields every other method
 * uses. Most queries select the client or encryption certificate again with SetCert and read one
 * field of it by index with GetCertInfo. On a failed selection or a logged exception they return
 * an empty string. GetDecryptSK keeps the serial number and PIN of its last successful decryption,
 * so repeat calls with the same certificate skip the PIN dialog.
 */
using System;
using System.Text;
using XSSignatureframework;
using DigitalSignUi;
using SecurityToolUi;
using AxJITDSIGNLib;
using AxJITSECURITYTOOLLib;
using CaContracts;
using PinDialogs;
using System.Web;

namespace CertificateAuthorityPlugin
{
	/// <summary>
	/// CA产品实现类
	/// </summary>
	internal class JitCertificateAuthority : NorvoBex.CommonCA
	{
		/// <summary>
		/// Form that hosts the signing control, kept so the control stays hosted after CAInit.
		/// </summary>
		private DigitalSignForm signForm;
		/// <summary>
		/// Null before CAInit and after CAClose; a method that reaches it inside its try block then
		/// logs the exception and returns its failure value.
		/// </summary>
		private AxJITDSign signControl;
		private SecurityToolForm securityToolForm;
		private AxJITSecurityTool
			securityTool;
		/// <summary>
		/// Serial number of the certificate used in the last successful GetDecryptSK; an empty
		/// string means nothing is cached yet.
		/// </summary>
		private string lastCertSN;
		/// <summary>
		/// PIN that went with lastCertSN; it is written only together with that field.
		/// </summary>
		private string lastPassword;
		private string[] progIds;

		public  override int CAType()
		{
			return 11;
		}
		public override string[] GetProgID()
		{
			return progIds;
		}
		public override int CAInit(int caType)
		{
			try
			{
				signForm = new DigitalSignForm();
				signControl = signForm.SignControl;
				securityToolForm = new SecurityToolForm();
				securityTool = securityToolForm.SecurityTool;
				signControl.SetCertChooseType(1);
				// SetCert reports success with 0, but this method uses the opposite convention: 1
				// when the client certificate can be selected, 0 when it cannot or when any step
				// throws.
				if (signControl.SetCert(base.CA_ClientCert, "", "", "", "", "") == 0)
				{
					return 1;
				}
				else
				{
                    return 0;
				}
			}
			catch (Exception e)
			{
				ShowLog("控件初始化出错：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
				return 0;
			}
		}
		public override void CAClose()
		{
            signControl = null;
		}

		// 证书初始化：参数为证书类别,证书客户端证书序列号(用于模式证书)
		// 根据参数返回初始化是否成功
		public override int CertInit(int nCertType, string strKeyPass, string certSN)
		{
			try
			{
				// Ignores all three parameters and always reports success.
				return 1;
			}
			catch (Exception e)
			{
				ShowLog("证书初始化失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
				return 0;
			}
		}
		// 获取证书序列号
		public override string GetCertSN()
		{
			try
			{
				if (signControl.SetCert(base.CA_ClientCert, "", "", "", "", "") == 0)
				{
					// Selects the certificate again before each read, so the value comes from the
					// current client certificate and not from any earlier selection.
					return signControl.GetCertInfo(base.CA_ClientCert, 2, "");
				}
				else
				{
					return "";
				}
			}
			catch (Exception e)
			{
				ShowLog("获取证书序列号失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
				return "";
			}
		}

		// 获取证书的主题(序列号、名称、时间戳)
		public override string GetCertUnitName()
		{
			try
			{
				if (signControl.SetCert(base.CA_ClientCert, "", "", "", "", "") == 0)
				{
					string certInfo = signControl.GetCertInfo(base.CA_ClientCert, 0, "");
					// Skips the '#' and the two characters after it: for "ab#xyName", IndexOf
					// gives 2, so the text starts at index 5 and the result is "Name". With no
					// '#', IndexOf gives -1 and the first two characters are dropped. A string
					// shorter than two characters throws, and the catch block returns "".
					return certInfo.Substring(certInfo.IndexOf("#") + 3);
				}
				else
				{
					return "";
				}
			}
			catch (Exception e)
			{
				ShowLog("获取证书主题失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
				return "";
			}
		}
		// 获取证书的有效期
		public override string GetCertValidDate()
		{
			try
			{
				if (signControl.SetCert(base.CA_ClientCert, "", "", "", "", "") == 0)
				{
					return signControl.GetCertInfo(base.CA_ClientCert, 6, "");
				}
				else
				{
					return "";
				}
			}
			catch (Exception e)
			{
				ShowLog("获取证书有效期失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
				return "";
			}
		}
		// 获取证书DN:参数为签名数据
		public override string GetCertDN(string strSignature)
		{
			try
			{
                // The signature argument is not used; this method always returns an empty string.
                return "";
			}
			catch (Exception e)
			{
				ShowLog("获取证书DN失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
				return "";
			}
		}
		// 获取证书的认证中心
		public override string GetCertConext()
		{
			try
			{
				if (signControl.SetCert(base.CA_ClientCert, "", "", "", "", "") == 0)
				{
					return signControl.GetCertInfo(base.CA_ClientCert, 8, "");
				}
				else
				{
					return "";
				}
			}
			catch (Exception e)
			{
				ShowLog("获取证书认证中心失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
				return "";
			}
		}

		// 签名数据
		public override string SignData(string signptext, short nLen)
		{
			try
			{
				if (signControl.SetCert(base.CA_ClientCert, "", "", "", "", "") == /*证书有效*/0)
				{
					// The signature is detached, so the caller must keep signptext to verify it
					// later with DataVerify.
					return signControl.DetachSign("", signptext);
				}
				else
				{
					return "";
				}
			}
			catch (Exception e)
			{
				ShowLog("签名数据失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace + "\n\r签名原文：" + signptext);
				return "";
			}
		}
		// 验证签名正确性,参数：签名原文，验证证书链，签名值，签名原文长度，签名值的长度，标志（1 表示返回证书），证书的base64编码（返回值）
		public override string DataVerify(string sOriginalData, string sCertChain, string sSign, short lOriginalDataLen, string sHash, short lSignLen, short lFlags)
		{
			try
			{
				// Only the signature and the original text are used; the chain, hash, lengths and
				// flags are ignored. The result is the string "true" or "false", and an exception
				// also gives "false".
				if (signControl.VerifyDetachedSign(sSign, sOriginalData) == 0)
				{
					return "true";
				}
				else
				{
					return "false";
				}
			}
			catch (Exception e)
			{
				ShowLog("验证签名正确性出错：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace + "\n\r签名原文：" + sOriginalData + "\n\r证书链：" + sCertChain + "\n\r签名值" + sSign);
				return "false";
			}
		}
		public override string GetCertEncrypt()
		{
			try
			{
				if (signControl.SetCert(base.CA_EncryptCert, "", "", "", "", "") == 0)
				{
					// Reads field 8, the same index GetCertConext reads, but from the encryption
					// certificate.
					return signControl.GetCertInfo(base.CA_EncryptCert, 8, "");
				}
				else
				{
					return "";
				}
			}
			catch (Exception e)
			{
				ShowLog("获取加密证书失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
				return "";
			}
		}
		// 加密会话密钥
		public override string GetEncryptSK(string base64Str, string encCert)
		{
			// Called outside any try block, so an exception here reaches the caller instead of
			// being logged.
			securityTool.initcontrol();
			// If encCert names an existing file, that file's certificate is used; otherwise the
			// argument is ignored and the stored encryption certificate is selected.
			if (System.IO.File.Exists(encCert))   //如果文件存在
			{
				ShowLog("传入加密证书路径");
				// Removing the PEM header and footer leaves the base64 body. The file read is also
				// outside the try block.
				string certText = System.IO.File.ReadAllText(encCert).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
				try
				{
					if (securityTool.encEnvelop(certText, base64Str) == 0)
					{
						// The wrapped result is held by the control, so getconten must come after
						// a successful encEnvelop.
						return securityTool.getconten();
					}
					else
					{
						return "";
					}
				}
				catch (Exception e)
				{
					ShowLog("加密会话密钥失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
					return "";
				}
			}
			else
			{
				ShowLog("传入签名证书");
				try
				{
					if (signControl.SetCert(base.CA_EncryptCert, "", "", "", "", "") == 0)
					{
						if (securityTool.encEnvelop(signControl.GetCertInfo(base.CA_EncryptCert, 8, ""), base64Str) == 0)
						{
							return securityTool.getconten();
						}
						else
						{
							return "";
						}
					}
				}
				catch (Exception e)
				{
					ShowLog("加密会话密钥失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
					return "";
				}
				// Reached when the encryption certificate cannot be selected.
				return "";
			}
		}
		// 解密会话密钥
		public override string GetDecryptSK(string base64Str)
		{
			string password = "";   //口令
			try
			{
				securityTool.initcontrol();
				// Gives up before any PIN prompt if the encryption certificate cannot be selected.
				if (signControl.SetCert(base.CA_EncryptCert, "", "", "", "", "") != 0)
				{
					return "";
				}
				string strSN = signControl.GetCertInfo(base.CA_ClientCert, 2, "");   //获取证书序列号
				// With no cached serial, or a serial that differs from the cached one, the user is
				// asked for a PIN. An empty PIN ends the call before the control is used.
				if (lastCertSN == "")
				{
					PinDialog pinDialog = new PinDialog();
					pinDialog.ShowDialog();
					password = pinDialog.GetPass();
					if (password == "") return "";
				}
				else
				{
					if (strSN == lastCertSN)
					{
						password = lastPassword;
					}
					else
					{
						PinDialog pinDialog = new PinDialog();
						pinDialog.ShowDialog();
						password = pinDialog.GetPass();
						if (password == "")
						{
							return "";
						}
					}
				}
				// The cache is updated only when decEnvelop returns 0, so a PIN that fails is
				// never stored. A failure leaves the earlier cached values unchanged.
				if (securityTool.decEnvelop("vbcsdfjhhdsdasdfgdsa", password, base64Str) == 0)
				{
					lastPassword = password;  //如果成功解密，记录下这一次的口令
					lastCertSN = strSN;   //记录下解密所用的证书序列号
					return securityTool.getconten();
				}
				else
				{
					return "";
				}

			}
			catch (Exception e)
			{
				ShowLog("解密会话密钥失败：" + e.Message + Environment.NewLine + "调用堆栈：" + e.StackTrace);
				return "";
			}
		}

		public override System.Text.StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();

			string codebase = "";
			// Outside a web request there is no HttpContext, and the Codebase parameter is written
			// as an empty value.
			if (System.Web.HttpContext.Current != null)
			{
				// TrimEnd stops a root path "/" from doubling the slash. For "/app" the result is
				// "/app/System/CaPage/JSSecurityTool4.msi?v=437", where the query is the current
				// millisecond (0 to 999).
				codebase = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/System/CaPage/JSSecurityTool4.msi?v=" + System.DateTime.Now.Millisecond.ToString() + "";
			}
			// Emits script that writes an object tag and its parameters into the page. Its id must
			// match the one EpClientObj looks up.
			script.AppendLine("document.write(\"<object id=\\\"JITSecurityTool___Fake\\\" classid=\\\"clsid:23A4AAF2-A48B-41C1-8A03-18923FBCEE03\\\"  width=\\\"0\\\" height=\\\"0\\\">\");" +
            "document.write(\"<param name=\\\"OcxName\\\" value=\\\"JITSecurityTool\\\">\");" +
            "document.write(\"<param name=\\\"Version\\\" value=\\\"6.2.0\\\">\");" +
            "document.write(\"<param name=\\\"ProductCaption\\\" value=\\\"\\\">\");" +
            "document.write(\"<param name=\\\"ProductKey\\\" value=\\\"YOUR_PRODUCT_KEY\\\">\");" +
            "document.write(\"<param name=\\\"EmbedType\\\" value=\\\"0\\\">\");" +
            "document.write(\"<param name=\\\"ForceEmbedOcx\\\" value=\\\"0\\\">\");" +
            "document.write(\"<param name=\\\"DownCaption\\\" value=\\\"\\\">\");" +
            "document.write(\"<param name=\\\"DownMsg\\\" value=\\\"\\\">\");" +
            "document.write(\"<param name=\\\"DownUrl\\\" value=\\\"/../kktca/JSSecurityTool4.msi?cab=1&version=6.2.0\\\">\");" +
            "document.write(\"<param name=\\\"Redetect\\\" value=\\\"0\\\">\");" +
            "document.write(\"<param name=\\\"IgnoreVersion\\\" value=\\\"0\\\">\");" +
            "document.write(\"<param name=\\\"Codebase\\\" value=\\\"" + codebase + "\\\">\");" +
            "document.write(\"</object>\");");
			return script;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();            
			// Only works after the script from EpClientJS has written the object into the page.
			script.AppendLine("window.EpISecurityClient = document.getElementById(\"JITSecurityTool___Fake\");");            
			return script;
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}
		/// <summary>
		/// 生成的ax文件名称。
		/// 主要用于OCX转AX文件名称
		/// 为了小写统一的方便，这里的名称统一小写
		/// </summary>
		/// <returns></returns>
		public override string EpClientAxdName()
		{
			return "";
		}
		/// <summary>
		/// 提供证书应用手册使用，说明当前证书的类型（软证书，USB KEY证书，手机证书等）
		/// </summary>
		/// <returns></returns>
		public override string ZhengShuType()
		{
			return "USBKEY证书";
		}
		public override int CheckUserPin(string pin)
		{
			// Ignores the pin argument and always returns 2.
			return 2;
		}

		public override int GetCerType()
		{
			return 1;
		}

		public JitCertificateAuthority()
		{
			// Starts both cache fields as empty strings, the value GetDecryptSK treats as nothing
			// cached.
			lastCertSN = "";
			lastPassword = "";
			progIds = new string[]{"srsTool.JITSecurityTool","JITSecurityTool"};
		}
	}

}
