// Stand-in for 010's missing string decoder lR2KGa6nQfEUU6ykRa.StringDecoder (MessageObject;
// 010's code also names it Resources.StringDecoder). The decoder and its table are not in the
// first commit. By the project's rule no hidden string is decoded here: each call returns a
// marker naming its key, such as "<hidden 10182>", so the callers compile and show which hidden
// string they would have used.
namespace lR2KGa6nQfEUU6ykRa
{
    public static class StringDecoder
    {
        public static string ikhQPQs4TM(int key)
        {
            return "<hidden " + key + ">";
        }

        public static string Decode(int key)
        {
            return "<hidden " + key + ">";
        }
    }
}
