/*
 * A DSkin-based home form that other home windows derive from. Most members are virtual hooks:
 * opening modules in tabs, user-type checks, the mask layer, login and VIP prompts. Here they do
 * nothing, or return true, until a derived form overrides them. The one concrete method reads a
 * module's XML node attributes into an EpModule, splitting "assembly;name" pairs and mapping
 * Target to a FormTarget value. The constructor builds the designer layout, and Dispose releases
 * the designer container.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using ZaldaLio.Common.Entity;


namespace ZaldaLio.Common.BaseForm
{
    public class EpHomeBase:DSkin.Forms.DSkinForm
    {
        public string AutoSaveNotice = "";
        /// <summary>
        /// Stays null unless designer code creates a container, which is why Dispose checks it
        /// before use.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public EpHomeBase()
        {
            InitializeComponent();
        }
        #region protected virtual method
        /// <summary>
        /// The hooks from here on have empty bodies, so calling them on this base class has no
        /// effect; a derived home form must override them to open, close or show anything.
        /// </summary>
        public virtual void OpenCustomForm(EpModule moduleItem, object[] args)
        {
          
        }
        public virtual void OpenFormByModuleCode(string ModuleCode, params object[] args)
        {
        }
        public virtual void OpenFormInTab(Form _f, string menuText)
        {
        }
        public virtual void DoItemClick(EpModule menuTag)
        {
        }
        public virtual void AutoSaveProject(object isAutoSave)
        {
        }
        /// <summary>
        /// 检查用户类型
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckUserType(LoginParams loginParams)
        {
            // By default every user passes the check; only an override can refuse one.
            return true;
        }
        /// <summary>
        /// 检查用户类型
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckUserType()
        {
            return true;
        }
        /// <summary>
        /// 检查用户类型（在指定窗体上提示）
        /// </summary>
        public virtual bool CheckUserType(LoginParams loginParams, Form form)
        {
            return true;
        }
        /// <summary>
        /// 显示购买VIP
        /// </summary>
        public virtual void ShowBuyVip(string BiaoDuanBH, string AreaCode)
        {

        }
        /// <summary>
        /// 显示掩码图层
        /// </summary>
        public virtual void ShowMaskLayer()
        { 

        }
        /// <summary>
        /// 隐藏掩码图层
        /// </summary>
        public virtual void HideMaskLayer()
        { 

        }
        /// <summary>
        /// 关闭对应的模块
        /// </summary>
        /// <param name="moduleCode"></param>
        public virtual void CloseTabPageWithTabItem(string moduleCode)
        { 

        }
        #endregion
        #region public function

        /// <summary>
        /// xml解析一个模块节点转换成模块对象
        /// </summary>
        /// <param name="xn">一个xmlnode对象</param>
        /// <returns>一个EpModule对象</returns>
        public EpModule parseXmlNode2EpModule(XmlNode xn)
        {
            // Times the parse for the console trace written just before returning.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            EpModule module = new EpModule();
            module.ModuleName = XmlHelper.getXmlAttribute(xn, "ModuleName");
            module.ModuleCode = XmlHelper.getXmlAttribute(xn, "ModuleCode");
            module.ToolTip = XmlHelper.getXmlAttribute(xn, "MToolTip");
            module.ShortKey = XmlHelper.getXmlAttribute(xn, "MShortKey");
            module.VisibleBindInfo = XmlHelper.getXmlAttribute(xn, "VisibleBindInfo");
            module.EnableBindInfo = XmlHelper.getXmlAttribute(xn, "EnableBindInfo");
            module.ShortKey = XmlHelper.getXmlAttribute(xn, "MShortKey");
            string _iconDLL = XmlHelper.getXmlAttribute(xn, "IconDLL");
            string _hoverIconDLL = XmlHelper.getXmlAttribute(xn, "HoverIconDLL");
            // Splitting on ';' yields an assembly and a resource, e.g. "Icons.dll;Res.Home" gives
            // assembly "Icons.dll" and resource "Res.Home"; without a ';' the resource is "", and
            // any segments after the second are ignored.
            string[] arrIconDLL = _iconDLL.Split(';');
            string[] arrHoverIconDLL = _hoverIconDLL.Split(';');
            module.AssemblyName_Icon = arrIconDLL[0];
            module.ResourceName_Icon = arrIconDLL.Length > 1 ? arrIconDLL[1] : "";
            module.AssemblyName_HoverIcon = arrHoverIconDLL[0];
            module.ResourceName_HoverIcon = arrHoverIconDLL.Length > 1 ? arrHoverIconDLL[1] : "";

            string _moduleDLL = XmlHelper.getXmlAttribute(xn, "ModuleDLL");
            // ModuleUrl keeps the whole ModuleDLL string, while the split below stores its parts
            // separately as assembly name and full form class name.
            module.ModuleUrl = _moduleDLL;
            string[] arrModuleDLL = _moduleDLL.Split(';');
            module.AssemblyName_Form = arrModuleDLL[0];
            module.FullClassName_Form = arrModuleDLL.Length > 1 ? arrModuleDLL[1] : "";
            // A node whose ModuleName is empty is flagged as a menu separator rather than a real
            // module.
            module.blnSeperator = String.IsNullOrEmpty(module.ModuleName);
            string _target = XmlHelper.getXmlAttribute(xn, "Target");
            // Matching is exact and case-sensitive: "home", "web" and "blank" map to their
            // targets, and any other value, including "Home" or an empty string, falls through to
            // tab.
            if (_target == "home")
            {
                module.Target = Enum.FormTarget.rHome;
            }
            else if (_target == "web")
            {
                module.Target = Enum.FormTarget.web;
            }
            else if (_target == "blank")
            {
                module.Target = Enum.FormTarget.blank;
            }
            else
            {
                module.Target = Enum.FormTarget.tab;
            }
            // Only the exact value "1" turns right-to-left on; anything else leaves it off.
            if (XmlHelper.getXmlAttribute(xn, "RightToLeft") == "1")
            {
                module.RightToLeft = true;
            }
            else
            {
                module.RightToLeft = false;
            }
            // Each flag is true only when its attribute is exactly "yes", so "Yes" or "true"
            // yields false.
            module.IfVIP = XmlHelper.getXmlAttribute(xn, "IfVIP") == "yes";
            module.NeedLogin = XmlHelper.getXmlAttribute(xn, "NeedLogin") == "yes";
            module.HideVipIcon = XmlHelper.getXmlAttribute(xn, "HideVipIcon") == "yes";
            // IfUnLine and IfOutLine below are both read from the same IfOutLine attribute, so the
            // two properties hold the same value when the method returns.
            module.IfUnLine = XmlHelper.getXmlAttribute(xn, "IfOutLine") == "yes";
            module.Location = XmlHelper.getXmlAttribute(xn, "Location");
            module.IfReplaceMainForm = XmlHelper.getXmlAttribute(xn, "IfReplaceMainForm") == "yes";
            module.IfHide = XmlHelper.getXmlAttribute(xn, "IfHide") == "yes";
            module.IfIntroduce = XmlHelper.getXmlAttribute(xn, "IfIntroduce") == "yes";
            module.Introduce = XmlHelper.getXmlAttribute(xn, "Introduce");
            module.ButtonType = XmlHelper.getXmlAttribute(xn, "ButtonType");
            module.Senese5Zy = XmlHelper.getXmlAttribute(xn, "Senese5Zy");
            module.EffectiveType = XmlHelper.getXmlAttribute(xn, "EffectiveType");
            module.ModuleType = XmlHelper.getXmlAttribute(xn, "ModuleType");
            module.RelateCode = XmlHelper.getXmlAttribute(xn, "RelateCode");
            module.IfOutLine = XmlHelper.getXmlAttribute(xn, "IfOutLine") == "yes";
            sw.Stop();
            Console.WriteLine("单个模块的解析用了:{0}秒", module.ModuleName, sw.Elapsed.TotalSeconds);
            return module;
        }
        #endregion
        public virtual void ShowLogin()
        {

        }

        public virtual void ShowUserEdit()
        {

        }

        /// <summary>
        /// Disposes the designer container only on an explicit Dispose (disposing true), then lets
        /// the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: an 800x450 client area, with AutoScaleMode None so the form is not
        /// rescaled for font or DPI changes.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Name = "EpHomeBase";
            this.Text = "EpHomeBase";
            this.ResumeLayout(false);
        }
    }
}
