using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

/// <summary>
/// 公共类：用于所有程序中弹出模态对话框，防止被遮挡
/// </summary>
public static class ForceToastHelper
{
    /// <summary>
    /// 弹出强制对话框，模态窗口（无法遮挡）
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ShowForceAlert(string message, string title = "温馨提示")
    {
        // The form is never disposed after ShowDialog returns.
        Form form = new Form();
        form.Text = title;
        form.Size = new Size(400, 200);
        form.StartPosition = FormStartPosition.CenterScreen;
        form.FormBorderStyle = FormBorderStyle.FixedDialog;
        form.MaximizeBox = false;
        form.MinimizeBox = false;
        // TopMost keeps the box above other windows; ShowDialog alone only blocks this
        // application's own windows.
        form.TopMost = true; // 强制置顶
        form.ShowInTaskbar = true;
        form.Icon = SystemIcons.Information;

        // 消息文本
        Label lbl = new Label();
        lbl.Text = message;
        lbl.AutoSize = false;
        lbl.Dock = DockStyle.Fill;
        lbl.TextAlign = ContentAlignment.MiddleCenter;
        lbl.Font = new Font("微软雅黑", 11, FontStyle.Bold);
        lbl.ForeColor = Color.Black;
        lbl.Padding = new Padding(20);
        // The label fills the whole client area; the button added after it is brought in front of
        // it below.
        form.Controls.Add(lbl);

        // 确认按钮
        Button btn = new Button();
        btn.Text = "确定";
        btn.Width = 80;
        btn.Height = 30;
        // The button is placed from the client area size, so it stays inside the visible area
        // below the title bar and borders.
        btn.Location = new Point((form.ClientSize.Width - 80) / 2, form.ClientSize.Height - 60);
        btn.DialogResult = DialogResult.OK;
        form.Controls.Add(btn);
        btn.BringToFront();

        // Enter closes the dialog through the button's DialogResult.OK.
        form.AcceptButton = btn;

        // 模态显示（最强控制权，谁都压不住）
        form.ShowDialog();
    }
}

/// <summary>
/// 可自定义网址的强模态提示框（公共类，全局复用）
/// 支持超链接跳转、强制置顶、无法遮挡
/// </summary>
public class HyperlinkMessageBox : Form
{
    /// <summary>
    /// 构造方法
    /// </summary>
    /// <param name="message">提示文字</param>
    /// <param name="urlText">超链接显示文本</param>
    /// <param name="url">跳转网址</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public HyperlinkMessageBox(string message, string urlText, string url)
    {
        // 窗口基础配置
        this.Text = "温馨提示";
        this.Width = 500;
        this.Height = 250;
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        TopMost = true; // 强制最顶层，无法被遮挡

        // 提示文字
        Label lblMsg = new Label();
        lblMsg.Text = message;
        lblMsg.Location = new Point(20, 20);
        // A zero height with a width of 460 lets the label wrap to that width and grow downward
        // without limit.
        lblMsg.MaximumSize = new Size(460, 0);
        lblMsg.AutoSize = true;
        Controls.Add(lblMsg);

        // 超链接（本地传入，可自定义）
        LinkLabel linkLabel = new LinkLabel();
        linkLabel.Text = urlText;          // 本地自定义显示文本
        linkLabel.Location = new Point(20, lblMsg.Bottom + 20);
        linkLabel.AutoSize = true;
        linkLabel.LinkBehavior = LinkBehavior.HoverUnderline;

        // 点击事件：直接跳转传入的网址
        linkLabel.LinkClicked += delegate (object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The URL goes to the shell unchanged, so anything the shell can open will be
                // opened.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url)
                {
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                // A failed launch is reported in a separate box, and this dialog stays open.
                MessageBox.Show("跳转失败：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        };
        Controls.Add(linkLabel);

        // 确定按钮
        Button okBtn = new Button();
        okBtn.Text = "确定";
        okBtn.DialogResult = DialogResult.OK;
        okBtn.Size = new Size(100, 30);
        // The button is centred in the client area and placed 30 pixels under the link, so its top
        // depends on how many lines the message wraps to.
        okBtn.Location = new Point((ClientSize.Width - okBtn.Width) / 2, linkLabel.Bottom + 30);
        Controls.Add(okBtn);

        // 自动调整窗口高度
        ClientSize = new Size(ClientSize.Width, okBtn.Bottom + 20);
    }

    /// <summary>
    /// 静态显示方法（强制模态弹窗）
    /// 支持传入：提示文字、超链接显示文本、跳转网址
    /// </summary>
    /// <param name="message">提示文字</param>
    /// <param name="urlText">超链接文本</param>
    /// <param name="url">跳转网址</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static DialogResult Show(string message, string urlText, string url)
    {
        // The dialog is disposed once it closes, whatever result it returns.
        using (HyperlinkMessageBox dialog = new HyperlinkMessageBox(message, urlText, url))
        {
            return dialog.ShowDialog();
        }
    }
}
