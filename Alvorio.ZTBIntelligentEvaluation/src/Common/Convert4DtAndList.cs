/*
 * Converts between object collections and DataTables by reflecting over public properties.
 * ListToDt builds one column per property and one row per item. DtToList<T>.ConvertToModel creates
 * one T per row and copies in the cells whose column names match its writable properties.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Alvorio.ZTBIntelligentEvaluation.Common
{
  public class Convert4DtAndList
  {
    /// <summary>
    /// 泛型集合转DataTable
    /// </summary>
    public static DataTable ListToDt<T>(IEnumerable<T> collection)
    {
      // Columns follow the public property order that reflection returns; nullable property types
      // are stored as their underlying type, since DataColumn rejects Nullable<T>.
      PropertyInfo[] properties = typeof(T).GetProperties();
      DataTable dataTable = new DataTable();
      
      dataTable.Columns.AddRange(properties.Select(p => new DataColumn(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)).ToArray());
      // An empty collection gives a table that has all the columns but no rows.
      if(collection.Count()>0)
      {
        for (int i = 0; i < collection.Count(); i++)
        {
          ArrayList itemArray = new ArrayList();
          foreach (PropertyInfo p in properties)
          {
            // Values are collected in the same property order as the columns added above, so each
            // value lands in its own column.
            itemArray.Add(p.GetValue(collection.ElementAt(i), null));
          }
          object[] tempItem = itemArray.ToArray();
          // Passing true accepts changes, so each loaded row is left Unchanged rather than Added.
          dataTable.LoadDataRow(tempItem, true);
        }
      }
      return dataTable;
    } 
    
    /// <summary>
    /// DataTable转对象集合
    /// </summary>
    /// <typeparam name="T">类</typeparam>
    public class DtToList<T> where T : new()
    {
      /// <summary>
      /// 将DataTable转实体类集合
      /// </summary>
      /// <param name="dt">DataTable</param>
      /// <returns>实体类集合</returns>
      public static List<T> ConvertToModel(DataTable dt)
      {
        // 定义集合
        List<T> ts = new List<T>();
        string tempName = "";
        foreach (DataRow dr in dt.Rows)
        {
          // The new() constraint gives each row a fresh default instance. Properties with no
          // matching column keep their default values.
          T t = new T();
          // 获得此模型的公共属性
          PropertyInfo[] propertys = t.GetType().GetProperties();
          foreach (PropertyInfo pi in propertys)
          {
            tempName = pi.Name;

            // 检查DataTable是否包含此列
            if (dt.Columns.Contains(tempName))
            {
              // Read-only properties are skipped, and DBNull cells are not written, so those
              // properties keep their defaults. A cell whose type does not fit the property makes
              // SetValue throw.
              if (!pi.CanWrite) continue;
              object value = dr[tempName];
              if (value != DBNull.Value)
                pi.SetValue(t, value, null);
            }
          }

          ts.Add(t);
        }
        return ts;

      }
    }

  }
}
