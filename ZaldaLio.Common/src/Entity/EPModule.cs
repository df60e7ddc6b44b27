/*
 * Holds the settings for one module entry: where its form class and icons are found, how its menu
 * item is shown, ordered and bound, and its VIP, login, agreement and link options. It has no
 * logic of its own. Each property only wraps a private backing field, with no checks, so any
 * value, including null, is stored as given. Public fields and properties are mixed, so code that
 * reflects over properties alone, such as data binding, will not see the public fields.
 */
using System;

namespace ZaldaLio.Common.Entity
{
    /// <summary>
    /// 模块信息类
    /// </summary>
    public class EpModule {

        /// <summary>
        /// This flag is a string rather than a bool, so callers compare its value as text. It has
        /// no default and starts as null.
        /// </summary>
        public string isneedagree;//是否验证同意协议
        public string agreement;//协议要求
        public string disPlatformguids;//不展示平台datagrid中的标题

        public string applicationGuid;//应用guid
        /// <summary>
        /// Kept as text, so "1" and "2" are compared as strings.
        /// </summary>
        public string ApplicationType;//应用类型 1：客户端，2：Web

        /// <summary>
        /// IfOutLine is a separate field from the IfUnLine property further down, and this class
        /// does not link the two.
        /// </summary>
        public bool IfOutLine;

        public bool IsBeta;//是否测试版功能
        /// <summary>
        /// IfShowVip, IfVIP and HideVipIcon are three independent flags, and nothing here
        /// reconciles them when they disagree.
        /// </summary>
        public bool IfShowVip;//是否显示VIP标识
        public string viptype;//VIP类型
        public string viplogo;//VIP图标
        /// <summary>
        /// These CDN addresses are stored apart from the assembly and resource icon settings below,
        /// and this class does not choose between the two sources.
        /// </summary>
        public string logocdnurl;//图标CDN地址
        public string viplogocdnurl;//VIP图标CDN地址

        public string ModuleUrl//模块地址
        {
            get { return _ModuleUrl; }
            set { _ModuleUrl = value; }
        } private string _ModuleUrl;

        /// <summary>
        /// The form's assembly and class name are separate strings. Nothing here checks that both
        /// are set together or that the class exists in that assembly.
        /// </summary>
        public string AssemblyName_Form//表单窗体所在程度集
        {
            get { return _AssemblyName_Form; }
            set { _AssemblyName_Form = value; }
        } private string _AssemblyName_Form;

        public string FullClassName_Form//表单窗体全路径
        {
            get { return _FullClassName_Form; }
            set { _FullClassName_Form = value; }
        } private string _FullClassName_Form;

        public string AssemblyName_Icon//图标所在程度集
        {
            get { return _AssemblyName_Icon; }
            set { _AssemblyName_Icon = value; }
        } private string _AssemblyName_Icon;

        public string ResourceName_Icon//图标资源路径
        {
            get { return _ResourceName_Icon; }
            set { _ResourceName_Icon = value; }
        } private string _ResourceName_Icon;

        /// <summary>
        /// The hover icon does not fall back to the normal icon. Its assembly and resource stay
        /// null unless they are set.
        /// </summary>
        public string AssemblyName_HoverIcon//鼠标滑过时图标所在程度集
        {
            get { return _AssemblyName_HoverIcon; }
            set { _AssemblyName_HoverIcon = value; }
        } private string _AssemblyName_HoverIcon;

        public string ResourceName_HoverIcon//鼠标滑过时图标资源路径
        {
            get { return _ResourceName_HoverIcon; }
            set { _ResourceName_HoverIcon = value; }
        } private string _ResourceName_HoverIcon;

        public string ModuleCode//模块编码
        {
            get { return _ModuleCode; }
            set { _ModuleCode = value; }
        } private string _ModuleCode;

        public string ModuleName//模块名称
        {
            get { return _ModuleName; }
            set { _ModuleName = value; }
        } private string _ModuleName;

        public string ToolTip//提示文字
        {
            get { return _ToolTip; }
            set { _ToolTip = value; }
        } private string _ToolTip;

        public ZaldaLio.Common.Enum.FormTarget Target//窗体是否显示
        {
            get { return _Target; }
            set { _Target = value; }
        }
        /// <summary>
        /// New modules default to FormTarget.Normal.
        /// </summary>
        private ZaldaLio.Common.Enum.FormTarget _Target = Enum.FormTarget.Normal;

        public bool blnSeperator//是否添加分割线
        {
            get { return _blnSeperator; }
            set { _blnSeperator = value; }
        } private bool _blnSeperator = false;

        public string ShortKey//快捷键
        {
            get { return _ShortKey; }
            set { _ShortKey = value; }
        } private string _ShortKey;

        /// <summary>
        /// This string is kept unevaluated, and nothing in this class decides what counts as
        /// success.
        /// </summary>
        public string VisibleBindInfo//仅当返回成功才显示菜单
        {
            get { return _VisibleBindInfo; }
            set { _VisibleBindInfo = value; }
        } private string _VisibleBindInfo;

        public string EnableBindInfo//仅当返回成功才启用菜单
        {
            get { return _EnableBindInfo; }
            set { _EnableBindInfo = value; }
        } private string _EnableBindInfo;

        public bool RightToLeft//是否顺序显示菜单子页面
        {
            get { return _RightToLeft; }
            // Defaults to true, unlike the other flags here, which default to false.
            set { _RightToLeft = value; }
        } private bool _RightToLeft = true;

        public bool IfVIP//是否VIP功能菜单
        {
            get { return _IfVIP; }
            set { _IfVIP = value; }
        } private bool _IfVIP = false;

        public bool HideVipIcon//是否隐藏Vip图标
        {
            get { return _HideVipIcon; }
            set { _HideVipIcon = value; }
        } private bool _HideVipIcon = false;

        /// <summary>
        /// This flag defaults to false and NeedLogin defaults to true. Both can be set to true at
        /// once, and this class does not resolve that conflict.
        /// </summary>
        public bool IfUnLine //是否在没有登录的情况打开(欢迎使用界面)
        {
            get { return _IfUnLine; }
            set { _IfUnLine = value; }
        } private bool _IfUnLine = false;

        public string Location//位置
        {
            get { return _Location; }
            // Default position string; its three parts are joined by "---".
            set { _Location = value; }
        } private string _Location = "1---0---2";

        public bool IfReplaceMainForm  //是否替换主窗体
        {
            get { return _IfReplaceMainForm; }
            set { _IfReplaceMainForm = value; } 
        }
        private bool _IfReplaceMainForm = false;

        public bool IfHide  //是否隐藏
        {
            get { return _IfHide; }
            set { _IfHide = value; }
        } 
        private bool _IfHide =false;

        public bool IfIntroduce //是否有介绍文字
        {
            get { return _IfIntroduce; }
            set { _IfIntroduce = value; }

        } private bool _IfIntroduce = false;

        public string Introduce//介绍文字
        {
            get { return _Introduce; }
            set { _Introduce = value; }
        } private string _Introduce;

        public string ButtonType//button按钮类型
        {
            get { return _ButtonType; }
            set { _ButtonType = value; }
        } private string _ButtonType;

        public string Senese5Zy//前置操作
        {
            get { return _Senese5Zy; }
            set { _Senese5Zy = value; }
        } private string _Senese5Zy;

        /// <summary>
        /// Stored as a string code, so callers compare "1", "2", "3" as text.
        /// </summary>
        public string EffectiveType//有效时间:1为永久有效,2为包月有效,3为包年有效
        {
            get { return _EffectiveType; }
            set { _EffectiveType = value; }
        }
        private string _EffectiveType;
        /// <summary>
        /// The values are held as text, so a caller matching Normal, LoginOnly or OnlySetContent
        /// must use the exact spelling and case. Any other string is still accepted.
        /// </summary>
        public string ModuleType// 模块类型(Normal为普通模块，LoginOnly为登录后启动，OnlySetContent内嵌内容窗口)
        {
            get { return _ModuleType; }
            set { _ModuleType = value; }
        } private string _ModuleType;

        /// <summary>
        /// Unlike most flags in this class, this one starts as true, so a new module requires login
        /// unless it is cleared.
        /// </summary>
        public bool NeedLogin//是否需要登录
        {
            get { return _NeedLogin; }
            set { _NeedLogin = value; }
        } private bool _NeedLogin=true;

        public string RelateCode //相关模块编码
        {
            get { return _RelateCode; }
            set { _RelateCode = value; }
        } 
        private string _RelateCode;


        /// <summary>
        /// Negative values and zero are allowed. For example, a module set to 0 sorts before the
        /// ones left at the default rank.
        /// </summary>
        public int OrderNum //排序字段(按升序排列)
        {
            get { return _OrderNum; }
            set { _OrderNum = value; } 
        }
        /// <summary>
        /// Defaults to 1, so modules left unset sort together at the same rank.
        /// </summary>
        private int _OrderNum = 1;

        public string ApplicationUrl //应用链接地址
        {
            get { return _ApplicationUrl; }
            set { _ApplicationUrl = value; }
        } 
        private string _ApplicationUrl;

        /// <summary>
        /// The value is held as the text "0" or "1". Left unset it is null, which matches neither
        /// value.
        /// </summary>
        public string IsUseLink //是否使用链接(0为使用左侧菜单链接方式，1为使用访问tomcat应用链接方式)
        {
            get { return _IsUseLink; }
            set { _IsUseLink = value; } 
        } 
        private string _IsUseLink;

        /// <summary>
        /// The logo is text with no default, and it is stored separately from the icon resource and
        /// CDN settings above.
        /// </summary>
        public string LogoInfo //应用列表logo
        {
            get { return _LogoInfo; }
            set { _LogoInfo = value; } 
        }
        private string _LogoInfo;
    }
}
