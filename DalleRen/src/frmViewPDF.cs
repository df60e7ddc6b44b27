using System.Drawing;
using System.Windows.Forms;
using TorveRex;
using TorveRex.Bizlogic.Component;

namespace DalleRen
{
    /// <summary>
    /// The window that shows a PDF of the project (written for the build: ZDYZiLiaoInfo shows the
    /// printed credit materials in it; the first commit holds no copy), in 019's file viewer.
    /// </summary>
    public class frmViewPDF : BaseForm
    {
        /// <summary>The PDF shown.</summary>
        public string FilePath = "";
        /// <summary>The catalog of the project node the PDF belongs to.</summary>
        public string OpenFileCatalog = "";
        /// <summary>Whether the PDF may be sealed in the window.</summary>
        public bool IsQianZhang;

        protected FileShowCtl fileShowCtl;

        public frmViewPDF()
        {
            fileShowCtl = new FileShowCtl();
            fileShowCtl.Dock = DockStyle.Fill;
            mainPanel.Controls.Add(fileShowCtl);
            ClientSize = new Size(884, 650);
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>Shows the PDF.</summary>
        public void OpenPDF(string filePath)
        {
            FilePath = filePath;
            fileShowCtl.CanHandSignFile = IsQianZhang;
            fileShowCtl.InitSubCtl("1");
            fileShowCtl.ShowFile(filePath, true);
        }
    }
}
