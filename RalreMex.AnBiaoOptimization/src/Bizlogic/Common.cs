/*
 * Loads the area list by deserializing the XML text in the project's Area resource into a
 * List<Area> through XmlSerialize; each call parses the resource again.
 */
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoModel;
using RalreMex.AnBiaoOptimization.Properties;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RalreMex.AnBiaoOptimization.Bizlogic
{
    public class Common
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Area> ReadAreaInfo()
        {
            string res = Resources.Area;
            XmlSerialize xml = new XmlSerialize();
            List<Area> dtlist = xml.DeserializeXmlString<List<Area>>(res);
            return dtlist;
        }
    }
}
