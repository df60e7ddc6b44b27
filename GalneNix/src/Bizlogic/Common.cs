/*
 * Static helpers build an Access OLEDB connection string and check strings as numbers, dates or
 * allowed-character text. The instance GetFrm overloads create a form object by name from the
 * shared ConvertContext.Instance registry, which is replaced first when a region argument is
 * given; on failure the error is shown and null is returned.
 */
using System;

namespace GalneNix.Bizlogic
{
    public class Common
    {
        public static void GenProjectFile(string path)
        {
             Alvorio.ZTB.Core.ImportCommon.CopyDB(path);
             
        }
        public static string GetConnStr(string AccessPath, string Password = "")
        {
            // Concatenated unescaped, so a path of D:\a.accdb with password x gives Data
            // Source=D:\a.accdb;Jet OLEDB:Database Password=x;.
            return "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + AccessPath + ";Jet OLEDB:Database Password=" + Password + ";";
        }

        /// <summary>
        /// 是不是数字
        /// </summary>
        /// <param name="strNumber"></param>
        /// <returns></returns>
        public static bool IsNumber(string strNumber)
        {
            try
            {
                decimal d;
                // Parses with the current culture; null or "1,2x" yield false.
                var IsNumber = decimal.TryParse(strNumber, out d);
                return IsNumber;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 是不是日期
        /// </summary>
        /// <param name="strNumber"></param>
        /// <returns></returns>
        public static bool IsTime(string strNumber)
        {
            try
            {
                DateTime d;
                // A parseable string containing a dot, such as 2020.1.1, is still rejected; null
                // fails TryParse first, so Contains is never reached.
                if (DateTime.TryParse(strNumber, out d) && !strNumber.Contains("."))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsExitOtherChar(string str)
        {
            string reg = @"^[a-zA-Z0-9\u4e00-\u9fa5\【\】\（\）\、\[\]\ \《\》\_\-\“\”\——-]+$";
            //符号“的特殊处理
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            // True when any character falls outside the set; "ab#" gives true, "ab_c" false.
            return !System.Text.RegularExpressions.Regex.IsMatch(str, reg);
        }

        public object GetFrm(string frmName)
        {
            return GetFrm(frmName, null);
        }

        public object GetFrm(string frmName, string[] args, string diqu = "")
        {
            object frmobj = null;
            try
            {
                if (diqu != "")
                {
                    // Replacing the shared instance affects every later lookup, not just this
                    // call.
                    ConvertContext.Instance = ConvertContext.CreateInstance(diqu);
                }

                string formTypeNames = "";
                foreach (string item in ConvertContext.Instance.FormTypelst.Keys)
                {
                    formTypeNames += item + "\r\n";
                }

                Type frmType = ConvertContext.Instance.FormTypelst[frmName];
                // Null args selects the parameterless constructor; an unknown name throws
                // KeyNotFoundException and lands in the catch.
                frmobj = Activator.CreateInstance(frmType, args);
            }
            catch (Exception e)
            {
                ZaldaLio.Common.MsgBox.ShowError("请检查窗口名称是否存在\n\n异常信息：" + e.Message, e);
            }
            return frmobj;
        }

    }
}
