using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Common;

namespace TorveRex.UI.GenBiaoShu
{
    /// <summary>
    /// The confirmation of the bid's information (标书信息确认) that the bid-file page shows before it
    /// makes the bid file (written for the build: 024's BiaoShuInfoConfirm derives from it and its
    /// GenTouBiaoFile opens it, the first commit holds no copy). It lists the fields of the
    /// bid-opening summary (开标一览表, the project's TBYiLanBiao rows) in dataGridView1, name and
    /// value, for the bidder to fill and confirm; OK checks them and, when they pass, keeps the values
    /// in the project and closes with DialogResult.OK, KBYLB holding the confirmed rows for the bid
    /// file. Only the members that 024 calls or overrides.
    /// </summary>
    public class BiaoShuInfoConfirm : Form
    {
        /// <summary>The context of the open project.</summary>
        public TBContext TBContext { get; set; }

        /// <summary>The links found in the bid's PDFs by the page's link check (shown, not checked here).</summary>
        public List<string> lstPdfLinks;

        /// <summary>
        /// The bid-opening summary: one row per field, with its name (Key), value, unit (keyExt),
        /// value type (Type, ComFunction.BiaoShuDataType), the tender's code of the field
        /// (AttributeBeiZhu) and the bid-letter page's field it is taken from (Attribute: the
        /// project's table keeps none, so it is empty).
        /// </summary>
        public DataTable KBYLB;

        /// <summary>
        /// What the page reads after OK for its later steps (a registered certificate, check the bid
        /// after making it, stop when the certificate's validity check fails). The conditions that set
        /// them are not in the parts: they stay false.
        /// </summary>
        public bool IsRegistCert;
        public bool IsNeedCheckBS;
        public bool IsLimitBS;

        /// <summary>The fields: column 0 the name, column 1 the value (editable), column 2 the unit.</summary>
        protected DataGridView dataGridView1;
        protected Button btnOK;
        protected Button btnCancel;

        public BiaoShuInfoConfirm()
        {
            Text = "标书信息确认";
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(640, 420);

            dataGridView1 = new DataGridView();
            dataGridView1.Name = "dataGridView1";
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.AutoGenerateColumns = false;
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.Columns.Add(Column("colKey", "名称", "Key", true));
            dataGridView1.Columns.Add(Column("colValue", "内容", "value", false));
            dataGridView1.Columns.Add(Column("colKeyExt", "单位", "keyExt", true));

            btnOK = new Button { Name = "btnOK", Text = "确定" };
            btnCancel = new Button { Name = "btnCancel", Text = "取消", DialogResult = DialogResult.Cancel };
            btnOK.Click += (s, e) => btnOK_Click(s, e);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOK);
            Controls.Add(dataGridView1);
            Controls.Add(buttons);
            CancelButton = btnCancel;
        }

        private static DataGridViewTextBoxColumn Column(string name, string header, string field, bool readOnly)
        {
            return new DataGridViewTextBoxColumn
            {
                Name = name,
                HeaderText = header,
                DataPropertyName = field,
                ReadOnly = readOnly,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                AutoSizeMode = field == "value" ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.AllCells
            };
        }

        /// <summary>Shows the project's bid-opening summary.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            KBYLB = TBContext.ProjectFileInfo.ExecuteDataView(
                "select ID, MC as Key, ifnull(Value,'') as value, ifnull(DW,'') as keyExt, ifnull(Type,'') as Type, ifnull(AttributeBeiZhu,'') as AttributeBeiZhu, '' as Attribute from TBYiLanBiao order by ID", null).Table;
            dataGridView1.DataSource = KBYLB.DefaultView;
        }

        /// <summary>The confirmed values are kept in the project's summary rows.</summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK && KBYLB != null)
            {
                dataGridView1.EndEdit();
                foreach (DataRow row in KBYLB.Rows)
                {
                    TBContext.ProjectFileInfo.ExecuteNonQuery("update TBYiLanBiao set Value=@Value where ID=@ID",
                        new Alvorio.Data.P<string>(Convert.ToString(row["value"])), new Alvorio.Data.P<string>(Convert.ToString(row["ID"])));
                }
            }
            base.OnFormClosed(e);
        }

        /// <summary>
        /// OK: every field but the remarks must be filled and the text fields pass NumVer; then the
        /// bid price and the project manager are compared (CompareTBBJ, CompareXMJL). The dialog
        /// closes with OK only when all pass.
        /// </summary>
        protected virtual void btnOK_Click(object sender, EventArgs e)
        {
            dataGridView1.EndEdit();
            string message = "";
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                DataRowView row = dataGridView1.Rows[i].DataBoundItem as DataRowView;
                string name = Convert.ToString(dataGridView1[0, i].Value);
                string value = Convert.ToString(dataGridView1[1, i].Value);
                if (value.Trim() == "")
                {
                    if (!name.Contains(ComFunction.RemarkFilterName))
                    {
                        message += "还有\"" + name + "\"未填写,请先填写完毕！\r\n";
                    }
                    continue;
                }
                if (Convert.ToString(row["Type"]) == ComFunction.BiaoShuDataType.String)
                {
                    message += NumVer(ref value, name);
                    dataGridView1[1, i].Value = value;
                }
            }
            if (!string.IsNullOrEmpty(message))
            {
                MsgBoxA.ShowInformation(message);
                return;
            }
            if (!CompareTBBJ() || !CompareXMJL())
            {
                return;
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Checks a text field's value before it goes into the bid file's XML: the full-width digits,
        /// point and minus that Chinese input gives (３６５．５) are turned into plain ones (written back
        /// through value), and a value holding characters XML can't carry (control characters) is
        /// refused: the message names the field; "" when it passes.
        /// </summary>
        protected string NumVer(ref string value, string name)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c >= '０' && c <= '９')
                    sb.Append((char)('0' + (c - '０')));
                else if (c == '．')
                    sb.Append('.');
                else if (c == '－')
                    sb.Append('-');
                else
                    sb.Append(c);
            }
            value = sb.ToString().Trim();
            foreach (char c in value)
            {
                if (char.IsControl(c) || !XmlConvert.IsXmlChar(c) && !char.IsSurrogate(c))
                {
                    return "\"" + name + "\"中含有无法保存的字符,请重新填写！\r\n";
                }
            }
            return "";
        }

        /// <summary>
        /// The bid price (the fields of code Tbzj): in 元 it must be a number above zero, as a rate (%)
        /// one from 0 to 100. False, with a message naming each field that is not, when one fails.
        /// </summary>
        public bool CompareTBBJ()
        {
            string message = "";
            foreach (DataRowView row in KBYLB.DefaultView)
            {
                if (!Convert.ToString(row["AttributeBeiZhu"]).Equals("tbzj", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string unit = Convert.ToString(row["keyExt"]);
                decimal price;
                bool isNumber = decimal.TryParse(Convert.ToString(row["value"]).Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out price);
                if (unit == "%")
                {
                    if (!isNumber || price < 0 || price > 100)
                        message += row["Key"] + "应为0到100之间的数字！\r\n";
                }
                else if (!isNumber || price <= 0)
                {
                    message += row["Key"] + "应为大于0的数字！\r\n";
                }
            }
            if (message != "")
            {
                MsgBoxA.ShowInformation(message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The project manager (the field of code Xmjl, or named 项目经理) must be one of the managers
        /// picked from the company's credit data (QyPMList, as PMYeJiSelector lists them) when the
        /// project holds picked ones. False, with a message, when the names differ.
        /// </summary>
        public bool CompareXMJL()
        {
            if (TBContext.ProjectFileInfo.ExecuteToInt("select count(*) from sqlite_master where type='table' and name='QyPMList'", null) == 0)
            {
                return true;
            }
            DataView picked = TBContext.ProjectFileInfo.ExecuteDataView("select PmName from QyPMList where IsNode=0 and IsChoose=true", null);
            if (picked.Count == 0)
            {
                return true;
            }
            List<string> names = new List<string>();
            foreach (DataRowView pm in picked)
            {
                names.Add(Convert.ToString(pm["PmName"]).Trim());
            }
            foreach (DataRowView row in KBYLB.DefaultView)
            {
                if (!Convert.ToString(row["AttributeBeiZhu"]).Equals("xmjl", StringComparison.OrdinalIgnoreCase) && Convert.ToString(row["Key"]) != "项目经理")
                {
                    continue;
                }
                string value = Convert.ToString(row["value"]).Trim();
                if (!names.Contains(value))
                {
                    MsgBoxA.ShowInformation(row["Key"] + "与诚信库中挑选的项目经理不一致\r\n标书信息确认：" + value + "\r\n诚信库：" + string.Join("、", names.ToArray()));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Where the bill of quantities holds each summary field: field key to { the element's path
        /// from the root, the attribute (or child element) that holds the value; "" the element's
        /// text }. The standard compares none; a region's page gives its bills' places.
        /// </summary>
        protected virtual Dictionary<string, string[]> GetQDHashTable()
        {
            return new Dictionary<string, string[]>();
        }

        /// <summary>
        /// The value of a summary field (key) in the bill: place[0] is the element's path from the
        /// root, place[1] the attribute or child element holding it, or "" for the element's own
        /// text; "" when the bill has none.
        /// </summary>
        protected string GetQDAttributeValue(string key, XmlDocument xmlDocument, string[] place)
        {
            XmlNode node = xmlDocument.SelectSingleNode("/" + place[0]);
            if (node == null)
            {
                return "";
            }
            string field = place.Length > 1 ? place[1] : "";
            if (string.IsNullOrEmpty(field))
            {
                return node.InnerText.Trim();
            }
            if (node.Attributes != null && node.Attributes[field] != null)
            {
                return node.Attributes[field].Value;
            }
            XmlNode child = node.SelectSingleNode(field);
            return child == null ? "" : child.InnerText.Trim();
        }
    }
}
