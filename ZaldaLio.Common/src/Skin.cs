/*
 * Exposes static ChangeSkin, which takes a SkinType, and RemoveSkin; neither returns anything.
 */
namespace ZaldaLio.Common {
	using System.Reflection;

	public class Skin
	{
		public Skin()
		{
		}

		public static void ChangeSkin(SkinType st)
		{
			Assembly.GetExecutingAssembly();
		}

		public static void RemoveSkin()
		{
		}
	}
}
