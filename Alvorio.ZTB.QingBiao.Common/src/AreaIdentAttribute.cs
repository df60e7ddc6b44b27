using System;

namespace Alvorio.ZTB.QingBiao.Common
{
    /// <summary>
    /// Marks a regional converter plug-in with the region it serves, e.g.
    /// [AreaIdent("145", "", "DQSHENFU", "1", "", "")]: the region's code first, its DQ name third.
    /// A host picks the converter of its region by these values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class AreaIdentAttribute : Attribute
    {
        public AreaIdentAttribute(string areaCode, string ident2, string areaName, string ident4, string ident5, string ident6)
        {
            Values = new string[] { areaCode, ident2, areaName, ident4, ident5, ident6 };
        }

        /// <summary>The region's code (first value).</summary>
        public string AreaCode { get { return Values[0]; } }

        /// <summary>The region's DQ name (third value).</summary>
        public string AreaName { get { return Values[2]; } }

        /// <summary>All six values, in the order written.</summary>
        public string[] Values { get; private set; }
    }
}
