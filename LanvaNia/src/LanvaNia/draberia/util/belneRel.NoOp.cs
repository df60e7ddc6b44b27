/*
 * Logging entry points whose bodies discard every message passed in.
 */
namespace LanvaNia.draberia.util
{
    class belneRel
    {
        public static void logWrite(string message)
        {
        }
        public static void LogTest(string message)
        {
        }
    }
}
