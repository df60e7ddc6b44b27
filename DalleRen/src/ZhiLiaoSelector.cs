using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TorveRex;

namespace DalleRen
{
    /// <summary>
    /// The chooser of a node's credit materials (written for the build: ZDYZiLiaoInfo's 挑选 opens
    /// it with the node's material code CLBM, its name, the table the node's page is bound to and
    /// that page's filter; the first commit holds no copy). It lists the bidder's records of the
    /// material (IsNode=0 rows of its Qy… table) with a tick for each, as GetHuiYuanInfo stored
    /// them; OK keeps the ticks (IsChoose) and answers DialogResult.OK.
    /// </summary>
    public class ZhiLiaoSelector : BaseForm
    {
        /// <summary>The node's material code (A0…A12).</summary>
        public string CLBM = "";
        /// <summary>The node's name (the window's title).</summary>
        public string TagName = "";
        /// <summary>The table the node's page is bound to; the material's own table when empty.</summary>
        public string TableName = "";
        /// <summary>The page's filter, appended to the query as written ("and …").</summary>
        public string tbwhere = "";

        protected CheckedListBox listRecords;
        protected Button btnOK;
        private readonly List<string> ids = new List<string>();

        /// <summary>The Qy… table and the column that names a record, by material code (as ZDYZiLiaoInfo.GetName reads them).</summary>
        internal static readonly Dictionary<string, string[]> MaterialTables = new Dictionary<string, string[]>
        {
            { "A0", new[] { "QyXinYongList", "DWName" } },
            { "A1", new[] { "QyPMList", "PMName" } },
            { "A2", new[] { "QyAQSCList", "RYName" } },
            { "A3", new[] { "QyXMManageList", "Name" } },
            { "A4", new[] { "QyZCZJSList", "Name" } },
            { "A5", new[] { "QyYeJiList", "XMName" } },
            { "A6", new[] { "QyCaiWuList", "Year" } },
            { "A7", new[] { "QyXinYuList", "mc" } },
            { "A8", new[] { "QySuSongList", "mc" } },
            { "A9", new[] { "QyZaiJianXMList", "XMMC" } },
            { "A10", new[] { "QyQiTaList", "ZhengName" } },
            { "A11", new[] { "QyZJLGCSList", "Name" } },
            { "A12", new[] { "QyQtTBCLZMList", "mc" } },
        };

        public ZhiLiaoSelector()
        {
            listRecords = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            btnOK = new Button { Text = "确定", Dock = DockStyle.Bottom, Height = 30 };
            btnOK.Click += btnOK_Click;
            mainPanel.Controls.Add(listRecords);
            mainPanel.Controls.Add(btnOK);
            ClientSize = new Size(480, 360);
            StartPosition = FormStartPosition.CenterParent;
            Load += ZhiLiaoSelector_Load;
        }

        /// <summary>The material's table and name column: its own by CLBM; TableName when the page names another.</summary>
        protected string[] Table()
        {
            string key = CLBM ?? "";
            string[] table;
            if (!MaterialTables.TryGetValue(key, out table) && key.Length > 2 && !MaterialTables.TryGetValue(key.Substring(0, 3), out table))
                MaterialTables.TryGetValue(key.Substring(0, 2), out table);
            if (!string.IsNullOrEmpty(TableName) && (table == null || !TableName.Equals(table[0], StringComparison.OrdinalIgnoreCase)))
                table = new[] { TableName, table == null ? "ID" : table[1] };
            return table;
        }

        protected virtual void ZhiLiaoSelector_Load(object sender, EventArgs e)
        {
            Text = string.IsNullOrEmpty(TagName) ? "挑选资料" : TagName;
            listRecords.Items.Clear();
            ids.Clear();
            string[] table = Table();
            if (table == null)
                return;
            DataView dv = TBContext.ProjectFileInfo.ExecuteDataView("select ID," + table[1] + " as Title,IsChoose from " + table[0] + " where IsNode=0 " + tbwhere);
            foreach (DataRowView row in dv)
            {
                ids.Add(row["ID"].ToString());
                bool chosen = row["IsChoose"] != DBNull.Value && Convert.ToBoolean(row["IsChoose"]);
                listRecords.Items.Add(row["Title"].ToString(), chosen);
            }
        }

        protected virtual void btnOK_Click(object sender, EventArgs e)
        {
            string[] table = Table();
            for (int i = 0; i < ids.Count; i++)
            {
                TBContext.ProjectFileInfo.ExecuteNonQuery("update " + table[0] + " set IsChoose=@IsChoose where ID=@ID",
                    new Alvorio.Data.P<bool>(listRecords.GetItemChecked(i)), new Alvorio.Data.P<string>(ids[i]));
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    /// <summary>
    /// The chooser on a mirror credit server (ShowZhiLiaoIP holds "mirror"; written for the build
    /// like ZhiLiaoSelector, whose choosing it shares): a record's materials are shown from the
    /// server, so the page's links point there (GetMeterialLink).
    /// </summary>
    public class ZhiLiaoSelector2 : ZhiLiaoSelector
    {
        /// <summary>
        /// The address of a record's materials on the mirror server (ShowZhiLiaoIP), naming the
        /// bidder, the record, the bidder's identity type, the material code, the file and the table.
        /// </summary>
        public static string GetMeterialLink(TorveRex.Bizlogic.TBContext context, string DanWeiGuid, string Guid, string DanWeiType, string CLBM, string FileID, string TableName)
        {
            string url = context.BasicDB.ShowZhiLiaoIP ?? "";
            url += url.Contains("?") ? (url.EndsWith("?") || url.EndsWith("&") ? "" : "&") : "?";
            url += "DanWeiGuid=" + Uri.EscapeDataString(DanWeiGuid ?? "")
                + "&Guid=" + Uri.EscapeDataString(Guid ?? "")
                + "&DanWeiType=" + Uri.EscapeDataString(DanWeiType ?? "")
                + "&CLBM=" + Uri.EscapeDataString(CLBM ?? "");
            if (!string.IsNullOrEmpty(FileID))
                url += "&FileID=" + Uri.EscapeDataString(FileID);
            if (!string.IsNullOrEmpty(TableName))
                url += "&TableName=" + Uri.EscapeDataString(TableName);
            return url;
        }
    }
}
