// Stands in for the message table NorberelMessage.PageMessage (the checker's numbered page
// messages), which is not in the first commit. GetInfo(n).MessValue would give message n's text.
// None is decoded here and no plain text is put in its place: MessValue is a marker naming the
// number, "<hidden n>", so that the calling code compiles and runs.
namespace NorberelMessage
{
    public class MessInfo
    {
        public int MessId { get; set; }

        public string MessValue { get; set; }
    }

    public static class PageMessage
    {
        public static MessInfo GetInfo(int id)
        {
            return new MessInfo { MessId = id, MessValue = "<hidden " + id + ">" };
        }
    }
}
