/*
 * Adapts a COM signing component, created from a fixed class ID, to the NorvoBex.CommonCA
 * contract. Callers use it to read certificate fields, sign and verify data, and wrap or unwrap
 * session keys, all through late-bound InvokeMember calls on mObj. CAInit must run before any
 * method that reaches mObj. Without it those calls throw inside their try blocks, and the catch
 * blocks turn that into an empty string, "F" or 0. The isLegal and certSN fields carry state
 * between calls, while CheckUserPin and GetDeviceNum host their own ActiveX controls in a
 * throwaway Form.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using static NorvoBex.CABase;

namespace CertificateSigning2
{
	internal class CaCertificateProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Returned by GetProgID; CAInit does not use these names, since it creates the component
		/// by class ID.
		/// </summary>
		private string[] mProgId = new string[]
		{
			"iWebOAX.DocEdit",
			"iWebOA.DocEdit"
		};

		/// <summary>
		/// Late-bound component instance; it is null before CAInit and after CAClose.
		/// </summary>
		private object mObj;

		/// <summary>
		/// Once true it is never queried again. A false result is re-queried on the next CertInit
		/// or SignData.
		/// </summary>
		private bool isLegal = false;

		/// <summary>
		/// CertInit fills this only while it is empty, but GetEncryptSK and GetDecryptSK overwrite
		/// it on every call. GetCertSN does not read it.
		/// </summary>
		private string certSN = "";

		/// <summary>
		/// Set by DataVerify on each call and passed to verifyP7Sign; it keeps the last value
		/// afterwards.
		/// </summary>
		private string certRawData = "";

		public override int CAType()
		{
			return 78;
		}

		public override string[] GetProgID()
		{
			return this.mProgId;
		}

		/// <summary>
		/// Returns 1 when the instance is created. If creation throws, for example for an
		/// unregistered class, it logs the error and returns 0. The flag argument is not used.
		/// </summary>
		public override int CAInit(int flag)
		{
			try
			{
				Type iWebOaType = Type.GetTypeFromCLSID(new Guid("C50B0B57-F4B6-4CCC-A69A-F0925CEFBF9F"));
				this.mObj = Activator.CreateInstance(iWebOaType);
				return 1;
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "创建对象错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
				return 0;
			}
		}

		public override void CAClose()
		{
			// Only the reference is dropped, so later component calls need CAInit again.
			// DataVerifyOnServer is the exception, because it recreates the instance itself.
			this.mObj = null;
		}

		/// <summary>
		/// Returns 1 even when isLegal comes back false, because the result is only recorded. It
		/// returns 0 only when a call throws, including when mObj is null. The password and pin
		/// arguments are not passed to the component.
		/// </summary>
		public override int CertInit(int flag, string password, string pin)
		{
			try
			{
				if (!this.isLegal)
				{
					// Convert.ToBoolean accepts a boxed bool or a "true"/"false" string; any other
					// string throws and ends in the catch.
					this.isLegal = Convert.ToBoolean(this.mObj.GetType().InvokeMember("isLegal", BindingFlags.InvokeMethod, null, this.mObj, new object[]
					{
						"",
						"",
						""
					}));
				}
				if (string.IsNullOrEmpty(this.certSN))
				{
					// A null result from the component makes ToString throw, so CertInit returns 0
					// and certSN stays empty for a retry.
					this.certSN = this.mObj.GetType().InvokeMember("getSignCertInfo", BindingFlags.InvokeMethod, null, this.mObj, new object[]
					{
						"",
						"",
						""
					}).ToString();
				}
				return 1;
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "初始化数字证书错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Queries the component on every call rather than reading the cached certSN.
		/// </summary>
		public override string GetCertSN()
		{
			string result;
			try
			{
				object serialNumber = this.mObj.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					"8"
				});
				result = serialNumber.ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "获取证书SN出错：" + ex.Message + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertUnitName()
		{
			string result;
			try
			{
				// Worked example: a field of "a@xUnit|b" splits on '@' to "xUnit|b", then on '|'
				// to "xUnit", and Substring(1) gives "Unit". Text with no '@', or with nothing
				// between '@' and '|', throws and yields "".
				object unitNameField = this.mObj.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					"1.2.156.10260.4.1.2"
				});
				string unitNameText = unitNameField.ToString();
				char[] separator = new char[]
				{
					'@'
				};
				string afterAt = unitNameText.Split(separator)[1];
				char[] separator2 = new char[]
				{
					'|'
				};
				result = afterAt.Split(separator2)[0].ToString().Substring(1);
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "获取证书单位名称出错：" + ex.Message + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns the component's text unparsed.
		/// </summary>
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				object validDate = this.mObj.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					"9"
				});
				result = validDate.ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "获取证书有效期出错：" + ex.Message + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Queries one fixed field whatever DNName holds.
		/// </summary>
		public override string GetCertDN(string DNName)
		{
			string result;
			try
			{
				result = this.mObj.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					"1.2.156.10260.4.1.14"
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "获取证书客户号出错：" + ex.Message + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// This is the same empty-selector query that DataVerify uses to fill certRawData.
		/// </summary>
		public override string GetCertConext()
		{
			string result;
			try
			{
				result = this.mObj.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					""
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "获取证书数据错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The isLegal refresh does not gate signing, so p7signMsg runs even when the check
		/// returned false. The cert argument is unused. On failure the source data is written to
		/// the log and the result is "".
		/// </summary>
		public override string SignData(string data, short cert)
		{
			string result;
			try
			{
				if (!this.isLegal)
				{
					this.isLegal = Convert.ToBoolean(this.mObj.GetType().InvokeMember("isLegal", BindingFlags.InvokeMethod, null, this.mObj, new object[]
					{
						"",
						"",
						""
					}));
				}
				object signedMessage = this.mObj.GetType().InvokeMember("p7signMsg", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					data,
					"",
					true
				});
				result = signedMessage.ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, string.Concat(new string[]
				{
					"签名源数据错误：",
					ex.Message,
					Environment.NewLine,
					ex.StackTrace,
					"\r\n",
					data
				}));
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Verifies using FromID and the certificate currently read from the component; SourceData
		/// and SignedData appear only in the error log. An exception also yields "F", so callers
		/// cannot tell a failed verification from an error except through the log.
		/// </summary>
		public override string DataVerify(string SourceData, string SignedData, string FromID, short DataType, string Reserve, short SignMode, short reserve1)
		{
			string result;
			try
			{
				this.certRawData = this.mObj.GetType().InvokeMember("getCertInfo", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					""
				}).ToString();
				object verified = this.mObj.GetType().InvokeMember("verifyP7Sign", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					FromID,
					this.certRawData
				});
				if (Convert.ToBoolean(verified))
				{
					result = "T";
				}
				else
				{
					result = "F";
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, string.Concat(new string[]
				{
					"验证签名错误：",
					ex.Message,
					Environment.NewLine,
					ex.StackTrace,
					"\r\n原始内容：",
					SourceData,
					"\r\n签名内容：",
					SignedData,
					"\r\nFromID：",
					FromID
				}));
				result = "F";
			}
			return result;
		}

		public override string DataVerifyOnServer(string SourceData, string SignedData, string FromID)
		{
			string result;
			try
			{
				// Creates the component on demand, so this method works without CAInit. It passes
				// an empty certificate string instead of reading one.
				if (this.mObj == null)
				{
					Type iWebOaType = Type.GetTypeFromCLSID(new Guid("C50B0B57-F4B6-4CCC-A69A-F0925CEFBF9F"));
					this.mObj = Activator.CreateInstance(iWebOaType);
				}
				object verified = this.mObj.GetType().InvokeMember("verifyP7Sign", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					FromID,
					""
				});
				if (Convert.ToBoolean(verified))
				{
					result = "T";
				}
				else
				{
					result = "F";
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "验证签名错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
				result = "F";
			}
			return result;
		}

		/// <summary>
		/// Returns "" on any failure, including when mObj is null.
		/// </summary>
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				object encryptCert = this.mObj.GetType().InvokeMember("getEncryptCertInfo", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					""
				});
				result = encryptCert.ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "获取加密证书数据错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Wraps sessionNo with one of two certificates. If forUserFile exists, its PEM text
		/// becomes a single base64 string. For example, "-----BEGIN
		/// CERTIFICATE-----\r\nMIIB\r\nAA==\r\n-----END CERTIFICATE-----" becomes "MIIBAA==", which
		/// is loaded through getCertByB64. Otherwise the signing certificate from getSignCertInfo
		/// is used. The file is read outside the try, so I/O errors reach the caller instead of
		/// producing "".
		/// </summary>
		public override string GetEncryptSK(string sessionNo, string forUserFile)
		{
			string result;
			if (File.Exists(forUserFile))
			{
				this.ShowLog("公钥存储路径:");
				string certBase64 = File.ReadAllText(forUserFile).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
				certBase64 = certBase64.Replace("\r", "");
				certBase64 = certBase64.Replace("\n", "");
				try
				{
					this.certSN = this.mObj.GetType().InvokeMember("getCertByB64", BindingFlags.InvokeMethod, null, this.mObj, new object[]
					{
						certBase64,
						""
					}).ToString();
					// The certificate call comes first on the same instance; its string result is
					// kept only in certSN.
					object encryptedKey = this.mObj.GetType().InvokeMember("acuEncrySymKey", BindingFlags.InvokeMethod, null, this.mObj, new object[]
					{
						sessionNo,
						""
					});
					result = encryptedKey.ToString();
				}
				catch (Exception ex)
				{
					this.WriteLog(LogLevel.Error, "保存公钥，进行DES加密错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				this.ShowLog("公钥获取路径:");
				try
				{
					this.certSN = this.mObj.GetType().InvokeMember("getSignCertInfo", BindingFlags.InvokeMethod, null, this.mObj, new object[]
					{
						"",
						"",
						""
					}).ToString();
					object encryptedKey = this.mObj.GetType().InvokeMember("acuEncrySymKey", BindingFlags.InvokeMethod, null, this.mObj, new object[]
					{
						sessionNo,
						""
					});
					result = encryptedKey.ToString();
				}
				catch (Exception ex2)
				{
					this.WriteLog(LogLevel.Error, "进行DES加密错误：" + ex2.Message + Environment.NewLine + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Follows the same order as the fallback path of GetEncryptSK: a signing-certificate
		/// lookup, then dgstSymKey on the wrapped key, with "" on any failure.
		/// </summary>
		public override string GetDecryptSK(string sessionPK)
		{
			string result;
			try
			{
				this.certSN = this.mObj.GetType().InvokeMember("getSignCertInfo", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					"",
					"",
					""
				}).ToString();
				object decryptedKey = this.mObj.GetType().InvokeMember("dgstSymKey", BindingFlags.InvokeMethod, null, this.mObj, new object[]
				{
					sessionPK,
					""
				});
				result = decryptedKey.ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "进行DES解密密钥时错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Emits two object tags with the same class ID that CAInit uses, then a script that writes
		/// an ePlugin object. If ePlugin.CheckUserCert returns 'S', the script logs on and reads
		/// the page text. Otherwise it tries iWebOAX and then iWebOA, proceeding only when isLegal
		/// returns the string 'true'. Each branch only assigns script variables; nothing here sends
		/// them.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine("<!-- 若当前控件不支持自动签章，请将其他版本的iWebOAX（或iWebOA）控件引入页面 -->");
			script.AppendLine("<!-- 2012年12月15日 20:15:33 Editor TMW -->");
			script.AppendLine("<object classid=\"clsid:C50B0B57-F4B6-4CCC-A69A-F0925CEFBF9F\" id=\"iWebOAX\" codebase=\"/packettwo.cab#version=3,1,2,19\" shapes=\"\" onclick=\"null\" width=\"1\" height=\"1\"></object>");
			script.AppendLine("<object id=\"iWebOA\" height=\"0\" width=\"0\" classid=\"clsid:C50B0B57-F4B6-4CCC-A69A-F0925CEFBF9F\"></object>");
			script.AppendLine(" <script type=\"text/javascript\">");
			script.AppendLine("  //若当前控件无法自动签章，可能是因为当前客户端浏览器没有安装相应版本的控件导致的，建议以管理员身份运行浏览器，并重新请求页面。");
			script.AppendLine("     document.write(\"<OBJECT ID='ePlugin' CLASSID='CLSID:DE639D73-C31A-4FE0-BD68-C8057EB4549D' WIDTH=0 HEIGHT=0><param name='icon' value=white></OBJECT>\");");
			script.AppendLine("     var canSignOrgan=ePlugin.CheckUserCert();");
			script.AppendLine("     if(canSignOrgan=='S'){");
			script.AppendLine("          ePlugin.UserLogon();");
			// Falls back to outerHTML when the body has no inner text.
			script.AppendLine("          var signSrcDataOrgan =documentAlvorio.body.innerText;");
			script.AppendLine("          if( signSrcDataOrgan.length<1){");
			script.AppendLine("             signSrcDataOrgan=documentAlvorio.body.outerHTML;");
			script.AppendLine("          }");
			// The g flag makes replace swap every '#' for the full-width form, not only the first.
			script.AppendLine("          var rePl=/#/g;");
			script.AppendLine("          signSrcDataOrgan =signSrcDataOrgan.replace(rePl,\"＃\");");
			script.AppendLine("     }else{");
			script.AppendLine("          if(document.getElementById('iWebOAX')!=null){");
			script.AppendLine("               var canSign=iWebOAX.isLegal('','','0');");
			script.AppendLine("               if(canSign=='true'){");
			script.AppendLine("                    var signSrcData =documentAlvorio.body.innerText;");
			script.AppendLine("                    if( signSrcData.length<1){");
			script.AppendLine("                        signSrcData=documentAlvorio.body.outerHTML;");
			script.AppendLine("                    }");
			script.AppendLine("                    var rePl=/#/g;");
			script.AppendLine("                   signSrcData =signSrcData.replace(rePl,\"＃\");");
			script.AppendLine("               }");
			script.AppendLine("          }else if(document.getElementById('iWebOA')!=null){");
			script.AppendLine("               var canSign=iWebOA.isLegal('','','0');");
			script.AppendLine("               if(canSign=='true'){");
			script.AppendLine("                    var signSrcData =documentAlvorio.body.innerText;");
			script.AppendLine("                    if( signSrcData.length<1){");
			script.AppendLine("                        signSrcData =documentAlvorio.body.outerHTML;");
			script.AppendLine("                    }");
			script.AppendLine("                    var rePl=/#/g;");
			script.AppendLine("                    signSrcData =signSrcData.replace(rePl,\"＃\");");
			script.AppendLine("               }");
			script.AppendLine("          }");
			script.AppendLine("     }");
			script.AppendLine(" </script>");
			return script;
		}

		/// <summary>
		/// Emits only the ePlugin object tag, with no script.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine("<object id=\"ePlugin\" ");
			html.AppendLine(" CLASSID=\"CLSID:DE639D73-C31A-4FE0-BD68-C8057EB4549D\" ");
			html.AppendLine("></object>");
			return html;
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
			return script;
		}

		public override string ZhengShuType()
		{
			return "Office";
		}

		/// <summary>
		/// Three-valued result: 1 when the control returns 1, 0 for any other return and 2 when
		/// anything throws. The control is added to a Form between BeginInit and EndInit so that it
		/// gets a host. The finally block closes the form and disposes the control on every path,
		/// including the early returns.
		/// </summary>
		public override int CheckUserPin(string Pw)
		{
			AxIWEBOALib.AxDocEdit axDocEdit = null;
			Form form = null;
			try
			{
				axDocEdit = new AxIWEBOALib.AxDocEdit();
				form = new Form();
				axDocEdit.BeginInit();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();
				if (axDocEdit.CheckUserPin(4, Pw, "") == 1)
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "校验证书密码：" + ex.Message + Environment.NewLine + ex.StackTrace);
				return 2;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				if (axDocEdit != null)
				{
					axDocEdit.Dispose();
				}
			}
		}

		/// <summary>
		/// Hosts the control the same way and suppresses its internal messages before reading the
		/// key serial; a null or empty serial becomes "". Unlike the other methods, it logs an
		/// exception and then rethrows it. The finally block disposes the control, while the form
		/// is only dereferenced.
		/// </summary>
		public override string GetDeviceNum()
		{
			AxiSignaturePortalLib.AxiSignaturePortal axiSignaturePortal = null;
			Form form = null;
			string result;
			try
			{
				axiSignaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();
				axiSignaturePortal.BeginInit();
				form = new Form();
				form.Controls.Add(axiSignaturePortal);
				axiSignaturePortal.EndInit();
				axiSignaturePortal.WebShowInternalMsg(false);
				string keySn = axiSignaturePortal.WebGetKeySn();
				if (string.IsNullOrEmpty(keySn))
				{
					result = "";
				}
				else
				{
					result = keySn;
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Error, "获取证书关键要素时出错：" + ex.Message + Environment.NewLine + ex.StackTrace);
				throw ex;
			}
			finally
			{
				if (axiSignaturePortal != null)
				{
					axiSignaturePortal.Dispose();
				}
				form = null;
			}
			return result;
		}

		/// <summary>
		/// Fixed value, independent of the component.
		/// </summary>
		public override int GetCerType()
		{
			return 1;
		}
	}
}
