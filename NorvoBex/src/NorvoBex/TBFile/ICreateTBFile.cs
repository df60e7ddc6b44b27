using System.Collections.Generic;

namespace NorvoBex.TBFile
{
    /// <summary>
    /// A bid-file (TB) creator: makes the file that dicParam describes with the bidder's CA driver.
    /// EpNetFileFactory.GetTBFileFactory picks one; CABase.CreateTBFile runs it.
    /// </summary>
    public interface ICreateTBFile
    {
        RtnMsg Create(CABase CAModule, Dictionary<string, string> dicParam);
    }

    /// <summary>A tender-file (ZB) creator, picked by EpNetFileFactory.GetZBFileFactory.</summary>
    public interface ICreateZBFile
    {
        RtnMsg Create(CABase CAModule, Dictionary<string, string> dicParam);
    }
}
