using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using NorvoBex;

namespace CaProviders
{
	internal class CaSignProvider : NorvoBex.CommonCA
    {
		private object signedDataObject;
		private object signerObject;
		private object extraObject;
		private string certificateThumbprint;
		private object certificateStore;
		private object certificate;
		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 145;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int mode)
		{
			try
			{
				Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483624)));
				signedDataObject = Activator.CreateInstance(type);
				Type type2 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483700)));
				signerObject = Activator.CreateInstance(type2);
				Type type3 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483776)));
				extraObject = Activator.CreateInstance(type3);
				Type type4 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483548)));
				certificateStore = Activator.CreateInstance(type4);
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2416742) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2416772) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			signedDataObject = null;
			extraObject = null;
			signerObject = null;
			certificateStore = null;
			certificate = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int mode, string certInfo, string pin)
        {
            try {
                return 1;
            }
            catch
            {
                return 0;
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
            try {
                return "";
			}
			catch (Exception)
			{
				return "";
			}
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				if (certificate == null)
				{
					certificate = LoadCertificate();
				}
				object obj = certificate;
				return obj.GetType().InvokeMember(StringTable.StringTable.GetString2(484656), BindingFlags.InvokeMethod, null, obj, new object[1] { 0 }).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2416798) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2416772) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ComputeHash(string data)
		{
			object obj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2416838))));
			obj.GetType().InvokeMember(StringTable.StringTable.GetString2(1055028), BindingFlags.SetProperty, null, obj, new object[1] { 0 });
			obj.GetType().InvokeMember(StringTable.StringTable.GetString2(2416914), BindingFlags.InvokeMethod, null, obj, new object[1] { data });
			return obj.GetType().InvokeMember(StringTable.StringTable.GetString2(484740), BindingFlags.GetProperty, null, obj, null).ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private object LoadCertificate()
		{
			if (certificateThumbprint == "")
			{
				FindSigningCertificateThumbprint();
			}
			try
			{
				certificateStore.GetType().InvokeMember(StringTable.StringTable.GetString2(484084), BindingFlags.InvokeMethod, null, certificateStore, new object[3] { 2, StringTable.StringTable.GetString2(68924), 0 });
				object obj = certificateStore.GetType().InvokeMember(StringTable.StringTable.GetString2(484150), BindingFlags.GetProperty, null, certificateStore, null);
				object obj2 = obj.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, obj, new object[2] { 0, certificateThumbprint });
				certificate = obj2.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), BindingFlags.GetProperty, null, obj2, new object[1] { 1 });
				return certificate;
			}
			catch
			{
				throw new AlvorioCAException(0, StringTable.StringTable.GetString2(484096), null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FindSigningCertificateThumbprint()
		{
			try
			{
				certificateStore.GetType().InvokeMember(StringTable.StringTable.GetString2(484084), BindingFlags.InvokeMethod, null, certificateStore, new object[3] { 2, StringTable.StringTable.GetString2(484236), 0 });
				object obj = certificateStore.GetType().InvokeMember(StringTable.StringTable.GetString2(484150), BindingFlags.GetProperty, null, certificateStore, null);
				object obj2 = obj.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, obj, new object[2] { 12, 128 });
				object obj3 = obj2.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, obj2, new object[1] { 9 });
				object obj4 = obj3.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), BindingFlags.GetProperty, null, obj3, new object[1] { 1 });
				certificateThumbprint = obj4.GetType().InvokeMember(StringTable.StringTable.GetString2(484212), BindingFlags.GetProperty, null, obj4, null).ToString();
				return certificateThumbprint;
			}
			catch
			{
				throw new AlvorioCAException(0, StringTable.StringTable.GetString2(484096), null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short signType)
		{
            try {
                string hash = ComputeHash(data);
                signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), BindingFlags.SetProperty, null, signedDataObject, new object[1] { hash });
                if (certificate == null)
                {
                    certificate = LoadCertificate();
                }
                signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(386306), BindingFlags.SetProperty, null, signerObject, new object[1] { certificate });
                return signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(74092), BindingFlags.InvokeMethod, null, signedDataObject, new object[3] { signerObject, false, 0 }).ToString();
            }
            catch (Exception ex)
            {
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2416926) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2416772) + ex.StackTrace);
                return "";
			}
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string p7Sign, string signedMessage, short signType, string certContent, short verifyCert, short verifyFlag)
		{
			try
            {
				signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(386332), BindingFlags.InvokeMethod, null, signedDataObject, new object[3] { signedMessage, false, 0 });
				string signedContent = signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), BindingFlags.GetProperty, null, signedDataObject, null).ToString();
				string expectedHash = ComputeHash(data);
				if (signedContent.Equals(expectedHash))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2416950) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2416772) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + p7Sign + StringTable.StringTable.GetString2(94796) + signedMessage);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string certContent, string signedMessage)
        {
            if (signedDataObject == null)
			{
				Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483624)));
				signedDataObject = Activator.CreateInstance(type);
			}
            try
            {
				signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(386332), BindingFlags.InvokeMethod, null, signedDataObject, new object[3] { signedMessage, false, 0 });
				string signedContent = signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), BindingFlags.GetProperty, null, signedDataObject, null).ToString();
				string expectedHash = ComputeHash(data);
				if (signedContent.Equals(expectedHash))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2416974) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2416772) + ex.StackTrace);
				return StringTable.StringTable.GetString2(11324);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string certContent)
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string data)
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2417004));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2418628));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2419722));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2421284));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2422260));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2422788));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2422918));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2423358));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2423856));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2424328));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2424768));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2425146));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2426354));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2426718));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2427460));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2427762));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2428876));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2429550));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2429876));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2430284));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2431348));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2432374));
			return stringBuilder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(501060));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(587336));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2432700));
			return stringBuilder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			return 2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(2432910)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(2436450)
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CaSignProvider()
		{
			certificateThumbprint = "";
			progIds = new string[2] { "n7kpj46AWTVQBJ0L7HB.7yOwqXV50LUDmZhR3HT.bXv6bo2VI2ZMp8Mifz7", "" };
		}
	}
}
