/*
 * Picks a file-creator implementation: a non-empty "isjdbjb" entry in the parameters selects one
 * TB creator, while anything else gets the default; ZB requests get one fixed creator.
 */
using System.Collections.Generic;

namespace NorvoBex.Bizlogic
{
    public class EpNetFileFactory
    {
        public static NorvoBex.TBFile.ICreateTBFile GetTBFileFactory(Dictionary<string, string> dicParam)
        {
            if (dicParam.ContainsKey("isjdbjb") && !string.IsNullOrEmpty(dicParam["isjdbjb"]))
                return new TbFileCreation2.TbFileCreator();
            return new NorvoBex.TBFile.CreateTBFile11();
        }
        public static NorvoBex.TBFile.ICreateZBFile GetZBFileFactory(Dictionary<string, string> dicParam)
        {
          
            return new TBFileCreation.TBFileCreator();
        }
    }
}
