using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TorveRex.Bizlogic.Entities;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// The tip window for one message of the message list (written for the build: 019's
    /// ZtbFileExternalProxy and FileViewHelper and 024 call new MsgTips(code[, values]).ShowDialog()
    /// but the first commit holds no copy). It shows the title and content of
    /// TBContext.MsgCodeList[code]; "{Key}" in them is replaced by the value given for Key, and the
    /// value "_solutionTitle" heads the content. An unknown code shows the code itself.
    /// </summary>
    public class MsgTips : Form
    {
        public MsgTips(string msgCode) : this(msgCode, null)
        {
        }

        public MsgTips(string msgCode, Dictionary<string, string> values)
        {
            MsgCodeInfo info;
            TBContext.MsgCodeList.TryGetValue(msgCode ?? "", out info);
            string title = info != null ? info.MsgTitle : msgCode;
            string content = info != null ? info.Msgcontent : "";
            string solutionTitle = "";
            if (values != null)
            {
                foreach (KeyValuePair<string, string> kv in values)
                {
                    if (kv.Key == "_solutionTitle")
                        solutionTitle = kv.Value;
                    title = (title ?? "").Replace("{" + kv.Key + "}", kv.Value);
                    content = (content ?? "").Replace("{" + kv.Key + "}", kv.Value);
                }
            }
            Title = title ?? "";
            Content = (string.IsNullOrEmpty(solutionTitle) ? "" : solutionTitle + Environment.NewLine) + (content ?? "");

            Text = "提示";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(420, 200);
            Label lblTitle = new Label { Text = Title, Dock = DockStyle.Top, Height = 40, Font = new Font(Font, FontStyle.Bold) };
            Label lblContent = new Label { Text = Content, Dock = DockStyle.Fill };
            Button btnOk = new Button { Text = "确定", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(lblContent);
            Controls.Add(lblTitle);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
        }

        public string Title { get; private set; }

        public string Content { get; private set; }
    }
}
