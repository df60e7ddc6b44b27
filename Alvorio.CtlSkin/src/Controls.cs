using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CCWin;
using CCWin.SkinClass;
using CCWin.SkinControl;

namespace Alvorio.CtlSkin
{
    /// <summary>The maker's button on the CCWin skinned button; SetDefaultStyle applies its blue look.</summary>
    public class EpButton : SkinButton
    {
        public EpButton()
        {
        }

        public EpButton(IContainer container) : base(container)
        {
        }

        /// <summary>Blue button with white text, rounded 4 px, no glass.</summary>
        public void SetDefaultStyle()
        {
            BaseColor = Color.FromArgb(102, 149, 223);
            MouseBaseColor = Color.FromArgb(79, 135, 222);
            DownBaseColor = Color.FromArgb(240, 153, 75);
            BorderColor = Color.FromArgb(79, 135, 222);
            ForeColor = Color.White;
            RoundStyle = RoundStyle.All;
            Radius = 4;
            IsDrawGlass = false;
            FadeGlow = false;
            ControlState = ControlState.Normal;
        }
    }

    /// <summary>The maker's tab control on the CCWin skinned tab control.</summary>
    public class EpTabControl : SkinTabControl
    {
    }

    /// <summary>Tab control of the bid-file viewer (评标/招标 pages).</summary>
    public class EpPBZBTabControl : SkinTabControl
    {
    }

    /// <summary>The maker's tree view; SetDefaultStyle applies its font and lines.</summary>
    public class EpTreeView : SkinTreeView
    {
        public void SetDefaultStyle()
        {
            Font = new Font("微软雅黑", 9F);
            ItemHeight = 24;
            ShowLines = true;
            HideSelection = false;
            BorderStyle = BorderStyle.None;
        }
    }

    /// <summary>The maker's progress bar on the CCWin skinned progress bar.</summary>
    public class EpProgressBar : SkinProgressBar
    {
        public EpProgressBar()
        {
        }

        public EpProgressBar(IContainer container) : base(container)
        {
        }
    }

    /// <summary>The maker's data grid: header/cell fonts and colours as properties; SetDefaultStyle applies its look.</summary>
    public class EpDataGridView : SkinDataGridView
    {
        public Font ColumnFont
        {
            get { return DefaultCellStyle.Font; }
            set { DefaultCellStyle.Font = value; }
        }

        public Color ColumnSelectForeColor
        {
            get { return DefaultCellStyle.SelectionForeColor; }
            set { DefaultCellStyle.SelectionForeColor = value; }
        }

        public Color DefaultCellBackColor
        {
            get { return DefaultCellStyle.BackColor; }
            set { DefaultCellStyle.BackColor = value; }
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

        public Color HeadSelectForeColor
        {
            get { return ColumnHeadersDefaultCellStyle.SelectionForeColor; }
            set { ColumnHeadersDefaultCellStyle.SelectionForeColor = value; }
        }

        /// <summary>White cells, light blue selection, grey header, no row headers.</summary>
        public void SetDefaultStyle()
        {
            BackgroundColor = Color.White;
            BorderStyle = BorderStyle.None;
            GridColor = Color.FromArgb(232, 232, 232);
            RowHeadersVisible = false;
            DefaultCellBackColor = Color.White;
            DefaultCellStyle.SelectionBackColor = Color.FromArgb(243, 247, 255);
            ColumnSelectForeColor = Color.FromArgb(92, 92, 92);
            TitleBackColorBegin = Color.FromArgb(250, 250, 250);
            TitleBackColorEnd = Color.FromArgb(240, 240, 240);
            HeadForeColor = Color.FromArgb(92, 92, 92);
        }
    }

    /// <summary>Button cell of an EpDataGridView; its value is the button text.</summary>
    public class EpDataGridViewButtonCell : DataGridViewButtonCell
    {
        public new string Value
        {
            get { return base.Value == null ? null : base.Value.ToString(); }
            set { base.Value = value; }
        }
    }

    /// <summary>The maker's pop-up dialog base on the CCWin skinned form: fixed, centred, no taskbar entry.</summary>
    public class PopupBaseForm : CCSkinMain
    {
        public PopupBaseForm()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MaximizeBox = false;
            MinimizeBox = false;
        }
    }
}
