/*
 * Locates a byte position inside a packaged file, signs or verifies files by hashing them, writes
 * UTF-8 section text into a stream, and turns strings to and from an uppercase hex cipher form.
 * SeekMarkerByte reads an optional header to learn the format and section count. It then scans the
 * stream for an ordered chain of marker strings and leaves the stream positioned just past the
 * last one. EncryptStr and DecryptEx share one key string and CipherEngine.Transform, and convert
 * between bytes and hex through the two nibble helpers. Most remaining overrides return fixed
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CipherCore;
using NorvoBex;

namespace CaContracts;


internal abstract partial class TbFileBuilder : CABase
{
	/// <summary>
	/// Returns a marker byte and moves stream d to just after the e-th section marker that follows
	/// a leading marker. If o is empty or i is 0, both are first read from the file header. The
	/// byte is 60 when e is -1 or e + 1 == i, and 42 otherwise; for example, with i = 3, e = 2
	/// gives 60 and e = 0 gives 42. In the compact format with p == 0, the byte is instead the
	/// first character of CompactSectionMarker.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static byte SeekMarkerByte(FileStream d, int e, int i, string o = "3", AlvorioCAType.EpCreateTBFileOrgFileType p = AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, long t = 0L)
	{
		byte result;
		// Version o or count i missing means the header must supply them; regex group 1 becomes i,
		// and a missing match or non-numeric group throws.
		if (o == "" || i == 0)
		{
			byte[] headerBytes = new byte[1024];
			// A short read leaves the rest of the buffer zero, and those zeros are decoded along
			// with the header text.
			d.Read(headerBytes, 0, headerBytes.Length);
			string header = Encoding.UTF8.GetString(headerBytes);
			if (header.Contains(StringTable.StringTable.GetString2(90254)))
			{
				o = StringTable.StringTable.GetString2(68712);
			}
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(StringTable.StringTable.GetString2(90268), System.Text.RegularExpressions.RegexOptions.Singleline);
			System.Text.RegularExpressions.Match match = regex.Match(header);
			if (match.Success)
			{
				try
				{
					i = Convert.ToInt32(match.Groups[1].Value);
				}
				catch
				{
					throw new Exception(StringTable.StringTable.GetString2(90322));
				}
			}
			else
			{
				throw new Exception(StringTable.StringTable.GetString2(90360));
			}
			// Rewinds so that the marker scan below starts from byte 0 and not after the header
			// block.
			d.Seek(0L, SeekOrigin.Begin);
		}
		List<string> markers = new List<string>();
		byte markerByte = 60;
		// A version ordering below the reference string selects the full-marker layout, which
		// rejects p == 0. Otherwise p == 0 selects the compact layout with one leading marker plus
		// e SectionMarkers. Any other p expects the leading marker, one CompactSectionMarker, then
		// e more.
		if (string.Compare(o, StringTable.StringTable.GetString2(68712)) < 0)
		{
			if ((int)p == 0)
			{
				throw new Exception(StringTable.StringTable.GetString2(90398));
			}
			markers.Add(StringTable.StringTable.GetString2(85254));
			markerByte = 60;
			if (e == -1)
			{
				markerByte = 60;
			}
			else
			{
				markerByte = ((e + 1 == i) ? ((byte)60) : ((byte)42));
				for (int j = 0; j < e; j++)
				{
					markers.Add(ComFunction.SectionMarker);
				}
			}
		}
		else if ((int)p == 0)
		{
			markers.Add(StringTable.StringTable.GetString2(85254));
			markerByte = (byte)ComFunction.CompactSectionMarker[0];
			for (int k = 0; k < e; k++)
			{
				markers.Add(ComFunction.SectionMarker);
			}
		}
		else
		{
			markers.Add(StringTable.StringTable.GetString2(85254));
			markers.Add(ComFunction.CompactSectionMarker);
			markerByte = 60;
			if (e == -1)
			{
				markerByte = 60;
			}
			else
			{
				markerByte = ((e + 1 == i) ? ((byte)60) : ((byte)42));
				for (int l = 0; l < e; l++)
				{
					markers.Add(ComFunction.CompactSectionMarker);
				}
			}
		}
		int readCount = 0;
		// The file is scanned in 1 MiB chunks, and matchIndex carries across chunk boundaries, so
		// a marker split between two reads still matches.
		int bufferSize = 1048576;
		byte[] buffer = new byte[bufferSize];
		int matchIndex = 0;
		do
		{
			readCount = d.Read(buffer, 0, bufferSize);
			for (int m = 0; m < readCount; m++)
			{
				// Markers must appear in list order; a mismatching byte resets progress to the
				// start of the current marker.
				if (markers[0][matchIndex] == buffer[m])
				{
					matchIndex++;
					if (matchIndex == markers[0].Length)
					{
						markers.RemoveAt(0);
						matchIndex = 0;
						if (markers.Count == 0)
						{
							// Stream position is at the end of the chunk, so it steps back over
							// the unread tail; with readCount 100 and m 39, it moves back 60 bytes
							// to sit right after byte 39.
							d.Position -= readCount - m - 1;
							result = markerByte;
							return result;
						}
					}
				}
				else
				{
					matchIndex = 0;
				}
			}
		}
		while (readCount > 0);
		// Reached only when the stream ends before every marker has been found.
		throw new Exception(StringTable.StringTable.GetString2(90432));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[Obsolete("下次去掉")]
	protected void LogInfo2(string d)
	{
		WriteLog(CABase.LogLevel.Info, d);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[Obsolete("应该用重载方法")]
	public string SignFileWithSha1(string d, short e)
	{
		// The file is hashed with SHA-1, the hash is logged, and the hash string is signed with
		// SignData mode 0; e is not used.
		string inputStr = ComFunction.HashFile(d, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
		ShowLog(StringTable.StringTable.GetString2(90462) + inputStr);
		return SignData(inputStr, 0);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string SignFile(string d, AlvorioCAType.EpCreateTBFileHashMode e)
	{
		// Same as the SHA-1 variant, but the caller chooses the hash algorithm.
		string inputStr = ComFunction.HashFile(d, e);
		ShowLog(StringTable.StringTable.GetString2(90462) + inputStr);
		return SignData(inputStr, 0);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string FileVerify(string d, string e, string i, short o, string p, short t, short @as)
	{
		// The file is hashed with SHA-1 regardless of the other arguments, which pass unchanged to
		// DataVerify with the hash.
		string inputStr = ComFunction.HashFile(d, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
		return DataVerify(inputStr, e, i, o, p, t, @as);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string GetSeparatorC()
	{
		return compactSeparator;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string GetSeparator()
	{
		return VLidsiswDf;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected string GetValueByPrefix(string d, string e)
	{
		// Returns the text after the prefix in the first comma-separated part that starts with it,
		// or "" if none does; "a=1,b=2" with "b=" gives "2".
		foreach (string part in d.Split(new char[1] { ',' }))
		{
			if (part.StartsWith(e))
			{
				return part.Substring(e.Length);
			}
		}
		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void WriteXmlSection(FileStream d, string e, string i)
	{
		// Content i passes through ComFunction.ReplaceXmlSpc and is written between an opening
		// piece and a closing piece, both built around name e, at the stream's current position.
		WriteUtf8Text(d, StringTable.StringTable.GetString2(81586) + e + StringTable.StringTable.GetString2(81604));
		WriteUtf8Text(d, ComFunction.ReplaceXmlSpc(i));
		WriteUtf8Text(d, StringTable.StringTable.GetString2(90490) + e + StringTable.StringTable.GetString2(90498));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void WriteXmlSectionAlt(FileStream d, string e, string i)
	{
		// Differs from WriteXmlSection only in the text written after the name in the opening
		// piece.
		WriteUtf8Text(d, StringTable.StringTable.GetString2(81586) + e + StringTable.StringTable.GetString2(90508));
		WriteUtf8Text(d, ComFunction.ReplaceXmlSpc(i));
		WriteUtf8Text(d, StringTable.StringTable.GetString2(90490) + e + StringTable.StringTable.GetString2(90498));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void WriteUtf8Text(FileStream d, string e)
	{
		// Encoding.GetBytes emits no byte-order mark, so pieces can be appended mid-file.
		byte[] textBytes = Encoding.UTF8.GetBytes(e);
		d.Write(textBytes, 0, textBytes.Length);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string GetDeviceNum()
	{
		// This builder reports no device number, company, signature information, certificate SKID
		// or subject; those getters and DecryptDataOnServer return "".
		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string GetDevCompany()
	{
		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string GetDeviceNumWithLic(string lic)
	{
		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string GetSignatureInfo(string lic)
	{
		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string GetCertSKID()
	{
		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override Dictionary<string, string> T_SignInfo()
	{
		return new Dictionary<string, string>();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string CheckKey()
	{
		return StringTable.StringTable.GetString2(150);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string CheckCert()
	{
		return StringTable.StringTable.GetString2(81660);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	[Obsolete("重写代码，逻辑一塌糊涂，不允许再用！")]
	public override string GetCertContent(string certB64, AlvorioCAType.X509Struct ELx)
	{
		try
		{
			// The certificate is built from the UTF-8 bytes of certB64. Parse failures and
			// unlisted fields both return "".
			X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(certB64));
			switch (ELx)
			{
			case AlvorioCAType.X509Struct.SUBJECT:
				return x509Certificate.Subject;
			case AlvorioCAType.X509Struct.SERIALNUMBER:
				return x509Certificate.SerialNumber;
			case AlvorioCAType.X509Struct.NOTAFTER:
				// NotAfter is a local DateTime formatted with the current culture.
				return x509Certificate.NotAfter.ToString();
			case AlvorioCAType.X509Struct.ISSUER:
				return x509Certificate.Issuer;
			default:
				return "";
			}
		}
		catch (Exception)
		{
			return "";
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override bool NeedRootCheck()
	{
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override int CheckPinLevel()
	{
		// Fixed PIN level, alongside fixed true results for the root-check and silent-install
		// queries.
		return 9;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override bool IsSilentInstall()
	{
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string GetCertSubject()
	{
		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string DecryptDataOnServer(string str)
	{
		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override int Repair4D2(int n)
	{
		return 0;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string GetUnitOrgNum()
	{
		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string EncryptStr(string S1, string S2, Encoding encType)
	{
		CipherEngine cipherEngine = new CipherEngine();
		byte[] encodedBytes = new byte[10240];
		char[] hexChars = new char[20480];
		string keyText = StringTable.StringTable.GetString2(90548);
		cipherEngine.FillBytes(encodedBytes, 0, 10240, 0);
		// The plaintext is S2, the MAC address, S1 and the current time joined by the same
		// separator, then encoded with encType.
		byte[] plainBytes = encType.GetBytes(S2 + StringTable.StringTable.GetString2(68788) + GetMacAddress() + StringTable.StringTable.GetString2(68788) + S1 + StringTable.StringTable.GetString2(68788) + DateTime.Now.ToString(StringTable.StringTable.GetString2(90590)));
		int plainLength = plainBytes.Length;
		byte[] keyBytes = encType.GetBytes(keyText);
		int keyLength = keyBytes.Length;
		// Rounds the length up to a multiple of 8, so 13 becomes 16; encryptedLength is then also
		// 16.
		plainLength = (int)((plainLength + 7) & 0xFFFFFFF8L);
		int encryptedLength = plainLength / 8 * 8;
		if (plainLength % 8 > 0)
		{
			encryptedLength += 8;
		}
		cipherEngine.Transform(encodedBytes, plainBytes, plainLength, keyBytes, keyLength, false);
		// Each cipher byte becomes two uppercase hex characters, high nibble first, so 0x3C
		// becomes "3C".
		for (int i = 0; i < encryptedLength; i++)
		{
			byte nibble = (byte)(encodedBytes[i] >> 4);
			hexChars[i * 2] = (char)NibbleToHexChar(nibble);
			nibble = (byte)(encodedBytes[i] & 0xF);
			hexChars[i * 2 + 1] = (char)NibbleToHexChar(nibble);
		}
		string hexText = "";
		// Copying stops at the first unused slot, giving exactly 2 × encryptedLength characters.
		for (int j = 0; j < hexChars.Length; j++)
		{
			if (hexChars[j] == '\0')
			{
				break;
			}
			hexText += hexChars[j];
		}
		return hexText;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string EncryptStr(string S1, string S2)
	{
		// Encoding.Default depends on the runtime and system, so output can differ between
		// machines for non-ASCII input.
		return EncryptStr(S1, S2, Encoding.Default);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static byte NibbleToHexChar(byte b)
	{
		// Values 0–9 map to '0'–'9', and 10–15 map to 'A'–'F'; for example, 11 + 55 = 66, which is
		// 'B'.
		if (b >= 0 && b <= 9)
		{
			b += 48;
		}
		else
		{
			b += 55;
		}
		return b;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static byte HexCharToNibble(byte b)
	{
		// This is the inverse for '0'–'9' and uppercase 'A'–'F'; for example, 'C' (67) − 55 = 12.
		if (b >= 48 && b <= 57)
		{
			b -= 48;
		}
		else
		{
			b -= 55;
		}
		return b;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string GetMacAddress()
	{
		try
		{
			string macAddress = "";
			// Returns the address of the first WMI instance whose boolean flag property is true,
			// with separator text removed. It returns "" if none qualifies or the query throws.
			ManagementClass managementClass = new ManagementClass(StringTable.StringTable.GetString2(82870));
			foreach (ManagementObject instance in managementClass.GetInstances())
			{
				// A null or non-boolean property value throws here and is caught, which yields "".
				if ((bool)instance[StringTable.StringTable.GetString2(82940)])
				{
					macAddress = instance[StringTable.StringTable.GetString2(82962)].ToString().Replace(StringTable.StringTable.GetString2(80512), StringTable.StringTable.GetString2(68788));
					break;
				}
			}
			return macAddress.Replace(StringTable.StringTable.GetString2(68788), "");
		}
		catch
		{
			return "";
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string DecryptEx(string S1, StringBuilder strRet)
	{
		byte[] cipherBytes = new byte[20480];
		CipherEngine cipherEngine = new CipherEngine();
		string keyText = StringTable.StringTable.GetString2(90548);
		byte[] keyBytes = Encoding.UTF8.GetBytes(keyText);
		byte[] hexBytes = Encoding.UTF8.GetBytes(S1);
		// Every two hex characters form one byte, so an odd trailing character is ignored.
		int hexLength = S1.Length;
		int keyLength = keyText.Length;
		int cipherLength = hexLength / 2;
		for (int i = 0; i < cipherLength; i++)
		{
			cipherBytes[i] = (byte)((HexCharToNibble(hexBytes[i * 2]) << 4) | HexCharToNibble(hexBytes[i * 2 + 1]));
		}
		byte[] plainBytes = new byte[20480];
		cipherEngine.Transform(plainBytes, cipherBytes, cipherLength, keyBytes, keyLength, true);
		string plainText = Encoding.UTF8.GetString(plainBytes);
		// Truncates at the first NUL, but only if it is not at index 0; TrimEnd then removes any
		// trailing NULs, because new char[1] holds '\0'.
		if (plainText.IndexOf('\0') > 0)
		{
			plainText = plainText.Substring(0, plainText.IndexOf('\0'));
		}
		strRet.Append(plainText.TrimEnd(new char[1]));
		// The decrypted text is returned through strRet; the return value is a fixed status
		// string.
		return StringTable.StringTable.GetString2(11324);
	}


}
