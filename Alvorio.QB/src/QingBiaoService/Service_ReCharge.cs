/*
 * Redeems a point card by sending the "pointcardtype" and "pointcardno" arguments to
 * "QingBiao-ReChargePointCard". It then stores the reply's card count, recharge date and result
 * text for callers to read. Do returns false with _exceptionInfo set when the reply is empty, a
 * key is missing or a value fails to convert.
 */
using System;
using System.Collections.Generic;

namespace Alvorio.QB.QingBiaoService
{
    public class Service_ReCharge : Service_Base
    {
        /// <summary>
        /// These fields keep their defaults (0 and null) until a successful Do fills the first
        /// three.
        /// </summary>
        private int _pointCardCnt;
        private string _rechargeResult;
        private string _rechargeDate;
        private string _pointCardNo;



        public Service_ReCharge()
            : base(null)
        {
            
        }

        public Service_ReCharge(Dictionary<string, object> arguments)
            : base(arguments)
        { 

        }

        public int PointCardCnt
        {
            get { return _pointCardCnt; }
        }

        public string RechargeResult
        {
            // Callers may set this property, but a successful Do overwrites it with the server's
            // result text.
            get { return _rechargeResult; }
            set { _rechargeResult = value; }
        }

        public string RechargeDate
        {
            get { return _rechargeDate; }
            set { _rechargeDate = value; }
        }

        public string PointCardNo
        {
            get
            {
                return _pointCardNo;
            }
            set
            {
                _pointCardNo = value;
            }
        }


        protected override bool Do()
        {
            try
            {
                // Both argument keys must be present, or the lookup throws and Do returns false
                // before sending.
                Dictionary<string, string> dic = new Dictionary<string, string>() 
                {
                    {"pointcardtype", Convert.ToString(_arguments["pointcardtype"])},
                    {"pointcardno", Convert.ToString(_arguments["pointcardno"])}
                };
                Dictionary<string, object> ResultDic = GetUserArea("ZTBClientHandlerIn.ashx", "QingBiao-ReChargePointCard", dic);

                if (ResultDic.Count > 0)
                {
                    // The count is converted first. Non-numeric text throws before the date and
                    // result are touched, so all three keep their old values; Convert.ToString
                    // maps a null date or result to an empty string.
                    this._pointCardCnt = Convert.ToInt32(ResultDic["PointCardCnt"]);
                    this._rechargeDate = Convert.ToString(ResultDic["RechargeDate"]);
                    this._rechargeResult = Convert.ToString(ResultDic["RechargeResult"]);
                    return true;
                }
                else
                {
                    _exceptionInfo = "充值服务出错";
                    return false;
                }
            }
            catch (Exception ex)
            {
                _exceptionInfo = ex.ToString();
                return false;
            }
        }
    }
}
