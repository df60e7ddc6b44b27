/*
 * Loads SQL check definitions from the embedded XML resource DQCheckSearchItem into model objects.
 * The two entry points, GetOldDQCheckSql and GetNewDQCheckSql, each build one XmlHelper and hand
 * it to three section readers: BSJC, KZJ and TBTZ under CHECK_Sql_old, or the matching sections
 * under CHECK_Sql_new. Each reader selects the item elements of its section, copies their
 * attributes onto one model per item, and uses the element's text as the SQL. Errors are swallowed
 * at both levels. A reader that fails returns an empty list, and an entry point that fails returns
 * a default-constructed model.
 */
using Alvorio.QB.QingBiaoModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Alvorio.QB.QingBiaoHelper
{
    /// <summary>
    /// 加载平台资料类
    /// </summary>
    public class DQCheckSearchItemHelper
    {
        /// <summary>
        /// 获取程序路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppPath()
        {
            string path = "";
            if (AppDomain.CurrentDomain.BaseDirectory.EndsWith(""))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "");
            }
            else
            {
                path = AppDomain.CurrentDomain.BaseDirectory;
            }
            return path;
        }
        /// <summary>
        /// 获取现行检测的Sql语句
        /// </summary>
        /// <returns></returns>
        public static QingBiao_Sql_OldCheck GetOldDQCheckSql()
        {
            try
            {
                // The XML comes from the assembly resource, not from a file under GetAppPath. The
                // one XmlHelper built here is shared by all three readers below.
                XmlHelper xDoc = new XmlHelper(Properties.Resources.DQCheckSearchItem);//根据资料路径读取资料
                QingBiao_Sql_OldCheck models = new QingBiao_Sql_OldCheck();//新增资料类对象
                // Each reader catches its own exceptions. A bad BSJC section therefore leaves
                // listOldCheckSqlBsjc empty while KZJ and TBTZ still fill. The outer catch mainly
                // covers a failure to build the XmlHelper.
                models.listOldCheckSqlBsjc = GetOldBSJCSql(xDoc);//填充查询基础检测资料
                models.listOldCheckSqlKzj = GetOldKZJSql(xDoc);//填充查询控制价检测资料SQL
                models.listOldCheckSqlTbtz = GetOldTBTZSql(xDoc);//填充查询投标检测资料SQL

                return models;
            }
            catch (Exception)
            {
                return new QingBiao_Sql_OldCheck();
            }
        }
        /// <summary>
        /// 获取基础检测的Sql字段
        /// </summary>
        /// <returns></returns>
        public static List<QingBiao_Sql_BSJC> GetOldBSJCSql(XmlHelper xDoc)
        {
            try
            {
                // The XPath is absolute, so items must sit exactly at
                // root/CHECK_Sql_old/BSJC/item. If that path is missing, SelectNodes matches
                // nothing and the method returns an empty list rather than throwing.
                XmlNodeList xnlBsjc = xDoc.doc.SelectNodes("/root/CHECK_Sql_old/BSJC/item");//读取根目录下节点是BSJC下所有节点
                List<QingBiao_Sql_BSJC> sqlItems = new List<QingBiao_Sql_BSJC>();//创建QingBiao_Sql_BSJC对象集合
                foreach (XmlNode xnNode in xnlBsjc)//遍历刚开始查询的节点
                {
                    // The path ends in element steps, so every matched node is an element and the
                    // cast holds.
                    XmlElement xe = (XmlElement)xnNode;
                    QingBiao_Sql_BSJC bsjc = new QingBiao_Sql_BSJC();//创建QingBiao_Sql_BSJC对象
                    // XmlElement.GetAttribute returns an empty string for a missing attribute. An
                    // item without id or name still loads, with "" in that field.
                    bsjc.Xh = xe.GetAttribute("id");//读取节点属性
                    bsjc.Mc = xe.GetAttribute("name");//读取节点属性
                    // Convert.ToBoolean accepts only "true" or "false" in any letter case. A
                    // missing attribute (empty string) or any other text throws a FormatException,
                    // and the catch then discards the whole list, including items already read.
                    bsjc.IsVisibility = Convert.ToBoolean(xe.GetAttribute("isVisibility"));//读取节点属性
                    bsjc.Table = xe.GetAttribute("table");//读取节点属性
                    bsjc.XiaQu = xe.GetAttribute("xiaqu");//读取节点属性
                    // InnerText joins all descendant text, including CDATA, so the whole query
                    // text becomes Sql.
                    bsjc.Sql = xe.InnerText;
                    sqlItems.Add(bsjc);
                }
                return sqlItems;//返回集合
            }
            catch (Exception)
            {
                return new List<QingBiao_Sql_BSJC>();//返回空 
            }
        }
        /// <summary>
        /// 获取控制价检测的Sql字段
        /// </summary>
        /// <returns></returns>           
        public static List<QingBiao_Sql_KZJ> GetOldKZJSql(XmlHelper xDoc)
        {
            try
            {
                // KZJ items carry type and key attributes instead of BSJC's table. The same
                // all-or-nothing failure on isVisibility applies.
                XmlNodeList xnKZJ = xDoc.doc.SelectNodes("/root/CHECK_Sql_old/KZJ/item");//读取根目录下节点是KZJ下所有节点
                List<QingBiao_Sql_KZJ> sqlItems = new List<QingBiao_Sql_KZJ>();//创建QingBiao_Sql_KZJ对象集合
                foreach (XmlNode xnNode in xnKZJ)//遍历刚开始查询的节点
                {
                    XmlElement xe = (XmlElement)xnNode;
                    QingBiao_Sql_KZJ kzj = new QingBiao_Sql_KZJ();//创建QingBiao_Sql_KZJ对象
                    kzj.Xh = xe.GetAttribute("id");//获取节点属性
                    kzj.Mc = xe.GetAttribute("name");
                    kzj.IsVisibility = Convert.ToBoolean(xe.GetAttribute("isVisibility"));
                    kzj.Type = xe.GetAttribute("type");
                    kzj.XiaQu = xe.GetAttribute("xiaqu");
                    // A missing key attribute gives "" here rather than an error.
                    kzj.Key = xe.GetAttribute("key");

                    kzj.Sql = xe.InnerText;
                    sqlItems.Add(kzj);
                }
                return sqlItems;//返回集合
            }
            catch (Exception)
            {
                return new List<QingBiao_Sql_KZJ>();//返回空 
            }
        }
        /// <summary>
        /// 获取投标检测的Sql字段
        /// </summary>
        /// <returns></returns>
        public static List<QingBiao_Sql_TBTZ> GetOldTBTZSql(XmlHelper xDoc)
        {
            try
            {
                // TBTZ items use the same attribute set as KZJ. Only the section path differs.
                XmlNodeList xnTBTZ = xDoc.doc.SelectNodes("/root/CHECK_Sql_old/TBTZ/item");//读取根目录下节点是TBTZ下所有节点
                List<QingBiao_Sql_TBTZ> sqlItems = new List<QingBiao_Sql_TBTZ>();//创建QingBiao_Sql_TBTZ对象集合
                foreach (XmlNode xnNode in xnTBTZ)//遍历刚开始查询的节点
                {
                    XmlElement xe = (XmlElement)xnNode;
                    QingBiao_Sql_TBTZ tbtz = new QingBiao_Sql_TBTZ();//创建QingBiao_Sql_TBTZ对象
                    tbtz.Xh = xe.GetAttribute("id");
                    tbtz.Mc = xe.GetAttribute("name");
                    // As in the other readers, a single bad isVisibility value empties the
                    // returned TBTZ list.
                    tbtz.IsVisibility = Convert.ToBoolean(xe.GetAttribute("isVisibility"));
                    tbtz.Type = xe.GetAttribute("type");
                    tbtz.XiaQu = xe.GetAttribute("xiaqu");
                    tbtz.Key = xe.GetAttribute("key");

                    tbtz.Sql = xe.InnerText;
                    sqlItems.Add(tbtz);
                }
                return sqlItems;//返回集合
            }
            catch (Exception)
            {
                return new List<QingBiao_Sql_TBTZ>();//返回空
            }
        }
        /// <summary>
        /// 获取现行检测的Sql字段
        /// </summary>
        /// <returns></returns>
        public static QingBiao_Sql_NewCheck GetNewDQCheckSql()
        {
            try
            {
                // The resource is parsed again here, independently of GetOldDQCheckSql. Either
                // method can be called alone and in any order.
                XmlHelper xDoc = new XmlHelper(Properties.Resources.DQCheckSearchItem);//根据资料路径读取资料
                QingBiao_Sql_NewCheck models = new QingBiao_Sql_NewCheck();
                models.listNewCheckSqlBsjc = GetNewBSJCSql(xDoc);//填充新增的Sql语句
                models.listNewCheckSqlKzj = GetNewKZJSql(xDoc);
                models.listNewCheckSqlTbtz = GetNewTBTZSql(xDoc);

                return models;
            }
            catch (Exception)
            {
                return new QingBiao_Sql_NewCheck();
            }
        }
        /// <summary>
        /// 获取基础检测的Sql字段
        /// </summary>
        /// <returns></returns>
        public static List<QingBiao_Sql_BSJC> GetNewBSJCSql(XmlHelper xDoc)
        {
            try
            {
                // Same reading as GetOldBSJCSql, but under CHECK_Sql_new. Old and new lists are
                // built from separate sections of the same resource.
                XmlNodeList xnlBsjc = xDoc.doc.SelectNodes("/root/CHECK_Sql_new/BSJC/item");//读取根目录下节点是BSJC下所有节点
                List<QingBiao_Sql_BSJC> sqlItems = new List<QingBiao_Sql_BSJC>();//创建QingBiao_Sql_BSJC对象集合
                foreach (XmlNode xnNode in xnlBsjc)//遍历刚开始查询的节点
                {
                    XmlElement xe = (XmlElement)xnNode;
                    QingBiao_Sql_BSJC bsjc = new QingBiao_Sql_BSJC();//创建QingBiao_Sql_BSJC对象
                    bsjc.Xh = xe.GetAttribute("id");
                    bsjc.Mc = xe.GetAttribute("name");
                    bsjc.IsVisibility = Convert.ToBoolean(xe.GetAttribute("isVisibility"));
                    bsjc.Table = xe.GetAttribute("table");
                    bsjc.XiaQu = xe.GetAttribute("xiaqu");
                    // errorCode is read only by this new-format BSJC reader. BSJC models built by
                    // GetOldBSJCSql never set it, and a missing attribute here yields "".
                    bsjc.ErrorCode = xe.GetAttribute("errorCode");
                    bsjc.Sql = xe.InnerText;
                    sqlItems.Add(bsjc);
                }
                return sqlItems;//返回集合
            }
            catch (Exception)
            {
                return new List<QingBiao_Sql_BSJC>();//返回空
            }
        }
        /// <summary>
        /// 获取控制价检测的Sql字段
        /// </summary>
        /// <returns></returns>   
        public static List<QingBiao_Sql_KZJ> GetNewKZJSql(XmlHelper xDoc)
        {
            try
            {
                // Same attribute mapping as GetOldKZJSql, but taken from the CHECK_Sql_new
                // section.
                XmlNodeList xnKZJ = xDoc.doc.SelectNodes("/root/CHECK_Sql_new/KZJ/item");//读取根目录下节点是KZJ下所有节点
                List<QingBiao_Sql_KZJ> sqlItems = new List<QingBiao_Sql_KZJ>();//创建QingBiao_Sql_KZJ对象集合
                foreach (XmlNode xnNode in xnKZJ)//遍历刚开始查询的节点
                {
                    XmlElement xe = (XmlElement)xnNode;
                    QingBiao_Sql_KZJ kzj = new QingBiao_Sql_KZJ();//创建QingBiao_Sql_KZJ对象
                    kzj.Xh = xe.GetAttribute("id");
                    kzj.Mc = xe.GetAttribute("name");
                    kzj.IsVisibility = Convert.ToBoolean(xe.GetAttribute("isVisibility"));
                    kzj.Type = xe.GetAttribute("type");
                    kzj.XiaQu = xe.GetAttribute("xiaqu");
                    kzj.Key = xe.GetAttribute("key");

                    kzj.Sql = xe.InnerText;
                    sqlItems.Add(kzj);
                }
                return sqlItems;//返回集合
            }
            catch (Exception)
            {
                return new List<QingBiao_Sql_KZJ>();//返回空
            }
        }
        /// <summary>
        /// 获取投标检测的Sql字段
        /// </summary>
        /// <returns></returns>
        public static List<QingBiao_Sql_TBTZ> GetNewTBTZSql(XmlHelper xDoc)
        {
            try
            {
                // Same attribute mapping as GetOldTBTZSql, but taken from the CHECK_Sql_new
                // section.
                XmlNodeList xnTBTZ = xDoc.doc.SelectNodes("/root/CHECK_Sql_new/TBTZ/item");//读取根目录下节点是TBTZ下所有节点
                List<QingBiao_Sql_TBTZ> sqlItems = new List<QingBiao_Sql_TBTZ>();//创建QingBiao_Sql_TBTZ对象集合
                foreach (XmlNode xnNode in xnTBTZ)//遍历刚开始查询的节点
                {
                    XmlElement xe = (XmlElement)xnNode;
                    QingBiao_Sql_TBTZ tbtz = new QingBiao_Sql_TBTZ();//创建QingBiao_Sql_TBTZ对象
                    tbtz.Xh = xe.GetAttribute("id");
                    tbtz.Mc = xe.GetAttribute("name");
                    tbtz.IsVisibility = Convert.ToBoolean(xe.GetAttribute("isVisibility"));
                    tbtz.Type = xe.GetAttribute("type");
                    tbtz.XiaQu = xe.GetAttribute("xiaqu");
                    tbtz.Key = xe.GetAttribute("key");

                    tbtz.Sql = xe.InnerText;
                    sqlItems.Add(tbtz);
                }
                return sqlItems;//返回集合
            }
            catch (Exception)
            {
                return new List<QingBiao_Sql_TBTZ>();//返回空
            }
        }
    }
}
