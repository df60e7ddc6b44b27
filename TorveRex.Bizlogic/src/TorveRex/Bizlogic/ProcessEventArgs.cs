using System;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Carries progress-bar state for TBContext events; FireInitProcessBar fills the range and
    /// display fields, FireDoProcess fills the current value and step, FireProcessEnd sends all
    /// defaults.
    /// </summary>
    public class ProcessEventArgs
    {
        /// <summary>
        /// Explicit values start at 0 and run without gaps (the main program's kinds from 8 on), so
        /// casting a stored integer back gives the same member.
        /// </summary>
        public enum SowType
        {
            MainFrame = 0,
            Popup = 1,
            UserForm = 2,
            Marquee = 3,
            MutiState = 4,
            PopupTop = 5,
            Center = 6,
            DelayStep = 7,
            Default = 8,
            Null = 9,
            Left = 10,
            Text = 11,
            Image = 12,
            Indicator = 13,
            ProcessBar = 14,
            ProcessState = 15,
            processBar = 16,
            processBatchBar = 17,
            TextAndProcessBar = 18,
            TextAndShowImg = 19,
            VistaProcessBar = 20,
            VistaProcessBarGif = 21,
            WaitProcessBar = 22,
            WndProcessBar = 23,
            WndStepProcessBar = 24,
            WndWaitProcessBar = 25,
            MultiSetpBar = 26,
            BatchChangeFormData = 27,
            dialogFinsh = 28,
            exactly = 29,
            floatBar = 30,
            floatBarDog = 31,
            indeterminate = 32
        }
        /// <summary>
        /// 进度条方向
        /// </summary>
        public ProcessEventArgs.SowType PorcessSowType
        {
            get { return m_PorcessSowType; }
            set { m_PorcessSowType = value; }
        }
        /// <summary>
        /// Defaults to MainFrame, so a progress update or end event that never sets it reports
        /// MainFrame.
        /// </summary>
        private ProcessEventArgs.SowType m_PorcessSowType = ProcessEventArgs.SowType.MainFrame;
        /// <summary>
        /// 批量进度条附加提示信息
        /// </summary>
        public string BatchMessage { get; set; }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        ///  处理进度最小值
        /// </summary>
        public int minVal { get; set; }
        /// <summary>
        /// 处理进度最大值
        /// </summary>
        public int MaxVal { get; set; }
        /// <summary>
        /// 当前处理进度
        /// </summary>
        public int CurrentVal { get; set; }
        /// <summary>
        /// 是否显示关闭按钮
        /// </summary>
        public bool IsShowCloseBox { get; set; }
        /// <summary>
        /// 处理结束之后沟通菜单栏按钮
        /// </summary>
        public Type FinshState { get; set; }
        /// <summary>
        /// 当前所执行的步骤
        /// </summary>
        public int CurrentStep { get; set; }
        /// <summary>
        /// 是否显示提示内容标题
        /// </summary>
        public bool State { get; set; }
    }
}
