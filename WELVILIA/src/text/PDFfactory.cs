/*
 * Offers three ways to merge PDFs described by an XML string into one output file. Three methods
 * pass straight through to an XS_PDF_DoS.text.PDFfactory instance. MergePdfFilesOverloadXML4JG
 * hands the XML to KGPdfHummerUtils, and MergePdfFilesOverloadXML4DJ drives an AxHWPostil ActiveX
 * control hosted in a hidden form. All merge methods report failure as false.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using com.kinggrid.pdf;

namespace WELVILIA.text
{
    public class PDFfactory
    {
        /// <summary>
        /// Receives the calls of the three pass-through methods; the same instance is used for
        /// every call on this object.
        /// </summary>
        XS_PDF_DoS.text.PDFfactory sign = new XS_PDF_DoS.text.PDFfactory();

        public bool MergePdfFilesOverloadXML(string outputPath, string xmlstring)
        {
            return sign.MergePdfFilesOverloadXML(outputPath, xmlstring);
        }

        public string GetErrorFilePath()
        {
            return sign.GetErrorFilePath();
        }

        public bool AddPageNum(string filePath)
        {
            return sign.AddPageNum(filePath);
        }

        #region 金格
        /// <summary>
        /// Creates or truncates outputPath, then passes the whole XML string and the open stream to
        /// MergeMultiPdf. Any exception gives false, and the finally block always closes the
        /// stream. An output file may therefore remain after a failure.
        /// </summary>
        public bool MergePdfFilesOverloadXML4JG(string outputPath, string xmlstring)
        {
            System.IO.FileStream stream = null;
            try
            {
                stream = new System.IO.FileStream(outputPath, System.IO.FileMode.Create);
                KGPdfHummerUtils.MergeMultiPdf(xmlstring, stream);
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return true;
        }
        #endregion

        #region 数科电子合并
        /// <summary>
        /// The ActiveX control needs a window to live in, so a borderless form is shown far
        /// off-screen at -22000,-22000 and kept out of the taskbar. Disposing the form in finally
        /// also disposes the control.
        /// </summary>
        public bool MergePdfFilesOverloadXML4DJ(string outputPath, string xmlstring)
        {
            Form form = new Form();
            form.FormBorderStyle = FormBorderStyle.None;
            form.AutoSize = true;
            form.Location = new System.Drawing.Point(-22000, -22000);
            form.StartPosition = FormStartPosition.Manual;
            form.ShowInTaskbar = false;
            form.Visible = true;
            try
            {
                AxHWPOSTILLib.AxHWPostil axHWPostil = new AxHWPOSTILLib.AxHWPostil();
                form.Controls.Add(axHWPostil);
                xmlstring = xmlstring.Replace("</file>", "*");
                string[] file = xmlstring.Split('*');
                string[] trimmedFiles = new string[file.Length - 1];
                System.Array.Copy(file, trimmedFiles, file.Length - 1);
                file = trimmedFiles;
                // The pieces are passed to MergeFile in reverse order of the XML.
                System.Array.Reverse(file);
                foreach (string f in file)
                {
                    string fileName = f.Substring(f.LastIndexOf('>') + 1, f.Length - f.LastIndexOf('>') - 1);
                    // Login is repeated before every MergeFile call. MergeFile must return 1; any
                    // other value is shown in a message box and stops the merge with false.
                    axHWPostil.Login("HWSEALDEMO**", 4, 65535, "DEMO", "");
                    int mergeResult = axHWPostil.MergeFile(0, fileName);
                    if (mergeResult != 1)
                    {
                        MessageBox.Show("MergeFile方法返回值：" + mergeResult);
                        return false;
                    }
                }

                // SaveTo must also return 1. Errors here and exceptions are shown to the user in a
                // message box before false is returned.
                int saveResult = axHWPostil.SaveTo(outputPath, "", 0);
                if (saveResult != 1)
                {
                    MessageBox.Show("SaveTo方法返回值：" + saveResult);
                    return false;
                }
                return true;
                
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                return false;
            }
            finally {
                form.Dispose();
            }
        }
        #endregion


    }
}
