/*
 * Keeps a message's name, label, tag and version in private fields read through public getters;
 * the setters are internal, so only code in the same assembly can change them.
 */
namespace Messaging
{
    class MessageHeader
    {
        private string name;
        private string label;
        /// <summary>
        /// Version starts at 1; name, label and tag start null.
        /// </summary>
        private int version = 1;
        private string tag;
        public string GetName()
        {
            return name;
        }
        internal void SetName(string value)
        {
            name = value;
        }
        public string GetLabel()
        {
            return label;
        }
        internal void SetLabel(string value)
        {
            label = value;
        }
        public int GetVersion()
        {
            return version;
        }
        internal void SetVersion(int value)
        {
            version = value;
        }
        public string GetTag()
        {
            return tag;
        }
        internal void SetTag(string value)
        {
            tag = value;
        }
    }
}
