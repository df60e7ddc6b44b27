/*
 * Exposes nine read-only strings, each fetched once from ResourceStrings.StringLookup.GetString by
 * a fixed integer key, so later reads reuse the stored value.
 */
namespace Strings
{
	internal static class StringTable
	{
		internal static readonly string LookupStringOne;

		internal static readonly string LookupStringTwo;

		internal static readonly string LookupStringThree;

		internal static readonly string LookupStringFour;

		internal static readonly string LookupStringFive;

		internal static readonly string LookupStringSix;

		internal static readonly string LookupStringSeven;

		internal static readonly string LookupStringEight;

		internal static readonly string LookupStringNine;

		/// <summary>
		/// The runtime runs this once, before any field is first read; if a lookup throws, the type
		/// fails with TypeInitializationException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static StringTable()
		{
			// Keys rise unevenly (steps of 6, 8 and 16), so each field keeps its exact literal
			// key.
			LookupStringOne = ResourceStrings.StringLookup.GetString(1188);
			LookupStringTwo = ResourceStrings.StringLookup.GetString(1196);
			LookupStringThree = ResourceStrings.StringLookup.GetString(1204);
			LookupStringFour = ResourceStrings.StringLookup.GetString(1210);
			LookupStringFive = ResourceStrings.StringLookup.GetString(1218);
			LookupStringSix = ResourceStrings.StringLookup.GetString(1226);
			LookupStringSeven = ResourceStrings.StringLookup.GetString(1232);
			LookupStringEight = ResourceStrings.StringLookup.GetString(1240);
			LookupStringNine = ResourceStrings.StringLookup.GetString(1256);
		}
	}
}
