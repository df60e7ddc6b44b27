/*
 * Linear search for an int in an array, stopping at the first match.
 */
namespace LanvaNia.draberia.util
{
    class ArrayUtil
    {
        public static bool ContainsInt(int[] pages, int page)
        {
            bool result = false;
            // A null array holds nothing, so the result is false.
            if (null == pages) return result;
            foreach (int p in pages)
            {
                if (p == page)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}
