/*
 * Base64Helper holds no state and has only an empty public constructor, marked to stay out of
 * inlining.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Alvorio.PingBiao.Bizlogic2
{
	/// <summary>
	/// Summary description for Base64Helper.
	/// </summary>
	public class Base64Helper
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
public Base64Helper()
			{

			}
}
}
