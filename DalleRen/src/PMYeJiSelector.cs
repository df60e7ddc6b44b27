/*
 * A dialog that lists the QyYeJiList records linked to each row of a source list and lets the user
 * tick which are chosen. Load picks the source table from CLBM or tbWhere and makes one ListView
 * group per row. It fills each group by filtering a single preloaded record table, and each record
 * item carries its Guid and DanWeiGuid in Tag. The OK click writes the checked state of every
 * tagged item back to QyYeJiList. CLBM and tbWhere must be set before the form loads.
 */
using System;
using System.Data;
using System.Windows.Forms;
using TorveRex;

namespace DalleRen
{
    public partial class PMYeJiSelector : TorveRex.BaseForm
    {
        public string tbWhere = "";
        public string CLBM = "";
        public PMYeJiSelector()
        {
            InitializeComponent();
            this.btnOK.SetDefaultStyle();
        }
        public virtual void PMYeJiSelector_Load(object sender, EventArgs e)
        {
            string sql = "";
            listView1.Items.Clear();
            listView1.Groups.Clear();
            // CLBM A11 reads QyZJLGCSList and A1, A15 or A16 read QyPMList; otherwise MyType=2, 3
            // or 4 in tbWhere reads QyXMManageList. The first matching branch wins.
            if (this.CLBM == "A11")
            {
                sql = "SELECT Guid ,Name,DanWeiGuid from QyZJLGCSList where isNode=0 and ischoose=true";
            }
            else if (this.CLBM == "A1" || this.CLBM == "A15" || this.CLBM == "A16")
            {
                sql = "SELECT Guid ,PmName,DanWeiGuid from QyPMList where isNode=0 and ischoose=true";
            }
            else if (this.tbWhere.Contains("MyType=2") || this.tbWhere.Contains("MyType=3") || this.tbWhere.Contains("MyType=4"))
            {
                 sql = "SELECT Guid ,Name,DanWeiGuid from QyXMManageList where isNode=0 and ischoose=true";//业绩清单加载
            }
            if (!string.IsNullOrEmpty(tbWhere))
            {
                // tbWhere is added as it stands after a space, so it must continue the existing
                // where clause, for example by starting with "and".
                sql += " " + tbWhere;
            }
            DataView tb = TBContext.ProjectFileInfo.ExecuteDataView(sql);//项目经理表
            DataView tbyeji;
            // tbWhere MyType 2, 3 and 4 load QyYeJiList MyType 4, 5 and 6, and anything else loads
            // MyType 1. The whole set is read once and narrowed per group with RowFilter.
            if (this.tbWhere.Contains("MyType=2"))
            {
                tbyeji = TBContext.ProjectFileInfo.ExecuteDataView("SELECT Guid,PGuid,XmName,ZhongBiaoDate,IsChoose,PName,DanWeiGuid from QyYeJiList where IsNode=0 and MyType=4");//业绩表
            }
            else if (this.tbWhere.Contains("MyType=3"))
            {
                tbyeji = TBContext.ProjectFileInfo.ExecuteDataView("SELECT Guid,PGuid,XmName,ZhongBiaoDate,IsChoose,PName,DanWeiGuid from QyYeJiList where IsNode=0 and MyType=5");//业绩表
            }
            else if (this.tbWhere.Contains("MyType=4"))
            {
                tbyeji = TBContext.ProjectFileInfo.ExecuteDataView("SELECT Guid,PGuid,XmName,ZhongBiaoDate,IsChoose,PName,DanWeiGuid from QyYeJiList where IsNode=0 and MyType=6");//业绩表
            }
            else{
                tbyeji = TBContext.ProjectFileInfo.ExecuteDataView("SELECT Guid,PGuid,XmName,ZhongBiaoDate,IsChoose,PName,DanWeiGuid from QyYeJiList where IsNode=0 and MyType=1");//业绩表
            }
            bool haschoose = false;
            foreach (DataRowView drv in tb)
            {
                ListViewGroup lvg = new ListViewGroup();
                if (this.CLBM == "A11")
                {
                    lvg.Header = drv["Name"].ToString();
                }
                else if (this.CLBM == "A1" || this.CLBM == "A15" || this.CLBM == "A16")
                {
                    lvg.Header = drv["PmName"].ToString();
                }
                else if (this.tbWhere.Contains("MyType=2") || this.tbWhere.Contains("MyType=3") || this.tbWhere.Contains("MyType=4"))
                {
                    lvg.Header = drv["Name"].ToString();
                }
                this.listView1.Groups.Add(lvg);
                // Matches records to the current row by owner Guid, by the group header as PName,
                // and by DanWeiGuid; single quotes are doubled so each value stays a literal
                // inside the filter expression.
                tbyeji.RowFilter = "PGuid='" + drv["Guid"]?.ToString().Replace("'", "''") + "' and PName='" + (lvg.Header ?? "").Replace("'", "''") + "' and DanWeiGuid='" + drv["DanWeiGuid"]?.ToString().Replace("'", "''") + "'";
                foreach (DataRowView drvqdlist in tbyeji)
                {
                    ListViewItem lvi = new ListViewItem(new string[] { drvqdlist["XmName"].ToString(), drvqdlist["ZhongBiaoDate"].ToString() }, lvg);
                    // IsChoose is compared through its string form, so a true boolean column reads
                    // as "True".
                    if (drvqdlist["IsChoose"].ToString() == "True")
                    {
                        lvi.Checked = true;
                        haschoose = true;
                    }
                    // btnOK_Click splits on the ☆ separator to get back the Guid and DanWeiGuid
                    // for its update.
                    lvi.Tag = drvqdlist["Guid"]?.ToString()+"☆"+drvqdlist["DanWeiGuid"]?.ToString();
                    this.listView1.Items.Add(lvi);
                }
                if (tbyeji.Count == 0)
                {
                    // This placeholder row has no Tag, so btnOK_Click skips it.
                    ListViewItem lvi = new ListViewItem(new string[] { "无此人项目信息", "" }, lvg);
                    this.listView1.Items.Add(lvi);
                }
            }

            if (!haschoose)
            {
                foreach (ListViewItem lvi in listView1.Items)
                {
                    if (lvi.Tag != null)
                        lvi.Selected = true;
                }
            }
            listView1.SelectedItems.Clear();
            // tbyeji.Count reflects the last RowFilter set. With a single source row, this means
            // that row has no records, and setting DialogResult then closes the dialog with OK.
            if (tb.Count == 1 && tbyeji.Count == 0)
            {
                this.DialogResult = DialogResult.OK;
            }
        }
        public virtual void btnOK_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem lvi in listView1.Items)
            {
                if (lvi.Tag != null)
                {
                    // strarr[0] is the record Guid and strarr[1] its DanWeiGuid, in the order Load
                    // packed them.
                    string[] strarr = lvi.Tag.ToString().Split('☆');
                    string sql = "update QyYeJiList set ";
                    if (lvi.Checked)
                    {
                        sql += " IsChoose = true";
                    }
                    else
                    {
                        sql += " IsChoose = false";
                    }
                    // The update targets the same MyType that Load read: 4, 5 or 6 for tbWhere
                    // MyType 2, 3 or 4, otherwise 1. Every tagged row is written, checked or not.
                    string myType = this.tbWhere.Contains("MyType=2") ? "4" : this.tbWhere.Contains("MyType=3") ? "5" : this.tbWhere.Contains("MyType=4") ? "6" : "1";
                    // Quotes in the Tag values are doubled before they go into the SQL literals;
                    // myType is always one of four fixed digits.
                    sql += " where IsNode=0 and MyType=" + myType + " and Guid='" + strarr[0].Replace("'", "''") + "' and DanWeiGuid='" + strarr[1].Replace("'", "''") + "'";
                    TBContext.ProjectFileInfo.ExecuteNonQuery(sql);
                }
            }

        }
    }
}
