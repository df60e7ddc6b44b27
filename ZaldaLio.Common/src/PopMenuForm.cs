/*
 * A borderless, slightly transparent popup that closes as soon as it loses focus, placed and sized
 * from four public fields. Its window procedure makes a 5-pixel band along each edge act as a
 * resize border and lets a left-button press anywhere drag the window. When desktop composition is
 * on, it extends the DWM frame by one pixel per side; otherwise it requests a drop-shadow class
 * style. CreateParams records whether composition is on, and WndProc relies on that flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZaldaLio.Common
{


    public  class PopMenuForm : Form
    {
        #region 构造函数
        /// <summary>
        ///弹出菜单窗口的构造函数
        /// </summary>
        public PopMenuForm()
        {
            //构建弹出菜单窗口的可视化图形界面
            InitializeComponent();
        }
        #endregion


        #region 构建弹出菜单窗体的可视化图形界面
        /// <summary>
        /// 构建弹出菜单窗口的可视化图形界面
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.ClientSize = new System.Drawing.Size(53, 57);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "taskProcess";
            this.Opacity=0.95;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Deactivate += new EventHandler(this.Frm2_Deactivate);
            this.Load += new EventHandler(this.Form2_Load);
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// These are read only in the Load handler, so they must be set before the form is shown;
        /// later changes do not move or resize it.
        /// </summary>
        public int StartX;
        public int StartY;
        public int MyWidth;
        public int MyHeight;
        /// <summary>
        ///设置窗口的位置和大小
        /// </summary>
        /// <param name="b"></param>
        /// <param name="e"></param>
        private void Form2_Load(object b, EventArgs e)
        {
            this.Location = new Point(this.StartX, this.StartY);
            this.Width = this.MyWidth;
            this.Height = this.MyHeight;
        }
        #region 当窗口失去焦点的时候关闭窗体
        /// <summary>
        /// 当窗口失去焦点的时候关闭窗体(关闭公共菜单)
        /// </summary>
        /// <param name="b"></param>
        /// <param name="e"></param>
        private void Frm2_Deactivate(object b, EventArgs e)
        {
            // Closing on Deactivate means a click outside the popup dismisses it.
            this.Close();
        }
        #endregion


        #region 定义外部调用代码WINAPI CreateRoundRegnRoundRectRgn
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern int CreateRoundRectRgn(
               int x1, int y1,//确定先一个点的位置 
               int x2, int y2, //确定第二个点的位置 
               int x3, int y3);//确定扣圆弧的区域
        #endregion

        #region 定义外部调用代码WINAPI SetWindowRgn
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SetWindowRgn(IntPtr hwnd,
               int hRgn,//设置窗体圆弧边框的区域的句柄值
               bool bRedraw);//是否允许重描，就是没显示的东西，到这里描出来
        #endregion

        #region 定义外部调用代码WINAPI DeleteObject
        [System.Runtime.InteropServices.DllImport("gdi32.dll",
         CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int DeleteObject(int hObject);
        #endregion

        #region 定义函数 将窗体的四角设置为圆弧型
        /// <summary>
        /// rgnRadius is overwritten with 0 whatever is passed, so the corners stay square. The
        /// region covers the given form from its top-left corner to its width and height plus one
        /// pixel.
        /// </summary>
        public void SetFormRoundRectRgn(Form form, int rgnRadius)
        {

            //将度数设置为0
            rgnRadius =0;

            //获取参数 代表一个与给定矩形的宽度和高度相同的椭圆所产生的一个新的圆弧区域 
            int hRgn =
             CreateRoundRectRgn(0,
             0,
             (form.Width) + 1,
             (form.Height) + 1,
             rgnRadius,
             rgnRadius);
            // CreateRoundRectRgn（）把窗口的圆弧矩形边框区域保存到hRgn 

            //设置窗体区域 参数为圆弧形矩阵区域 
            SetWindowRgn(form.Handle, hRgn, true);
            // SetWindowRgn（） 设置圆弧矩形窗体区域 
            // 这里主要是设置窗体区域，把hRgn参数赋给窗体的区域

            //释放圆弧矩形区域
            DeleteObject(hRgn);

        }
        #endregion



        bool IsDwm = false;
        protected override CreateParams CreateParams
        {
            get
            {

                // Windows Forms reads CreateParams when creating the handle, so the flag is set
                // before WndProc receives any message.
                this.IsDwm = this.IsDwmCompositionEnabled();
                CreateParams par = base.CreateParams;
                if (!this.IsDwm)
                {
                    // 0x20000 is CS_DROPSHADOW, applied only when composition is off.
                    par.ClassStyle |= 0x20000;
                }
                return par;
            }
        }
        [System.Runtime.InteropServices.DllImport("dwmapi.dll")]
        public static extern int DwmIsCompositionEnabled(ref int pfEnabled);
        private bool IsDwmCompositionEnabled()
        {
            // dwmapi.dll exists only from major version 6 on; earlier systems skip the call and
            // report composition as off.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                int enable = 0;
                DwmIsCompositionEnabled(ref enable);
                if (enable == 1)
                {
                    return true;
                }
                return false;
            }
            return false;

        }
        [System.Runtime.InteropServices.DllImport("dwmapi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);
        [System.Runtime.InteropServices.DllImport("dwmapi.dll")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // WM_NCPAINT: with composition on, non-client rendering is enabled (attribute 2,
                // value 2) and the frame is extended one pixel on every side. The message is not
                // passed to the base procedure.
                case (0x85):

                    if (IsDwm)
                    {
                        int renderPolicy = 2;
                        DwmSetWindowAttribute(this.Handle, 2, ref renderPolicy, 4);

                        MARGINS margins = new MARGINS();
                        margins.bottomHeight = 1;
                        margins.leftWidth = 1;
                        margins.rightWidth = 1;
                        margins.topHeight = 1;

                        DwmExtendFrameIntoClientArea(this.Handle, ref margins);
                    }

                    break;
                case (0x84):
                    base.WndProc(ref m);

                    // The low and high 16 bits of LParam are screen coordinates. The cast through
                    // short keeps positions on monitors at negative coordinates negative.
                    Point vPoint = new Point(unchecked((short)(long)m.LParam), unchecked((short)((long)m.LParam >> 16)));
                    vPoint = PointToClient(vPoint);
                    // Within 5 pixels of an edge, the result becomes a hit-test code: 13, 16, 14
                    // and 17 for the top-left, bottom-left, top-right and bottom-right corners; 10
                    // and 11 for left and right; 12 and 15 for top and bottom. Elsewhere the base
                    // result stays. Example: with the 53 by 57 client, point (50, 2) gives 14.
                    if (vPoint.X <= 5)
                        if (vPoint.Y <= 5)
                            m.Result = new IntPtr(13);
                        else if (vPoint.Y >= ClientSize.Height - 5)
                            m.Result = new IntPtr(0x10);
                        else m.Result = new IntPtr(10);
                    else if (vPoint.X >= ClientSize.Width - 5)
                        if (vPoint.Y <= 5)
                            m.Result = new IntPtr(14);
                        else if (vPoint.Y >= ClientSize.Height - 5)
                            m.Result = new IntPtr(17);
                        else m.Result = new IntPtr(11);
                    else if (vPoint.Y <= 5)
                        m.Result = new IntPtr(12);
                    else if (vPoint.Y >= ClientSize.Height - 5)
                        m.Result = new IntPtr(15);
                    break;
                case 0x0201: //鼠标左键按下的消息
                    // Turning a client-area left press into a caption press lets Windows drag the
                    // window from any point.
                    m.Msg = 0x00A1; //更改消息为非客户区按下鼠标
                    m.LParam = IntPtr.Zero; //默认值
                    m.WParam = new IntPtr(2); //鼠标放在标题栏内
                    base.WndProc(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    if (m.Msg == 0x0084 && (int)m.Result == 0x1)
                        m.Result = (IntPtr)0x2;
                    break;


            }
        }
        /// <summary>
        /// The field order left, right, top, bottom must match the Win32 MARGINS layout, since
        /// DwmExtendFrameIntoClientArea reads the fields by position.
        /// </summary>
        public struct MARGINS
        {
            public int leftWidth;
            public int rightWidth;
            public int topHeight;
            public int bottomHeight;
        }

    }
}
