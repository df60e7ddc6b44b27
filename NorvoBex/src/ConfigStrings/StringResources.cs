/*
 * Exposes twenty-nine public static strings, each looked up once through
 * StringTable.StringTable.GetString2 by the static constructor, so code reads a field instead of
 * repeating the table lookup. The fields are loaded in numeric order, 01 through 29.
 */
namespace ConfigStrings
{
	internal partial class StringResources
	{
		/// <summary>
		/// These fields hold null only until the static constructor finishes, which C# runs before
		/// the first access to any static member of this class. They stay writable, so an
		/// assignment elsewhere replaces the loaded text for every reader.
		/// </summary>
		public static string LookupString01;

		public static string LookupString02;

		public static string LookupString03;

		public static string LookupString04;

		public static string LookupString05;

		public static string LookupString06;

		public static string LookupString07;

		public static string LookupString08;

		public static string LookupString09;

		public static string LookupString10;

		public static string LookupString11;

		public static string LookupString12;

		public static string LookupString13;

		public static string LookupString14;

		public static string LookupString15;

		public static string LookupString16;

		public static string LookupString17;

		public static string LookupString18;

		public static string LookupString19;

		public static string LookupString20;

		public static string LookupString21;

		public static string LookupString22;

		public static string LookupString23;

		public static string LookupString24;

		public static string LookupString25;

		public static string LookupString26;

		public static string LookupString27;

		public static string LookupString28;

		public static string LookupString29;

		/// <summary>
		/// Lookup keys rise in steps of 12, with LookupStringN using 93414 + 12 × (N − 1); for
		/// example, N = 29 gives 93414 + 336 = 93750. If any GetString2 call throws, the type
		/// initializer fails and every later use of the class raises TypeInitializationException.
		/// </summary>
		static StringResources()
		{
			LookupString01 = StringTable.StringTable.GetString2(93414);
			LookupString02 = StringTable.StringTable.GetString2(93426);
			LookupString03 = StringTable.StringTable.GetString2(93438);
			LookupString04 = StringTable.StringTable.GetString2(93450);
			LookupString05 = StringTable.StringTable.GetString2(93462);
			LookupString06 = StringTable.StringTable.GetString2(93474);
			LookupString07 = StringTable.StringTable.GetString2(93486);
			LookupString08 = StringTable.StringTable.GetString2(93498);
			LookupString09 = StringTable.StringTable.GetString2(93510);
			LookupString10 = StringTable.StringTable.GetString2(93522);
			LookupString11 = StringTable.StringTable.GetString2(93534);
			LookupString12 = StringTable.StringTable.GetString2(93546);
			LookupString13 = StringTable.StringTable.GetString2(93558);
			LookupString14 = StringTable.StringTable.GetString2(93570);
			LookupString15 = StringTable.StringTable.GetString2(93582);
			LookupString16 = StringTable.StringTable.GetString2(93594);
			LookupString17 = StringTable.StringTable.GetString2(93606);
			LookupString18 = StringTable.StringTable.GetString2(93618);
			LookupString19 = StringTable.StringTable.GetString2(93630);
			LookupString20 = StringTable.StringTable.GetString2(93642);
			LookupString21 = StringTable.StringTable.GetString2(93654);
			LookupString22 = StringTable.StringTable.GetString2(93666);
			LookupString23 = StringTable.StringTable.GetString2(93678);
			LookupString24 = StringTable.StringTable.GetString2(93690);
			LookupString25 = StringTable.StringTable.GetString2(93702);
			LookupString26 = StringTable.StringTable.GetString2(93714);
			LookupString27 = StringTable.StringTable.GetString2(93726);
			LookupString28 = StringTable.StringTable.GetString2(93738);
			LookupString29 = StringTable.StringTable.GetString2(93750);
		}
	}
}
