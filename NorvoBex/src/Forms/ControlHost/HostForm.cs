/*
 * Windows Forms window hosting one ActiveX control, which the constructor creates with its saved
 * state and which callers reach through the public OcxControl field.
 */
namespace Forms.ControlHost {
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using OcxControlHost = NorvoBex.CYRAVEX.AxDeCryptAxLib.AxDeCryptAx;

class HostForm : Form
{
    private IContainer components;
    public OcxControlHost OcxControl;

    public HostForm()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        // Called whatever the value of disposing, so the base Form still releases its own
        // resources.
        base.Dispose(disposing);
    }

    /// <summary>
    /// Form that hosts the OCX; its saved state and name come from the resource strings.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(HostForm));
        this.OcxControl = new OcxControlHost();
        ((ISupportInitialize) this.OcxControl).BeginInit();
        base.SuspendLayout();
        this.OcxControl.Enabled = true;
        this.OcxControl.Location = new Point(0x6f, 0x39);
        this.OcxControl.Name = Resources.ResourceStrings.PegEaArn7r(1426998);
        this.OcxControl.OcxState = (AxHost.State) resources.GetObject(Resources.ResourceStrings.PegEaArn7r(1427026));
        this.OcxControl.Size = new Size(100, 50);
        this.OcxControl.TabIndex = 0;
        AutoScaleDimensions = new SizeF(6f, 12f);
        AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new Size(0x1b1, 0x105);
        base.Controls.Add(this.OcxControl);
        base.Name = Resources.ResourceStrings.PegEaArn7r(290820);
        this.Text = Resources.ResourceStrings.PegEaArn7r(290820);
        ((ISupportInitialize) this.OcxControl).EndInit();
        base.ResumeLayout(false);
    }
}
}
