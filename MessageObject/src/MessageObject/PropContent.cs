/*
 * One parsed entry; Init fills only key and value, leaving region null.
 */
namespace MessageObject
{
    public class PropContent
    {
        public string key;
        public string value;
        public string region;
    }
}
