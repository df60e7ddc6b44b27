using System.IO;
using System.Xml;
using ElnoLia.Base64Encoding.FilesEncoding;

namespace ElnoLia
{
    /// <summary>
    /// The maker's tender file (missing from the parts), as 007's SplitZTBFileUtil and 015's
    /// QingBiaoChoseFile use it (015 names no AlvorioSplitZBFile using; both files use ElnoLia's file
    /// helpers beside it): the economic part of a tender file is unpacked into tmpPath.
    /// A tender file carries its content Base64-encoded in a filecontent element, as the control-price
    /// file that 007's KzjOperate reads and the bid file that 019's TBFileInfo reads do; a file without
    /// one is its own economic part. The part is named after the tender file, ".zip" for a zip package,
    /// ".xml" otherwise. Any encryption of the content beyond that is not known here.
    /// </summary>
    public class ZBFileInfo
    {
        /// <summary>The folder the economic part is unpacked into (the callers create it).</summary>
        public string tmpPath { get; set; }

        /// <summary>The path of the tender file's economic part.</summary>
        public string GetEcoXml(string zbFilePath)
        {
            string encoded = Path.Combine(tmpPath, "content.txt");
            bool found = false;
            using (XmlReader reader = XmlReader.Create(zbFilePath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "filecontent")
                    {
                        using (StreamWriter writer = new StreamWriter(encoded))
                        {
                            reader.Read();
                            char[] block = new char[1000];
                            int count;
                            while ((count = reader.ReadValueChunk(block, 0, block.Length)) > 0)
                                writer.Write(block, 0, count);
                        }
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
            {
                return zbFilePath;
            }
            string decoded = Path.Combine(tmpPath, "content.dat");
            new FilesBase64Decoder(encoded, decoded).Decode();
            File.Delete(encoded);
            // A zip package (the Nanning lists that SplitZTBFileUtil unpacks) keeps ".zip", any other
            // content is the economic XML.
            byte[] head = new byte[2];
            using (FileStream fs = File.OpenRead(decoded))
                fs.Read(head, 0, 2);
            string ecoFile = Path.Combine(tmpPath, Path.GetFileNameWithoutExtension(zbFilePath) + (head[0] == 'P' && head[1] == 'K' ? ".zip" : ".xml"));
            if (File.Exists(ecoFile))
                File.Delete(ecoFile);
            File.Move(decoded, ecoFile);
            return ecoFile;
        }
    }
}
