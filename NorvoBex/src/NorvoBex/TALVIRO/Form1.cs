/*
 * Hosts one ActiveX control, axRacloudSecCtrl1, restored from the form's resources and sized
 * 100x50. CertificateProvider13 constructs this form only to reach that public control field.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorvoBex.TALVIRO
{
    public class Form1 : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        public AxRacloudSecCtrlLib.AxRacloudSecCtrl axRacloudSecCtrl1;

        public Form1()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so this null check is what keeps
                // Dispose from throwing.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.axRacloudSecCtrl1 = new AxRacloudSecCtrlLib.AxRacloudSecCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.axRacloudSecCtrl1)).BeginInit();
            this.SuspendLayout();
            // 
            // axRacloudSecCtrl1
            // 
            this.axRacloudSecCtrl1.Enabled = true;
            this.axRacloudSecCtrl1.Location = new System.Drawing.Point(343, 207);
            this.axRacloudSecCtrl1.Name = "axRacloudSecCtrl1";
            this.axRacloudSecCtrl1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axRacloudSecCtrl1.OcxState")));
            this.axRacloudSecCtrl1.Size = new System.Drawing.Size(100, 50);
            this.axRacloudSecCtrl1.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.axRacloudSecCtrl1);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.axRacloudSecCtrl1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
