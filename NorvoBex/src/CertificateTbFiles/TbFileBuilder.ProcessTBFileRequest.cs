/*
 * Fills a TB file request context with certificate data, signatures and decrypted values, using
 * operations inherited from CABase. ProcessTBFileRequest writes its results into the passed
 * context and returns RtnMsg.Good on every path that reaches the end; an obsolete helper checks a
 * certificate's serial number and, optionally, its expiry.
 */
using System;
using System.Runtime.CompilerServices;
using NorvoBex;
using NorvoBex.TBFile;

namespace CertificateTbFiles
{
	internal abstract class TbFileBuilder : CABase
	{
		public static uint PrimaryProviderType;

		public static uint AcquireFlagNewKeyset;

		public static uint AcquireFlagMachineKeyset;

		public static uint AcquireFlagSilent;

		public static uint FallbackProviderType;

		public static uint HashAlgorithmId;

		public static uint KeyAlgorithmId;

		private string ProviderName;

		private string ContainerName;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete("不要再使用这个方法")]
		private bool IsCertificateValid(string d)
		{
			// Any failed check or thrown exception is logged and turns into false.
			try
			{
				if (IsNeedCheckCertEncrypt() && !CheckZBRCerType(d))
				{
					return false;
				}
				string certContent = GetCertContent(d, AlvorioCAType.X509Struct.SERIALNUMBER);
				if (string.IsNullOrEmpty(certContent))
				{
					ShowLog("获取证书序列号错误");
					return false;
				}
				if (IsCheckOverdue())
				{
					string certContent2 = GetCertContent(d, AlvorioCAType.X509Struct.NOTAFTER);
					if (string.IsNullOrEmpty(certContent2))
					{
						ShowLog("获取到期时间出错");
						return false;
					}
					DateTime t = Convert.ToDateTime(certContent2);
					// A positive result means now is later than the not-after time, so the
					// certificate has expired.
					if (DateTime.Compare(DateTime.Now, t) > 0)
					{
						ShowLog("证书已过期");
						return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				ShowLog("获证书出错" + ex.ToString());
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override RtnMsg ProcessTBFileRequest(TBFileCAContext d)
		{
			// Creates the holder when it is absent so the fields below can be assigned.
			if (d.body.qrinfo.certobject == null)
			{
				d.body.qrinfo.certobject = new CertObject();
			}
			CAInit(-1);
			CertInit(0, "", "");
			d.body.qrinfo.certobject.devicenum = GetDeviceNum();
			d.body.qrinfo.certobject.dognum = GetCertSN();
			d.body.qrinfo.certobject.signcert = GetCertConext();
			d.body.qrinfo.certobject.decryptcert = GetCertEncrypt();
			// Each bean is changed in place: its signed value comes from its org value.
			for (int i = 0; i < d.body.qrinfo.signatureobjects.Count; i++)
			{
				SignBean signBean = d.body.qrinfo.signatureobjects[i];
				signBean.signed = SignData(signBean.org, 0);
			}
			for (int j = 0; j < d.body.qrinfo.decryptobjects.Count; j++)
			{
				DecryBean decryBean = d.body.qrinfo.decryptobjects[j];
				// The decrypted result replaces org, keeping the encrypted input in encryed.
				decryBean.org = GetDecryptSK(decryBean.encryed);
			}
			return RtnMsg.Good;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected TbFileBuilder()
		{
			// Starts both names as empty strings rather than null.
			ProviderName = "";
			ContainerName = "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static TbFileBuilder()
		{
			// Sets the shared static values once, before first use of the type; they stay public
			// and writable afterwards.
			PrimaryProviderType = 12u;
			AcquireFlagNewKeyset = 8u;
			AcquireFlagMachineKeyset = 32u;
			AcquireFlagSilent = 4026531840u;
			FallbackProviderType = 18u;
			HashAlgorithmId = 32772u;
			KeyAlgorithmId = 26115u;
		}
	}
}
