/*
 * A Windows Forms dialog that hosts a hidden ActiveX control. Clicking the button calls the
 * control's GetKeyID and shows the returned string in the text box.
 */
using AxGetHTSerierLib;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NorvoBex.QUANORA
{
    /// <summary>
    /// Form2 的摘要说明。
    /// </summary>
    public class Form2 : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        public Form2()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
        }


        private void button1_Click(object sender, System.EventArgs e)
        {
            // The returned key ID replaces whatever the text box held before.
            string aa = axGetHTSerier1.GetKeyID();
            this.textBox1.Text = aa;
        }

        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button1;
        /// <summary>
        /// Its initial state is loaded from the form's resources as OcxState, and it is made
        /// invisible, so it runs without being seen.
        /// </summary>
        public AxGetHTSerierLib.AxGetHTSerier axGetHTSerier1;
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so it can be null here; it is
                // released only when disposing is true.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器
        /// 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form2));
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.axGetHTSerier1 = new AxGetHTSerierLib.AxGetHTSerier();
            ((System.ComponentModel.ISupportInitialize)(this.axGetHTSerier1)).BeginInit();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(80, 70);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(200, 21);
            this.textBox1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(125, 113);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // axGetHTSerier1
            // 
            this.axGetHTSerier1.Enabled = true;
            this.axGetHTSerier1.Location = new System.Drawing.Point(80, 22);
            this.axGetHTSerier1.Name = "axGetHTSerier1";
            this.axGetHTSerier1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axGetHTSerier1.OcxState")));
            this.axGetHTSerier1.Size = new System.Drawing.Size(100, 50);
            this.axGetHTSerier1.TabIndex = 2;
            this.axGetHTSerier1.Visible = false;
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 261);
            this.Controls.Add(this.axGetHTSerier1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Name = "Form2";
            this.Text = "Form2";
            ((System.ComponentModel.ISupportInitialize)(this.axGetHTSerier1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
