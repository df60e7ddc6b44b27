using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.ZTBIntelligentEvaluation.Common;
using DSkin.Controls;
using DSkin.Forms;
using Mono.Data.Sqlite;

namespace Alvorio.QB.QingBiaoBizlogic
{
    /// <summary>The database kinds the new 清标 engine works on (missing from the first commit).</summary>
    public static class DataBaseInterFace
    {
        public enum DbProviderType
        {
            SQLite,
        }
    }

    /// <summary>
    /// The maker's new 清标 engine (missing from the first commit), with the members QingBiaoCommonHelper.QBPrepare
    /// calls. The engine parses the bills by a data-parsing configuration per bill framework version (the
    /// folders under the area's DataFrom folder, one per version, each holding one file per framework
    /// type, named after the framework's root element); QBPrepare runs it only when the tender file's
    /// version has a folder and both files' framework types are configured there. The parsing
    /// configurations are the maker's data, which no part holds: with one, StartQingBiao still has no
    /// parsing rules of its own and reports the run as not done, so QBPrepare returns false.
    /// </summary>
    public class NewQingDanPlug
    {
        private readonly DSkinProgressBar bar;
        private readonly DSkinLabel msgLabel;
        private readonly DSkinLabel percentLabel;
        private readonly DSkinForm showForm;
        private readonly string connectionString;
        private readonly string areaCode;
        private readonly string configPath;
        private readonly string zbFilePath;
        private readonly string tbFilePath;
        private readonly string kzjFilePath;
        private readonly string projectType;
        private SqliteConnection connection;

        public NewQingDanPlug(DSkinProgressBar bar, DSkinLabel msgLabel, DSkinLabel percentLabel, DSkinForm showForm, string connectionString,
            string areaCode, string configPath, string zbFilePath, string tbFilePath, string kzjFilePath, string projectType)
        {
            this.bar = bar;
            this.msgLabel = msgLabel;
            this.percentLabel = percentLabel;
            this.showForm = showForm;
            this.connectionString = connectionString;
            this.areaCode = areaCode;
            this.configPath = configPath;
            this.zbFilePath = zbFilePath;
            this.tbFilePath = tbFilePath;
            this.kzjFilePath = kzjFilePath;
            this.projectType = projectType;
        }

        /// <summary>
        /// The framework types of the file (0: tender, 1: bid) that the version's configuration does not
        /// hold: the file's root element names its framework. An empty list means the file can be parsed.
        /// </summary>
        public List<string> JudgeQBZJType(string filePath, int fileKind)
        {
            List<string> missing = new List<string>();
            string framework;
            using (XmlReader reader = XmlReader.Create(filePath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                reader.MoveToContent();
                framework = reader.Name;
            }
            if (!File.Exists(Path.Combine(configPath, framework + ".xml")))
            {
                missing.Add(framework);
            }
            return missing;
        }

        /// <summary>Opens the work database and registers the engine's SQL functions (round) on it.</summary>
        public void InitFunsDB(DataBaseInterFace.DbProviderType providerType)
        {
            SqliteFunction.RegisterFunction(typeof(OldQingDanPlug.Round));
            connection = new SqliteConnection(connectionString);
            connection.Open();
        }

        /// <summary>Runs the new engine on the files; false when the run could not be done.</summary>
        public bool StartQingBiao()
        {
            new FormControlShow().SetProgressBar(bar, msgLabel, percentLabel, 0, "清标准备……");
            Log.Write2LogFiles("新清标引擎：" + configPath + " 下没有可用的数据解析规则，" + areaCode + " 地区的清单未解析。");
            if (connection != null)
            {
                connection.Close();
            }
            return false;
        }
    }
}
