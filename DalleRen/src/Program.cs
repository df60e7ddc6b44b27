/*
 * Opens the ZDYZiLiaoInfo window only when launched with exactly the single argument GXQuality,
 * after rebuilding the control HTML page from embedded resources. Any other launch shows a message
 * and exits.
 */
using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using TorveRex.Bizlogic.Common;
using System.Text.RegularExpressions;
using System.Text;

namespace DalleRen
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "GXQuality")
            {
                GenControlHtml();
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new ZDYZiLiaoInfo());
            }
            else
            {
                MessageBox.Show("请购买诚信库打印服务！");
            }
        }

        public static void GenControlHtml()
        {
            string ControlHtmlPath = Application.StartupPath + @"\EpHtml\ControlPage.html";
            FileOpi.Delete(ControlHtmlPath);
            string ControlPageString = Properties.Resources.ControlPage;
            ResourceManager rm = new ResourceManager(typeof(Properties.Resources));
            string PdfResourceString = rm.GetString("PDF9");
            // A lazy, case-insensitive match: every script block bound to a PDFCtr_obj event is
            // replaced by the PDF9 resource text. Regex.Replace reads any $ sequences in that text
            // as substitution patterns.
            Regex r = new Regex("<script language=\"javascript\" for=\"PDFCtr_obj\" event[\\s\\S]*?</script>",
                    RegexOptions.IgnoreCase);
            ControlPageString = r.Replace(ControlPageString, PdfResourceString);
            File.WriteAllText(ControlHtmlPath, ControlPageString, Encoding.UTF8);
        }
    }
}
