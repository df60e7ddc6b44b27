/*
 * Adapts a COM certificate component, created from a CLSID and driven entirely by late-bound
 * InvokeMember calls, to the CommonCA provider API. CAInit must run first to create the object.
 * CertInit then calls it once with a fixed string and stores a second call's result in Context,
 * which the field getters and SignData hand back to the component along with a numeric selector or
 * the data. ActiveXInstance and Context are the shared state, and CAClose drops both.
 * DataVerifyOnServer can run on its own, creating the object itself and taking its password from
 * appSettings, while CheckUserPin and the device-number methods host separate ActiveX controls in
 * a throwaway Form. Most failures are logged and returned as 0, 2 or an empty string instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Configuration;
using NorvoBex;
using log4net;
using System.Reflection;

namespace CertificateClient9
{
	/// <summary>
	/// Certificate operations go through InvokeMember on the object held in ActiveXInstance, so
	/// method names and argument lists are resolved only at run time. A name or argument mismatch
	/// therefore shows up as an exception, which the calling method's own catch logs and turns into
	/// its failure value.
	/// </summary>
	class CaProvider3 : NorvoBex.CommonCA
	{
		// 类变量
		/// <summary>
		/// 实例化后的ocx
		/// </summary>
		private object ActiveXInstance = null;

		/// <summary>
		/// 需要初始化证书ocx的上下文
		/// </summary>
		private string Context = null;
		/// <summary>
		/// 此为Ukey的id
		/// </summary>
		private string[] AiSignObj = new string[] { "", "" };

		/// <summary>
		/// 返回ca类型：异步，同步 类型
		/// </summary>
		/// <returns></returns>
		public override int CAType()
		{
			// A fixed value reported to the CommonCA caller; nothing in this class reads it back.
			return 166;
		}

		/// <summary>
		/// 控件初始化
		/// </summary>
		/// <param name="type">0:地址，1：端口</param>
		/// <returns></returns>
		public override int CAInit(int type)
		{
			try
			{
				Type activeXType;

                // The CLSID comes from a table string. A malformed string makes the Guid
                // constructor throw, and an unregistered class fails at CreateInstance; either way
                // the catch returns 0.
                activeXType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));

				ActiveXInstance = Activator.CreateInstance(activeXType);

				// When creation fails, the assignment above never happens, so ActiveXInstance
				// keeps whatever it held before this call.
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2223364) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Ukey的id
		/// </summary>
		/// <returns></returns>
		public override string[] GetProgID()
		{
			// Returns the field itself, not a copy: a caller that writes into the two-element
			// array changes what later calls see.
			return AiSignObj;
		}

		/// <summary>
		/// 释放控件
		/// </summary>
		public override void CAClose()
		{
			// Only the references are dropped; no method is called on the COM object. Until CAInit
			// runs again, every method that calls into ActiveXInstance hits a
			// NullReferenceException inside its try and returns its failure value, except
			// DataVerifyOnServer, which recreates the object.
			ActiveXInstance = null;
			Context = null;
		}


		/// <summary>
		/// 初始化证书
		/// </summary>
		/// <param name="type">0:软证书，1：Ukey</param>
		/// <param name="password">证书的密码</param>
		/// <param name="filePath">软证书路径</param>
		/// <returns></returns>
		public override int CertInit(int type, string password, string filePath)
		{
			try
			{

                // The component receives a fixed table string, not the password parameter. Its
                // result is converted with ToString and discarded, so only whether the call throws
                // matters, and a null result counts as a failure. type, password and filePath are
                // not read anywhere in this method.
                ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.InvokeMethod,
                    null, ActiveXInstance, new Object[] { StringTable.StringTable.GetString2(2223432) }).ToString();

                // The returned text becomes Context, the handle passed back by GetCertSN,
                // GetCertUnitName, GetCertValidDate, GetCertDN and SignData. This needs CAInit to
                // have succeeded first, and until this line succeeds those methods pass a null
                // Context.
                Context = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod,
                   null, ActiveXInstance, null).ToString();


				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2223996) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// 获取证书序列号
		/// </summary>
		/// <returns></returns>
		public override string GetCertSN()
		{
			try
			{
                // One component method serves every field getter, and the integer after Context
                // picks the field: 5 here, 2 in GetCertUnitName, 4 in GetCertValidDate and 1 in
                // GetCertDN.
                string serialNumber = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod,
                    null, ActiveXInstance, new Object[] { Context, 5 }).ToString();


				return serialNumber;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224036) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// 获取证书单位
		/// </summary>
		/// <returns></returns>
		public override string GetCertUnitName()
		{

			try
			{
                // The field comes back as a single string of '@'-separated parts; which part is
                // the unit name depends on the check below.
                string Name = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod,
                                  null, ActiveXInstance, new Object[] { Context, 2 }).ToString();

                // A second component call's result is upper-cased and searched for a table string.
                // When it is found, the third part is used; otherwise the second. For a value
                // a@b@c that gives c or b. A value with too few parts throws
                // IndexOutOfRangeException, which is logged and returns an empty string.
                if (ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), System.Reflection.BindingFlags.InvokeMethod,
                                   null, ActiveXInstance, null).ToString().ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
                {
                    return Name.Split('@')[2];
                }
                else
                {
                    return Name.Split('@')[1];
                }

			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224084) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		///获取证书有限日期
		/// </summary>
		/// <returns></returns>
		public override string GetCertValidDate()
		{

			try
			{
                // Returned exactly as the component formats it; no date parsing or conversion
                // happens here.
                string validateTime = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod,
                                            null, ActiveXInstance, new Object[] { Context, 4 }).ToString();

				return validateTime;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224126) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// 获取证书DN
		/// </summary>
		/// <param name="sn">证书序列号</param>
		/// <returns></returns>
		public override string GetCertDN(string sn)
		{
			try
			{
                // The sn argument is not passed on, so the DN always comes from the certificate
                // behind Context.
                string certDN = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), System.Reflection.BindingFlags.InvokeMethod,
                    null, ActiveXInstance, new Object[] { Context, 1 }).ToString();

				return certDN;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224170) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// 获取证书上下文
		/// </summary>
		/// <returns></returns>
		public override string GetCertConext()
		{
			try
			{
                // A plain field read, so this returns the handle from CertInit, or null before
                // CertInit and after CAClose.
                return Context;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224214) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return "";
			}
		}


		/// <summary>
		/// 对原文（base64）进行签名
		/// </summary>
		/// <param name="data">原文base64</param>
		/// <returns></returns>
		public override string SignData(string data, short useCertType)
		{
			try
			{
                // data goes to the component unchanged, together with Context and two fixed
                // integer flags; useCertType is not read.
                string signedData = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), System.Reflection.BindingFlags.InvokeMethod,
                    null, ActiveXInstance, new Object[] { data, Context, 0, 1 }).ToString();

				return signedData;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224260) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				return "";
			}
		}

		/// <summary>
		/// 比较签名与原文是否一致
		/// </summary>
		/// <param name="signedData">待验证的密文</param>
		/// <param name="originalData">原文base64</param>
		/// <param name="base64Cert">签名者的公钥证书，base64编码后字符串</param>
		/// <returns></returns>
		public override string DataVerify(string signedData, string originalData, string base64Cert, short encodeType, string PDFPath, short useCertType, short HashAlgorithm)
		{
			try
			{

				// Convert.ToBoolean treats a null result as false, and a boolean, a number or the
				// text True or False as its value. Only signedData and base64Cert reach the
				// component; originalData, encodeType, PDFPath, useCertType and HashAlgorithm are
				// not passed.
				if (Convert.ToBoolean(ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), System.Reflection.BindingFlags.InvokeMethod,
                    null, ActiveXInstance, new Object[] { signedData, base64Cert, 0 })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    return StringTable.StringTable.GetString2(69826);
                }
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224294) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + signedData + StringTable.StringTable.GetString2(94774) + originalData + StringTable.StringTable.GetString2(94796) + base64Cert);
				return "";
			}
		}

		/// <summary>
		/// 比较签名与原文是否一致
		/// </summary>
		/// <param name="signedData">待验证的密文</param>
		/// <param name="originalData">原文base64</param>
		/// <param name="base64Cert">签名者的公钥证书，base64编码后字符串</param>
		/// <returns></returns>
		public override string DataVerifyOnServer(string signedData, string originalData, string base64Cert)
		{
			try
			{
                // This method does not depend on CAInit: it creates the COM object when none
                // exists and keeps it in ActiveXInstance, where later calls reuse it.
                if (ActiveXInstance == null)
                {

                    Type activeXType;

                    activeXType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));


                    ActiveXInstance = Activator.CreateInstance(activeXType);
                }
                // A missing or empty appSettings key falls back to the same table string that
                // CertInit passes. The same component method CertInit calls first is then invoked
                // with this value before verifying.
                var password = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2224334)];
                if (string.IsNullOrEmpty(password))
                {
                    password = StringTable.StringTable.GetString2(2223432);
                }
                ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), System.Reflection.BindingFlags.InvokeMethod,
                    null, ActiveXInstance, new Object[] { password });
                // Same verification call and argument list as DataVerify; originalData is again
                // not passed.
                var result = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), System.Reflection.BindingFlags.InvokeMethod,
                    null, ActiveXInstance, new Object[] { signedData, base64Cert, 0 });

                // A null result makes ToString throw, so the catch returns an empty string. An
                // empty-text result skips the boolean test and falls through to the final return.
                if (!string.IsNullOrEmpty(result.ToString()))
                {

                    // Non-empty text that is not True or False makes Convert.ToBoolean throw
                    // FormatException, which also ends in the catch.
                    if (Convert.ToBoolean(result))
                    {
                        return StringTable.StringTable.GetString2(69826);
                    }
                    else
                    {
                        return StringTable.StringTable.GetString2(11324);
                    }
                }
                // Reached only when the result's text is empty; it gives the same string as the
                // false branch above.
                return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224366) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// 获取加密证书
		/// </summary>
		/// <returns></returns>
		public override string GetCertEncrypt()
		{
			try
			{
                // Takes no Context, so the result does not depend on CertInit having run.
                // GetEncryptSK makes the same call when no key file exists.
                string encryptCert = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod,
                    null, ActiveXInstance, null).ToString();
				return encryptCert;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224406) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// 使用加密卡加密对称密钥
		/// </summary>
		/// <param name="base64Cert">加密者的公钥证书</param>
		/// <param name="symmSecretKeyPath">私有密钥路径</param>
		/// <returns></returns>
		public override string GetEncryptSK(string base64Cert, string symmSecretKeyPath)
		{
			try
			{
                // The key text comes from the file at symmSecretKeyPath when it exists, otherwise
                // from the component call GetCertEncrypt also makes. Either way it goes with
                // base64Cert and a fixed 0 into one encryption call, whose text is returned.
                // ShowLog records which branch ran.
                if (System.IO.File.Exists(symmSecretKeyPath))
                {
                    ShowLog(StringTable.StringTable.GetString2(2224452));

                    // Five table strings are removed wherever they occur in the file text, three
                    // in this chain and two on the next lines. If the file disappears after the
                    // Exists check, ReadAllText throws and the catch returns an empty string.
                    string sk = System.IO.File.ReadAllText(symmSecretKeyPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");

                    sk = sk.Replace(StringTable.StringTable.GetString2(80340), "");
                    sk = sk.Replace(StringTable.StringTable.GetString2(80346), "");
                    string encryptSK = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod,
                                                               null, ActiveXInstance, new Object[] { base64Cert, sk, 0 }).ToString();


                    return encryptSK;
                }
                else
                {
                    ShowLog(StringTable.StringTable.GetString2(2224488));
                    string sk = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod,
                                                                null, ActiveXInstance, null).ToString();

                    string encryptSK = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod,
                                                               null, ActiveXInstance, new Object[] { base64Cert, sk, 0 }).ToString();
                    return encryptSK;
                }
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224524) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return "";
			}
		}



		/// <summary>
		/// 解密解密卡数字信封携带的私有密钥
		/// </summary>
		/// <param name="encSymmKey">加密后私有密钥</param>
		/// <returns></returns>
		public override string GetDecryptSK(string encSymmKey)
		{
			try
			{
                // Context is not passed, so this decryption does not use the handle set by
                // CertInit; the trailing 0 is a fixed flag.
                string sk = ActiveXInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), System.Reflection.BindingFlags.InvokeMethod,
                                    null, ActiveXInstance, new Object[] { encSymmKey, 0 }).ToString();

				return sk;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224554) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				return "";


			}
		}

		/// <summary>
		///  //同步方式签章
		/// </summary>
		/// <returns></returns>
		public override StringBuilder EpClientJS()
		{
			StringBuilder sBuilder = new StringBuilder();
			// Same appSettings lookup and fallback as DataVerifyOnServer, so both paths use the
			// same password value.
			var password = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2224334)];
            if (string.IsNullOrEmpty(password))
            {
                password = StringTable.StringTable.GetString2(2223432);
            }


            // The password is inserted as-is, with no escaping, six times across four of the
            // generated lines, two of which contain it twice.
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1109814) + password + StringTable.StringTable.GetString2(1663464));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1663590));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(546806));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1031732));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1032076));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1452288) + password + StringTable.StringTable.GetString2(1601176) + password + StringTable.StringTable.GetString2(1601334));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(121136));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1663992));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1452956) + password + StringTable.StringTable.GetString2(1601176) + password + StringTable.StringTable.GetString2(1601682));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(268398));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(122220));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1664346));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1664678));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1034834) + password + StringTable.StringTable.GetString2(1665062));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1087586));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1665314));
			// AppendLine ends every piece with Environment.NewLine, and the caller receives the
			// builder itself, not a string.
			return sBuilder;
		}

		/// <summary>
		///  //同步方式  对象
		/// </summary>
		/// <returns></returns>
		public override StringBuilder EpClientObj()
		{
			StringBuilder sBuilder = new StringBuilder();
           
            // Two fixed table lines with no configured values mixed in.
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1361930));
            sBuilder.AppendLine(StringTable.StringTable.GetString2(1665612));

			return sBuilder;
		}

		public override StringBuilder EpClientJS4JS()
		{
			// An empty builder, so this provider contributes no text for this output.
			return new StringBuilder();
		}

		/// <summary>
		/// 控件名称
		/// </summary>
		/// <returns></returns>
		public override string EpClientAxdName()
		{
			return "";
		}

		/// <summary>
		/// 校验证书是否锁定
		/// </summary>
		/// <param name="password"></param>
		/// <returns>0：证书未锁定，1：证书锁定</returns>
		public override int CheckUserPin(string password)
		{

			// Each call builds its own control and hidden Form. The control is added to the form
			// between BeginInit and EndInit, so it has a container before its method is called.
			AxIWEBOALib.AxDocEdit axDocEdit = null;
			System.Windows.Forms.Form form = null;
			try
			{
				axDocEdit = new AxIWEBOALib.AxDocEdit();
				form = new System.Windows.Forms.Form();
				((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
				form.Controls.Add(axDocEdit);
				((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();

				// 19 and the table string are fixed arguments; only password comes from the
				// caller.
				int i = axDocEdit.CheckUserPin(19, password, StringTable.StringTable.GetString2(884852));
				// Only a return of exactly 1 is reported as locked; any other value maps to 0.
				if (i == 1)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(2224584) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				// 2 means the check itself failed, distinct from 0 and 1. The error goes to
				// ShowLog rather than WriteLog.
				return 2;
			}
			finally
			{
				// The finally block runs on every path, closing the form and disposing the control
				// so neither outlives the call.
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
		/// 获取证书类型编号
		/// </summary>
		/// <returns>
		/// -1单证书，0双证书，3Ukey证书，1密码卡</returns>
		public override int GetCerType()
		{
			// A fixed value; no device or component is queried.
			return 1;
		}

		/// <summary>
		/// 获取设备编号,密码卡独有
		/// </summary>
		/// <returns></returns>
		public override string GetDeviceNum()
		{
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			System.Windows.Forms.Form form = null;

			try
			{
				// The same temporary-Form hosting as CheckUserPin, except that here BeginInit is
				// called before the Form exists.
				axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
				form = new System.Windows.Forms.Form();
				form.Controls.Add(axOcxToChen);
				((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();

				// The control is disposed right after the read and again in the finally. A null
				// serial becomes an empty string, so the normal path never returns null.
				string deviceNum = axOcxToChen.ReadSerial(4);
				axOcxToChen.Dispose();
				if (deviceNum == null)
				{
					deviceNum = "";
				}
				return deviceNum;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(2224622) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2223400) + ex.StackTrace);
				// Failures here are logged and rethrown instead of being turned into a return
				// value. throw ex restarts the exception's stack trace at this line, so the
				// original trace survives only in the log text above.
				throw ex;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				axOcxToChen.Dispose();
			}
		}

		/// <summary>
		///获取设备编号,密码卡独有
		/// </summary>
		/// <returns></returns>
		public override string GetDeviceNumWithLic(string lic)
		{
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			System.Windows.Forms.Form form = null;

			try
			{
				axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
				form = new System.Windows.Forms.Form();
				form.Controls.Add(axOcxToChen);
				((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
				// The caller's license string is registered with the control before the serial
				// read. Apart from that, and from logging through WriteLog, this follows
				// GetDeviceNum.
				axOcxToChen.XSAddAboutLicense(lic);
				string serialNumber = axOcxToChen.ReadSerial(4);
				axOcxToChen.Dispose();
				if (serialNumber == null)
				{
					serialNumber = "";
				}
				return serialNumber;
			}
			catch (Exception E_Main)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2224622) + E_Main.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2223400) + E_Main.StackTrace);
				throw E_Main;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				axOcxToChen.Dispose();
			}
		}

		public override Dictionary<string, string> T_SignInfo()
		{
			// Each call builds a new dictionary holding three fixed key/value pairs from the
			// string table, so a caller can modify it without affecting later calls.
			return new Dictionary<string, string>
			{
				{ StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
				{ StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(122944) },
				{ StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(125770) }
			};
		}

		/// <summary>
		/// 检查控件证书密码锁定情况
		/// </summary>
		/// <returns></returns>
		public override int CheckPinLevel()
		{
			// A fixed value; no control is queried to compute it.
			return 9;
		}
	}
}
