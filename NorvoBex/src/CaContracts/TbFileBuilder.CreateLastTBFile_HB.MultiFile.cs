using System;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows.Forms;
using log4net;
using log4net.Core;
using Microsoft.Win32;

namespace CaContracts
{
	internal abstract partial class TbFileBuilder : NorvoBex.CABase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CreateLastTBFile_HB(string inputfile, int inputcnt, string outputfile, string sn, string cert, int isPseudoDetach, short bAttach, string platemd5, string platesn, string companyCode, string contract, string appSn2, string themeInfo, string extendedParas)
		{
			try
			{
				ShowLog(StringResources.StringTable.GetString2(83208));
				ShowLog(StringResources.StringTable.GetString2(83288));
				string text;
				string certContext = "";
				string certSn = "";
				string certSerial = "";
				if (string.IsNullOrEmpty(inputfile) || string.IsNullOrEmpty(outputfile))
				{
					return StringResources.StringTable.GetString2(89092);
				}
				ShowLog(StringResources.StringTable.GetString2(83346));
				if (bAttach > 1 || bAttach < 0)
				{
					return StringResources.StringTable.GetString2(89108);
				}
				if (!File.Exists(cert))
				{
					ShowLog(StringResources.StringTable.GetString2(87286));
					return StringResources.StringTable.GetString2(89124);
				}
				string certinfo = File.ReadAllText(cert).Replace(StringResources.StringTable.GetString2(82702), "").Replace(StringResources.StringTable.GetString2(82760), "");
				if (isPseudoDetach != 0 && isPseudoDetach != 1 && !this.IsCertificateUsable(certinfo))
				{
					return StringResources.StringTable.GetString2(69826);
				}
				string[] array = new string[inputcnt];
				string text2 = inputfile;
				for (int i = 0; i < inputcnt; i++)
				{
					int num2 = text2.IndexOf(NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
					if (num2 > 0)
					{
						array[i] = text2.Substring(0, num2);
						text2 = text2.Substring(num2 + NorvoBex.ComFunction.SPLITSTR_FILE_MULTI.Length);
					}
					else
					{
						array[i] = text2;
					}
				}
				string[] array2 = new string[inputcnt];
				string text4 = sn;
				for (int i = 0; i < inputcnt; i++)
				{
					int num3 = text4.IndexOf(NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
					if (num3 > 0)
					{
						array2[i] = text4.Substring(0, num3);
						text4 = text4.Substring(num3 + NorvoBex.ComFunction.SPLITSTR_FILE_MULTI.Length);
					}
					else
					{
						array2[i] = text4;
					}
				}
				ShowLog(StringResources.StringTable.GetString2(87326) + array[0] + StringResources.StringTable.GetString2(87354) + (inputcnt > 1 ? array[1] : ""));
				string[] array3 = new string[inputcnt];
				string[] array4 = new string[inputcnt];
				string text6 = "";
				string text7 = "";
				ShowLog(StringResources.StringTable.GetString2(83464));
				string text8 = Application.StartupPath + StringResources.StringTable.GetString2(83610);
				for (int i = 0; i < inputcnt; i++)
				{
					text6 = Guid.NewGuid().ToString().Replace(StringResources.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringResources.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringResources.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringResources.StringTable.GetString2(68788), "");
					try
					{
						if (!string.IsNullOrEmpty(array2[i]))
						{
							text7 = NorvoBex.ComFunction.GetMD5(array2[i]);
							char[] array5 = text7.ToCharArray();
							char[] array6 = new char[array5.Length];
							for (int j = 0; j < array5.Length; j++)
							{
								if (j == 0)
								{
									array6[j] = array5[array5.Length - 1];
								}
								else if (j == Convert.ToInt32(array5.Length) - 1)
								{
									array6[j] = array5[0];
								}
								else
								{
									array6[j] = array5[j];
								}
							}
							text7 = new string(array6);
						}
						else
						{
							ShowLog(StringResources.StringTable.GetString2(88966));
							return StringResources.StringTable.GetString2(69826);
						}
					}
					catch (Exception ex)
					{
						ShowLog(StringResources.StringTable.GetString2(88994) + ex.ToString());
						return StringResources.StringTable.GetString2(69826);
					}
					NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(83542), 5m);
					ShowLog(StringResources.StringTable.GetString2(83562));
					string text9 = "";
					isPseudoDetach = (short)isPseudoDetach;
					try
					{
						if (File.Exists(text8))
						{
							File.Delete(text8);
						}
					}
					catch (Exception)
					{
						ShowLog(StringResources.StringTable.GetString2(83676));
						return StringResources.StringTable.GetString2(69826);
					}
					certContext = this.GetCertEncrypt();
					string certContent = this.GeneralEncryTBRCer(certContext);
					certSn = this.GetCertConext();
					ShowLog(StringResources.StringTable.GetString2(83752) + certSn);
					string certificateInfo = this.GetCertContent(certSn, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
					certSerial = this.GetCertSN();
					if (this.IsNeedCheckGetCertSN() && certificateInfo.Replace(StringResources.StringTable.GetString2(80896), "").ToUpper() != certSerial.Replace(StringResources.StringTable.GetString2(80896), "").ToUpper())
					{
						ShowLog(StringResources.StringTable.GetString2(83776) + certificateInfo + StringResources.StringTable.GetString2(83816) + certSerial);
						return StringResources.StringTable.GetString2(69826);
					}
					if (isPseudoDetach != -1)
					{
						string certificateInfo2 = this.GetCertContent(certContext, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
						string certificateInfo3 = this.GetCertContent(certSn, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
						if (string.IsNullOrEmpty(certificateInfo2))
						{
							ShowLog(StringResources.StringTable.GetString2(83878));
							return StringResources.StringTable.GetString2(69826);
						}
						if (string.IsNullOrEmpty(certificateInfo3))
						{
							ShowLog(StringResources.StringTable.GetString2(83954));
							return StringResources.StringTable.GetString2(69826);
						}
						if (certificateInfo2 != certificateInfo3)
						{
							ShowLog(StringResources.StringTable.GetString2(84030) + certificateInfo2 + StringResources.StringTable.GetString2(84098) + certificateInfo3);
							return StringResources.StringTable.GetString2(69826);
						}
					}
					if (isPseudoDetach == -1)
					{
						ShowLog(StringResources.StringTable.GetString2(84152));
						text9 = this.GetEncryptSK(text6, cert);
						if (text9 == "")
						{
							ShowLog(StringResources.StringTable.GetString2(84178));
							return StringResources.StringTable.GetString2(69826);
						}
					}
					else if (isPseudoDetach == 0)
					{
						ShowLog(StringResources.StringTable.GetString2(87372));
					}
					else if (isPseudoDetach == 1)
					{
						ShowLog(StringResources.StringTable.GetString2(87262));
						ShowLog(StringResources.StringTable.GetString2(84246) + certContext);
						if (string.IsNullOrEmpty(certContent))
						{
							ShowLog(StringResources.StringTable.GetString2(84280));
							return StringResources.StringTable.GetString2(87846);
						}
						text9 = this.GetEncryptSK(text6, certContent);
						ShowLog(StringResources.StringTable.GetString2(84324));
						if (this.GetDecryptSK(text9) != text6)
						{
							ShowLog(StringResources.StringTable.GetString2(84366));
							return StringResources.StringTable.GetString2(89124);
						}
					}
					else if (isPseudoDetach == 2)
					{
						ShowLog(StringResources.StringTable.GetString2(84428));
						string text10 = text9 = this.GetEncryptSK(text6, cert);
						ShowLog(StringResources.StringTable.GetString2(84246) + certContext);
						if (string.IsNullOrEmpty(certContent))
						{
							ShowLog(StringResources.StringTable.GetString2(84280));
							return StringResources.StringTable.GetString2(87846);
						}
						text9 = this.GetEncryptSK(text9, certContent);
						if (text9 == "")
						{
							ShowLog(StringResources.StringTable.GetString2(84178));
							return StringResources.StringTable.GetString2(69826);
						}
						string str = NorvoBex.ComFunction.Encrypt3DES(text9, text7);
						if (this.GetDecryptSK(text9) != text10)
						{
							ShowLog(StringResources.StringTable.GetString2(84366));
							return StringResources.StringTable.GetString2(89140);
						}
						text9 = text9 + StringResources.StringTable.GetString2(89030) + str;
					}
					else if (isPseudoDetach == 3)
					{
						string text11 = "";
						ShowLog(StringResources.StringTable.GetString2(84520));
						ShowLog(StringResources.StringTable.GetString2(84246) + certContext);
						if (string.IsNullOrEmpty(certContent))
						{
							ShowLog(StringResources.StringTable.GetString2(84280));
							return StringResources.StringTable.GetString2(87846);
						}
						text11 = (text9 = this.GetEncryptSK(text6, certContent));
						if (this.GetDecryptSK(text11) != text6)
						{
							ShowLog(StringResources.StringTable.GetString2(87390));
							return StringResources.StringTable.GetString2(89156);
						}
						text9 = this.GetEncryptSK(text9, cert);
						if (text9 == "")
						{
							ShowLog(StringResources.StringTable.GetString2(84178));
							return StringResources.StringTable.GetString2(69826);
						}
					}
					array4[i] = text9;
					array3[i] = text6;
				}
				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(84698), 10m);
				text = string.Format(StringResources.StringTable.GetString2(84732));
				ShowLog(text);
				if (File.Exists(outputfile))
				{
					ShowLog(StringResources.StringTable.GetString2(84760));
					try
					{
						File.Delete(outputfile);
					}
					catch (Exception ex2)
					{
						ShowLog(StringResources.StringTable.GetString2(84786));
						ShowLog(StringResources.StringTable.GetString2(84798) + ex2.Message + StringResources.StringTable.GetString2(77326) + ex2.StackTrace);
						return StringResources.StringTable.GetString2(89172);
					}
				}
				FileStream fileStream = File.Open(outputfile, FileMode.Create, FileAccess.Write);
				ShowLog(StringResources.StringTable.GetString2(84846));
				this.WriteUtf8Text(fileStream, StringResources.StringTable.GetString2(84862));
				this.WriteUtf8Text(fileStream, StringResources.StringTable.GetString2(84946));
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85078), platemd5);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85108), platesn);
				ShowLog(StringResources.StringTable.GetString2(85132));
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85168), certSerial);
				text = string.Format(StringResources.StringTable.GetString2(85200));
				ShowLog(text);
				this.WriteUtf8Text(fileStream, StringResources.StringTable.GetString2(85254));
				IntPtr hProv = IntPtr.Zero;
				ShowLog(StringResources.StringTable.GetString2(85284));
				if (!CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, 0u) && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne) && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo) && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
				{
					CryptAcquireContextW(ref hProv, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
				}
				ShowLog(StringResources.StringTable.GetString2(85308));
				IntPtr hKey = IntPtr.Zero;
				IntPtr ptr2 = IntPtr.Zero;
				IntPtr[] array7 = new IntPtr[inputcnt];
				for (int i = 0; i < inputcnt; i++)
				{
					CryptCreateHash(hProv, HashAlgorithmId, 0u, 0u, ref ptr2);
					byte[] array8 = new byte[text6.Length];
					for (int k = 0; k < array3[i].Length; k++)
					{
						array8[k] = (byte)array3[i][k];
					}
					CryptHashData(ptr2, array8, (uint)array8.Length, 0u);
					bool keyDerived = CryptDeriveKey(hProv, KeyAlgorithmId, ptr2, 0u, ref hKey);
					CryptDestroyHash(ptr2);
					if (!keyDerived)
					{
						if (hProv != IntPtr.Zero)
						{
							CryptReleaseContext(hProv, 0u);
						}
						fileStream.Close();
						return StringResources.StringTable.GetString2(69826);
					}
					array7[i] = hKey;
				}
				string path = outputfile + StringResources.StringTable.GetString2(84834);
				FileStream fileStream2 = File.Open(path, FileMode.Create, FileAccess.Write);
				for (int i = 0; i < inputcnt; i++)
				{
					if (i > 0)
					{
						byte[] bytes = Encoding.UTF8.GetBytes(NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
						fileStream2.Write(bytes, 0, bytes.Length);
						this.WriteUtf8Text(fileStream, NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
					}
					int num4 = 777;
					byte[] array9 = new byte[num4];
					byte[] array10 = new byte[1200];
					int num5 = 0;
					int num6 = 0;
					long num7 = new FileInfo(array[i]).Length;
					NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(85332), 20m);
					FileStream fileStream3 = File.Open(array[i], FileMode.Open, FileAccess.Read, FileShare.Read);
					int num8 = 0;
					do
					{
						num5 = fileStream3.Read(array9, 0, 768);
						if (num5 == 0)
						{
							break;
						}
						num6 += num5;
						if (num6 < num7)
						{
							CryptEncrypt(array7[i], IntPtr.Zero, false, 0, array9, ref num5, num4);
						}
						else
						{
							CryptEncrypt(array7[i], IntPtr.Zero, true, 0, array9, ref num5, num4);
						}
						num5 = NorvoBex.ComFunction.Base64Enc(array9, array10, num5);
						fileStream.Write(array10, 0, num5);
						fileStream2.Write(array10, 0, num5);
						decimal num9 = (decimal)num6 * 70/(decimal)num7 +20m;
						if (num8 % 50 == 0)
						{
							NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(85368) + num9.ToString().Split(new char[]
							{
								'.'
							})[0] + StringResources.StringTable.GetString2(85406), num9);
						}
						num8++;
					}
					while (num6 < num7);
					fileStream3.Close();
				}
				fileStream2.Close();
				if (hKey != IntPtr.Zero)
				{
					CryptDestroyKey(hKey);
				}
				if (hProv != IntPtr.Zero)
				{
					CryptReleaseContext(hProv, 0u);
				}
				this.WriteUtf8Text(fileStream, StringResources.StringTable.GetString2(85412));
				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(85448), 90m);
				text = string.Format(StringResources.StringTable.GetString2(85492));
				ShowLog(text);
				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(85562), 92m);
				this.WriteUtf8Text(fileStream, StringResources.StringTable.GetString2(87442));
				string[] array11 = new string[inputcnt];
				string text12 = "";
				for (int i = 0; i < inputcnt; i++)
				{
					if (i > 0)
					{
						text12 += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
						this.WriteUtf8Text(fileStream, NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
					}
					array11[i] = this.SignFileWithSha1(array[i].ToString(), bAttach);
					ShowLog(array[i].ToString());
					text12 += array11[i];
					this.WriteUtf8Text(fileStream, array11[i]);
				}
				this.WriteUtf8Text(fileStream, StringResources.StringTable.GetString2(87488));
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85672), NorvoBex.ComFunction.HashString(text12));
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85724), certinfo);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85766), certContext);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85808), certSn);
				this.WriteUtf8Text(fileStream, StringResources.StringTable.GetString2(87540));
				string text13 = "";
				for (int i = 0; i < inputcnt; i++)
				{
					if (i > 0)
					{
						text13 += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
						this.WriteUtf8Text(fileStream, NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
					}
					text13 += array4[i];
					this.WriteUtf8Text(fileStream, array4[i]);
				}
				this.WriteUtf8Text(fileStream, StringResources.StringTable.GetString2(87578));
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85870), NorvoBex.ComFunction.HashString(text13));
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85914), companyCode);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85938), contract);
				string text15 = this.GetCertUnitName();
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(85966), text15);
				string text16 = DateTime.Now.ToString(StringResources.StringTable.GetString2(85986));
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86028), text16);
				text = this.GetCurrentMachineKey();
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86052), text);
				text = text16 + text;
				text = NorvoBex.ComFunction.HashString(text);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86076), text);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86108), appSn2);
				text = text16 + appSn2;
				text = NorvoBex.ComFunction.HashString(text);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86126), text);
				string text17 = "";
				string s = "";
				for (int i = 0; i < inputcnt; i++)
				{
					ShowLog(StringResources.StringTable.GetString2(83508));
					s += NorvoBex.ComFunction.HashString(File.ReadAllBytes(array[i]), NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
					ShowLog(StringResources.StringTable.GetString2(83484));
					text17 += NorvoBex.ComFunction.HashStringNew(array3[i]);
					if (i + 1 < inputcnt)
					{
						s += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
						text17 += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
					}
				}
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86162), text17 + StringResources.StringTable.GetString2(86152) + s);
				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(86180),94m);
				string value2 = NorvoBex.ComFunction.HashFile(path, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				if (File.Exists(path))
				{
					File.Delete(path);
				}
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86230), value2);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86244), StringResources.StringTable.GetString2(86264));
				string data = value2 + StringResources.StringTable.GetString2(68794) + text12 + StringResources.StringTable.GetString2(68794) + companyCode + StringResources.StringTable.GetString2(68794) + contract + StringResources.StringTable.GetString2(68794) + text15 + StringResources.StringTable.GetString2(86272);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86338), this.EncryptStr(StringResources.StringTable.GetString2(86306), data));
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86356), extendedParas);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86376), themeInfo);
				text = text16 + extendedParas + themeInfo;
				text = NorvoBex.ComFunction.HashString(text);
				this.WriteXmlSection(fileStream, StringResources.StringTable.GetString2(86402), text);
				this.WriteUtf8Text(fileStream, StringResources.StringTable.GetString2(86436));
				fileStream.Flush();
				fileStream.Close();
				ShowLog(StringResources.StringTable.GetString2(86458));
				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(86494), 95m);
				text = string.Format(StringResources.StringTable.GetString2(86538));
				ShowLog(text);
				if (isPseudoDetach == 2 || isPseudoDetach == 3)
				{
					try
					{
						ShowLog(StringResources.StringTable.GetString2(86568) + text8);
						if (File.Exists(text8))
						{
							ShowLog(StringResources.StringTable.GetString2(86582));
							string savedCert = File.ReadAllText(text8);
							if (certContext != savedCert)
							{
								ShowLog(StringResources.StringTable.GetString2(86608));
								ShowLog(StringResources.StringTable.GetString2(86646) + savedCert);
								ShowLog(StringResources.StringTable.GetString2(86674) + certContext);
								return StringResources.StringTable.GetString2(89188);
							}
						}
						else
						{
							ShowLog(StringResources.StringTable.GetString2(86722));
						}
					}
					catch (Exception ex4)
					{
						ShowLog(StringResources.StringTable.GetString2(86750));
						ShowLog(StringResources.StringTable.GetString2(86760) + ex4.Message + StringResources.StringTable.GetString2(77326) + ex4.StackTrace);
						return StringResources.StringTable.GetString2(89204);
					}
				}

				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(86836), 100m);
				ShowLog(StringResources.StringTable.GetString2(86890));
				string[] array12 = new string[inputcnt];
				string text18 = "";
				string text19 = "";
				for (int i = 0; i < inputcnt; i++)
				{
					string text20 = outputfile + i.ToString() + StringResources.StringTable.GetString2(86910);
					array12[i] = text20;
					text18 += text20;
					text19 += array3[i];
					if (i != inputcnt - 1)
					{
						text18 += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
						text19 += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
					}
				}
				ShowLog(StringResources.StringTable.GetString2(87622) + outputfile + StringResources.StringTable.GetString2(87656) + text18 + StringResources.StringTable.GetString2(87690) + inputcnt.ToString());
				if (this.DecryptFileEx(outputfile, text18, text19, inputcnt, null))
				{
					ShowLog(StringResources.StringTable.GetString2(86922));
					string text21 = "";
					bool allVerified = true;
					for (int i = 0; i < inputcnt; i++)
					{
						text21 = this.FileVerify(array12[i], certSn, array11[i].ToString(), bAttach, null, 0, 1);
						if (text21 == StringResources.StringTable.GetString2(11324))
						{
							File.Delete(array12[i]);
						}
						else
						{
							allVerified = false;
						}
					}
					if (allVerified && text21 == StringResources.StringTable.GetString2(11324))
					{
						text = string.Format(StringResources.StringTable.GetString2(87742));
						ShowLog(text);
						return StringResources.StringTable.GetString2(11324);
					}
				}
				ShowLog(StringResources.StringTable.GetString2(84798));
			}
			catch (Exception ex3)
			{
				ShowLog(StringResources.StringTable.GetString2(86994) + ex3.StackTrace + StringResources.StringTable.GetString2(77326) + ex3.ToString());
			}
			return StringResources.StringTable.GetString2(69826);
		}
	}
}
