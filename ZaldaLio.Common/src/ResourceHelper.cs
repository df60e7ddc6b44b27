/*
 * Reads images, icons, strings and XML out of embedded resource sets, either in this assembly or
 * in one loaded by name through Reflect.LoadAssembly. Most lookups take a dotted resource path and
 * split it at the last '.': the part before is the ResourceManager base name and the part after is
 * the key. Several methods also accept an "assembly;base.key" form, split on ';'. Menu XML comes
 * either from a file beside the executable or from a resource named by a configuration setting.
 * Most methods swallow failures and return null or the input text, but GetImage(string, string)
 * has no catch at all.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace ZaldaLio.Common
{
    /// <summary>
    ///  资源模块
    /// </summary>
    public class ResourceHelper
    {
        /// <summary>
        /// 从资源中获取图片
        /// </summary>
        /// <param name="ImagePath"></param>
        /// <returns></returns>
        public static Image getImageFromResource(string ImagePath)
        {
            Assembly assm = null;
            string className = "";
            string name = "";
            // Without "$this", the path is "Base.Name" in the executing assembly, so
            // "ZaldaLio.Common.Properties.Resources.logo" gives base
            // "ZaldaLio.Common.Properties.Resources" and key "logo". With it, the text after ';'
            // is split the same way, and the text before ';' names the assembly to load.
            if (ImagePath.IndexOf("$this") < 0)
            {
                assm = Assembly.GetExecutingAssembly();

                className = ImagePath.Substring(0, ImagePath.LastIndexOf('.'));
                name = ImagePath.Substring(ImagePath.LastIndexOf('.') + 1);
            }
            else
            {
                string temp = ImagePath.Split(new char[] { ';' })[1];

                className = temp.Substring(0, temp.LastIndexOf('.'));
                name = temp.Substring(temp.LastIndexOf('.') + 1);

                assm = Reflect.LoadAssembly(ImagePath.Split(new char[] { ';' })[0]);

                // LoadAssembly has already reported the failure, so this returns before a
                // ResourceManager is built on a null assembly.
                if (assm == null)
                {
                    return null;
                }
            }

            try
            {
                ResourceManager rm = new ResourceManager(className, assm);
                // GetObject gives null for an unknown key. A missing resource set or a non-image
                // value throws and becomes null below.
                return (Image)rm.GetObject(name);

            }
            catch
            {
                return null;
            }
        }



        /// <summary>
        /// 获取资源中的icon
        /// </summary>
        /// <param name="IconPath"></param>
        /// <returns></returns>
        public static System.Drawing.Icon getIconFromResource(string IconPath)
        {
            Assembly assm = null;
            string className = "";
            string name = "";
            // Follows the same path rules as getImageFromResource, but the value is cast to Icon.
            if (IconPath.IndexOf("$this") < 0)
            {
                assm = Assembly.GetExecutingAssembly();

                className = IconPath.Substring(0, IconPath.LastIndexOf('.'));
                name = IconPath.Substring(IconPath.LastIndexOf('.') + 1);
            }
            else
            {
                string temp = IconPath.Split(new char[] { ';' })[1];

                className = temp.Substring(0, temp.LastIndexOf('.'));
                name = temp.Substring(temp.LastIndexOf('.') + 1);

                assm = Reflect.LoadAssembly(IconPath.Split(new char[] { ';' })[0]);

                if (assm == null)
                {
                    return null;
                }
            }

            try
            {
                ResourceManager rm = new ResourceManager(className, assm);
                return (System.Drawing.Icon)rm.GetObject(name);

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 根据fullname 获取最后一个“.”之后的资源名称
        /// </summary>
        /// <param name="FullName"></param>
        /// <returns></returns>
        public static string getNameFromFullName(string FullName)
        {
            try
            {
                // With no '.', LastIndexOf is -1, so the whole string is returned; "a.b.logo"
                // gives "logo". A null input ends in the catch and yields "".
                return FullName.Substring(FullName.LastIndexOf('.') + 1);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 从资源中的url中得到资源namespace
        /// </summary>
        /// <param name="ResourceUrl"></param>
        /// <returns></returns>
        public static string getResouceClassNameFromResourceUrl(string ResourceUrl)
        {
            try
            {
                // Takes the part after the first ';' and drops its last dotted segment, so
                // "App;App.Properties.Resources.Menu" gives "App.Properties.Resources". A missing
                // ';' or a second part without a dot yields "".
                return ResourceUrl.Split(new char[] { ';' })[1].Substring(0, ResourceUrl.Split(new char[] { ';' })[1].LastIndexOf('.'));
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 根据一个程序集名称，与资源名称得到一张图片
        /// </summary>
        /// <param name="AssemblyName"></param>
        /// <param name="ResourceName"></param>
        /// <returns></returns>
        public static System.Drawing.Image GetImage(string AssemblyName, string ResourceName)
        {
            if (string.IsNullOrEmpty(AssemblyName) || string.IsNullOrEmpty(ResourceName))
            {
                return null;
            }
            string strName = ResourceHelper.getNameFromFullName(ResourceName);          
            System.Reflection.Assembly win32Assembly = Reflect.LoadAssembly(AssemblyName);
            // There is no catch here, so a bad assembly name, a missing resource set or a
            // non-image value throws to the caller.
            System.Resources.ResourceManager corpus = new ResourceManager(ResourceName.Substring(0, ResourceName.LastIndexOf('.')), win32Assembly);
            System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;

            // The lookup passes the current thread culture, so culture-specific resources, where
            // present, take precedence over the neutral ones.
            System.Drawing.Image image = (System.Drawing.Image)corpus.GetObject(strName, ci);
            return image;
        }

        /// <summary>
        /// 读取系统的内置资源中的图片
        /// </summary>
        /// <param name="BmpName"></param>
        /// <returns></returns>
        public static System.Drawing.Image GetImage_Sys(string BmpName)
        {
            try
            {
                // This goes through LoadAssembly from the application folder or the mock bin path,
                // rather than using the executing assembly as getImageFromResource does.
                System.Reflection.Assembly win32Assembly = Reflect.LoadAssembly("ZaldaLio.Common");
                System.Resources.ResourceManager corpus = new ResourceManager("ZaldaLio.Common.Properties.Resources", win32Assembly);
                System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;

                System.Drawing.Image image = (System.Drawing.Image)corpus.GetObject(BmpName, ci);
                return image;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// 获取并解析信息
        /// </summary>
        /// <returns></returns>
        public static System.Xml.XmlDocument ReadMenuBarXml_From_Resource()
        {
            try
            {
                string xmlStr = "";
                // An empty setting means the menu comes from MenuBar.xml in the startup folder.
                if (AppSetting.ConfigGetValue("__MenuBarXmlUrl__") == "")
                {
                    //读取指定文件
                    xmlStr = ZaldaLio.Common.Utils.ReaderFileToString(Application.StartupPath + "\\MenuBar.xml");
                }
                else
                {
                    string MenuBarXmlUrl = AppSetting.ConfigGetValue("__MenuBarXmlUrl__");

                    // The setting uses the "assembly;base.key" form. For example,
                    // "App.Res;App.Res.Properties.Resources.MenuBar" loads assembly "App.Res",
                    // base "App.Res.Properties.Resources" and string "MenuBar".
                    string AssemblyName = MenuBarXmlUrl.Split(new char[] { ';' })[0];

                    string ClassName = ZaldaLio.Common.ResourceHelper.getResouceClassNameFromResourceUrl(MenuBarXmlUrl);
                    string ResourceName = ZaldaLio.Common.ResourceHelper.getNameFromFullName(MenuBarXmlUrl);
                    System.Reflection.Assembly win32Assembly = Reflect.LoadAssembly(AssemblyName);
                    System.Resources.ResourceManager corpus = new ResourceManager(ClassName, win32Assembly);

                    xmlStr = corpus.GetString(ResourceName);
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlStr);

                return doc;
            }
            catch (Exception ex)
            {
                // Any failure, whether in the file read, the resource lookup or the XML parse,
                // shows one message, logs the detail and returns null.
                MsgBox.ShowError("解析菜单文件（MenuBar.xml）出错！");
                Error.ErrorMsg(ex.Message);
                return null;
            }
        }



        /// <summary>
        /// 根据key值从国际化资源文件中获取Value值
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static string GetString(string info)
        {
            if (string.IsNullOrEmpty(info))
            {
                return "";
            }
            // The key itself is the fallback, so an unknown or empty entry shows the key text
            // instead of nothing; GetString("Save") returns either the localized value or "Save".
            string result = info;

            // ZaldaLio.Common is loaded again through LoadAssembly on each call. Only the
            // GetString call below is inside the try.
            System.Reflection.Assembly win32Assembly = Reflect.LoadAssembly("ZaldaLio.Common");
            System.Resources.ResourceManager corpus = new ResourceManager("ZaldaLio.Common.Properties.Resources", win32Assembly);
            System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                result = corpus.GetString(info, ci);
            }
            catch
            {
            }
            if (string.IsNullOrEmpty(result))
            {
                result = info;
            }
            return result;
        }


        /// <summary>
        /// 获取主题资源
        /// </summary>
        /// <param name="imageName"></param>
        /// <param name="themeType"></param>
        /// <returns></returns>
        public static Image GetThemeResource(string imageName, string themeType)
        {
            // A single "Skins" assembly is tried first, then a per-theme "Skins.<theme>". When
            // "Skins" is absent, LoadAssembly reports that failure before the fallback runs.
            Assembly assembly = Reflect.LoadAssembly("Skins");
            if (assembly == null)
            {
                assembly = Reflect.LoadAssembly("Skins." + themeType);
            }
            if (assembly == null)
            {
                return null;
            }
            try
            {
                // For theme "Blue" and image "close", this reads base "Skins.Blue.Properties.rs"
                // and key "close.Blue". A missing set or a non-image value gives null.
                ResourceManager resourceManager = new ResourceManager("Skins." + themeType + ".Properties.rs", assembly);
                return (Image)resourceManager.GetObject(imageName + "." + themeType);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #region 026's advanced home window
        /// <summary>
        /// An image named by its full resource path, "&lt;assembly&gt;.Properties.Resources.&lt;name&gt;"
        /// (the name may hold dots, "homeTopBg_blue1.png"); null when the assembly has no such image.
        /// </summary>
        public static System.Drawing.Image GetImage(string ResourcePath)
        {
            const string marker = ".Properties.Resources.";
            // IndexOf finds the first occurrence of the marker, so the assembly name is everything
            // before it and the key is everything after it, dots included.
            int at = ResourcePath == null ? -1 : ResourcePath.IndexOf(marker);
            if (at < 0)
                return null;
            try
            {
                Assembly assembly = Reflect.LoadAssembly(ResourcePath.Substring(0, at));
                // Using at + marker.Length - 1 keeps the marker without its trailing dot.
                // "Home.Properties.Resources.homeTopBg_blue1.png" gives assembly "Home", base
                // "Home.Properties.Resources" and key "homeTopBg_blue1.png".
                ResourceManager resources = new ResourceManager(ResourcePath.Substring(0, at + marker.Length - 1), assembly);
                // The 'as' cast turns a non-image value into null instead of throwing.
                return resources.GetObject(ResourcePath.Substring(at + marker.Length)) as System.Drawing.Image;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region 026's home desks
        /// <summary>A theme image of the theme the splash set (ThemeEntity.ThemeType).</summary>
        public static Image GetThemeResource(string imageName)
        {
            // Reads the static theme type on ThemeEntity at call time, so the result follows
            // whatever theme is current then.
            return GetThemeResource(imageName, AlvorioCtlDSkin.Entities.ThemeEntity.ThemeType);
        }
        #endregion
    }
}
