/*
 * Loads PdfSign.dll from the startup folder on first access. It creates the type named by
 * SignatureCheckType in the Alvorio.ZTB.WebControls.EpDocShowCtl namespace and caches it as IPdf.
 * A missing type throws. A type that is not an IPdf leaves Instance null, so the next access
 * retries. CopyPDFFile makes a GUID-named copy under a "0" subfolder.
 */
using static Alvorio.ZTB.WebControls.EpDocShowCtl;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace IPCCheckServer.SignCheck
{
    public class SignControl
    {
        static IPdf m_Instance;
        public static IPdf Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    // LoadFrom throws when PdfSign.dll is absent from the startup folder. That
                    // exception reaches the caller of Instance.
                    Assembly ass = Assembly.LoadFrom(Application.StartupPath
                                                    + "\\PdfSign.dll");
                    var SignatureCheckType = MessageObject.DetectionContext.Instance.SignatureCheckType;
                    string tname = "Alvorio.ZTB.WebControls.EpDocShowCtl." + SignatureCheckType;
                    Type t = ass.GetType(tname);

                    if (t != null)
                    {
                        m_Instance = Activator.CreateInstance(t) as IPdf;
                    }
                    else
                    {

                        throw new Exception("加载验签方式失败！验签方式不存在：");
                    }
                }
                return m_Instance;
            }

        }

        public string CopyPDFFile(string dicPath, string fileName)
        {
            string filePath = Path.Combine(dicPath, fileName);

            FileInfo fi = new FileInfo(filePath);
            if (!Directory.Exists(fi.DirectoryName))
            {
                Directory.CreateDirectory(fi.DirectoryName);//目录不存在则创建
            }

            MessageObject.Bizlogic.FileOpi.CreateDir(fi.DirectoryName + "\\0\\", false);

            // For example, "C:\App" gives "C:\App\0\<guid>.pdf". The unique name keeps File.Copy
            // from hitting an existing target.
            string fp = fi.DirectoryName + "\\0\\" + Guid.NewGuid().ToString() + ".pdf";

            File.Copy(filePath, fp);
            return fp;
        }

    }
}
