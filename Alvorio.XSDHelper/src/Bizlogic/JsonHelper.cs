using System;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Alvorio.XSDHelper.Bizlogic
{
    /// <summary>
    /// The maker's JSON helper (missing from the first commit): the region classes read the fields of the
    /// ProjectJson that XSDCommonHelper sends them through a DataRow.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// One text column per property of a JSON object, in its order; a string keeps its value, any other
        /// value keeps its JSON text ("true", "12"), null becomes DBNull. A field the JSON does not carry has
        /// no column, so reading it throws.
        /// </summary>
        public static DataRow JsonToDataRow(string json)
        {
            JObject jsonObject = JObject.Parse(json);
            DataTable table = new DataTable();
            foreach (JProperty p in jsonObject.Properties())
            {
                table.Columns.Add(p.Name, typeof(string));
            }
            DataRow row = table.NewRow();
            foreach (JProperty p in jsonObject.Properties())
            {
                if (p.Value.Type == JTokenType.Null)
                    row[p.Name] = DBNull.Value;
                else if (p.Value.Type == JTokenType.String)
                    row[p.Name] = (string)p.Value;
                else
                    row[p.Name] = p.Value.ToString(Formatting.None);
            }
            table.Rows.Add(row);
            return row;
        }
    }
}
