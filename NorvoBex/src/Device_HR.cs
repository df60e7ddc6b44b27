/*
 * Turns bytes into uppercase hexadecimal text and forwards device enumeration to the SKF_EnumDev
 * export of a native DLL. ToHexString walks the array and appends the two-character result of
 * byteHEX for each byte, so an empty array gives an empty string.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;



public class Device_HR
{
	[DllImport("mtoken_gm3000_tw.dll")]
	private static extern uint SKF_EnumDev(bool bPresent, StringBuilder szNameList, ref uint pulSize);

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string byteHEX(byte ib)
	{
		string hex = string.Empty;
		try
		{
			char[] hexDigits = new char[16]
			{
				'0',
				'1',
				'2',
				'3',
				'4',
				'5',
				'6',
				'7',
				'8',
				'9',
				'A',
				'B',
				'C',
				'D',
				'E',
				'F'
			};
			// The high nibble comes from shifting right four bits and masking, and the low nibble
			// from masking alone. For example, 0x3C gives '3' then 'C'.
			char[] value = new char[2]
			{
				hexDigits[(ib >> 4) & 0xF],
				hexDigits[ib & 0xF]
			};
			hex = new string(value);
		}
		catch (Exception)
		{
			new Exception(ResourceHost.StringTable.t6FpsLk51uC(1856));
		}
		return hex;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string ToHexString(byte[] bytes)
	{
		string hex = string.Empty;
		for (int i = 0; i < bytes.Length; i++)
		{
			hex += byteHEX(bytes[i]);
		}
		return hex;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public uint Dev_SKF_EnumDev(bool bPresent, StringBuilder szNameList, ref uint pulSize)
	{
		// pulSize is passed by reference, so the native call can write a new value back to the
		// caller.
		return SKF_EnumDev(bPresent, szNameList, ref pulSize);
	}
}
