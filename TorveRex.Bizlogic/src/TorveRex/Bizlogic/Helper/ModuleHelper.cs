using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TorveRex.Bizlogic.Entities;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;

namespace TorveRex.Bizlogic.Helper
{
    /// <summary>
    /// The home windows' function modules (written for the build: 026's home desks and tabbed home
    /// window call it, the first commit holds no copy). The modules come from the program's menu
    /// (MenuBar.xml, ModuleList/Module, as the home window parses them) and, online, from the
    /// region's application list (TBContext.PrefectureInfo.applicationlist): an application names
    /// its menu module by applicationno (the module's RelateCode, else its ModuleCode); one that is
    /// a link opens its url in the web page module.
    /// </summary>
    public static class ModuleHelper
    {
        /// <summary>How a region shows a sub application's entry.</summary>
        public enum ChildAppState
        {
            不显示入口 = 0,
            显示入口 = 1,
            显示入口不可用 = 2
        }

        /// <summary>A region's application and how its entry is shown.</summary>
        public class ChildAppInfo
        {
            public PrefectureApplication Application { get; set; }
            public ChildAppState ChildAppState { get; set; }
        }

        private static List<EpModule> ReadMenuModules(EpHomeBase parentForm)
        {
            List<EpModule> modules = new List<EpModule>();
            XmlDocument menu = ResourceHelper.ReadMenuBarXml_From_Resource();
            if (menu == null) return modules;
            foreach (XmlNode node in menu.SelectNodes("ModuleList//Module"))
            {
                modules.Add(parentForm.parseXmlNode2EpModule(node));
            }
            return modules;
        }

        private static int OrderOf(PrefectureApplication app)
        {
            int order;
            if (int.TryParse(app.ordernum, out order) || int.TryParse(app.orderno, out order)) return order;
            return int.MaxValue;
        }

        /// <summary>
        /// The modules of the region's applications, in their order. With onlyConfig, only the
        /// applications in use (isuse "1") and shown on the chosen platform (not in displatformguids)
        /// are given: the desk's tiles; else every application that names a module.
        /// </summary>
        public static List<EpModule> ResetEpModulesByAppNew(TBContext tBContext, EpHomeBase parentForm, bool onlyConfig)
        {
            List<EpModule> result = new List<EpModule>();
            if (tBContext.PrefectureInfo == null || tBContext.PrefectureInfo.applicationlist == null) return result;
            List<EpModule> menuModules = ReadMenuModules(parentForm);
            string platformGuid = tBContext.PrefecturePlatformInfo == null ? null : tBContext.PrefecturePlatformInfo.platformguid;
            foreach (PrefectureApplication app in tBContext.PrefectureInfo.applicationlist.OrderBy(OrderOf))
            {
                if (onlyConfig)
                {
                    if (app.isuse != "1") continue;
                    if (!string.IsNullOrEmpty(platformGuid) && !string.IsNullOrEmpty(app.displatformguids)
                        && app.displatformguids.Split(',', ';').Contains(platformGuid)) continue;
                }
                EpModule module;
                EpModule menuModule = menuModules.FirstOrDefault(m => !string.IsNullOrEmpty(app.applicationno) && m.RelateCode == app.applicationno)
                    ?? menuModules.FirstOrDefault(m => !string.IsNullOrEmpty(app.applicationno) && m.ModuleCode == app.applicationno);
                if (menuModule != null)
                {
                    module = menuModule;
                }
                else if (app.isuselink == "1")
                {
                    module = new EpModule();
                    module.ModuleCode = app.applicationno;
                    module.AssemblyName_Form = "LorroLin.dll";
                    module.FullClassName_Form = "TorveRex.Pro.Component.CtrHtmlWebBrowser";
                    module.Target = ZaldaLio.Common.Enum.FormTarget.NewForm;
                }
                else
                {
                    continue;
                }
                module.applicationGuid = app.applicationguid;
                module.RelateCode = app.applicationno;
                module.ModuleName = string.IsNullOrEmpty(app.applicationshowname) ? app.applicationname : app.applicationshowname;
                module.Introduce = app.introduction;
                module.ApplicationUrl = app.applicationurl;
                module.IsUseLink = app.isuselink;
                // The menu's VIP mark stays: a module is VIP when the menu or the region says so.
                module.IfVIP = module.IfVIP || app.isneededvip == "1";
                module.IfShowVip = app.ifshowvip == "1";
                module.IsBeta = app.isneededbeta == "1";
                module.NeedLogin = module.NeedLogin || app.isneededlogin == "1";
                module.ModuleType = app.type;
                module.ApplicationType = app.applicationtype;
                module.LogoInfo = app.logo;
                module.disPlatformguids = app.displatformguids;
                module.OrderNum = OrderOf(app);
                result.Add(module);
            }
            return result;
        }

        /// <summary>Without the network: the menu's modules that may be used offline (IfOutLine).</summary>
        public static List<EpModule> ResetEpModulesNoNet(TBContext tBContext, EpHomeBase parentForm)
        {
            return ReadMenuModules(parentForm).Where(m => m.IfOutLine && !m.blnSeperator).ToList();
        }

        /// <summary>The menu's module with that code; null when the menu has none.</summary>
        public static EpModule GetPlugInActionFormByItemCode(string itemCode, EpHomeBase parentForm)
        {
            return ReadMenuModules(parentForm).FirstOrDefault(m => m.ModuleCode == itemCode);
        }

        /// <summary>
        /// How the region shows the application with that guid: not at all when it is not in the
        /// region's list, usable when it is in use (isuse "1"), else shown but not usable.
        /// </summary>
        public static ChildAppInfo GetAppState(string applicationGuid, TBContext tBContext)
        {
            ChildAppInfo info = new ChildAppInfo { ChildAppState = ChildAppState.不显示入口 };
            if (tBContext.PrefectureInfo == null || tBContext.PrefectureInfo.applicationlist == null) return info;
            info.Application = tBContext.PrefectureInfo.applicationlist.FirstOrDefault(a => a.applicationguid == applicationGuid);
            if (info.Application == null) return info;
            info.ChildAppState = info.Application.isuse == "1" ? ChildAppState.显示入口 : ChildAppState.显示入口不可用;
            return info;
        }

        /// <summary>
        /// Logs a use of the function with that code: of the region's application with that number
        /// when there is one, else of the code itself.
        /// </summary>
        public static void AddFunsLogByCode(TBContext tBContext, string code)
        {
            PrefectureApplication app = tBContext.PrefectureInfo == null || tBContext.PrefectureInfo.applicationlist == null ? null
                : tBContext.PrefectureInfo.applicationlist.FirstOrDefault(a => a.applicationno == code);
            new AccessLogHelper().AddFuncLog(app == null ? code : app.applicationguid);
        }

        #region 026's advanced home windows
        /// <summary>Whether the region has an advert in use at that place (its locationtype, e.g. "7").</summary>
        public static bool GetAdvertisingStatus(string locationType)
        {
            PrefectureInfo info = TBContext.Instance.PrefectureInfo;
            return info != null && info.advertlist != null
                && info.advertlist.Any(a => a.locationtype == locationType && a.isuse == "1");
        }
        #endregion
    }
}
