/*
 * Carries one SQL statement record, with its number, area, type, lookup key and a visibility flag,
 * as plain settable properties with no logic or validation of its own.
 */
using System;

namespace Alvorio.QB.QingBiaoModel
{
    public class QingBiao_Sql_TBTZ
    {
        /// <summary>
        /// 地区和数据库对应号
        /// </summary>
        public string Xh { get; set; }

        public string Mc { get; set; }

        public bool IsVisibility { get; set; }

        /// <summary>
        /// 地区
        /// </summary>
        public string XiaQu { get; set; }

        /// <summary>
        /// 类型【如果SQL是联网SQL则是net，否则是local】
        /// </summary>
        public string Type { get; set; }

        public string Key { get; set; }

        public string Sql { get; set; }
    }
}
