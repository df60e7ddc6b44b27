using System.Collections.Generic;
using System.Data;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Entity;

namespace Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity
{
    /// <summary>
    /// The maker's row of the PingBiao_Parameter table (missing from the first commit): a section's
    /// evaluation settings as ZTBFileImport reads them from the tender's bidding-methods detail. Written like
    /// the other table entities: each setter records its column for the commands.
    /// </summary>
    public class PingBiao_Parameter : BaseDBEntity
    {
        public PingBiao_Parameter()
        {
            m_sTableName = "PingBiao_Parameter";
        }

        private string _biaoDuanGuid;
        public string BiaoDuanGuid
        {
            get { return _biaoDuanGuid; }
            set { Record("BiaoDuanGuid", DbType.String, value); _biaoDuanGuid = value; }
        }

        private int _chuBuPWS;
        public int ChuBuPWS
        {
            get { return _chuBuPWS; }
            set { Record("ChuBuPWS", DbType.Int32, value); _chuBuPWS = value; }
        }

        private decimal _eco_Heavyweights;
        public decimal Eco_Heavyweights
        {
            get { return _eco_Heavyweights; }
            set { Record("Eco_Heavyweights", DbType.Decimal, value); _eco_Heavyweights = value; }
        }

        private decimal _eco_LastPassPoint;
        public decimal Eco_LastPassPoint
        {
            get { return _eco_LastPassPoint; }
            set { Record("Eco_LastPassPoint", DbType.Decimal, value); _eco_LastPassPoint = value; }
        }

        private decimal _eco_PassPoint;
        public decimal Eco_PassPoint
        {
            get { return _eco_PassPoint; }
            set { Record("Eco_PassPoint", DbType.Decimal, value); _eco_PassPoint = value; }
        }

        private string _econ_PingFenMethod;
        public string Econ_PingFenMethod
        {
            get { return _econ_PingFenMethod; }
            set { Record("Econ_PingFenMethod", DbType.String, value); _econ_PingFenMethod = value; }
        }

        private string _economicDFType;
        public string EconomicDFType
        {
            get { return _economicDFType; }
            set { Record("EconomicDFType", DbType.String, value); _economicDFType = value; }
        }

        private string _economicPWS;
        public string EconomicPWS
        {
            get { return _economicPWS; }
            set { Record("EconomicPWS", DbType.String, value); _economicPWS = value; }
        }

        private string _isDaFenPanDingPass;
        public string IsDaFenPanDingPass
        {
            get { return _isDaFenPanDingPass; }
            set { Record("IsDaFenPanDingPass", DbType.String, value); _isDaFenPanDingPass = value; }
        }

        private string _pBJCalcType;
        public string PBJCalcType
        {
            get { return _pBJCalcType; }
            set { Record("PBJCalcType", DbType.String, value); _pBJCalcType = value; }
        }

        private string _pingBiaoBF;
        public string PingBiaoBF
        {
            get { return _pingBiaoBF; }
            set { Record("PingBiaoBF", DbType.String, value); _pingBiaoBF = value; }
        }

        private string _qTDFType;
        public string QTDFType
        {
            get { return _qTDFType; }
            set { Record("QTDFType", DbType.String, value); _qTDFType = value; }
        }

        private string _qTPWS;
        public string QTPWS
        {
            get { return _qTPWS; }
            set { Record("QTPWS", DbType.String, value); _qTPWS = value; }
        }

        private decimal _qT_LastPassPoint;
        public decimal QT_LastPassPoint
        {
            get { return _qT_LastPassPoint; }
            set { Record("QT_LastPassPoint", DbType.Decimal, value); _qT_LastPassPoint = value; }
        }

        private decimal _qT_PassPoint;
        public decimal QT_PassPoint
        {
            get { return _qT_PassPoint; }
            set { Record("QT_PassPoint", DbType.Decimal, value); _qT_PassPoint = value; }
        }

        private string _qT_PingFenMethod;
        public string QT_PingFenMethod
        {
            get { return _qT_PingFenMethod; }
            set { Record("QT_PingFenMethod", DbType.String, value); _qT_PingFenMethod = value; }
        }

        private decimal _qiTa_Heavyweights;
        public decimal QiTa_Heavyweights
        {
            get { return _qiTa_Heavyweights; }
            set { Record("QiTa_Heavyweights", DbType.Decimal, value); _qiTa_Heavyweights = value; }
        }

        private string _tBRCalcJZZType;
        public string TBRCalcJZZType
        {
            get { return _tBRCalcJZZType; }
            set { Record("TBRCalcJZZType", DbType.String, value); _tBRCalcJZZType = value; }
        }

        private string _techDFType;
        public string TechDFType
        {
            get { return _techDFType; }
            set { Record("TechDFType", DbType.String, value); _techDFType = value; }
        }

        private string _techPWS;
        public string TechPWS
        {
            get { return _techPWS; }
            set { Record("TechPWS", DbType.String, value); _techPWS = value; }
        }

        private decimal _tech_Heavyweights;
        public decimal Tech_Heavyweights
        {
            get { return _tech_Heavyweights; }
            set { Record("Tech_Heavyweights", DbType.Decimal, value); _tech_Heavyweights = value; }
        }

        private string _tech_IsAnBiao;
        public string Tech_IsAnBiao
        {
            get { return _tech_IsAnBiao; }
            set { Record("Tech_IsAnBiao", DbType.String, value); _tech_IsAnBiao = value; }
        }

        private decimal _tech_LastPassPoint;
        public decimal Tech_LastPassPoint
        {
            get { return _tech_LastPassPoint; }
            set { Record("Tech_LastPassPoint", DbType.Decimal, value); _tech_LastPassPoint = value; }
        }

        private decimal _tech_PassPoint;
        public decimal Tech_PassPoint
        {
            get { return _tech_PassPoint; }
            set { Record("Tech_PassPoint", DbType.Decimal, value); _tech_PassPoint = value; }
        }

        private string _tech_PingFenMethod;
        public string Tech_PingFenMethod
        {
            get { return _tech_PingFenMethod; }
            set { Record("Tech_PingFenMethod", DbType.String, value); _tech_PingFenMethod = value; }
        }

        private string _yuShenIsNeed;
        public string YuShenIsNeed
        {
            get { return _yuShenIsNeed; }
            set { Record("YuShenIsNeed", DbType.String, value); _yuShenIsNeed = value; }
        }

        private decimal _zgj;
        public decimal Zgj
        {
            get { return _zgj; }
            set { Record("Zgj", DbType.Decimal, value); _zgj = value; }
        }

        private string _zhDFType;
        public string ZhDFType
        {
            get { return _zhDFType; }
            set { Record("ZhDFType", DbType.String, value); _zhDFType = value; }
        }

        private string _zhPWS;
        public string ZhPWS
        {
            get { return _zhPWS; }
            set { Record("ZhPWS", DbType.String, value); _zhPWS = value; }
        }

        private decimal _zh_LastPassPoint;
        public decimal Zh_LastPassPoint
        {
            get { return _zh_LastPassPoint; }
            set { Record("Zh_LastPassPoint", DbType.Decimal, value); _zh_LastPassPoint = value; }
        }

        private decimal _zh_PassPoint;
        public decimal Zh_PassPoint
        {
            get { return _zh_PassPoint; }
            set { Record("Zh_PassPoint", DbType.Decimal, value); _zh_PassPoint = value; }
        }

        private decimal _zhongHe_Heavyweights;
        public decimal ZhongHe_Heavyweights
        {
            get { return _zhongHe_Heavyweights; }
            set { Record("ZhongHe_Heavyweights", DbType.Decimal, value); _zhongHe_Heavyweights = value; }
        }

        private decimal _zlje;
        public decimal Zlje
        {
            get { return _zlje; }
            set { Record("Zlje", DbType.Decimal, value); _zlje = value; }
        }

        private string _zongHePFMethod;
        public string ZongHePFMethod
        {
            get { return _zongHePFMethod; }
            set { Record("ZongHePFMethod", DbType.String, value); _zongHePFMethod = value; }
        }

        public override IBaseDBEntity FillEntity(IDataReader dataReader)
        {
            _rowGuid = dataReader["RowGuid"].ToString();
            _biaoDuanGuid = dataReader["BiaoDuanGuid"].ToString();
            _chuBuPWS = int.Parse(CommonFunctions.GetDataReaderValue(dataReader, "ChuBuPWS", "0"));
            _eco_Heavyweights = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "Eco_Heavyweights", "0"));
            _eco_LastPassPoint = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "Eco_LastPassPoint", "0"));
            _eco_PassPoint = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "Eco_PassPoint", "0"));
            _econ_PingFenMethod = dataReader["Econ_PingFenMethod"].ToString();
            _economicDFType = dataReader["EconomicDFType"].ToString();
            _economicPWS = dataReader["EconomicPWS"].ToString();
            _isDaFenPanDingPass = dataReader["IsDaFenPanDingPass"].ToString();
            _pBJCalcType = dataReader["PBJCalcType"].ToString();
            _pingBiaoBF = dataReader["PingBiaoBF"].ToString();
            _qTDFType = dataReader["QTDFType"].ToString();
            _qTPWS = dataReader["QTPWS"].ToString();
            _qT_LastPassPoint = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "QT_LastPassPoint", "0"));
            _qT_PassPoint = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "QT_PassPoint", "0"));
            _qT_PingFenMethod = dataReader["QT_PingFenMethod"].ToString();
            _qiTa_Heavyweights = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "QiTa_Heavyweights", "0"));
            _tBRCalcJZZType = dataReader["TBRCalcJZZType"].ToString();
            _techDFType = dataReader["TechDFType"].ToString();
            _techPWS = dataReader["TechPWS"].ToString();
            _tech_Heavyweights = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "Tech_Heavyweights", "0"));
            _tech_IsAnBiao = dataReader["Tech_IsAnBiao"].ToString();
            _tech_LastPassPoint = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "Tech_LastPassPoint", "0"));
            _tech_PassPoint = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "Tech_PassPoint", "0"));
            _tech_PingFenMethod = dataReader["Tech_PingFenMethod"].ToString();
            _yuShenIsNeed = dataReader["YuShenIsNeed"].ToString();
            _zgj = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "Zgj", "0"));
            _zhDFType = dataReader["ZhDFType"].ToString();
            _zhPWS = dataReader["ZhPWS"].ToString();
            _zh_LastPassPoint = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "Zh_LastPassPoint", "0"));
            _zh_PassPoint = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "Zh_PassPoint", "0"));
            _zhongHe_Heavyweights = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "ZhongHe_Heavyweights", "0"));
            _zlje = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "Zlje", "0"));
            _zongHePFMethod = dataReader["ZongHePFMethod"].ToString();
            _IsInit = true;
            return this;
        }

        protected override string GetTableFields()
        {
            return "RowGuid,BiaoDuanGuid,ChuBuPWS,Eco_Heavyweights,Eco_LastPassPoint,Eco_PassPoint,Econ_PingFenMethod,EconomicDFType,EconomicPWS,IsDaFenPanDingPass,PBJCalcType,PingBiaoBF,QTDFType,QTPWS,QT_LastPassPoint,QT_PassPoint,QT_PingFenMethod,QiTa_Heavyweights,TBRCalcJZZType,TechDFType,TechPWS,Tech_Heavyweights,Tech_IsAnBiao,Tech_LastPassPoint,Tech_PassPoint,Tech_PingFenMethod,YuShenIsNeed,Zgj,ZhDFType,ZhPWS,Zh_LastPassPoint,Zh_PassPoint,ZhongHe_Heavyweights,Zlje,ZongHePFMethod";
        }

        public override void Select(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_Parameter>(dbOptBase).QueryTableEntity(dataReader => (PingBiao_Parameter)FillEntity(dataReader), GetSelectSqlCommand());
        }

        public override void Insert(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_Parameter>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Insert);
        }

        public override void Update(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_Parameter>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Update);
        }

        public override void Delete(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_Parameter>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Delete);
        }
    }
}
