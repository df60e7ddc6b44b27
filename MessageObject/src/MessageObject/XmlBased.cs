namespace MessageObject
{
    /// <summary>
    /// A profile kept in an XML file. Buffer opens an XmlBuffer on the file (locking it while
    /// the buffer is open when lockFile is true); the profile holds the open buffer until the
    /// buffer is closed, and hands the same one out again meanwhile.
    /// </summary>
    public abstract class XmlBased : Profile
    {
        internal XmlBuffer openBuffer;

        protected XmlBased()
        {
        }

        protected XmlBased(string fileName)
            : base(fileName)
        {
        }

        protected XmlBased(XmlBased profile)
            : base(profile)
        {
        }

        public XmlBuffer Buffer(bool lockFile)
        {
            if (openBuffer == null)
            {
                openBuffer = new XmlBuffer(this, lockFile);
            }
            return openBuffer;
        }
    }
}
