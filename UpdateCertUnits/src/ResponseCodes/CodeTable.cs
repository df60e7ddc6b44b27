/*
 * Defines the one status code, 200, that UpdateCert treats as success.
 */
using System.Runtime.CompilerServices;

namespace ResponseCodes
{
	internal class CodeTable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CodeTable()
		{
		}

		internal enum ResultCode
		{
			Success = 200
		}
	}
}
