/*
 * Copies files through the Windows shell's SHFileOperation. The call can show the shell's progress
 * window and allows undo.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Alvorio.QB.ZLGLCommon
{
	public static class SHCopy
	{
		/// <summary>
		/// Field order and the Unicode charset must match the native structure exactly, because the
		/// shell reads the fields by position; reordering them breaks the call.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public class SHFILEOPSTRUCT
		{
			public IntPtr hwnd;

			public uint wFunc;

			public string pFrom;

			public string pTo;

			public ushort fFlags;

			public int fAnyOperationsAborted;

			public IntPtr hNameMappings;

			public string lpszProgressTitle;
		}

		private const int FO_MOVE = 1;

		private const int FO_COPY = 2;

		private const int FO_DELETE = 3;

		private const ushort FOF_NOCONFIRMATION = 16;

		private const ushort FOF_ALLOWUNDO = 64;

		private const ushort FOF_FILESONLY = 128;

		private const ushort FOF_NOCONFIRMMKDIR = 512;

		[DllImport("shell32.dll", EntryPoint = "SHFileOperation", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool SHFileOperation([In][Out] SHFILEOPSTRUCT str);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CopyFile(string source, string dis)
		{
			// SHFileOperation returns zero on success, and the bool marshalling turns zero into
			// false, so the negation makes CopyFile return true when the copy succeeds.
			return !SHFileOperation(new SHFILEOPSTRUCT
			{
				wFunc = FO_COPY,
				pFrom = source + EncryptedStrings.Get(2046),
				pTo = dis + EncryptedStrings.Get(2054),
				fFlags = FOF_ALLOWUNDO,
				lpszProgressTitle = EncryptedStrings.Get(2062)
			});
		}
	}
}
