/*
 * Turns sections of the embedded DQCheckItem XML resource into typed configuration lists: per-area
 * comparison items, new-database flags, decompression settings, XSD check codes and service codes
 * per city, while GetAppPath separately resolves the application folder. Each reader builds its
 * own XmlHelper from the resource, so nothing is cached and the readers can be called in any
 * order. Every reader catches any exception, logs it at debug level through the shared logger and
 * returns an empty list, so a missing section or one bad attribute yields no entries rather than a
 * partial list.
 */
using Alvorio.QB.QingBiaoModel;
using Alvorio.QB.QingBiaoService;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Alvorio.QB.QingBiaoHelper
{
    public class DQCheckItemHelper
    {
        /// <summary>
        /// Shared by every reader for failure messages; they are written with DebugFormat, so they
        /// appear only when debug output is enabled for the DQCheckItemHelper logger.
        /// </summary>
        private static ILog logger;

        static DQCheckItemHelper()
        {

            logger = LogManager.GetLogger("DQCheckItemHelper");

        }
        


        /// <summary>
        /// 获取软件文件夹路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppPath()
        {
            string path = "";
            // Only a base directory ending exactly in Debug\\ is treated as a development build;
            // EndsWith here is case-sensitive, so a folder ending in debug\\ falls to the else
            // branch.
            if (AppDomain.CurrentDomain.BaseDirectory.EndsWith("Debug\\"))
            {
                // Path.Combine only appends the segments without resolving them, e.g.
                // X:\\proj\\bin\\Debug\\ becomes X:\\proj\\bin\\Debug\\..\\..\\, which the file
                // system reads as X:\\proj\\; callers get the unnormalized string.
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\..\\");
            }
            else
            {
                path = AppDomain.CurrentDomain.BaseDirectory;
            }

            return path;
        }


        /// <summary>
        /// 读取XML获取到清标的比对的项
        /// </summary>
        /// <returns></returns>
        public static List<QingBiao_Set_DQCheckInfo> GetDQCheckInfo()
        {
            try
            {

                XmlHelper helper = new XmlHelper(Properties.Resources.DQCheckItem);

                // The path is relative to the document, so the root element must be Item; each
                // List/add element becomes one QingBiao_Set_DQCheckInfo, and if none match the
                // loop is skipped and an empty list is returned.
                System.Xml.XmlNodeList tables = helper.doc.SelectNodes("Item/List/add");

                List<QingBiao_Set_DQCheckInfo> lst1 = new List<QingBiao_Set_DQCheckInfo>();

                foreach (System.Xml.XmlNode node in tables)
                {

                    System.Xml.XmlElement addeElements = (System.Xml.XmlElement)node;

                    // Relative to this add element, so each area gets only its own DQItems/item
                    // children, in document order.
                    System.Xml.XmlNodeList itemNodes = node.SelectNodes("DQItems/item");
                    QingBiao_Set_DQCheckInfo model = new QingBiao_Set_DQCheckInfo();
                    List<QingBiao_Set_DQCheckInfoMx> mxs = new List<QingBiao_Set_DQCheckInfoMx>();
                   
                    foreach (System.Xml.XmlNode itemNode in itemNodes)
                    {
                        System.Xml.XmlElement item = (System.Xml.XmlElement)itemNode;
                        QingBiao_Set_DQCheckInfoMx info = new QingBiao_Set_DQCheckInfoMx();

                        info.Xh = item.GetAttribute("xh");
                        info.Mc = item.GetAttribute("mc");
                        // Convert.ToBoolean accepts only true or false text, in any case; a
                        // missing Visibility attribute gives an empty string, which throws and
                        // sends the whole method to the catch, discarding all areas read so far.
                        info.IsVisibility = Convert.ToBoolean(item.GetAttribute("Visibility"));
                        info.Table = item.GetAttribute("Table");
                        info.ItemFrom = item.GetAttribute("ItemFrom");
                        mxs.Add(info);
                    }
                    // The attribute is read as Xiaqu with this casing; XML attribute names are
                    // case-sensitive, so XiaQu in the file would leave an empty string.
                    model.XiaQu = addeElements.GetAttribute("Xiaqu");
                    model.QingBiao_Set_DQCheckInfoMxLst = mxs;
                    lst1.Add(model);

                }

                return lst1;


            }
            catch (Exception ex)
            {

                // Any failure, including a malformed resource, ends here: the message is logged
                // and an empty list returned, so callers cannot tell an error from an empty
                // section.
                logger.DebugFormat("读取Xml频繁比对项出现错误:" + ex.Message.ToString());

                return new List<QingBiao_Set_DQCheckInfo>();

            }
        }



        /// <summary>
        /// 读取XML需要启动新库的地区
        /// </summary>
        /// <returns></returns>
        public static List<QingBiao_Set_NewDBCheckInfo> GetNewDBCheckInfo()
        {
            try
            {

                XmlHelper helper = new XmlHelper(Properties.Resources.DQCheckItem);

                // If the NewQB element is absent this returns null and node.ChildNodes throws,
                // which the catch turns into an empty list.
                System.Xml.XmlNode node = helper.doc.SelectSingleNode("Item/NewQB");
                List<QingBiao_Set_NewDBCheckInfo> dqdecompress = new List<QingBiao_Set_NewDBCheckInfo>();

                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    // ChildNodes includes every child node, not only elements, so a comment inside
                    // NewQB fails this cast and the whole list is discarded; the child's tag name
                    // itself is never checked.
                    System.Xml.XmlElement NewQb = (System.Xml.XmlElement)node.ChildNodes.Item(i);

                    QingBiao_Set_NewDBCheckInfo info = new QingBiao_Set_NewDBCheckInfo();

                    // IsNewQB must hold true or false; like Visibility, a missing or other value
                    // throws and empties the result.
                    info.IsNewQb = Convert.ToBoolean(NewQb.GetAttribute("IsNewQB"));
                    info.AreaCode = NewQb.GetAttribute("AreaCode");
                    info.DataFrom = NewQb.GetAttribute("DataFrom");
                    dqdecompress.Add(info);
                }

                return dqdecompress;

            }
            catch (Exception ex)
            {

                logger.DebugFormat("读取Xml获取启动新库的地区出现错误:" + ex.Message.ToString());

                return new List<QingBiao_Set_NewDBCheckInfo>();

            }
        }
        /// <summary>
        /// 比对解压配置
        /// </summary>
        /// <returns></returns>
        public static List<QingBiao_Set_DQDecompress> GetDQDecompressInfo()
        {
            try
            {

                XmlHelper helper = new XmlHelper(Properties.Resources.DQCheckItem);

                // Same shape as the NewQB reader: a missing DQDecompress element or a non-element
                // child ends in the catch with an empty list.
                System.Xml.XmlNode node = helper.doc.SelectSingleNode("Item/DQDecompress");

                List<QingBiao_Set_DQDecompress> dqdecompress = new List<QingBiao_Set_DQDecompress>();

                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    System.Xml.XmlElement dqelDecompress = (System.Xml.XmlElement)node.ChildNodes.Item(i);
                    QingBiao_Set_DQDecompress info = new QingBiao_Set_DQDecompress();

                    info.AreaCode = dqelDecompress.GetAttribute("AreaCode");
                    // Jmfs must be integer text within Int32 range; an empty or non-numeric value
                    // throws FormatException and an oversized one OverflowException, both caught
                    // below.
                    info.Jmfs = Convert.ToInt32(dqelDecompress.GetAttribute("Jmfs"));
                    info.Suffix = dqelDecompress.GetAttribute("Suffix");
                    dqdecompress.Add(info);
                }

                return dqdecompress;

            }
            catch (Exception ex)
            {

                logger.DebugFormat("读取Xml比对解压配置出现错误:" + ex.Message.ToString());

                return new List<QingBiao_Set_DQDecompress>();

            }
        }

        /// <summary>
        /// 读取XML获取XSD校验配置
        /// </summary>
        /// <returns></returns>
        public static List<QingBiao_Set_XsdCheck> GetXsdCode()
        {
            try
            {

                XmlHelper helper = new XmlHelper(Properties.Resources.DQCheckItem);

                // Each XsdCheck child maps four string attributes; missing ones become empty
                // strings rather than errors, so only a missing XsdCheck element or a non-element
                // child empties the list.
                System.Xml.XmlNode node = helper.doc.SelectSingleNode("Item/XsdCheck");
                List<QingBiao_Set_XsdCheck> dqdecompress = new List<QingBiao_Set_XsdCheck>();

                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    System.Xml.XmlElement NewQb = (System.Xml.XmlElement)node.ChildNodes.Item(i);

                    QingBiao_Set_XsdCheck info = new QingBiao_Set_XsdCheck();

                    info.AreaCode = NewQb.GetAttribute("AreaCode");
                    info.Interface = NewQb.GetAttribute("Interface");
                    info.xsdCode = NewQb.GetAttribute("xsdCode");
                    info.projectType = NewQb.GetAttribute("projectType");
                    dqdecompress.Add(info);
                }

                return dqdecompress;

            }
            catch (Exception ex)
            {

                logger.DebugFormat("读取Xml需要启动新库的地区出现错误:" + ex.Message.ToString());

                return new List<QingBiao_Set_XsdCheck>();

            }
        }

        /// <summary>
        /// 读取XML获取到清标与安标对应的ServerIP
        /// </summary>
        /// <returns></returns>
        public static List<ZLGL_Set_LicenseID> GetLicenseID()
        {
            try
            {

                XmlHelper helper = new XmlHelper(Properties.Resources.DQCheckItem);

                // An absent LicenseIDList gives a null node, caught below as an empty list.
                System.Xml.XmlNode node = helper.doc.SelectSingleNode("Item/LicenseIDList");

                List<ZLGL_Set_LicenseID> tableMxInfo = new List<ZLGL_Set_LicenseID>();

                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    System.Xml.XmlElement taleMX = (System.Xml.XmlElement)node.ChildNodes.Item(i);

                    ZLGL_Set_LicenseID model = new ZLGL_Set_LicenseID();

                    // CityCode is always copied, so an entry without it still appears, with an
                    // empty CityCode.
                    model.CityCode = taleMX.GetAttribute("CityCode");
                    
                    // GetAttribute already returns a string, empty when the attribute is missing;
                    // each service code is copied only when non-empty, so an absent code leaves
                    // whatever default the model gives that property.
                    if (!string.IsNullOrEmpty(Convert.ToString(taleMX.GetAttribute("QingBiaoServiceCode"))))
                    {
                        model.QingBiaoServiceCode = Convert.ToString(taleMX.GetAttribute("QingBiaoServiceCode"));
                    }
                    if (!string.IsNullOrEmpty(Convert.ToString(taleMX.GetAttribute("AnBiaoServiceCode"))))
                    {
                        model.AnBiaoServiceCode =Convert.ToString(taleMX.GetAttribute("AnBiaoServiceCode"));
                    }

                    if (!string.IsNullOrEmpty(Convert.ToString(taleMX.GetAttribute("AnBiaoSLServiceCode"))))
                    {
                        model.AnBiaoSLServiceCode = Convert.ToString(taleMX.GetAttribute("AnBiaoSLServiceCode"));
                    }
                
                    if (!string.IsNullOrEmpty(Convert.ToString(taleMX.GetAttribute("AnBiaoJCServiceCode"))))
                    {
                        model.AnBiaoJCServiceCode = Convert.ToString(taleMX.GetAttribute("AnBiaoJCServiceCode"));
                    }
                    if (!string.IsNullOrEmpty(Convert.ToString(taleMX.GetAttribute("AnBiaoJLServiceCode"))))
                    {
                        model.AnBiaoJLServiceCode = Convert.ToString(taleMX.GetAttribute("AnBiaoJLServiceCode"));
                    }
                    if (!string.IsNullOrEmpty(Convert.ToString(taleMX.GetAttribute("ChengXiKuServiceCode"))))
                    {
                        model.ChengXiKuServiceCode = Convert.ToString(taleMX.GetAttribute("ChengXiKuServiceCode"));
                    }
                    if (!string.IsNullOrEmpty(Convert.ToString(taleMX.GetAttribute("ZaoJiaServiceCode"))))
                    {
                        model.ZaoJiaServiceCode = Convert.ToString(taleMX.GetAttribute("ZaoJiaServiceCode"));
                    }
                    tableMxInfo.Add(model);
                }

                return tableMxInfo;

            }
            catch (Exception ex)
            {

                logger.DebugFormat("读取Xml获取到清标与安标对应的ServerIP:" + ex.Message.ToString());

                return new List<ZLGL_Set_LicenseID>();

            }
        }

    }
}
