using System.Drawing;
using System.Windows.Forms;
using DSkin.Forms;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Entities;
using TorveRex.Bizlogic.Profile;

namespace TorveRex.Pro.ProForm.Platform
{
    /// <summary>
    /// The choice of the trading platform (written for the build: 026's splash shows it when the
    /// region needs one and none was chosen; the first commit holds no copy). It lists the
    /// platforms of the region's districts (TBContext.PrefectureInfo); "确定" makes the selected one
    /// TBContext.PrefecturePlatformInfo, records it (ProPlatformHistory) and closes with OK.
    /// </summary>
    public class PlatformChoosePage : DSkinForm
    {
        /// <summary>The context whose region's platforms are listed; set before ShowDialog.</summary>
        public TBContext TBContext { get; set; }

        /// <summary>Who opened the page ("frmScreen": the splash).</summary>
        public string SourceFlag { get; set; }

        /// <summary>The title bar of the page; the splash hides it.</summary>
        public Panel panTop = new Panel();

        private readonly ListBox lstPlatforms = new ListBox();

        public PlatformChoosePage()
        {
            Text = "选择交易平台";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(480, 360);

            panTop.Dock = DockStyle.Top;
            panTop.Height = 36;
            panTop.Controls.Add(new Label { Text = "请选择交易平台", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft });
            lstPlatforms.Dock = DockStyle.Fill;
            lstPlatforms.DisplayMember = "Text";
            Panel pnlButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            Button btnOK = new Button { Text = "确定", Size = new Size(90, 28), Location = new Point(370, 8) };
            btnOK.Click += delegate { Choose(); };
            pnlButtons.Controls.Add(btnOK);
            AcceptButton = btnOK;
            Controls.Add(lstPlatforms);
            Controls.Add(panTop);
            Controls.Add(pnlButtons);
            Load += delegate { ListPlatforms(); };
        }

        private void ListPlatforms()
        {
            lstPlatforms.Items.Clear();
            PrefectureInfo info = TBContext == null ? null : TBContext.PrefectureInfo;
            if (info == null || info.basic == null || info.basic.xiaqulist == null)
                return;
            foreach (PrefectureXiaQu xiaqu in info.basic.xiaqulist)
            {
                if (xiaqu.platformlist == null)
                    continue;
                foreach (PrefecturePlatform platform in xiaqu.platformlist)
                {
                    lstPlatforms.Items.Add(new PlatformItem(xiaqu.xiaquname + " - " + platform.platformname, platform));
                }
            }
            if (lstPlatforms.Items.Count > 0)
                lstPlatforms.SelectedIndex = 0;
        }

        private void Choose()
        {
            PlatformItem item = lstPlatforms.SelectedItem as PlatformItem;
            if (item == null)
                return;
            TBContext.PrefecturePlatformInfo = item.Platform;
            new ProPlatformHistory().SavePlatformInfo(TBContext.PrefectureInfo, item.Platform);
            DialogResult = DialogResult.OK;
        }

        private class PlatformItem
        {
            public PlatformItem(string text, PrefecturePlatform platform)
            {
                Text = text;
                Platform = platform;
            }

            public string Text { get; private set; }

            public PrefecturePlatform Platform { get; private set; }
        }
    }
}
