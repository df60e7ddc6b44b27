using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ZaldaLio.Common.BaseForm;

namespace LorroLin.ViewZBFile
{
    /// <summary>
    /// The detail of one review item (written for the build: PBBF opens it on a grid row's
    /// NodeDetail XML but the first commit holds no copy). It lists the attributes of the item's
    /// XML node, one per row.
    /// </summary>
    public class ViewPFDInfo : Form
    {
        private readonly DataGridView m_Grid;

        public ViewPFDInfo()
        {
            Text = "评分点详情";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 360);
            m_Grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            m_Grid.Columns.Add("Name", "项目");
            m_Grid.Columns.Add("Value", "内容");
            Controls.Add(m_Grid);
        }

        /// <summary>The main window the dialog belongs to.</summary>
        public new EpHomeBase ParentForm { get; set; }

        /// <summary>The grid the item was opened from.</summary>
        public DataGridView PBBFInfoChange { get; set; }

        private string m_PBBFInfo;
        /// <summary>The item's XML node; setting it fills the list.</summary>
        public string PBBFInfo
        {
            get { return m_PBBFInfo; }
            set
            {
                m_PBBFInfo = value;
                m_Grid.Rows.Clear();
                if (string.IsNullOrEmpty(value)) return;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(value);
                foreach (XmlAttribute a in doc.DocumentElement.Attributes)
                    m_Grid.Rows.Add(a.Name, a.Value);
            }
        }
    }
}
