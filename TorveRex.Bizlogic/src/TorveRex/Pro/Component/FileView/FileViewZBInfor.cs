/*
 * Shows bid-file details as label/value rows in ZBXXDataGridView. For bid submissions it can also
 * show a second key/value table of change records in TBXXDataGridView. BindZBInfo gets its six row
 * labels from getZBInfo and getAZTBInfo, which choose them by project type and template name, then
 * fills a two-column DataTable. BindTBInfo uses the four fixed labels from getTBInfo instead, and
 * shows the hidden lower section only when the global change flag is on and KbInfor has rows.
 * GetZQMC reads one attribute from an XML file, and GetCertUnitName works out a unit name from a
 * certificate's subject and extensions.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using TorveRex.Bizlogic;
using System.Xml;
using TorveRex.Bizlogic.@global;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace TorveRex.Pro.Component.FileView
{
    public partial class FileViewZBInfor : UserControl
    {
        public FileViewZBInfor()
        {
            InitializeComponent();
        }

        public void ZBInfor_Load(object sender, EventArgs e)
        {
            DataTable zbDT = new DataTable();
            zbDT.Columns.Add("txtName");
            zbDT.Columns.Add("txtContent");
        }

        /// <summary>
        /// 获取标段信息列名列表
        /// </summary>
        /// <param name="zbFileInfo"></param>
        /// <returns></returns>
        public ArrayList getZBInfo(ZBFileInfo zbFileInfo)
        {
            string strNm = zbFileInfo.ProjectType;
            // UseZBTempName must not be null here, because Contains is called on it directly; a
            // match on either of the two phrases picks the second label set for project type "4".
            bool isZGYS = zbFileInfo.UseZBTempName.Contains("资格预审") || zbFileInfo.UseZBTempName.Contains("资格审查");

            return getAZTBInfo(strNm, isZGYS);
        }
        /// <summary>
        /// Always returns the same four labels. BindTBInfo reads them by index 0 to 3.
        /// </summary>
        public ArrayList getTBInfo(TBFileInfo tbFileInfo)
        {
            ArrayList g_arrtip = new ArrayList();

            g_arrtip.Add("标段编号");
            g_arrtip.Add("标段名称");
            g_arrtip.Add("招标代理");
            g_arrtip.Add("建设单位");
            return g_arrtip;
        }

        /// <summary>
        /// Every branch adds six labels in the same order: code, name, agent, owner or buyer,
        /// template name, template code. BindZBInfo depends on indexes 0 to 5, so any new case must
        /// keep that count and order.
        /// </summary>
        public ArrayList getAZTBInfo(string strNm, bool isZGYS)
        {
            ArrayList g_arrtip = new ArrayList();
            switch (strNm)
            {
                case "4":
                    // For example, type "4" with isZGYS false gives the package-style labels. Type
                    // "1", and any type not listed, gives the same set as the default.
                    if (isZGYS)
                    {
                        g_arrtip.Add("标段编号");
                        g_arrtip.Add("标段名称");
                        g_arrtip.Add("招标代理");
                        g_arrtip.Add("建设单位");
                        g_arrtip.Add("范本名称");
                        g_arrtip.Add("范本编号");
                    }
                    else
                    {
                        g_arrtip.Add("分包编号");
                        g_arrtip.Add("分包名称");
                        g_arrtip.Add("代理机构");
                        g_arrtip.Add("采购人");
                        g_arrtip.Add("范本名称");
                        g_arrtip.Add("范本编号");
                    }
                    break;
                case "2":
                    g_arrtip.Add("标段（包）编号");
                    g_arrtip.Add("标段（包）名称");
                    g_arrtip.Add("招标代理");
                    g_arrtip.Add("招标人");
                    g_arrtip.Add("范本名称");
                    g_arrtip.Add("范本编号");
                    break;
                case "3":
                    g_arrtip.Add("标段（包）编号");
                    g_arrtip.Add("标段（包）名称");
                    g_arrtip.Add("招标代理");
                    g_arrtip.Add("建设单位");
                    g_arrtip.Add("范本名称");
                    g_arrtip.Add("范本编号");
                    break;
                case "1":
                    g_arrtip.Add("标段编号");
                    g_arrtip.Add("标段名称");
                    g_arrtip.Add("招标代理");
                    g_arrtip.Add("建设单位");
                    g_arrtip.Add("范本名称");
                    g_arrtip.Add("范本编号");
                    break;
                default:
                    g_arrtip.Add("标段编号");
                    g_arrtip.Add("标段名称");
                    g_arrtip.Add("招标代理");
                    g_arrtip.Add("建设单位");
                    g_arrtip.Add("范本名称");
                    g_arrtip.Add("范本编号");
                    break;
            }
            return g_arrtip;
        }

        /// <summary>
        /// 显示文件信息
        /// </summary>
        /// <param name="zbFileInfo"></param>
        /// <param name="fileType"></param>
        /// <param name="tmpPathAll"></param>
        /// <param name="startInfo"></param>
        public void BindZBInfo(ZBFileInfo zbFileInfo, string fileType, string tmpPathAll, string startInfo = "")
        {
            // Multi-section mode needs at least two codes. A one-element array falls back to the
            // single BiaoDuanBM value.
            bool isMuti = zbFileInfo.MultBiaoDuanNo != null && zbFileInfo.MultBiaoDuanNo.Length > 1;

            ArrayList g_arrtip = getZBInfo(zbFileInfo);
            DataTable zbDT = new DataTable();
            zbDT.Columns.Add(new DataColumn("txtName", typeof(string)));
            zbDT.Columns.Add(new DataColumn("txtContent", typeof(string)));

            {
                DataRow zbDR = zbDT.NewRow();
                zbDR[0] = g_arrtip[0];
                // The multiple codes are joined through ComFunction.ConvertArrayToString, using
                // the enumeration comma as the separator.
                zbDR[1] = isMuti ? ComFunction.ConvertArrayToString(zbFileInfo.MultBiaoDuanNo, "、", false) : zbFileInfo.BiaoDuanBM;
                zbDT.Rows.Add(zbDR);

                zbDR = zbDT.NewRow();
                zbDR[0] = g_arrtip[1];
                // This reads MultBiaoDuanName under the same flag as the codes, so the names array
                // must be present whenever there is more than one code.
                zbDR[1] = isMuti ? ComFunction.ConvertArrayToString(zbFileInfo.MultBiaoDuanName, "、", false) : zbFileInfo.BiaoDuanMC;
                zbDT.Rows.Add(zbDR);

                zbDR = zbDT.NewRow();
                zbDR[0] = g_arrtip[2];
                zbDR[1] = zbFileInfo.ZhaoBiaoDL;
                zbDT.Rows.Add(zbDR);

                zbDR = zbDT.NewRow();
                zbDR[0] = g_arrtip[3];
                zbDR[1] = zbFileInfo.JianSheDW;
                zbDT.Rows.Add(zbDR);

                // Without a template name the grid shows four rows; with one it shows six.
                if (!string.IsNullOrEmpty(zbFileInfo.UseZBTempName))
                {
                    zbDR = zbDT.NewRow();
                    zbDR[0] = g_arrtip[4];
                    zbDR[1] = zbFileInfo.UseZBTempName;
                    zbDT.Rows.Add(zbDR);

                    zbDR = zbDT.NewRow();
                    zbDR[0] = g_arrtip[5];
                    zbDR[1] = zbFileInfo.UseZBTempCode;
                    zbDT.Rows.Add(zbDR);
                }
            }

            // Cells are filled because the designer sets the grid columns' DataPropertyName to
            // txtName and txtContent. The column names in this table must match them.
            ZBXXDataGridView.DataSource = zbDT;
        }
        /// <summary>
        /// Returns "" when the file is missing, when the node is absent, or when loading or parsing
        /// throws, because the exception is swallowed.
        /// </summary>
        public string GetZQMC(string pbzbpath)
        {
            string zqmc = "";
            if (!File.Exists(pbzbpath))
            {
                return "";
            }
            {
                try
                {
                    XmlDocument tbDoc = new XmlDocument();
                    // With no resolver, external DTDs and entities named in the file are not
                    // fetched.
                    tbDoc.XmlResolver = null;
                    tbDoc.Load(pbzbpath);//从招标文件中取
                    // Picks the first ZBInfoMx element under the fixed path whose BookMarkName
                    // attribute equals AreaSmallName.
                    XmlNode xn = tbDoc.
                        SelectSingleNode("XiangMuInfo/BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='AreaSmallName']");
                    if (xn != null)
                    {
                        // If MarkValue is missing, the indexer returns null and .Value throws. The
                        // catch below turns that into "".
                        zqmc = xn.Attributes["MarkValue"].Value;
                    }
                }
                catch (Exception)
                {
                }
            }
            return zqmc;
        }

        string GetCertUnitName(X509Certificate2 cer_sign)
        {
            string certNm = "";
            // Both substrings must appear in the subject. Every extension is then scanned, so when
            // the OID matches more than once, the last match wins.
            if (cer_sign.Subject.Contains("CFCA") && cer_sign.Subject.Contains("Individual"))
            {
                var extensions = cer_sign.Extensions.GetEnumerator();
                while (extensions.MoveNext())
                {
                    var extension = extensions.Current;
                    if (extension.Oid.Value == "1.2.86.1")
                    {
                        certNm = System.Text.Encoding.UTF8.GetString(extension.RawData);
                        // Drops the first two characters of the UTF-8 decoded extension bytes
                        // before using the text as the name.
                        certNm = certNm.Substring(2);
                    }
                }
            }
            else
            {
                string typestr = "";
                var extensions = cer_sign.Extensions.GetEnumerator();
                while (extensions.MoveNext())
                {
                    var extension = extensions.Current;
                    if (extension.Oid.Value == "1.2.156.112562.2.1.1.1")
                    {
                        typestr = System.Text.Encoding.UTF8.GetString(extension.RawData);
                    }
                }
                // Only when the type extension's text contains "SF" is the name taken from the
                // subject.
                if (typestr.Contains("SF"))
                {
                    string[] subject = cer_sign.Subject.Split(',');
                    foreach (string s in subject)
                    {
                        // Any part beginning with O matches, including OU. Because the loop does
                        // not break, the last such part wins.
                        if (s.Trim().StartsWith("O"))
                        {
                            certNm = s.Trim().Substring(s.Trim().IndexOf("=") + 1);
                        }
                    }
                }
            }
            // This fallback runs when neither branch produced a name.
            if (string.IsNullOrEmpty(certNm))
            {
                string[] subject = cer_sign.Subject.Split(',');
                foreach (string s in subject)
                {
                    if (s.Trim().StartsWith("CN"))
                    {
                        if (s.Contains("@"))
                        {
                            // The split uses the untrimmed part. For example, "CN=alice@UnitA"
                            // gives "UnitA"; without "@", " CN=Alpha" gives "Alpha".
                            certNm = s.Split('@')[1];
                        }
                        else
                        {
                            certNm = s.Trim().Substring(s.Trim().IndexOf("=") + 1);
                        }
                        // Only the first CN part is used.
                        break;
                    }
                }
            }

            return certNm;
        }

        /// <summary>
        /// Fills the upper grid with six rows: project name, the four getTBInfo labels, and the
        /// bidder. The lower grid is filled only under the change flag.
        /// </summary>
        public void BindTBInfo(TBFileInfo tbFileInfo)
        {
            ArrayList g_arrtip = getTBInfo(tbFileInfo);
            {
                DataTable zbDT = new DataTable();
                zbDT.Columns.Add(new DataColumn("txtName", typeof(string)));
                zbDT.Columns.Add(new DataColumn("txtContent", typeof(string)));

                DataRow zbDR = zbDT.NewRow();
                zbDR[0] = "项目名称";
                zbDR[1] = tbFileInfo.XiangMuMC;
                zbDT.Rows.Add(zbDR);

                zbDR = zbDT.NewRow();
                zbDR[0] = g_arrtip[0];
                zbDR[1] = tbFileInfo.BiaoDuanBM;
                zbDT.Rows.Add(zbDR);

                zbDR = zbDT.NewRow();
                zbDR[0] = g_arrtip[1];
                zbDR[1] = tbFileInfo.BiaoDuanMC;
                zbDT.Rows.Add(zbDR);

                zbDR = zbDT.NewRow();
                zbDR[0] = g_arrtip[2];
                zbDR[1] = tbFileInfo.ZhaoBiaoDL;
                zbDT.Rows.Add(zbDR);

                zbDR = zbDT.NewRow();
                zbDR[0] = g_arrtip[3];
                zbDR[1] = tbFileInfo.JianSheDW;
                zbDT.Rows.Add(zbDR);

                zbDR = zbDT.NewRow();
                zbDR[0] = "投标单位";
                zbDR[1] = tbFileInfo.TBDW;
                zbDT.Rows.Add(zbDR);

                ZBXXDataGridView.DataSource = zbDT;
            }
            #region 变更信息
            if (BasicDB.Instance.IsShowChangBiao)
            {
                // KbInfor must be non-null here, since Rows is read with no check.
                DataTable reChangeDataTable = tbFileInfo.KbInfor;
                if (reChangeDataTable.Rows.Count > 0)
                {
                    // The designer creates these two labels hidden. This block only ever sets
                    // Visible to true.
                    labelTip3.Visible = true;
                    labelTip4.Visible = true;
                    TBXXDataGridView.Visible = true;
                    DataTable tbDT = new DataTable();
                    tbDT.Columns.Add(new DataColumn("txtkey", typeof(string)));
                    tbDT.Columns.Add(new DataColumn("txtvalue", typeof(string)));

                    for (int i = 0; i < reChangeDataTable.Rows.Count; i++)
                    {
                        DataRow row = tbDT.NewRow();
                        // The source table must contain key, value and KeyExt columns; otherwise
                        // the indexer throws.
                        row[0] = reChangeDataTable.Rows[i]["key"];
                        row[1] = reChangeDataTable.Rows[i]["value"];
                        // Convert.ToString turns DBNull into "", so empty or null KeyExt cells
                        // leave the plain value.
                        if (!string.IsNullOrEmpty(Convert.ToString(reChangeDataTable.Rows[i]["KeyExt"])))
                        {
                            // For example, value "100" and KeyExt "days" become "100 days".
                            row[1] = reChangeDataTable.Rows[i]["value"]?.ToString() + " " + reChangeDataTable.Rows[i]["KeyExt"]?.ToString();
                        }
                        tbDT.Rows.Add(row);

                    }
                    // Binding works through the txtkey and txtvalue DataPropertyName settings on
                    // the grid's columns.
                    TBXXDataGridView.DataSource = tbDT;
                }
            }
            #endregion
        }
    }
}
