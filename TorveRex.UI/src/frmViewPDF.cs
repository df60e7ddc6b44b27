using System;
using System.Drawing;
using System.Windows.Forms;
using TorveRex.Bizlogic.Component;

namespace TorveRex.UI
{
    /// <summary>
    /// The window in which the bid-file page shows a node's PDF to seal (written for the build: 024's
    /// GenTouBiaoFile reads it in its AfterSign handler, the first commit holds no copy; 027 has a
    /// view of its own, DalleRen.frmViewPDF, for the printed credit materials), in 019's file
    /// viewer. A seal put on the PDF in the viewer raises AfterSign, with this window as sender.
    /// </summary>
    public class frmViewPDF : BaseForm
    {
        /// <summary>The PDF shown (and sealed).</summary>
        public string FilePath = "";
        /// <summary>The catalog of the project node the PDF belongs to.</summary>
        public string OpenFileCatalog = "";
        /// <summary>Whether the PDF may be sealed in the window.</summary>
        public bool IsQianZhang;

        /// <summary>A seal was put on the PDF.</summary>
        public event EventHandler AfterSign;

        protected FileShowCtl fileShowCtl;

        public frmViewPDF()
        {
            fileShowCtl = new FileShowCtl();
            fileShowCtl.Dock = DockStyle.Fill;
            fileShowCtl.AfterSign += (s, e) => OnAfterSign(e ?? EventArgs.Empty);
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

        /// <summary>The PDF shown.</summary>
        public override string GetPDFPath()
        {
            return FilePath;
        }

        /// <summary>Raises AfterSign.</summary>
        protected virtual void OnAfterSign(EventArgs e)
        {
            AfterSign?.Invoke(this, e);
        }
    }
}
