using System.Data;
using System.IO;

namespace MessageObject.Bizlogic
{
    /// <summary>
    /// File helpers of the check worker (IPCCheckServer): make a working folder, and turn a
    /// DataSet (the list of checks) into XML text to send over IPC.
    /// </summary>
    public class FileOpi
    {
        /// <summary>
        /// The current directory, where DetectionTool2 writes its certificate reports (certLogs).
        /// </summary>
        public static string GetCurrentDir()
        {
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Makes the folder (and missing parents) when it is not there; with clearFirst, a
        /// folder that is there is emptied first.
        /// </summary>
        public static void CreateDir(string path, bool clearFirst)
        {
            DirectoryInfo folder = new DirectoryInfo(path);
            if (folder.Exists && clearFirst)
            {
                foreach (FileInfo file in folder.GetFiles())
                {
                    file.Delete();
                }
                foreach (DirectoryInfo sub in folder.GetDirectories())
                {
                    sub.Delete(true);
                }
            }
            if (!folder.Exists)
            {
                folder.Create();
            }
        }

        /// <summary>
        /// The DataSet as XML with its schema, so that the receiver can read it back with
        /// DataSet.ReadXml and get the same tables and column types.
        /// </summary>
        public static string ConvertDataSetToXML(DataSet dataSet)
        {
            using (StringWriter writer = new StringWriter())
            {
                dataSet.WriteXml(writer, XmlWriteMode.WriteSchema);
                return writer.ToString();
            }
        }
    }
}
