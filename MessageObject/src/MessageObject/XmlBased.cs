namespace MessageObject
{
    /// <summary>
    /// A profile kept in an XML file. Buffer opens an XmlBuffer on the file (locking it while
    /// the buffer is open when lockFile is true); the profile holds the open buffer until the
    /// buffer is closed, and hands the same one out again meanwhile.
    /// </summary>
    public abstract class XmlBased : Profile
    {
        internal XmlBuffer VYkRASA2y0;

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
            if (VYkRASA2y0 == null)
            {
                VYkRASA2y0 = new XmlBuffer(this, lockFile);
            }
            return VYkRASA2y0;
        }
    }
}
