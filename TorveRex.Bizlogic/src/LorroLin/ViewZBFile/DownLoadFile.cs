/*
 * A user control that copies the file at downFilePath into a folder the user picks, then runs
 * Explorer on the copy. Its only visible content is a centred "click here" row. downFilePath must
 * hold an existing file before the link is clicked.
 */
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Common;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LorroLin.ViewZBFile
{
    /// <summary>
    /// 下载文件UC
    /// </summary>
    public partial class DownLoadFile : UserControl
    {
        public string downFilePath = "";

        public DownLoadFile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empty and virtual, so a derived control can add its own load logic; the designer wires
        /// it to Load.
        /// </summary>
        public virtual void DownLoadFile_Load(object sender, EventArgs e)
        {

        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if(dlgDownFile.ShowDialog() == DialogResult.OK)
            {
                // Joins the chosen folder with the source file name and passes it through
                // FileOpi.GetAvailableFileName before copying.
                string fileName =  FileOpi.GetAvailableFileName(dlgDownFile.SelectedPath + "\\" + Path.GetFileName(downFilePath));
                File.Copy(downFilePath, fileName);
                ComFunction.CallAppExRun("Explorer", "/select," + fileName,true);
            }
        }

        private void DownLoadFile_ClientSizeChanged(object sender, EventArgs e)
        {
            // Centres the row on both axes, e.g. a 560x330 client and a 232x21 panel give (164,
            // 155).
            panInfo.Location = new Point(this.ClientSize.Width / 2 - panInfo.Size.Width / 2,this.ClientSize.Height / 2 - panInfo.Size.Height / 2);
        }
    }
}
