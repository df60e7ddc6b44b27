/*
 * Finds, lists and runs check classes. Reflection collects each direct subclass of CheckBase
 * marked with CheckMethodAttribute, from this assembly and from an optional plugin DLL, into a
 * table. AutoCheck and AutoRepair turn a short class name into a cached instance and call its
 * Check or Repair method. The cache is static, so all callers share one instance per class name.
 * Errors during lookup or the call are logged and returned as a ChkMsg rather than thrown.
 */
using IPCCheckServer.CheckBizlogic;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;

namespace IPCCheckServer.Bizlogic
{
    public class CheckEngine:IDisposable
    {
        /// <summary>
        /// Keyed by full type name. An entry is added on first use and reused afterwards, so a
        /// check object keeps its state between calls.
        /// </summary>
        static Dictionary<string,ICheck> checkJobCache = new Dictionary<string,ICheck>();
        private static CheckEngine m_CheckEngine=null;
        private CheckEngine()
        {

        }

        public static CheckEngine Instance()
        {
            if (m_CheckEngine == null)
            {
                m_CheckEngine = new CheckEngine();
            }
            return m_CheckEngine;
        }

        /// <summary>
        /// Each row holds className (the full type name) and the attribute's GName, Des_CN and Xh.
        /// Built-in checks go through DetectionContext.IsCheckDes_CN, which gets false when
        /// AreaFlag is "MobileCert" and true otherwise. Plugin rows are appended later without that
        /// filter.
        /// </summary>
        public static DataTable GetCheckList()
        {
            Type baseType = typeof(CheckBase);
            Assembly assembly = Assembly.GetAssembly(baseType);
            DataTable dt = new DataTable();
            dt.TableName = "table";
            dt.Columns.Add("className", typeof(string));
            dt.Columns.Add("groupName", typeof(string));
            dt.Columns.Add("checkDes", typeof(string));
            dt.Columns.Add("xh", typeof(int));

            // Only types whose immediate base is CheckBase qualify, so a class that derives from
            // another check class is skipped.
            foreach (Type type in assembly.GetTypes().Where(type => type.BaseType == baseType).ToArray())
            {
                object[] objAttrs = type.GetCustomAttributes(typeof(CheckMethodAttribute), true);
                if (objAttrs != null && objAttrs.Length > 0)
                {
                    CheckMethodAttribute attr = (CheckMethodAttribute)objAttrs[0];
                    if (MessageObject.DetectionContext.IsCheckDes_CN(!attr.AreaFlag.Equals("MobileCert"), attr.Des_CN))
                    {
                        DataRow dr = dt.NewRow();
                        dr[0] = type.FullName;
                        dr[1] = attr.GName;
                        dr[2] = attr.Des_CN;
                        dr[3] = attr.Xh;
                        dt.Rows.Add(dr);
                    }

                }
            }

            dt = GetExtendCheckType(dt);
            
            return dt;
        }

        /// <summary>
        /// Takes a short name: "CheckSysVersion_alvelio" becomes
        /// "IPCCheckServer.CheckBizlogic.CheckSysVersion_alvelio", and state is passed to Check
        /// unchanged. Any exception is logged with the class name and yields a ChkMsg with rtnResut
        /// false.
        /// </summary>
        public ChkMsg AutoCheck(ILog logger, String className,object state =null)
        {
            ChkMsg retInfo;
            string fullClassName = "IPCCheckServer.CheckBizlogic." + className;

            try
            {
                ICheck check = GetCheckClassInstance(fullClassName);                
                retInfo = check.Check(state);

            }
            catch (Exception ex)
            {
                logger.Error("类名：" + className, ex);
                ChkMsg chkMsgErr = new ChkMsg();
                chkMsgErr.rtnResut = false;
                return chkMsgErr;
            }
            return retInfo;
        }

        /// <summary>
        /// Resolves the name the same way as AutoCheck, then calls Repair through a CheckBase cast.
        /// On an exception it logs the error and returns the freshly constructed ChkMsg as it is.
        /// </summary>
        public ChkMsg AutoRepair(ILog logger, String className, object param=null)
        {
            ChkMsg retInfo = new ChkMsg();
            string fullClassName = "IPCCheckServer.CheckBizlogic." + className;
            
            try
            {
                ICheck check = GetCheckClassInstance(fullClassName);
                DateTime dt1 = DateTime.Now;
                retInfo = ((CheckBase)check).Repair(param);
                TimeSpan ts = DateTime.Now - dt1;
            }
            catch (Exception ex)
            {
                logger.Error("类名：" + className, ex);
            }

            return retInfo;
        }

        /// <summary>
        /// Checks the cache first. Otherwise it resolves the name with Type.GetType, which, given
        /// no assembly qualifier, searches only the calling assembly and the core library, and then
        /// falls back to the plugin assembly. A plugin class is found only if its namespace matches
        /// the prefix that AutoCheck adds.
        /// </summary>
        private ICheck GetCheckClassInstance(String cName)
        {
            if (checkJobCache.ContainsKey(cName))
            {
                return checkJobCache[cName];
            }
            else
            {
                ICheck check;
                Type ibllType = Type.GetType(cName);
                if (ibllType == null)
                {
                    Assembly assemExtend = GetExtendCheckAssembly();
                    if (assemExtend != null)
                    {
                        ibllType = assemExtend.GetType(cName);
                    }
                }
                // When neither this assembly nor the plugin holds the class, ibllType is null and
                // CreateInstance throws; callers catch that.
                check = Activator.CreateInstance(ibllType) as CheckBase;
                checkJobCache.Add(cName, check);
                return check;
            }
        }

        /// <summary>
        /// Uses the same column order as GetCheckList and returns the table unchanged when there is
        /// no plugin file.
        /// </summary>
        private static DataTable GetExtendCheckType(DataTable dt)
        {
            Assembly assemExtend = GetExtendCheckAssembly();
            if (assemExtend == null)
            {
                return dt;
            }

            foreach (Type type in assemExtend.GetTypes().Where(type => type.BaseType == typeof(CheckBase)).ToArray())
            {
                object[] objAttrs = type.GetCustomAttributes(typeof(CheckMethodAttribute), true);
                if (objAttrs != null && objAttrs.Length > 0)
                {
                    CheckMethodAttribute attr = (CheckMethodAttribute)objAttrs[0];
                    DataRow dr = dt.NewRow();
                    dr[0] = type.FullName;
                    dr[1] = attr.GName;
                    dr[2] = attr.Des_CN;
                    dr[3] = attr.Xh;
                    dt.Rows.Add(dr);
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns short type names, the form that AutoCheck and AutoRepair take. The list is empty
        /// when the plugin file is absent.
        /// </summary>
        public static List<string> GetGetExtendCheckClassName()
        {
            List<string> retList = new List<string>();
            Assembly assemExtend = GetExtendCheckAssembly();
            if (assemExtend == null)
            {
                return retList;
            }

            foreach (Type type in assemExtend.GetTypes().Where(type => type.BaseType == typeof(CheckBase)).ToArray())
            {
                retList.Add(type.Name);
            }

            return retList;
        }

        

        /// <summary>
        /// Builds the path from the process's current working directory, not the executable's
        /// folder, so the result depends on where the process was started. Assembly.LoadFile runs
        /// on every call.
        /// </summary>
        public static Assembly GetExtendCheckAssembly()
        {
            string extendFilePath = Environment.CurrentDirectory + "\\config\\IPCCheckServerEx.dll";
            if (!File.Exists(extendFilePath))
            {
                return null;
            }
            return Assembly.LoadFile(extendFilePath);
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {    
            checkJobCache = null;
        }
    }
}
