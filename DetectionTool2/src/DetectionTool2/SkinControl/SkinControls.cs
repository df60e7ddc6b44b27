// The maker's skinned controls of DetectionTool2 (DetectionTool2.SkinControl), missing from the
// parts: written on the matching Windows Forms controls, with the members the forms set.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DetectionTool2.SkinClass;

namespace DetectionTool2.SkinControl
{
    public class SkinButton : Button
    {
        private ControlState controlState;

        public SkinButton()
        {
        }

        public SkinButton(IContainer container) : this()
        {
            container?.Add(this);
        }

        public ControlState ControlState
        {
            get { return controlState; }
            set { controlState = value; Invalidate(); }
        }

        public RoundStyle RoundStyle { get; set; }

        public int Radius { get; set; } = 8;

        public Color BaseColor { get; set; }

        public Color BorderColor { get; set; }

        public Color InnerBorderColor { get; set; }

        public Color MouseBaseColor { get; set; }

        public Color DownBaseColor { get; set; }

        public bool DrawType { get; set; }

        public bool IsDrawGlass { get; set; }

        public bool IsDrawBorder { get; set; }

        public Image MouseBack { get; set; }

        public Image DownBack { get; set; }

        public Image NormlBack { get; set; }

        public Size ImageSize { get; set; } = new Size(18, 18);

        protected override void OnMouseEnter(System.EventArgs e)
        {
            ControlState = ControlState.Hover;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            ControlState = ControlState.Normal;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            ControlState = ControlState.Pressed;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            ControlState = ControlState.Hover;
            base.OnMouseUp(e);
        }
    }

    public class SkinPanel : Panel
    {
        private ControlState controlState;

        public SkinPanel()
        {
        }

        public SkinPanel(IContainer container) : this()
        {
            container?.Add(this);
        }

        public ControlState ControlState
        {
            get { return controlState; }
            set { controlState = value; Invalidate(); }
        }

        public RoundStyle RoundStyle { get; set; }

        public int Radius { get; set; }

        public Color BorderColor { get; set; }

        public Image MouseBack { get; set; }

        public Image DownBack { get; set; }

        public Image NormlBack { get; set; }
    }

    public class SkinPictureBox : PictureBox
    {
        public SkinPictureBox()
        {
        }

        public SkinPictureBox(IContainer container) : this()
        {
            container?.Add(this);
        }
    }

    public class SkinLabel : Label
    {
        public SkinLabel()
        {
        }

        public SkinLabel(IContainer container) : this()
        {
            container?.Add(this);
        }

        public Color BorderColor { get; set; }

        public int BorderSize { get; set; }

        public ArtTextStyle ArtTextStyle { get; set; }
    }

    /// <summary>How a SkinLabel draws its text (only plain text is drawn).</summary>
    public enum ArtTextStyle
    {
        None,
        Border,
        Relievo,
        Forme,
        Anamorphosis
    }
}
