/*
 * Provides an extension method that creates a new TabPage and copies the source page's layout,
 * appearance, state and Tag onto it.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace DetectionTool2.SkinControl
{
    public static class CloneObj
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TabPage Clone(this TabPage p)
        {
            // The new page has an empty Controls collection, so the source's child controls are
            // not carried over. The copy is also not added to any TabControl; the caller must do
            // that.
            TabPage p1 = new TabPage();

            p1.Name = p.Name;
            p1.AutoScroll = p.AutoScroll;
            p1.AutoScrollMargin = p.AutoScrollMargin;
            p1.AutoScrollMinSize = p.AutoScrollMinSize;
            p1.Padding = p.Padding;
            p1.Margin = p.Margin;
            p1.Size = p.Size;
            // These are reference assignments, so the copy shares the same Image object as the
            // source.
            p1.BackgroundImage = p.BackgroundImage;
            p1.BackgroundImageLayout = p.BackgroundImageLayout;
            p1.BorderStyle = p.BorderStyle;
            p1.Cursor = p.Cursor;
            p1.Font = p.Font;
            p1.ForeColor = p.ForeColor;
            p1.RightToLeft = p.RightToLeft;

            p1.Anchor = p.Anchor;
            p1.AutoSize = p.AutoSize;
            p1.AutoSizeMode = p.AutoSizeMode;
            p1.BackColor = p.BackColor;
            p1.Dock = p.Dock;
            p1.Enabled = p.Enabled;
            p1.ImageIndex = p.ImageIndex;
            p1.ImageKey = p.ImageKey;
            p1.Location = p.Location;
            p1.MaximumSize = p.MaximumSize;
            p1.MinimumSize = p.MinimumSize;
            p1.TabIndex = p.TabIndex;
            p1.TabStop = p.TabStop;
            p1.Text = p.Text;
            p1.ToolTipText = p.ToolTipText;
            p1.UseVisualStyleBackColor = p.UseVisualStyleBackColor;
            p1.Visible = p.Visible;

            // The copy refers to the same Tag object as the source.
            p1.Tag = p.Tag;

            return p1;
        }
    }
}
