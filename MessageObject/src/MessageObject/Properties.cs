/*
 * Extends Profile with a list of key/value entries read line by line from the file named by
 * DefaultName. Every constructor leaves that list empty, so Init must run before props holds
 * anything.
 */
using System.Collections.Generic;
using System.IO;

using Resources = lR2KGa6nQfEUU6ykRa;
namespace MessageObject
{
    public class Properties : Profile
    {
        public List<PropContent> props;
        public override string DefaultName => DefaultNameWithoutExtension + Resources.StringDecoder.Decode(9478);
        public Properties()
        {
            props = new List<PropContent>();
        }
        public Properties(string fileName)
            : base(fileName)
        {
            props = new List<PropContent>();
        }
        /// <summary>
        /// Copies base state through Profile's copy constructor but starts props empty, so a Clone
        /// carries no loaded entries.
        /// </summary>
        public Properties(Properties p)
            : base(p)
        {
            props = new List<PropContent>();
        }
        public override object Clone()
        {
            return new Properties(this);
        }
        public void Init()
        {
            // StreamReader throws if the file is missing. Each call appends to props without
            // clearing it, so a second call adds the same entries again.
            using (StreamReader streamReader = new StreamReader(DefaultName))
            {
                string line = string.Empty;
                while ((line = streamReader.ReadLine()) != null)
                {
                    // Lines that begin with the marker string are skipped, and so are lines that
                    // are empty or only whitespace.
                    if (!line.StartsWith(Resources.StringDecoder.Decode(9504)) && !line.Trim().Equals(string.Empty))
                    {
                        int separatorIndex = line.IndexOf(Resources.StringDecoder.Decode(1796));
                        // Only the first separator splits the line, so later ones stay in the
                        // value. Index 0 (empty key) or -1 (no separator) drops the line. Example:
                        // a separator at index 3 in a 5-char line gives a 3-char key and a 1-char
                        // value.
                        if (separatorIndex > 0)
                        {
                            PropContent item = new PropContent
                            {
                                key = line.Substring(0, separatorIndex)
                            };
                            // A separator in the last position gives an empty value; neither key
                            // nor value is trimmed.
                            if (line.Length > separatorIndex + 1)
                            {
                                item.value = line.Substring(separatorIndex + 1);
                            }
                            else
                            {
                                item.value = "";
                            }
                            props.Add(item);
                        }
                    }
                }
            }
        }
    }
}
