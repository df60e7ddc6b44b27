/*
 * Static string helpers that read an XML attribute or a data reader field as text with a fallback
 * value, and that strip punctuation out of a name.
 */
using System;
using System.Data;
using System.Xml;

namespace Alvorio.ZTBIntelligentEvaluation.Common
{
  public class CommonFunctions
  {
    public static string GetAttributeName(
      XmlNode node,
      string AttribName,
      string DefaultValue = "")
    {
      // Returns DefaultValue when the attribute is missing or its value is empty. Otherwise the
      // double dash "——" becomes "-", so "A——B" returns "A-B".
      return node.Attributes[AttribName] == null ? DefaultValue : (string.IsNullOrEmpty(node.Attributes[AttribName].Value) ? DefaultValue : node.Attributes[AttribName].Value.Replace("——", "-"));
    }

    public static string GetDataReaderValue(
      IDataReader dataReader,
      string sFieldName,
      string DefaultValue = "")
    {
      // A database NULL arrives as DBNull, whose ToString is empty, so NULL fields also return
      // DefaultValue.
      return dataReader[sFieldName] == null ? DefaultValue : (string.IsNullOrEmpty(dataReader[sFieldName].ToString()) ? DefaultValue : dataReader[sFieldName].ToString());
    }

    public static string FormatString(string strRealName)
    {
      // Deletes square brackets, ASCII and full-width ? ! and commas, both slashes, asterisks and
      // 、, and then turns "——" into "-". For example, "[a]，b——c" becomes "ab-c".
      strRealName = strRealName.Replace("[", "");
      strRealName = strRealName.Replace("]", "");
      strRealName = strRealName.Replace("?", "");
      strRealName = strRealName.Replace("！", "");
      strRealName = strRealName.Replace("!", "");
      strRealName = strRealName.Replace(",", "");
      strRealName = strRealName.Replace("，", "");
      strRealName = strRealName.Replace("/", "");
      strRealName = strRealName.Replace("？", "");
      strRealName = strRealName.Replace("\\", "");
      strRealName = strRealName.Replace("*", "");
      strRealName = strRealName.Replace("、", "");
      strRealName = strRealName.Replace("——", "-");
      return strRealName;
    }
  }
}
