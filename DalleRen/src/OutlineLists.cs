using System;
using System.Collections;
using System.Collections.Generic;
using System.util;

namespace DalleRen
{
    /// <summary>
    /// Written for the build: ZDYZiLiaoInfo builds the merged PDF's bookmarks as the iTextSharp 4
    /// it was written for holds them (an ArrayList of Hashtables, "Kids" an ArrayList);
    /// iTextSharp.LGPLv2.Core, the served iTextSharp, reads and writes them as a list of
    /// INullValueDictionary. These turn one form into the other, "Kids" included.
    /// </summary>
    internal static class OutlineLists
    {
        /// <summary>A PDF's bookmarks (SimpleBookmark.GetBookmark) as Hashtables in an ArrayList; null stays null.</summary>
        public static ArrayList ToArrayList(IList<INullValueDictionary<string, object>> list)
        {
            if (list == null)
                return null;
            ArrayList result = new ArrayList();
            foreach (INullValueDictionary<string, object> item in list)
            {
                Hashtable map = new Hashtable();
                foreach (string key in item.Keys)
                {
                    object value = item[key];
                    if (key == "Kids" && value is IList<INullValueDictionary<string, object>>)
                        value = ToArrayList((IList<INullValueDictionary<string, object>>)value);
                    map[key] = value;
                }
                result.Add(map);
            }
            return result;
        }

        /// <summary>Hashtable bookmarks as PdfWriter.Outlines takes them; null stays null.</summary>
        public static IList<INullValueDictionary<string, object>> ToOutlines(ArrayList list)
        {
            if (list == null)
                return null;
            List<INullValueDictionary<string, object>> result = new List<INullValueDictionary<string, object>>();
            foreach (Hashtable item in list)
            {
                NullValueDictionary<string, object> map = new NullValueDictionary<string, object>();
                foreach (DictionaryEntry pair in item)
                {
                    object value = pair.Value;
                    if ((string)pair.Key == "Kids")
                        value = ToOutlines(value as ArrayList);
                    map[(string)pair.Key] = value;
                }
                result.Add(map);
            }
            return result;
        }
    }
}
