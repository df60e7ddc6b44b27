using System.Drawing;
using System.Windows.Forms;

namespace AlvorioCtlDSkin.Controls
{
    /// <summary>
    /// The maker's flat data grid: header and cell colours and fonts set as properties and
    /// applied to the DataGridView styles, hover colour, alternating rows and optional row numbers.
    /// </summary>
    public class NormalDataGridView : DataGridView
    {
        private Color mouseCellBackColor = Color.Empty;
        private int hoverRow = -1;

        public NormalDataGridView()
        {
            EnableHeadersVisualStyles = false;
            BorderStyle = BorderStyle.None;
            BackgroundColor = Color.White;
            ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
        }

        public Color AlternatingCellBackColor
        {
            get { return AlternatingRowsDefaultCellStyle.BackColor; }
            set { AlternatingRowsDefaultCellStyle.BackColor = value; }
        }

        public Font ColumnFont
        {
            get { return DefaultCellStyle.Font; }
            set { DefaultCellStyle.Font = value; }
        }

        public Color ColumnForeColor
        {
            get { return DefaultCellStyle.ForeColor; }
            set { DefaultCellStyle.ForeColor = value; }
        }

        public Color ColumnSelectBackColor
        {
            get { return DefaultCellStyle.SelectionBackColor; }
            set { DefaultCellStyle.SelectionBackColor = value; }
        }

        public Color ColumnSelectForeColor
        {
            get { return DefaultCellStyle.SelectionForeColor; }
            set { DefaultCellStyle.SelectionForeColor = value; }
        }

        public Font HeadFont
        {
            get { return ColumnHeadersDefaultCellStyle.Font; }
            set { ColumnHeadersDefaultCellStyle.Font = value; }
        }

        public Color HeadForeColor
        {
            get { return ColumnHeadersDefaultCellStyle.ForeColor; }
            set { ColumnHeadersDefaultCellStyle.ForeColor = value; }
        }

        public Color HeadSelectBackColor
        {
            get { return ColumnHeadersDefaultCellStyle.SelectionBackColor; }
            set { ColumnHeadersDefaultCellStyle.SelectionBackColor = value; }
        }

        public Color HeadSelectForeColor
        {
            get { return ColumnHeadersDefaultCellStyle.SelectionForeColor; }
            set { ColumnHeadersDefaultCellStyle.SelectionForeColor = value; }
        }

        /// <summary>Row numbers drawn in the row headers.</summary>
        public bool LineNumber { get; set; }

        public Color LineNumberForeColor { get; set; } = Color.Black;

        /// <summary>Back colour of the row under the pointer.</summary>
        public Color MouseCellBackColor
        {
            get { return mouseCellBackColor; }
            set { mouseCellBackColor = value; }
        }

        public Color SkinGridColor
        {
            get { return GridColor; }
            set { GridColor = value; }
        }

        /// <summary>Header background image; when null the header is filled with the begin/end colours.</summary>
        public Image TitleBack { get; set; }

        public Color TitleBackColorBegin
        {
            get { return ColumnHeadersDefaultCellStyle.BackColor; }
            set { ColumnHeadersDefaultCellStyle.BackColor = value; }
        }

        public Color TitleBackColorEnd { get; set; }

        protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
        {
            base.OnCellMouseEnter(e);
            if (!mouseCellBackColor.IsEmpty && e.RowIndex >= 0 && e.RowIndex != hoverRow)
            {
                hoverRow = e.RowIndex;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            hoverRow = -1;
            Invalidate();
        }

        protected override void OnRowPrePaint(DataGridViewRowPrePaintEventArgs e)
        {
            if (e.RowIndex == hoverRow && !mouseCellBackColor.IsEmpty && e.RowIndex < Rows.Count)
            {
                Rows[e.RowIndex].DefaultCellStyle.BackColor = mouseCellBackColor;
            }
            else if (e.RowIndex >= 0 && e.RowIndex < Rows.Count)
            {
                Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Empty;
            }
            base.OnRowPrePaint(e);
        }

        protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
        {
            base.OnRowPostPaint(e);
            if (LineNumber && RowHeadersVisible)
            {
                Rectangle r = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, RowHeadersWidth, e.RowBounds.Height);
                TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), Font, r, LineNumberForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            }
        }
    }
}
