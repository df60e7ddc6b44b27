/*
 * Lays out a fixed window with three columns, each holding a caption, a list box and a picture box
 * for one stamp type, plus a confirmation button below them. All layout is set once in
 * InitializeComponent, which the constructor calls.
 */
using System.Security.Cryptography.X509Certificates;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
namespace NorvoBex.TELROVIK
{
    public class SwitchQZ : Form
    {
        private System.ComponentModel.IContainer components = null;

        public SwitchQZ()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Disposes the designer container only on an explicit Dispose, not during finalization,
        /// then lets Form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSeal1 = new System.Windows.Forms.Label();
            this.lblSeal2 = new System.Windows.Forms.Label();
            this.lblSeal3 = new System.Windows.Forms.Label();
            this.picSeal1 = new System.Windows.Forms.PictureBox();
            this.picSeal2 = new System.Windows.Forms.PictureBox();
            this.picSeal3 = new System.Windows.Forms.PictureBox();
            this.btnConfrim = new System.Windows.Forms.Button();
            this.listSeal1 = new System.Windows.Forms.ListBox();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.listBox2 = new System.Windows.Forms.ListBox();
            ((System.ComponentModel.ISupportInitialize)(this.picSeal1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSeal2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSeal3)).BeginInit();
            this.SuspendLayout();
            // 
            // lblSeal1
            // 
            this.lblSeal1.AutoSize = true;
            this.lblSeal1.Location = new System.Drawing.Point(138, 66);
            this.lblSeal1.Name = "lblSeal1";
            this.lblSeal1.Size = new System.Drawing.Size(58, 24);
            this.lblSeal1.TabIndex = 0;
            this.lblSeal1.Text = "公章";
            // 
            // lblSeal2
            // 
            this.lblSeal2.AutoSize = true;
            this.lblSeal2.Location = new System.Drawing.Point(534, 66);
            this.lblSeal2.Name = "lblSeal2";
            this.lblSeal2.Size = new System.Drawing.Size(106, 24);
            this.lblSeal2.TabIndex = 1;
            this.lblSeal2.Text = "法人方章";
            // 
            // lblSeal3
            // 
            this.lblSeal3.AutoSize = true;
            this.lblSeal3.Location = new System.Drawing.Point(935, 66);
            this.lblSeal3.Name = "lblSeal3";
            this.lblSeal3.Size = new System.Drawing.Size(82, 24);
            this.lblSeal3.TabIndex = 2;
            this.lblSeal3.Text = "签字章";
            // 
            // picSeal1
            // 
            this.picSeal1.Location = new System.Drawing.Point(76, 231);
            this.picSeal1.Name = "picSeal1";
            this.picSeal1.Size = new System.Drawing.Size(252, 179);
            this.picSeal1.TabIndex = 3;
            this.picSeal1.TabStop = false;
            // 
            // picSeal2
            // 
            this.picSeal2.Location = new System.Drawing.Point(456, 231);
            this.picSeal2.Name = "picSeal2";
            this.picSeal2.Size = new System.Drawing.Size(252, 179);
            this.picSeal2.TabIndex = 4;
            this.picSeal2.TabStop = false;
            // 
            // picSeal3
            // 
            this.picSeal3.Location = new System.Drawing.Point(842, 231);
            this.picSeal3.Name = "picSeal3";
            this.picSeal3.Size = new System.Drawing.Size(252, 179);
            this.picSeal3.TabIndex = 5;
            this.picSeal3.TabStop = false;
            // 
            // btnConfrim
            // 
            this.btnConfrim.Location = new System.Drawing.Point(387, 476);
            this.btnConfrim.Name = "btnConfrim";
            this.btnConfrim.Size = new System.Drawing.Size(455, 61);
            this.btnConfrim.TabIndex = 6;
            this.btnConfrim.Text = "我已确认上方展示的印章以及类型";
            this.btnConfrim.UseVisualStyleBackColor = true;
            // 
            // listSeal1
            // 
            this.listSeal1.FormattingEnabled = true;
            this.listSeal1.ItemHeight = 24;
            this.listSeal1.Location = new System.Drawing.Point(90, 141);
            this.listSeal1.Name = "listSeal1";
            this.listSeal1.Size = new System.Drawing.Size(215, 28);
            this.listSeal1.TabIndex = 7;
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.ItemHeight = 24;
            this.listBox1.Location = new System.Drawing.Point(456, 150);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(215, 28);
            this.listBox1.TabIndex = 8;
            // 
            // listBox2
            // 
            this.listBox2.FormattingEnabled = true;
            this.listBox2.ItemHeight = 24;
            this.listBox2.Location = new System.Drawing.Point(869, 150);
            this.listBox2.Name = "listBox2";
            this.listBox2.Size = new System.Drawing.Size(215, 28);
            this.listBox2.TabIndex = 8;
            // 
            // SwitchQZ
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1175, 603);
            this.Controls.Add(this.listBox2);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.listSeal1);
            this.Controls.Add(this.btnConfrim);
            this.Controls.Add(this.picSeal3);
            this.Controls.Add(this.picSeal2);
            this.Controls.Add(this.picSeal1);
            this.Controls.Add(this.lblSeal3);
            this.Controls.Add(this.lblSeal2);
            this.Controls.Add(this.lblSeal1);
            this.Name = "SwitchQZ";
            this.Text = "签章类型确认";
            ((System.ComponentModel.ISupportInitialize)(this.picSeal1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSeal2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSeal3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label lblSeal1;
        private Label lblSeal2;
        private Label lblSeal3;
        private PictureBox picSeal1;
        private PictureBox picSeal2;
        private PictureBox picSeal3;
        private Button btnConfrim;
        private ListBox listSeal1;
        private ListBox listBox1;
        private ListBox listBox2;
    }


}
