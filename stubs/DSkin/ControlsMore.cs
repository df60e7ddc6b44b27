// Stand-in for the DSkin UI library (DSkin.dll, not served): combo box, grid list and the DSkin
// drop-down, with only the members the suite calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Common;
using DSkin.DirectUI;

namespace DSkin.Controls
{
    /// <summary>Drop-down window with a resize grip setting.</summary>
    public class DSkinToolStripDropDown : ToolStripDropDown
    {
        public Color BorderColor { get; set; }
        public bool Resizable { get; set; }
        public Color ResizeGridColor { get; set; }
        public Size ResizeGridSize { get; set; }
        public ResizeGridLocation WhereIsResizeGrid { get; set; }
    }

    /// <summary>Combo box drawn as a button that drops down a list of DirectUI items.</summary>
    public class DSkinComboBox : DSkinButton
    {
        private DuiBaseControl selected;

        public DSkinComboBox()
        {
            InnerListBox = new DSkinListBox { Orientation = Orientation.Vertical, BackColor = Color.White };
            ToolStripDropDown = new DSkinToolStripDropDown { AutoSize = false, Padding = Padding.Empty };
            ToolStripDropDown.Items.Add(new ToolStripControlHost(InnerListBox) { AutoSize = false, Margin = Padding.Empty });
        }

        public DSkinListBox InnerListBox { get; }
        public DSkinToolStripDropDown ToolStripDropDown { get; }
        public bool AutoDrawSelecedItem { get; set; } = true;
        public bool IsDrawText { get; set; } = true;
        public Color ItemHoverBackColor { get; set; }
        public int PaddingLeft { get; set; }
        public bool ShowArrow { get; set; } = true;
        public DuiItemCollection Items => InnerListBox.Items;

        public event EventHandler SelectedIndexChanged;

        /// <summary>The chosen item; its text becomes the combo's text.</summary>
        public DuiBaseControl SelectedDuiControl
        {
            get => selected;
            set
            {
                selected = value;
                if (AutoDrawSelecedItem && value != null) Text = value.Text;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SelectedIndex
        {
            get => selected == null ? -1 : InnerListBox.Items.IndexOf(selected);
            set => SelectedDuiControl = value < 0 ? null : InnerListBox.Items[value];
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            foreach (DuiBaseControl i in InnerListBox.Items)
            {
                i.MouseClick -= ItemClick;
                i.MouseClick += ItemClick;
            }
            InnerListBox.Size = new Size(Width, Math.Max(20, Math.Min(200, InnerListBox.Items.Count * 24)));
            ((ToolStripControlHost)ToolStripDropDown.Items[0]).Size = InnerListBox.Size;
            ToolStripDropDown.Size = InnerListBox.Size;
            ToolStripDropDown.Show(this, new Point(0, Height));
        }

        private void ItemClick(object sender, DuiMouseEventArgs e)
        {
            SelectedDuiControl = (DuiBaseControl)sender;
            ToolStripDropDown.Close();
        }
    }

    /// <summary>Column of a <see cref="DSkinGridList"/>.</summary>
    public class DSkinGridListColumn
    {
        public string Name { get; set; }
        public string DataPropertyName { get; set; }
        public int Width { get; set; } = 100;
        /// <summary>The header element of the column.</summary>
        public DuiLabel Item { get; } = new DuiLabel { TextAlign = ContentAlignment.MiddleCenter };
        public string HeaderText { get => Item.Text; set => Item.Text = value; }
    }

    public class DSkinGridListCell
    {
        public string Text { get; set; }
        public object Value { get; set; }
        /// <summary>The element that shows the cell (its tooltip and colour).</summary>
        public DuiBaseControl CellControl { get; set; } = new DuiLabel();
    }

    /// <summary>A row's cells; InnerList gives the list itself, as DSkin's collection does.</summary>
    public class DSkinGridListCellCollection : List<DSkinGridListCell>
    {
        public List<DSkinGridListCell> InnerList => this;
    }

    public class DSkinGridListRow
    {
        public DSkinGridListCellCollection Cells { get; } = new DSkinGridListCellCollection();
        public object Tag { get; set; }
        public object DataBoundItem { get; set; }
    }

    /// <summary>Grid of rows built from Columns and DataSource (a DataTable or a list of objects), with paging.</summary>
    public class DSkinGridList : Panel, ISupportInitialize
    {
        private object dataSource;

        public DSkinGridList()
        {
            Borders = new Borders(this);
            AutoScroll = true;
        }

        public Borders Borders { get; }
        public List<DSkinGridListColumn> Columns { get; } = new List<DSkinGridListColumn>();
        public List<DSkinGridListRow> Rows { get; } = new List<DSkinGridListRow>();
        public DSkinGridListRow SelectedItem { get; set; }
        public DuiButton FirstPageButton { get; } = new DuiButton();
        public DuiButton BackPageButton { get; } = new DuiButton();
        public DuiButton NextPageButton { get; } = new DuiButton();
        public DuiButton LastPageButton { get; } = new DuiButton();
        public DuiButton GoPageButton { get; } = new DuiButton();
        public DSkinVScrollBar VScrollBar { get; } = new DSkinVScrollBar();
        public DSkinHScrollBar HScrollBar { get; } = new DSkinHScrollBar();
        public DSkinListBox InnerListBox { get; } = new DSkinListBox();
        public DSkinBaseControl InnerColumnHeadBaseControl { get; } = new DSkinBaseControl();
        public bool ColumnFill { get; set; }
        public DSkinLinearGradientBrush ColumnHeaderBrush { get; set; }
        public DSkinLinearGradientBrush ColumnHeaderHoverBrush { get; set; }
        public DSkinLinearGradientBrush ColumnHeaderPressBrush { get; set; }
        public int ColumnHeight { get; set; } = 30;
        public int RowHeight { get; set; } = 30;
        public Color DoubleItemsBackColor { get; set; }
        public Color SingleItemsBackColor { get; set; }
        public Color HoverItemsBackColor { get; set; }
        public Color SelectedItemsBackColor { get; set; }
        public bool EnablePage { get; set; }
        public bool EnabledOrder { get; set; }
        public int PageSize { get; set; } = 20;
        public Color GridLineColor { get; set; }
        public GridLineShowModes GridLineShowMode { get; set; }
        public Font HeaderFont { get; set; }
        public Color HeaderForeColor { get; set; }

        /// <summary>Rows are rebuilt from the source, one cell per column by DataPropertyName.</summary>
        public object DataSource
        {
            get => dataSource;
            set { dataSource = value; BuildRows(); }
        }

        private void BuildRows()
        {
            Rows.Clear();
            IEnumerable items = dataSource is DataTable dt ? (IEnumerable)dt.Rows : dataSource as IEnumerable;
            if (items == null) { Invalidate(); return; }
            foreach (var item in items)
            {
                var row = new DSkinGridListRow { DataBoundItem = item };
                foreach (var c in Columns)
                {
                    object v = null;
                    if (item is DataRow dr) v = string.IsNullOrEmpty(c.DataPropertyName) || !dr.Table.Columns.Contains(c.DataPropertyName) ? null : dr[c.DataPropertyName];
                    else if (!string.IsNullOrEmpty(c.DataPropertyName)) v = item?.GetType().GetProperty(c.DataPropertyName)?.GetValue(item, null);
                    row.Cells.Add(new DSkinGridListCell { Value = v, Text = v == null || v is DBNull ? "" : v.ToString() });
                }
                Rows.Add(row);
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            int x = 0;
            foreach (var c in Columns)
            {
                TextRenderer.DrawText(g, c.Item.Text, HeaderFont ?? Font, new Rectangle(x, 0, c.Width, ColumnHeight), HeaderForeColor.IsEmpty ? ForeColor : HeaderForeColor);
                x += c.Width;
            }
            int y = ColumnHeight;
            foreach (var r in Rows)
            {
                x = 0;
                for (int i = 0; i < r.Cells.Count && i < Columns.Count; i++)
                {
                    TextRenderer.DrawText(g, r.Cells[i].Text, Font, new Rectangle(x, y, Columns[i].Width, RowHeight), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                    x += Columns[i].Width;
                }
                y += RowHeight;
            }
            Borders.Paint(g, ClientRectangle);
        }
        // The designer code of 015's result views opens and closes the control's initialisation.
        public void BeginInit() { }
        public void EndInit() { }
    }
}
