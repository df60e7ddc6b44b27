/*
 * A row control for one check item, made of a checkbox, a name label, a requirement label and
 * status icons. Callers set CheckName, CheckTag and isDrawPanelBackColor, then call Init, which
 * looks up the requirement text by name in the dictionary passed to the constructor and fills the
 * labels. SetImage switches the status icons. In the error state the view icon opens frmCheckView
 * with the row's tag, name and requirement.
 */
using DSkin.DirectUI;
using RalreMex.AnBiaoOptimization.Properties;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace RalreMex.AnBiaoOptimization.CheckControl
{
    // 检查点控件
    public partial class CheckPoint : DuiBaseControl
    {
        public string CheckName { get; set; } // 检查点名
        public string CheckTag { get; set; }        // 检查点Tag  用于关联检查记录

        public string CheckRequirement { get; set; }  // 检查要求
       
        public bool isDrawPanelBackColor { get; set; } //字体背景色  奇偶行区分

       [MethodImpl(MethodImplOptions.NoInlining)]
        public CheckPoint(Dictionary<string, string> checkListRequirement)
        {
            InitializeComponent();
            // 需要将检查要求传递到此处
            Requirement = checkListRequirement;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
            // Runs first so the requirement label below shows the looked-up text; any
            // CheckRequirement set before Init is overwritten.
            SetRequirement(); // 加载检查要求
            this.Tag = CheckTag;
            this.lblName.Text = CheckName;
            this.lblName.ToolTip = CheckName;
            this.lblRequirement.Text = CheckRequirement;
            this.lblRequirement.ToolTip = CheckRequirement;

            // Rows with the flag set get (250,250,250) and the rest white, which gives alternating
            // stripes.
            BackColor = isDrawPanelBackColor ? Color.FromArgb(250,250,250) : Color.White;
        }

        // 根据Name加载检查要求
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetRequirement()
        {
           // The dictionary indexer throws KeyNotFoundException when CheckName is not a key and
           // ArgumentNullException when it is null.
           CheckRequirement = Requirement[CheckName];   
        }

        // 0是等待 1是错误 2是通过  3是warning
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetImage(int index)
        {
            switch (index)
            {
                case 0:
                    picResult.Image =  Resources.loading; picResult.Visible = true; picView.Visible = false; picZJ.Visible = false;
                    break;
                case 1:
                    // Only the error state shows picView, so the record view can be opened only
                    // for failed points.
                    picResult.Image = Resources.error; picResult.Visible = true; picView.Visible = true; picZJ.Visible = false;
                    break;
                case 2:
                    picResult.Image = Resources.normal; picResult.Visible = true; picView.Visible = false; picZJ.Visible = false;
                    break;
                case 3:
                    // The warning state hides picResult; later calls to states 0, 1 or 2
                    // make it visible again.
                    picResult.Visible = false; picView.Visible = false; picZJ.Visible = true;
                    break;
                // Values outside 0 to 3 leave the icons unchanged.
                default:
                    break;
            }        
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PicView_MouseClick(object sender, DuiMouseEventArgs e)
        {
            frmCheckView info = new frmCheckView(this.Tag.ToString(),this.lblName.Text,this.lblRequirement.Text);
            info.ShowDialog();
        }
    }
}
