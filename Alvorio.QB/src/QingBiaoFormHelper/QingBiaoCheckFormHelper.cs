using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Alvorio.QB.QingBiaoModel;
using DSkin.Controls;

namespace Alvorio.QB.QingBiaoFormHelper
{
    /// <summary>
    /// The maker's helper of 015's check summary window (missing from the first commit): it shows the
    /// bid's lock serial numbers (加密锁序号, Qdjmssh) and the MAC addresses of the machines that made it
    /// (MachineMac), as the old engine read them into gDate.gTbtz_Qdxx, up to five of each, in the
    /// window's two label groups, and copies them to the clipboard.
    /// </summary>
    public class QingBiaoCheckFormHelper
    {
        private readonly DSkinLabel jmsnoTitle;
        private readonly DSkinLabel[] jmsnoLabels;
        private readonly DSkinLabel macTitle;
        private readonly DSkinLabel[] macLabels;

        public QingBiaoCheckFormHelper(DSkinLabel jmsnoTitle, DSkinLabel jmsno1, DSkinLabel jmsno2, DSkinLabel jmsno3, DSkinLabel jmsno4, DSkinLabel jmsno5,
            DSkinLabel macTitle, DSkinLabel mac1, DSkinLabel mac2, DSkinLabel mac3, DSkinLabel mac4, DSkinLabel mac5)
        {
            this.jmsnoTitle = jmsnoTitle;
            jmsnoLabels = new[] { jmsno1, jmsno2, jmsno3, jmsno4, jmsno5 };
            this.macTitle = macTitle;
            macLabels = new[] { mac1, mac2, mac3, mac4, mac5 };
        }

        /// <summary>Shows the distinct lock serial numbers and MAC addresses; labels without a value are emptied.</summary>
        public void BindDZBSTZInfo()
        {
            List<QingBiao_Data_TbTz_QingDanMessage> messages = GlobalQingBiao.gDate.gTbtz_Qdxx == null || GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage == null
                ? new List<QingBiao_Data_TbTz_QingDanMessage>()
                : GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage;
            Fill(jmsnoLabels, messages.Select(m => m.Qdjmssh));
            Fill(macLabels, messages.Select(m => m.MachineMac));
        }

        /// <summary>Copies the two groups as shown (title, then one value a line) to the clipboard; false when that fails.</summary>
        public bool CopyDZBSTZInfo()
        {
            try
            {
                StringBuilder clipText = new StringBuilder();
                clipText.AppendLine(jmsnoTitle.Text);
                foreach (DSkinLabel label in jmsnoLabels.Where(l => !string.IsNullOrEmpty(l.Text)))
                    clipText.AppendLine(label.Text);
                clipText.AppendLine(macTitle.Text);
                foreach (DSkinLabel label in macLabels.Where(l => !string.IsNullOrEmpty(l.Text)))
                    clipText.AppendLine(label.Text);
                Clipboard.SetText(clipText.ToString());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void Fill(DSkinLabel[] labels, IEnumerable<string> values)
        {
            List<string> distinct = values.Where(v => !string.IsNullOrEmpty(v)).Distinct().Take(labels.Length).ToList();
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].Text = i < distinct.Count ? distinct[i] : "";
            }
        }
    }
}
