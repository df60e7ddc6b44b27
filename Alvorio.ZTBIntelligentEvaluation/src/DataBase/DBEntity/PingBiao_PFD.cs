/*
 * Maps one row of the PingBiao_PFD table onto a typed object and back. Each property setter passes
 * the new value, its column name and a DbType to Record before storing it. FillEntity copies a
 * data reader row straight into the fields and then marks the object as initialised. The CRUD
 * overrides and the static QueryOne and QueryList helpers hand the work to DBTableHelper, which
 * feeds each row back through FillEntity.
 */
using System.Collections.Generic;
using System.Data;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace;
using Alvorio.ZTBIntelligentEvaluation.Entity;
namespace Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity
{
	/// <summary>
	/// Entity for one scoring item, linked to its group through BiaoDuanGuid; the base class
	/// supplies the row key, the init flag and the recorded parameters.
	/// </summary>
	public class PingBiao_PFD : BaseDBEntity
	{
        public PingBiao_PFD()
        {
            // The table name is set here, so every instance, including the scratch ones built by
            // QueryOne and QueryList, targets the same table.
            m_sTableName = "PingBiao_PFD";
        }

        private string _pFDGuid;
        /// <summary>
        /// These initialisers are the values a new entity holds before any setter runs; most of
        /// them match the fallback strings FillEntity passes when reading the same column (for
        /// example 0 for PFDType, 1 for IsZJF and AutoCalc, 100 for D1Max).
        /// </summary>
        private int _pFDType = 0;
        private string _biaoDuanGuid;
        private string _xH;
        private string _pFDName;
        private int _isZJF = 1;
        private int _autoCalc = 1;
        /// <summary>
        /// D1Min and D1Max start as the range 0 to 100; nothing in this class checks that D1Min is
        /// at most D1Max.
        /// </summary>
        private decimal _d1Min = 0;
        private decimal _d1Max = 100;
        private string _bidFormula = "5";
        private string _bidFormulaParams;
        private string _formulaKouFen;
        private string _formulaKouFenParams;
        private string _zongHeUnitPriceFormula;
        private string _zongHeUnitPrice_Params;
        private int _isMustPass = 0;
        private string _pFDReMark;
        /// <summary>
        /// Stored as text such as "110%", not as a number, so any code that computes with it must
        /// parse the percent form itself.
        /// </summary>
        private string _economicPWS = "110%";
        private int _pWS = 0;
        private string _pingFenMethod = "1";
        private string _pFDMapUrl;
        /// <summary>
        /// Kept as a string although its comment describes numbers (0, positive, -1), so
        /// comparisons elsewhere must use text such as "-1" rather than an int.
        /// </summary>
        private string _pFDDangCi = "0";

        #region Model
        /// <summary>
        /// 评标项guid
        /// </summary>
        public string PFDGuid
        {
            get { return _pFDGuid; }
            // Record is called before the field is assigned, with a lower-case column name and the
            // DbType that matches the property's C# type; setting the field directly, as
            // FillEntity does, skips Record.
            set{ Record("pfdguid", DbType.String, value); _pFDGuid = value; }
        }
        /// <summary>
        /// 项类型，0表示常规评分，1表示统一评分，2表示统计评分，3表示优秀样品评分，4表示投标控制价评分，5表示增加评分
        /// </summary>
        public int PFDType
        {
            get { return _pFDType; }
            set{ Record("pfdtype", DbType.Int32, value); _pFDType = value; }
        }
        /// <summary>
        /// 评标组guid
        /// </summary>
        public string BiaoDuanGuid
        {
            get { return _biaoDuanGuid; }
            set{ Record("biaoduanguid", DbType.String, value); _biaoDuanGuid = value; }
        }
        /// <summary>
        /// 项序号
        /// </summary>
        public string XH
        {
            get { return _xH; }
            set{ Record("xh", DbType.String, value); _xH = value; }
        }
        /// <summary>
        /// 评标项名称
        /// </summary>
        public string PFDName
        {
            get { return _pFDName; }
            set{ Record("pfdname", DbType.String, value); _pFDName = value; }
        }
        /// <summary>
        /// 是否是专家评标评 0为不是专家评分 1为是专家评分
        /// </summary>
        public int IsZJF
        {
            get { return _isZJF; }
            set{ Record("iszjf", DbType.Int32, value); _isZJF = value; }
        }
        /// <summary>
        /// 是否自动计分，1表示是，0表示否
        /// </summary>
        public int AutoCalc
        {
            get { return _autoCalc; }
            set{ Record("autocalc", DbType.Int32, value); _autoCalc = value; }
        }
        /// <summary>
        /// 最小值
        /// </summary>
        public decimal D1Min
        {
            get { return _d1Min; }
            set{ Record("d1min", DbType.Decimal, value); _d1Min = value; }
        }
        /// <summary>
        /// 最大值
        /// </summary>
        public decimal D1Max
        {
            get { return _d1Max; }
            set{ Record("d1max", DbType.Decimal, value); _d1Max = value; }
        }
        /// <summary>
        /// 投标价评分公式字段
        /// </summary>
        public string BidFormula
        {
            get { return _bidFormula; }
            set{ Record("bidformula", DbType.String, value); _bidFormula = value; }
        }
        /// <summary>
        /// 投标价评分公式判定参数字段
        /// </summary>
        public string BidFormulaParams
        {
            get { return _bidFormulaParams; }
            set{ Record("bidformulaparams", DbType.String, value); _bidFormulaParams = value; }
        }
        /// <summary>
        /// 扣分公式
        /// </summary>
        public string FormulaKouFen
        {
            get { return _formulaKouFen; }
            set{ Record("formulakoufen", DbType.String, value); _formulaKouFen = value; }
        }
        /// <summary>
        /// 扣分公式参数
        /// </summary>
        public string FormulaKouFenParams
        {
            get { return _formulaKouFenParams; }
            set{ Record("formulakoufenparams", DbType.String, value); _formulaKouFenParams = value; }
        }
        /// <summary>
        /// 综合单价打分公式
        /// </summary>
        public string ZongHeUnitPriceFormula
        {
            get { return _zongHeUnitPriceFormula; }
            // The recorded column name here differs from the property name; it is the same
            // spelling that FillEntity reads and GetTableFields lists, so renaming the property
            // must not change this string.
            set{ Record("zonghepricefomula", DbType.String, value); _zongHeUnitPriceFormula = value; }
        }
        /// <summary>
        /// 综合单价打分公式判定参数
        /// </summary>
        public string ZongHeUnitPrice_Params
        {
            get { return _zongHeUnitPrice_Params; }
            set{ Record("zonghepricefomulaparams", DbType.String, value); _zongHeUnitPrice_Params = value; }
        }
        /// <summary>
        /// 是否必须通过
        /// </summary>
        public int IsMustPass
        {
            get { return _isMustPass; }
            set{ Record("ismustpass", DbType.Int32, value); _isMustPass = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>
        public string PFDReMark
        {
            get { return _pFDReMark; }
            set{ Record("pfdremark", DbType.String, value); _pFDReMark = value; }
        }
        /// <summary>
        /// 经评审的最高投标价计算方式
        /// </summary>
        public string EconomicPWS
        {
            get { return _economicPWS; }
            set{ Record("economicpws", DbType.String, value); _economicPWS = value; }
        }
        /// <summary>
        /// 默认权重
        /// </summary>
        public int PWS
        {
            get { return _pWS; }
            set{ Record("pws", DbType.Int32, value); _pWS = value; }
        }
        /// <summary>
        /// 评分方式，0表示独立评分，1表示评审组教研评分，2表示项目咨询委员会综合评分，3表示项目咨询委员会集体审议
        /// </summary>
        public string PingFenMethod
        {
            get { return _pingFenMethod; }
            set{ Record("pingfenmethod", DbType.String, value); _pingFenMethod = value; }
        }
        /// <summary>
        /// 评标项对照地址
        /// </summary>
        public string PFDMapUrl
        {
            get { return _pFDMapUrl; }
            // Unlike the other setters, this one and the PFDDangCi setter record the column name
            // in mixed case, exactly as it appears in GetTableFields.
            set{ Record("PFDMapUrl", DbType.String, value); _pFDMapUrl = value; }
        }
        /// <summary>
        /// 评标项档次标识，0表示按档次设置映射，大于0档次编号，-1表示废标设置
        /// </summary>
        public string PFDDangCi
        {
            get { return _pFDDangCi; }
            set{ Record("PFDDangCi", DbType.String, value); _pFDDangCi = value; }
        }
        #endregion Model

        #region 重写基类方法

        /// <summary>
        /// Assigns fields directly, so loading a row does not go through Record; string columns
        /// take ToString of the reader value, and numeric columns go through
        /// CommonFunctions.GetDataReaderValue with a default string, which is then parsed.
        /// </summary>
        public override IBaseDBEntity FillEntity(System.Data.IDataReader dataReader)
        {
            // RowGuid has no null check before ToString, unlike every other column below.
            _rowGuid = dataReader["RowGuid"].ToString();

            if (dataReader["PFDGuid"] != null)
            {
                _pFDGuid = dataReader["PFDGuid"].ToString();
            }
            if (dataReader["PFDType"] != null)
            {
                // int.Parse throws FormatException if the returned text is not a whole number; for
                // example "2" gives PFDType 2, but "2.0" fails.
                _pFDType = int.Parse(CommonFunctions.GetDataReaderValue(dataReader, "PFDType", "0"));
            }
            if (dataReader["BiaoDuanGuid"] != null)
            {
                _biaoDuanGuid = dataReader["BiaoDuanGuid"].ToString();
            }
            if (dataReader["XH"] != null)
            {
                _xH = dataReader["XH"].ToString();
            }
            if (dataReader["PFDName"] != null)
            {
                _pFDName = dataReader["PFDName"].ToString();
            }
            if (dataReader["IsZJF"] != null)
            {
                _isZJF = int.Parse(CommonFunctions.GetDataReaderValue(dataReader, "IsZJF", "1"));
            }
            if (dataReader["AutoCalc"] != null)
            {
                _autoCalc = int.Parse(CommonFunctions.GetDataReaderValue(dataReader, "AutoCalc", "1"));
            }
            if (dataReader["D1Min"] != null)
            {
                // decimal.Parse uses the current culture, so the text "0.5" reads as one half only
                // where the decimal separator is a dot.
                _d1Min = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "D1Min", "0"));
            }
            if (dataReader["D1Max"] != null)
            {
                _d1Max = decimal.Parse(CommonFunctions.GetDataReaderValue(dataReader, "D1Max", "100"));
            }
            if (dataReader["BidFormula"] != null)
            {
                _bidFormula = dataReader["BidFormula"].ToString();
            }
            if (dataReader["BidFormulaParams"] != null)
            {
                _bidFormulaParams = dataReader["BidFormulaParams"].ToString();
            }
            if (dataReader["FormulaKouFen"] != null)
            {
                _formulaKouFen = dataReader["FormulaKouFen"].ToString();
            }
            if (dataReader["FormulaKouFenParams"] != null)
            {
                _formulaKouFenParams = dataReader["FormulaKouFenParams"].ToString();
            }
            // The reader column name keeps this spelling, which must match both GetTableFields and
            // the Record call in the ZongHeUnitPriceFormula setter.
            if (dataReader["ZongHePriceFomula"] != null)
            {
                _zongHeUnitPriceFormula = dataReader["ZongHePriceFomula"].ToString();
            }
            if (dataReader["ZongHePriceFomulaParams"] != null)
            {
                _zongHeUnitPrice_Params = dataReader["ZongHePriceFomulaParams"].ToString();
            }
            if (dataReader["IsMustPass"] != null)
            {
                _isMustPass = int.Parse(CommonFunctions.GetDataReaderValue(dataReader, "IsMustPass", "0"));
            }
            if (dataReader["PFDReMark"] != null)
            {
                _pFDReMark = dataReader["PFDReMark"].ToString();
            }
            if (dataReader["EconomicPWS"] != null)
            {
                _economicPWS = dataReader["EconomicPWS"].ToString();
            }
            if (dataReader["PWS"] != null)
            {
                _pWS = int.Parse(CommonFunctions.GetDataReaderValue(dataReader, "PWS", "0"));
            }
            if (dataReader["PingFenMethod"] != null)
            {
                _pingFenMethod = dataReader["PingFenMethod"].ToString();
            }
            if (dataReader["PFDMapUrl"] != null)
            {
                _pFDMapUrl = dataReader["PFDMapUrl"].ToString();
            }
            if (dataReader["PFDDangCi"] != null)
            {
                _pFDDangCi = dataReader["PFDDangCi"].ToString();
            }

            // Set only after every field is copied, so an exception from a Parse call leaves the
            // entity partly filled and not marked as initialised.
            _IsInit = true;
            return this;
        }

        /// <summary>
        /// The column order here is the select list; every name must exist in the table, since
        /// FillEntity reads each one by name.
        /// </summary>
        protected override string GetTableFields()
        {
            return "RowGuid,PFDGuid,PFDType,BiaoDuanGuid,XH,PFDName,IsZJF,AutoCalc,D1Min,D1Max,BidFormula,BidFormulaParams,FormulaKouFen,FormulaKouFenParams,ZongHePriceFomula,ZongHePriceFomulaParams,IsMustPass,PFDReMark,EconomicPWS,PWS,PingFenMethod,PFDMapUrl,PFDDangCi";
        }

        /// <summary>
        /// Passes an empty SQL string and the parameter stored under "RowGuid" in
        /// dicDataCmdParameter, so it relies on that entry being present when Select is called.
        /// </summary>
        public override void Select(DBOperateBase dbOptBase)
        {
            var dbHelper = new DBTableHelper<PingBiao_PFD>(dbOptBase);
            // The row is loaded into this same instance through dataReader_Entity, and the
            // helper's return value is discarded.
            dbHelper.QueryTableEntity(dataReader => dataReader_Entity(dataReader), "", dicDataCmdParameter["RowGuid"]);
        }
        public override void Insert(DBOperateBase dbOptBase)
        {
            var dbHelper = new DBTableHelper<PingBiao_PFD>(dbOptBase);
            // The helper receives the whole entity, so whatever the setters have recorded so far
            // is what the insert works from.
            dbHelper.ExecuteDBCommand(this, DBCmdType.Insert);
        }
        public override void Update(DBOperateBase dbOptBase)
        {
            var dbHelper = new DBTableHelper<PingBiao_PFD>(dbOptBase);
            dbHelper.ExecuteDBCommand(this, DBCmdType.Update);
        }
        public override void Delete(DBOperateBase dbOptBase)
        {
            var dbHelper = new DBTableHelper<PingBiao_PFD>(dbOptBase);
            // Delete goes through the same ExecuteDBCommand path as Insert and Update, only the
            // DBCmdType differs.
            dbHelper.ExecuteDBCommand(this, DBCmdType.Delete);
        }

        #endregion 重写基类方法

        /// <summary>
        /// 获取单条数据
        /// </summary>
        public static new PingBiao_PFD QueryOne(DBOperateBase dbOptBase, string sSqlWhere = "", params DBCmdParameter[] p_lstCmdParameter)
        {
            // This instance serves twice: InitEntitySqlCmd builds the SQL from sSqlWhere, and the
            // lambda fills and returns this same object through FillEntity.
            PingBiao_PFD entity = new PingBiao_PFD();
            DBTableHelper<PingBiao_PFD> helper = new DBTableHelper<PingBiao_PFD>(dbOptBase);
            // The same parameter array is passed both to build the command text and to run it.
            return helper.QueryTableEntity(dataReader => (PingBiao_PFD)(entity.FillEntity(dataReader)), entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
        }
        /// <summary>
        /// 获取多条数据
        /// </summary>
        public static new List<PingBiao_PFD> QueryList(DBOperateBase dbOptBase, string sSqlWhere = "", params DBCmdParameter[] p_lstCmdParameter)
        {
            PingBiao_PFD entity = new PingBiao_PFD();
            DBTableHelper<PingBiao_PFD> helper = new DBTableHelper<PingBiao_PFD>(dbOptBase);
            // The first lambda builds a new PingBiao_PFD on each call; the second receives that
            // factory as sender and fills the object it returns, while entity is used only to
            // build the SQL.
            return helper.QueryTableLstEntity(() => new PingBiao_PFD(), (sender, dataReader) => (PingBiao_PFD)sender().FillEntity(dataReader), entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
        }

        /// <summary>
        /// Wraps FillEntity so Select can pass a typed lambda; since FillEntity returns this, the
        /// cast always succeeds.
        /// </summary>
        private PingBiao_PFD dataReader_Entity(IDataReader dataReader)
        {
            return (PingBiao_PFD)FillEntity(dataReader);
        }

    }
}
