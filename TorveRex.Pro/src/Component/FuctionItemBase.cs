using System;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;
using TorveRex.Bizlogic;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// What the function items of 026's home desks share (written for the build: the first commit
    /// holds none of the items): the module's icon (from the assembly and resource the module names,
    /// read when the item loads) beside its name, on a content panel. The desk hangs the module on
    /// pnlContent, picFunIcon and lblFunName (Tag) and handles their clicks.
    /// </summary>
    public class FuctionItemBase : DSkinUserControl
    {
        public DSkinPanel pnlContent;
        public DSkinPictureBox picFunIcon;
        public DSkinLabel lblFunName;

        public FuctionItemBase()
        {
            pnlContent = new DSkinPanel { Dock = DockStyle.Fill, BackColor = Color.Transparent };
            picFunIcon = new DSkinPictureBox { Size = new Size(48, 48), Location = new Point(16, 16), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Transparent };
            lblFunName = new DSkinLabel { AutoSize = false, Location = new Point(72, 16), Size = new Size(140, 24), BackColor = Color.Transparent, Font = new Font("微软雅黑", 10.5F), Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            pnlContent.Controls.Add(picFunIcon);
            pnlContent.Controls.Add(lblFunName);
            Controls.Add(pnlContent);
            Size = new Size(230, 80);
        }

        /// <summary>The program's context.</summary>
        public TBContext TBContext { get; set; }

        /// <summary>The module's name.</summary>
        public string FunName
        {
            get { return lblFunName.Text; }
            set { lblFunName.Text = value; }
        }

        /// <summary>The module's tip text.</summary>
        public string ToolTip { get; set; }

        public string IconAssemblyName { get; set; }

        public string IconResourceName { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            picFunIcon.Image = ItemIcons.Load(IconAssemblyName, IconResourceName);
        }
    }

    /// <summary>
    /// A function item that also shows the module's introduction under its name and a check mark
    /// picture (picBsCheck) the desk lets be clicked as the item.
    /// </summary>
    public class IntroFuctionItemBase : FuctionItemBase
    {
        public DSkinLabel lbIntroduction;
        public DSkinPictureBox picBsCheck;

        public IntroFuctionItemBase()
        {
            lbIntroduction = new DSkinLabel { AutoSize = false, Location = new Point(72, 42), Size = new Size(140, 34), BackColor = Color.Transparent, ForeColor = Color.FromArgb(102, 102, 102), Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            picBsCheck = new DSkinPictureBox { Size = new Size(16, 16), Location = new Point(200, 4), BackColor = Color.Transparent, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            pnlContent.Controls.Add(lbIntroduction);
            pnlContent.Controls.Add(picBsCheck);
        }

        /// <summary>The module's introduction.</summary>
        public string FunIntroduction
        {
            get { return lbIntroduction.Text; }
            set { lbIntroduction.Text = value; }
        }
    }

    /// <summary>A function tile of HomeDeskCtlT1.</summary>
    public class OneFuctionItemT1 : IntroFuctionItemBase { }

    /// <summary>A large function tile of HomeDeskCtlT1 (its first entries).</summary>
    public class OneBFuctionItemT1 : IntroFuctionItemBase
    {
        public OneBFuctionItemT1() { Size = new Size(300, 120); }
    }

    /// <summary>A function tile of HomeDeskCtlT3.</summary>
    public class OneFuctionItemT3 : IntroFuctionItemBase { }

    /// <summary>A large function tile of HomeDeskCtlT3 (its first entries).</summary>
    public class OneBFuctionItemT3 : IntroFuctionItemBase
    {
        public OneBFuctionItemT3() { Size = new Size(300, 120); }
    }

    /// <summary>A function tile of HomeDeskCtlT4's row.</summary>
    public class OneFuctionItemT4 : FuctionItemBase { }

    /// <summary>A function tile of HomeDeskCtlT5 and T6.</summary>
    public class OneFuctionItemT5 : FuctionItemBase { }

    /// <summary>A function tile of HomeDeskCtlT8.</summary>
    public class OneFuctionItemT8 : FuctionItemBase { }

    /// <summary>A function tile of HomeDeskCtlT9.</summary>
    public class OneFuctionItemT9 : FuctionItemBase { }

    /// <summary>A function tile of HomeDeskCtlLYT.</summary>
    public class OneFuctionItemLYT : FuctionItemBase { }

    /// <summary>
    /// A function tile of HomeDeskCtl: with the module's introduction (lblFunIntro) and a button
    /// (btnIntro) that opens it, a VIP mark (ifVip) and an offline mark (ifUnLine).
    /// </summary>
    public class OneFuctionItem : FuctionItemBase
    {
        public DSkinLabel lblFunIntro;
        public DSkinButton btnIntro;
        private readonly DSkinLabel lblMark;
        private bool vip;
        private bool unLine;

        public OneFuctionItem()
        {
            lblFunIntro = new DSkinLabel { AutoSize = false, Location = new Point(72, 42), Size = new Size(110, 34), BackColor = Color.Transparent, ForeColor = Color.FromArgb(102, 102, 102), Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            btnIntro = new DSkinButton { Text = "介绍", Size = new Size(40, 22), Location = new Point(186, 48), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            lblMark = new DSkinLabel { AutoSize = true, Location = new Point(186, 4), ForeColor = Color.FromArgb(255, 120, 0), BackColor = Color.Transparent, Visible = false, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            pnlContent.Controls.Add(lblFunIntro);
            pnlContent.Controls.Add(btnIntro);
            pnlContent.Controls.Add(lblMark);
        }

        /// <summary>The module's introduction.</summary>
        public string Introduce
        {
            get { return lblFunIntro.Text; }
            set { lblFunIntro.Text = value; }
        }

        /// <summary>Whether the module is a VIP one (marked "VIP").</summary>
        public bool ifVip
        {
            get { return vip; }
            set { vip = value; ShowMark(); }
        }

        /// <summary>Whether the module may be used without logging in (marked "离线").</summary>
        public bool ifUnLine
        {
            get { return unLine; }
            set { unLine = value; ShowMark(); }
        }

        private void ShowMark()
        {
            lblMark.Text = vip ? "VIP" : unLine ? "离线" : "";
            lblMark.Visible = vip || unLine;
        }
    }

    /// <summary>The big widget of HomeDeskCtlT4's right side (a panel the designer places).</summary>
    public class OneBFuctionItemT4 : DSkinPanel { }

    /// <summary>The big widget of HomeDeskCtlT5, T6, T8 and T9 (a panel the designer places).</summary>
    public class OneBFuctionItemT5 : DSkinPanel
    {
        /// <summary>The program's context.</summary>
        public TBContext TBContext { get; set; }
    }
}
