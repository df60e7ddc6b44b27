using System;
using System.IO;
using System.Xml;

namespace TorveRex.Bizlogic.global
{
    /// <summary>
    /// Reads a bid file as the bid opening does (written for the build: 024's GenTouBiaoFile checks
    /// a bid file it just made through it, built by TBContext.GetExtType, the first commit holds no
    /// copy). It reads the unencrypted file BiaoShuManage writes, with the first commit's TBFileInfo.
    /// </summary>
    public class KaiBiaoManage
    {
        protected TBContext context;

        public KaiBiaoManage(TBContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Splits the bid file into tempPath: the bid's bill of quantities (its file of type 330) to
        /// sqlPath (no file there when the bid holds none), the bid's head and bid-opening summary
        /// (the file without its documents) to kbInfoPath. An unencrypted file holds no key and no
        /// message of the opening: sqlKeyPath and kbmsgPath are "".
        /// </summary>
        public virtual void SeparateBS(string UnJMFile, string tempPath, out string sqlPath, out string kbInfoPath, out string sqlKeyPath, out string kbmsgPath)
        {
            sqlKeyPath = "";
            kbmsgPath = "";
            sqlPath = Path.Combine(tempPath, "投标清单.xml");
            kbInfoPath = Path.Combine(tempPath, "KBInfo.xml");
            TBFileInfo info = new TBFileInfo(tempPath);
            info.InitTBInfo(UnJMFile);
            foreach (System.Data.DataRowView file in info.GetTBFileTender())
            {
                if (Convert.ToString(file["FileType"]) == "330" && file["BinFile"] is byte[])
                {
                    File.WriteAllBytes(sqlPath, (byte[])file["BinFile"]);
                    break;
                }
            }
            info.SepEconFile(UnJMFile).Save(kbInfoPath);
        }

        /// <summary>
        /// Stores the bid-opening summary of the bid's head (kbInfoPath: its TBInfo entries) in the
        /// work database DbPath (made anew), table TBYiLanBiao (MC, Value, DW), for the checks.
        /// </summary>
        public virtual void ImportBiaoShu(string kbInfoPath, string sqlKeyPath, string DbPath)
        {
            if (File.Exists(DbPath))
                File.Delete(DbPath);
            File.WriteAllBytes(DbPath, new byte[0]);
            Alvorio.Data.DB db = new Alvorio.Data.DB(DbPath, "", Alvorio.Data.ProviderType.SQLite);
            try
            {
                db.ExecuteNonQuery("create table TBYiLanBiao (MC text, Value text, DW text)");
                XmlDocument head = new XmlDocument();
                head.Load(kbInfoPath);
                foreach (XmlNode entry in head.SelectNodes("/XiangMuInfo/TBInfo"))
                {
                    db.ExecuteNonQuery("insert into TBYiLanBiao (MC, Value, DW) values (@MC, @Value, @DW)",
                        new Alvorio.Data.P<string>(entry.Attributes["Key"].Value),
                        new Alvorio.Data.P<string>(entry.Attributes["Value"].Value),
                        new Alvorio.Data.P<string>(entry.Attributes["KeyExt"].Value));
                }
            }
            finally
            {
                db.CloseConn();
            }
        }
    }
}
