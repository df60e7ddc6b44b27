/*
 * Handles a TB file request: ProcessTBFileRequest initializes the CA and certificate, writes the
 * device number, certificate serial and sign and decrypt certificates into the request's cert
 * object, then signs each signature entry and decrypts each encrypted entry in place.
 * IsCertificateUsable checks certificate type, serial and expiry in turn, and turns any exception
 * into false.
 */
using System;
using System.Runtime.CompilerServices;
using NorvoBex;

namespace CaContracts
{
	internal abstract partial class TbFileBuilder : CABase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete("不要再使用这个方法")]
		private bool IsCertificateUsable(string cert)
		{
			// Checks stop at the first failure. Serial and expiry failures log a message, while a
			// failed type check returns false without logging here. An exception, such as
			// Convert.ToDateTime rejecting the NOTAFTER text, is logged with its details and also
			// yields false.
			try
			{
				if (IsNeedCheckCertEncrypt() && !CheckZBRCerType(cert))
				{
					return false;
				}
				if (string.IsNullOrEmpty(GetCertContent(cert, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER)))
				{
					ShowLog(StringTable.StringTable.GetString2(93298));
					return false;
				}
				if (IsCheckOverdue())
				{
					string text = GetCertContent(cert, NorvoBex.AlvorioCAType.X509Struct.NOTAFTER);
					if (string.IsNullOrEmpty(text))
					{
						ShowLog(StringTable.StringTable.GetString2(93334));
						return false;
					}
					DateTime t = Convert.ToDateTime(text);
					// Only a local time strictly after NOTAFTER fails, so a certificate at its
					// exact expiry instant passes.
					if (DateTime.Compare(DateTime.Now, t) > 0)
					{
						ShowLog(StringTable.StringTable.GetString2(93364));
						return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(93384) + ex);
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override NorvoBex.TBFile.RtnMsg ProcessTBFileRequest(NorvoBex.TBFile.TBFileCAContext context)
		{
			// An existing cert object is kept, so other fields on it survive, and the four fields
			// below are overwritten either way.
			if (context.body.qrinfo.certobject == null)
			{
				context.body.qrinfo.certobject = new NorvoBex.TBFile.CertObject();
			}
			CAInit(-1);
			CertInit(0, "", "");
			context.body.qrinfo.certobject.devicenum = GetDeviceNum();
			context.body.qrinfo.certobject.dognum = GetCertSN();
			context.body.qrinfo.certobject.signcert = GetCertConext();
			context.body.qrinfo.certobject.decryptcert = GetCertEncrypt();
			// Results go into the beans already in each list, which the caller reads back through
			// the same context; an empty list skips its loop.
			for (int i = 0; i < context.body.qrinfo.signatureobjects.Count; i++)
			{
				NorvoBex.TBFile.SignBean signBean = context.body.qrinfo.signatureobjects[i];
				signBean.signed = SignData(signBean.org, 0);
			}
			for (int j = 0; j < context.body.qrinfo.decryptobjects.Count; j++)
			{
				NorvoBex.TBFile.DecryBean decryBean = context.body.qrinfo.decryptobjects[j];
				decryBean.org = GetDecryptSK(decryBean.encryed);
			}
			return NorvoBex.TBFile.RtnMsg.Good;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetIssuer()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string RenewalKey(int keyIndex, string certSN)
		{
			// Always throws, with code 0, an empty message and no inner exception.
			throw new NorvoBex.AlvorioCAException(0, "", null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected TbFileBuilder()
		{
			compactSeparator = StringTable.StringTable.GetString2(82814);
			VLidsiswDf = NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static TbFileBuilder()
		{
			AcquireFlagsPrimary = 12u;
			AcquireFlagsFallbackOne = 8u;
			AcquireFlagsFallbackTwo = 32u;
			AcquireFlagsFallbackThree = 4026531840u;
			FallbackProviderType = 18u;
			HashAlgorithmId = 32772u;
			KeyAlgorithmId = 26115u;
		}
	}
}
