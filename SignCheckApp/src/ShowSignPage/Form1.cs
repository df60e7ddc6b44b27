// The sign page's window (ShowSignPage.Form1), defined nowhere in the parts: the shortest that
// Startup shows, built from the settings that Startup.ReadConfigure read: the sign control's name
// and its window versions ([SignCtrl], [SignCtrlWindow]) and the login page.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MessageObject;

namespace ShowSignPage
{
    internal class Form1 : Form
    {
        public Form1()
        {
            DetectionContext context = DetectionContext.Instance;
            Text = context.SignatureName;
            ClientSize = new Size(480, 300);
            StartPosition = FormStartPosition.CenterScreen;
            ListView infoList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            infoList.Columns.Add("", 200);
            infoList.Columns.Add("", 260);
            infoList.Items.Add(new ListViewItem(new[] { "CAType", context.CAType }));
            infoList.Items.Add(new ListViewItem(new[] { "Login", context.Login_Url }));
            foreach (KeyValuePair<string, string> version in context.Versions)
            {
                infoList.Items.Add(new ListViewItem(new[] { version.Key, version.Value }));
            }
            Controls.Add(infoList);
        }
    }
}
