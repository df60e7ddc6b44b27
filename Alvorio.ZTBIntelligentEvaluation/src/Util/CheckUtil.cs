/*
 * Recognises the two kinds of XML input by their content. Each check loads the file as XML and
 * returns true only when an element with a fixed tag name occurs at least once. A missing file, a
 * bad path or malformed XML is caught, logged with its message and stack trace, and reported as
 * false. Callers therefore cannot tell a failed load from a file of the other kind.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using System;
using System.Xml;

namespace Alvorio.ZTBIntelligentEvaluation.Util
{
    public class CheckUtil
    {
        /// <summary>
        /// 验证招标文件
        /// </summary>
        /// <param name="zbFilePath"></param>
        /// <returns></returns>
        public bool CheckIsZhaoBiaoFile(string zbFilePath)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(zbFilePath);
                if (xmlDoc.GetElementsByTagName("业绩信用评价选择清单").Count > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("验证招标文件【CheckIsZhaoBiaoFile】" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// 验证大纲文件
        /// </summary>
        /// <param name="dyFilePath"></param>
        /// <returns></returns>
        public bool CheckIsDaYiFile(string dyFilePath)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(dyFilePath);
                if (xmlDoc.GetElementsByTagName("工程项目标段信息").Count > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("验证大纲文件【CheckIsDaYiFile】" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return false;
        }
    }
}
