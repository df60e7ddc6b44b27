/*
 * Scores bid prices in a tender evaluation by running text formulas through a ScriptCalc engine.
 * GetJJZ evaluates a benchmark-value formula over the bidder list, and GetEconMark evaluates a
 * deduction formula for one bidder and turns it into that bidder's price score. awk_Variable
 * handles the engine's Variable event: it answers plain names itself and passes call-shaped names
 * to EvaluateUserDefinedFunction. That method dispatches the built-in names and hands anything
 * else to CallExtFunction, then ExecDQAnHuiFunction. The bidder list, control price, current
 * price, benchmark and deviation live in fields shared by all of these, so GetJJZ has to store the
 * list and control price before GetEconMark runs functions that read them. Most steps append an
 * item to an XML trace through AddSepFun, and GetCalcInfo fills values into that trace, returns it
 * as a string and resets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using Alvorio.ZTBIntelligentEvaluation.Common.ScriptCalc;

namespace Alvorio.ZTBIntelligentEvaluation.Evaluation.BaoJiaCalc
{
    /// <summary>
    /// One instance keeps per-bidder state in fields and a trace that grows across calls until
    /// GetCalcInfo clears it, so the order of GetJJZ, GetEconMark and GetCalcInfo calls matters.
    /// GetJJZ, GetEconMark, ExecExpression and CallExtFunction are virtual, so subclasses can
    /// replace them.
    /// </summary>
    public class BiaoJiaCalc
    {
        /// <summary>
        /// Identifier of the bidder being scored, overwritten by every GetEconMark call.
        /// </summary>
        protected string m_sDanWeiGuid;
        /// <summary>
        /// Bidder rows handed to GetJJZ. Every list function reads the price column bjffqj, and f1
        /// to f3 also read ggppbsxh for the trace. Several functions set its RowFilter temporarily,
        /// and c1 leaves its Sort set to ascending price.
        /// </summary>
        protected DataView m_dvDanWeiList;
        /// <summary>
        /// Control price handed to GetJJZ. The zhaobiaokzj name and the f14fenzhong band read it.
        /// </summary>
        protected decimal m_dZhaoBiaoKzj;
        /// <summary>
        /// One engine serves every evaluation. EvaluateUserDefinedFunction reassigns its L to
        /// evaluate arguments from inside the Variable callback, so the outer expression and nested
        /// arguments share this object.
        /// </summary>
        protected ScriptCalc awk;
        /// <summary>
        /// Deviation of the current price from the benchmark in percent, rounded to two places; for
        /// example a benchmark of 100 and a price of 103.456 give 0.03456 * 100 = 3.456, stored as
        /// 3.46. Most deduction functions read this rounded value.
        /// </summary>
        protected decimal m_ChaElv;
        /// <summary>
        /// The same percentage before rounding. s3 tests its sign, so a deviation of -0.004 counts
        /// as below the benchmark even though the rounded field reads 0.00.
        /// </summary>
        protected decimal m_NumChaElv;
        /// <summary>
        /// Price of the bidder being scored, set by GetEconMark and used by c1, b1, F21, FJW and
        /// the trace texts.
        /// </summary>
        protected decimal m_dTouBiaoPrice;
        /// <summary>
        /// Full mark passed to GetEconMark. FJW reads it.
        /// </summary>
        protected decimal m_dTotalMark;
        /// <summary>
        /// Benchmark passed to GetEconMark. It is the base of the deviation and is read by b1, F21
        /// and FJW.
        /// </summary>
        protected decimal m_dJiZhunZhi;

        /// <summary>
        /// Kept from the constructor argument. It is protected, so subclasses can read it.
        /// </summary>
        protected string m_sDQInfo;

        protected decimal? m_RealMark;

        /// <summary>
        /// Trace document. AddSepFun creates it on first use, and GetCalcInfo sets it back to null
        /// after serializing it.
        /// </summary>
        protected XmlDocument xdoc;

        /// <summary>
        /// Sequence number written into each new trace item. It is reset when the root element is
        /// created and again in GetCalcInfo.
        /// </summary>
        private int index;

        /// <summary>
        /// The constructor needs no bidder data. Fields holding the list, prices and benchmark stay
        /// at their defaults until GetJJZ and GetEconMark set them.
        /// </summary>
        public BiaoJiaCalc(string DQInfo)
        {

            //Initial default value
            m_sDanWeiGuid = "";

            // A private engine per instance means two instances can evaluate independently, but
            // calls on one instance share it.
            awk = new ScriptCalc();

            m_sDQInfo = DQInfo;

            // Without this subscription, names such as zhaobiaokzj and function calls such as
            // a1(...) in a formula would never reach this class.
            awk.Variable += new ScriptCalc.VariableEventHandler(awk_Variable);
        }

        /// <summary>
        /// Stores the list and control price for later callbacks, evaluates the formula, records it
        /// in the trace and returns the unrounded result. Callers use that result as the JiZhunZhi
        /// argument of GetEconMark.
        /// </summary>
        public virtual decimal GetJJZ(DataView p_sTBDanWeiLst, decimal p_dZbKzj, string Formula)
        {
            m_dvDanWeiList = p_sTBDanWeiLst;

            m_dZhaoBiaoKzj = p_dZbKzj;

            string sFormula = Formula;

            // Each occurrence of this character becomes the multiplication operator before
            // evaluation; GetEconMark and ExecExpression make the same substitution.
            sFormula = sFormula.Replace("垉", "*");

            // The expression text is assigned to L and its result is read from Val on the next
            // line. awk_Variable runs during that evaluation and writes its own trace items first.
            awk.L = sFormula;

            decimal decMark = awk.Val;

            // The item's subformula is the formula text itself, with group "1=". AddSepFun skips a
            // subformula it already holds, so a second GetJJZ call with the same formula before
            // GetCalcInfo adds nothing to the trace.
            AddSepFun(sFormula, "1=", decMark, "");

            return decMark;
        }

        /// <summary>
        /// Computes one bidder's price score. It stores the bidder's context in fields, evaluates
        /// the deduction formula, and returns TotalMark minus the deduction, or the b1 score when
        /// b1 ran, clamped at 0 and rounded to two places.
        /// </summary>
        public virtual decimal GetEconMark(
            decimal TotalMark, decimal JiZhunZhi, decimal Last_TotalPrice, string DanWeiGuid, string FormulaKoufen)
        {
            m_dTotalMark = TotalMark;

            m_dTouBiaoPrice = Last_TotalPrice;

            m_dJiZhunZhi = JiZhunZhi;

            m_sDanWeiGuid = DanWeiGuid;
            // The deviation has to be stored before the formula runs, because a1, a2, s1 to s4 and
            // others read m_ChaElv and m_NumChaElv from inside the callback. For example, a
            // benchmark of 200 and a price of 190 give -0.05 * 100 = -5.
            m_NumChaElv = ExecChaElv(JiZhunZhi, Last_TotalPrice) * 100;
            // Rounding away from zero turns 2.345 into 2.35 and -2.345 into -2.35.
            m_ChaElv = Math.Round(m_NumChaElv, 2, MidpointRounding.AwayFromZero);

            string sFormula = FormulaKoufen;

            sFormula = sFormula.Replace("垉", "*");

            m_RealMark = null;
            awk.L = sFormula;
            decimal KouFen = awk.Val;

            // With the same deduction formula for every bidder, only the first bidder's item
            // survives until GetCalcInfo resets the trace, because AddSepFun skips duplicate
            // subformula text.
            AddSepFun(sFormula, "2=", KouFen, "");

            decimal pfValue;
            // Formula b1 stores its own final score in m_RealMark, which then replaces TotalMark
            // minus KouFen. The field is cleared before the formula runs, so a value set for one
            // bidder does not carry into the next call on the same instance.
            if (!m_RealMark.HasValue)
            {
                // For example, TotalMark 30 and KouFen 1.5 give 28.5. The nested Convert calls
                // leave decimal values unchanged.
                pfValue = Convert.ToDecimal(Convert.ToDecimal(TotalMark) - Convert.ToDecimal(KouFen));
            }
            else
            {
                pfValue = m_RealMark.Value;
            }
            // A deduction larger than the full mark gives 0, never a negative score.
            if (pfValue < 0) pfValue = 0;
            // The clamp runs before rounding, and both apply to the b1 result as well.
            pfValue = Math.Round(pfValue, 2, MidpointRounding.AwayFromZero);

            // The subformula is the literal "3=", so only the first score of a trace is recorded.
            // The group text joins the total and the deduction, for example "30,4=1.5".
            AddSepFun("3=", TotalMark.ToString() + ",4=" + KouFen.ToString(), pfValue, "5=");

            return pfValue;
        }

        /// <summary>
        /// Builds a call-shaped subformula from a name and its arguments before recording. For
        /// example, "a1" with [0.5, 1] gives "a1=(0.5,1)", and an empty list gives "a1=()".
        /// </summary>
        protected void AddSepFun(string fun, ArrayList parlst, string subcontent, object value, string Desc)
        {
            // The "=(" separator means these names differ from the plain variable names recorded
            // by awk_Variable, such as "f1".
            string xmlfunname = fun + "=(";

            for (int i = 0; i < parlst.Count; i++)
            {
                xmlfunname = xmlfunname + parlst[i]?.ToString() + ",";
            }

            // TrimEnd removes every trailing comma, so null or empty last arguments leave no trace
            // in the text.
            xmlfunname = xmlfunname.TrimEnd(',');

            xmlfunname += ")";

            AddSepFun(xmlfunname, subcontent, value, Desc);
        }

        /// <summary>
        /// Appends one FlowCalcItem under the FlowCalcInfo root with the attributes subformula,
        /// group, value, desc and index. An item whose subformula is already present is skipped, so
        /// the first value recorded under a name wins until GetCalcInfo resets the document.
        /// </summary>
        protected void AddSepFun(string fun, string subcontent, object value, string Desc)
        {
            // The document is created lazily, so a trace starts with the first recorded step after
            // construction or after GetCalcInfo.
            if (xdoc == null)
            {
                xdoc = new XmlDocument();
            }

            // The root element is created with the document, and numbering restarts at 0 so the
            // first item gets index 1.
            if (xdoc.ChildNodes.Count == 0)
            {
                xdoc.AppendChild(xdoc.CreateElement("FlowCalcInfo"));
                index = 0;
            }

            //节点查询
            foreach (XmlNode xn in xdoc.ChildNodes[0])
            {
                // Every item appended here carries all five attributes, so the lookup cannot meet
                // a missing attribute on items this class created. The comparison is ordinal and
                // case-sensitive.
                if (xn.Attributes["subformula"].Value.Equals(fun))
                {
                    return;
                }
            }

            // The number increases only for items actually added, so indexes run 1, 2, 3 in
            // insertion order with no gaps from skipped duplicates.
            index++;

            XmlNode root = xdoc.ChildNodes[0];
            XmlElement xee = xdoc.CreateElement("FlowCalcItem");

            XmlAttribute xe = xdoc.CreateAttribute("subformula");
            xe.Value = fun;
            xee.Attributes.Append(xe);


            xe = xdoc.CreateAttribute("group");
            xe.Value = subcontent;

            xee.Attributes.Append(xe);


            xe = xdoc.CreateAttribute("value");
            // value must not be null, since ToString is called on it. Callers pass "" for items
            // that have no numeric value.
            xe.Value = value.ToString();
            xee.Attributes.Append(xe);

            xe = xdoc.CreateAttribute("desc");
            xe.Value = Desc;
            xee.Attributes.Append(xe);

            xe = xdoc.CreateAttribute("index");
            xe.Value = index.ToString();
            xee.Attributes.Append(xe);


            root.AppendChild(xee);


        }

        /// <summary>
        /// Linear search that returns the first node whose attribute keyName equals Value exactly,
        /// or null. Every node must carry keyName, or the indexer returns null and the property
        /// access throws.
        /// </summary>
        protected XmlNode FindNodes(XmlNodeList nodes, string keyName, string Value)
        {
            foreach (XmlNode xn in nodes)
            {
                // Document order decides which node wins when several share the value.
                if (xn.Attributes[keyName].Value.Equals(Value))
                {
                    return xn;
                }
            }

            return null;
        }

        /// <summary>
        /// Post-processes the trace in two passes, serializes it and clears it. Call it only after
        /// at least one step has been recorded since the last call; otherwise xdoc is null here.
        /// </summary>
        public string GetCalcInfo()
        {
            #region 替换值
            // The queue is filled but never read afterwards.
            Queue<XmlNode> nodes = new Queue<XmlNode>();

            foreach (XmlNode xn in xdoc.ChildNodes[0].ChildNodes)
            {
                nodes.Enqueue(xn);

                // An item whose subformula is literally ExpVar is renamed to the value of the
                // first item whose desc equals its group. This runs before the formula pass so
                // that the renamed text can be substituted there.
                if (xn.Attributes["subformula"].Value == "ExpVar")
                {
                    XmlNode VarNode = FindNodes(xdoc.ChildNodes[0].ChildNodes, "desc", xn.Attributes["group"].Value);

                    if (VarNode != null)
                    {
                        xn.Attributes["subformula"].Value = VarNode.Attributes["value"].Value;
                    }
                }
            }
            #endregion

            #region 公式替换
            // For each item whose subformula is literally Formula, its desc becomes its group text
            // with every other item's subformula replaced by that item's value. For example, a
            // group of "zhaobiaokzj*0.9" and a zhaobiaokzj item valued 1000000 give "1000000*0.9".
            foreach (XmlNode xn in xdoc.ChildNodes[0].ChildNodes)
            {
                if (xn.Attributes["subformula"].Value == "Formula")
                {
                    string tempStr = xn.Attributes["group"].Value;
                    foreach (XmlNode xx in xdoc.ChildNodes[0].ChildNodes)
                    {
                        if (xx != xn)
                        {
                            // This is plain substring replacement applied in document order, so
                            // one item's name is replaced wherever it occurs inside text,
                            // including inside longer names that contain it.
                            tempStr = tempStr.Replace(xx.Attributes["subformula"].Value, xx.Attributes["value"].Value);
                        }
                    }

                    // The result goes into desc and the group attribute stays unchanged, so the
                    // original formula text is still in the output.
                    xn.Attributes["desc"].Value = tempStr;
                }
            }
            #endregion

            // The string is captured before the reset so the caller gets the full trace. The next
            // AddSepFun call then starts a new document with index 1.
            string strCacl = xdoc.OuterXml;
            xdoc = null;
            index = 0;

            return strCacl;
        }

        /// <summary>
        /// Evaluates an expression with the same character substitution as the public methods but
        /// records nothing itself; only callbacks raised during evaluation write trace items.
        /// </summary>
        protected virtual decimal ExecExpression(string Expression)
        {
            string sExpression = Expression;

            sExpression = sExpression.Replace("垉", "*");

            awk.L = sExpression;
            return awk.Val;
        }

        /// <summary>
        /// Returns the signed fractional deviation of Price from JiZhunZhi. For example, 200 and
        /// 210 give 0.05, and 200 and 190 give -0.05.
        /// </summary>
        public static decimal ExecChaElv(decimal JiZhunZhi, decimal Price)
        {
            decimal ChaE;

            ChaE = 0;

            // A zero benchmark yields 0 instead of a division by zero.
            if (JiZhunZhi != 0)
            {
                ChaE = (Price - JiZhunZhi) / JiZhunZhi;
            }

            return ChaE;
        }

        /// <summary>
        /// Returns the rounded percentage from the most recent GetEconMark call, or 0 before the
        /// first one.
        /// </summary>
        public decimal GetChaElv()
        {
            return m_ChaElv;
        }

        /// <summary>
        /// Returns the absolute gap between price and benchmark, for example 200 and 190 give 10.
        /// It also returns 0 whenever the benchmark is 0, whatever the price.
        /// </summary>
        public static decimal ExecChaE(decimal JiZhunZhi, decimal Price)
        {
            decimal ChaE;

            ChaE = 0;

            // Unlike ExecChaElv, nothing is divided, so the result is in price units and not a
            // ratio.
            if (JiZhunZhi != 0)
            {
                ChaE = Math.Abs(Price - JiZhunZhi);
            }

            return ChaE;
        }

        /// <summary>
        /// Returns the first byte of the ASCII encoding of a single character; "a" gives 97.
        /// ASCIIEncoding turns non-ASCII characters into '?' (63). In this class it is called only
        /// with the letters a to f.
        /// </summary>
        protected int Asc(string character)
        {
            if (character.Length == 1)
            {
                System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
                return (int)asciiEncoding.GetBytes(character)[0];
            }
            else
            {
                // Any string whose length is not exactly one throws here.
                throw new Exception("Asc()擗銜逼umbolの亞０傍砦崤犙常¤媒");
            }
        }

        /// <summary>
        /// Handles the engine's Variable event. Names a to f, pi, zhaobiaokzj and f1 to f3 are
        /// answered here after trimming and lowercasing. Any other text is treated as a function
        /// call, and Accept is set to 1 only when the call is recognised.
        /// </summary>
        public void awk_Variable(ref string Variable, ref decimal Value, ref short Accept)
        {
            // Matching is case-insensitive and ignores surrounding spaces, so " C " is answered
            // the same as "c".
            if (Variable.Trim().ToLower() == "a" || Variable.Trim().ToLower() == "b" ||
                Variable.Trim().ToLower() == "c" || Variable.Trim().ToLower() == "d" ||
                Variable.Trim().ToLower() == "e" || Variable.Trim().ToLower() == "f"
                )
            {
                // The letters map to 10 to 15 as in hexadecimal; for example, "c" gives 10 + 99 -
                // 97 = 12.
                Value = 10 + Asc(Variable.Trim().ToLower()) - Asc("a");
                Accept = 1;
            }
            else if (Variable.Trim().ToLower() == "pi")
            {
                // A fixed four-decimal value, not Math.PI.
                Value = 3.1416m;
                Accept = 1;
            }
            else if (Variable.Trim().ToLower() == "zhaobiaokzj")
            {
                // The name reads the control price stored by GetJJZ, so it evaluates to 0 if
                // GetJJZ has not run on this instance.
                Value = m_dZhaoBiaoKzj;
                Accept = 1;

                AddSepFun(Variable, "誎惀画橍", Value, "#招标控制价#");
            }
            else if (Variable.Trim().ToLower() == "f1")
            {
                // f1 is the lowest price in the bidder list, meaning row 1 in ascending bjffqj
                // order. The name must appear without parentheses; "f1(...)" goes to the function
                // path and is dispatched as F1.
                DataView dv = m_dvDanWeiList;
                string valueField = "bjffqj";
                if (string.IsNullOrEmpty(valueField))
                {
                    Value = 0;
                }
                else
                {
                    // Fewer rows than requested, or a blank price, gives 0.
                    Value = GetAssignedRowValue(dv, valueField, 1, "asc");
                }

                Accept = 1;

                // The null-conditional chain makes xuhao null when the row is missing, so the
                // group text becomes "#序号=#" instead of throwing.
                string xuhao = GetAssignedRow(dv, valueField, 1, "asc")?["ggppbsxh"].ToString();

                // The recorded subformula is the untrimmed name as the engine passed it, so "F1"
                // and "f1" would produce separate trace items.
                AddSepFun(Variable, "#序号=" + xuhao + "#", Value,
                    "#投标单位第一名所取的值#");
            }
            else if (Variable.Trim().ToLower() == "f2")
            {
                DataView dv = m_dvDanWeiList;
                string valueField = "bjffqj";
                if (string.IsNullOrEmpty(valueField))
                {
                    Value = 0;
                }
                else
                {
                    // f2 is the second-lowest price, and 0 when there are fewer than two rows.
                    Value = GetAssignedRowValue(dv, valueField, 2, "asc");
                }

                string xuhao = GetAssignedRow(dv, valueField, 2, "asc")?["ggppbsxh"].ToString();

                Accept = 1;

                AddSepFun(Variable, "#序号=" + xuhao + "#", Value,
                    "#投标单位第二名所取的值#");
            }
            else if (Variable.Trim().ToLower() == "f3")
            {
                DataView dv = m_dvDanWeiList;
                string valueField = "bjffqj";
                if (string.IsNullOrEmpty(valueField))
                {
                    Value = 0;
                }
                else
                {
                    // f3 uses the third row in ascending order.
                    Value = GetAssignedRowValue(dv, valueField, 3, "asc");
                }

                // The row lookup is repeated only to put the bidder's ggppbsxh into the trace
                // text.
                string xuhao = GetAssignedRow(dv, valueField, 3, "asc")?["ggppbsxh"].ToString();

                AddSepFun(Variable, "#序号=" + xuhao + "#", Value,
                    "#投标单位第三名或前三名平均值所取的值#");

                Accept = 1;
            }
            else
            {
                // sExpr must contain '('. For a bare unknown name, IndexOf returns -1 and
                // Substring(0, -1) throws ArgumentOutOfRangeException.
                if (EvaluateUserDefinedFunction(ref Variable, ref Value))
                {
                    Accept = 1;
                }
                else
                {
                    // Accept is left as it was passed in when neither the built-in nor the
                    // extension functions recognise the name or its argument count.
                    return;
                }
            }
        }

        /// <summary>
        /// 处理用户自定义函数,如Func1(1,2,3)
        /// </summary>
        /// <param name="sExpr">形如Func1(1,2,3),Func1(a+0.9*b,a*((e+f)/2)),...</param>
        /// <param name="dblValue"></param>
        /// <returns></returns>
        public bool EvaluateUserDefinedFunction(ref string sExpr, ref decimal dValue)
        {
            // Splits a call such as "A1(2,1)" into the lowercased name "a1" and the argument text
            // "2,1". Each argument is converted to text or a number, and the call is then
            // dispatched by name; a wrong argument count returns false.
            int iStart = sExpr.IndexOf("(");
            string sFunName = sExpr.Substring(0, iStart).Trim().ToLower();

            // The argument text is lowercased as well, so quoted string arguments lose their case.
            string sParam = sExpr.Substring(iStart + 1).Trim().ToLower();
            // Only one closing parenthesis at the very end is removed. Parentheses inside
            // arguments are kept for the split below.
            if (sParam.EndsWith(")"))
                sParam = sParam.Substring(0, sParam.Length - 1);

            int iPos = 0;
            int iParenthese = 0;
            ArrayList oValueList = new ArrayList();

            iPos = 0;

            // Arguments are split at commas outside parentheses by tracking nesting depth. For
            // example, "a*((e+f)/2),3" splits into "a*((e+f)/2)" and "3".
            for (int i = 0; i < sParam.Length; i++)
            {
                string sChar = sParam.Substring(i, 1);
                if (sChar == "(")
                    iParenthese++;
                if (sChar == ")")
                    iParenthese--;
                if (sChar == "," && iParenthese == 0)
                {
                    oValueList.Add(sParam.Substring(iPos, i - iPos));
                    iPos = i + 1;
                }
            }
            // Empty argument text produces an empty list, so "a3()" has zero arguments and fails
            // the count checks.
            if (!string.IsNullOrEmpty(sParam))
            {
                oValueList.Add(sParam.Substring(iPos));
            }

            string nSexpress = sExpr;

            for (int j = 0; j < oValueList.Count; j++)
            {
                // An argument that is a single quoted string or a plain number is kept as text
                // with its single quotes trimmed. Only arguments that fail this match are
                // evaluated, so plain expressions such as a+0.9*b are computed before dispatch.
                Regex r = new Regex(@"\'[^\']+\'|\""[^\""]+\""|-?\d*\.?\d+");
                Match m = r.Match(oValueList[j].ToString());
                if (m.Success && (m.Value == oValueList[j].ToString()))
                {
                    // A number stays as its text, for example "-0.5". A single-quoted string loses
                    // its quotes; a double-quoted one keeps them, because only single quotes are
                    // trimmed.
                    oValueList[j] = oValueList[j].ToString().TrimStart('\'').TrimEnd('\'');
                }
                else
                {
                    // Evaluating the argument reassigns the shared engine's L from inside the
                    // outer evaluation's callback. Names inside the argument raise this same
                    // handler again.
                    string sTempExpre1 = oValueList[j].ToString();
                    awk.L = oValueList[j].ToString();
                    oValueList[j] = awk.Val;
                    // The call text is rebuilt with evaluated arguments, for example
                    // "f1fenzhong(5,1,1,a*2)" becomes "f1fenzhong(5,1,1,20)". The replacement
                    // searches the original call text for the lowercased argument text.
                    nSexpress = nSexpress.Replace(sTempExpre1, oValueList[j].ToString());
                }
            }

            // A copy item is recorded only when some argument was evaluated. Its subformula is the
            // original call text, its group is the rebuilt text, and its value is "".
            if (nSexpress != sExpr)
            {
                AddSepFun(sExpr, nSexpress, "", "函数拷贝");
            }


            // a1(low, high): a price above the benchmark deducts deviation% * high, and a price
            // below it deducts -deviation% * low. For example, a deviation of 3.46 with a1(0.5,1)
            // gives 3.46, and -2 gives 1.0.
            if (sFunName == "a1")
            {

                if (oValueList.Count != 2)
                    return false;

                dValue = 0;
                // This uses the deviation percentage rounded to two places, not the fraction.
                decimal dError = m_ChaElv;
                // A deviation of exactly 0 matches neither branch and leaves the deduction at 0.
                if (dError > 0)
                {
                    dValue = dError * Convert.ToDecimal(oValueList[1]);
                }
                else if (dError < 0)
                {
                    dValue = dError * Convert.ToDecimal(oValueList[0]) * (decimal)(-1);
                }

                // A zero deviation is recorded with the below-benchmark wording.
                if (dError > 0)
                {
                    AddSepFun(sFunName, oValueList, "投标单位报价=" + m_dTouBiaoPrice
                        + "，基准值=" + m_dJiZhunZhi + "，下浮差率=" + m_dJiZhunZhi.ToString()
                        + "，最高投标报价=" + oValueList[1]?.ToString(), dValue,
                        "#最高投标报价" + oValueList[1]?.ToString() +
                        "#");
                }
                else
                {
                    AddSepFun(sFunName, oValueList, "投标单位报价=" + m_dTouBiaoPrice
                        + "，基准值=" + m_dJiZhunZhi + "，下浮差率=" + m_dJiZhunZhi.ToString()
                        + "，最低投标报价=" + oValueList[0]?.ToString(), dValue,
                        "#最低投标报价" + oValueList[0]?.ToString() +
                        "#");
                }

                return true;
            }
            else if (sFunName == "a3")
            {

                // a3(n, x, y) returns x when the bidder count is strictly greater than n, and y
                // otherwise. For example, 5 bidders and a3(3,2,1) give 2.
                if (oValueList.Count != 3)
                    return false;


                System.Data.DataView dv = m_dvDanWeiList;
                // int.Parse requires arg 0 to be an integer string; a value such as "3.5" throws
                // FormatException.
                if (dv.Count > int.Parse(oValueList[0].ToString()))
                {
                    dValue = decimal.Parse(oValueList[1].ToString());
                }
                else
                {
                    dValue = decimal.Parse(oValueList[2].ToString());
                }

                AddSepFun(sFunName, oValueList, "投标数=" + dv.Count + "返回值=" + dValue,
                    dValue,
                    "#投标数大于" +
                    oValueList[0]?.ToString() + "返回值=" + oValueList[1]?.ToString() + "," +
                    "否则返回" + oValueList[2]?.ToString() + "#");

                return true;
            }
            else if (sFunName == "s1")
            {
                // s1 takes pairs (bound0, rate0, bound1, rate1, ...) and charges the absolute
                // deviation piecewise: each band from bound(k-1) to bound(k) is charged at
                // rate(k-1), and anything above the last bound at the last rate.
                if (oValueList.Count % 2 != 0)
                    return false;

                decimal dValue1 = 0;
                // The sign is dropped below, so deviations above and below the benchmark are
                // charged the same way.
                decimal dError = m_ChaElv;

                if (dError < 0)
                {
                    dError *= -1;
                }

                string endMin = "";
                string endMax = "";

                // Worked example, s1(0,1,2,0.5) with a deviation of 3.46: the loop runs for i = 1
                // only; 3.46 > 2 adds (2-0)*1 = 2. The tail check then adds (3.46-2)*0.5 = 0.73,
                // giving 2.73.
                for (int i = 1; i < oValueList.Count / 2; i++)
                {
                    if (dError > Convert.ToDecimal(oValueList[i * 2]))
                    {
                        dValue1 += (Convert.ToDecimal(oValueList[i * 2])
                            - Convert.ToDecimal(oValueList[i * 2 - 2]))
                            * Convert.ToDecimal(oValueList[i * 2 - 1]);
                        endMin = oValueList[i * 2].ToString();
                    }
                    else
                    {
                        // The deviation ends inside this band, so only the part above the band's
                        // lower bound is charged and the loop stops. With a deviation of 1 in the
                        // example, this adds (1-0)*1 = 1.
                        dValue1 += (dError - Convert.ToDecimal(oValueList[i * 2 - 2]))
                            * Convert.ToDecimal(oValueList[i * 2 - 1]);
                        endMax = oValueList[i * 2].ToString();
                        break;
                    }
                }



                // This runs after the loop whether or not it stopped early, so a deviation beyond
                // the last bound still gets the last rate on the excess.
                if (dError > Convert.ToDecimal(oValueList[oValueList.Count - 2]))
                {
                    dValue1 += (dError - Convert.ToDecimal(oValueList[oValueList.Count - 2]))
                        * Convert.ToDecimal(oValueList[oValueList.Count - 1]);

                    endMin = oValueList[oValueList.Count - 2].ToString();
                    endMax = "";
                }


                dValue = dValue1;

                AddSepFun(sFunName, oValueList, "投标单位报价=" + m_dTouBiaoPrice
                        + "，基准值=" + m_dJiZhunZhi + "，下浮差率=" + m_dJiZhunZhi.ToString()
                        + "，差率=" + dError.ToString(), dValue,
                        "#" + endMin + "区间最高价与" + endMax + "区间差*对应系数再累加=" + dValue +
                        "#");

                return true;
            }
            else if (sFunName == "s2")
            {
                // s2 needs an odd count laid out as rate, bound, ..., centre bound, ..., bound,
                // rate. Bounds to the left of the centre apply to negative deviations and bounds
                // to the right to positive ones. The result is a deduction, and no trace item is
                // recorded.
                if (oValueList.Count % 2 != 1)
                    return false;

                decimal dValue1 = 0;

                decimal dError = m_ChaElv;

                // Index of the centre bound; 7 arguments give centre index 3.
                int iFromSite = (oValueList.Count - 1) / 2;
                if (dError < 0)
                {

                    // A deviation below the leftmost bound (arg 1) is charged at the outer left
                    // rate (arg 0) for the excess. For example, with (2,-5,1,0,1,5,2), a deviation
                    // of -7 adds (-5 - -7)*2 = 4.
                    if (dError < Convert.ToDecimal(oValueList[1]))
                    {
                        dValue1 = dValue1 + (Convert.ToDecimal(oValueList[1]) - dError) * Convert.ToDecimal(oValueList[0]);
                    }

                    // Walks inward from the centre in steps of two. The full band between bound k
                    // and bound k+2 is charged at rate k+1 until the band containing the
                    // deviation, which is charged only from the deviation up. In the example, k =
                    // 1 adds (0 - -5)*1 = 5, for a total of 9.
                    for (int i = 1; 2 * i < iFromSite; i++)
                    {
                        if (dError < Convert.ToDecimal(oValueList[iFromSite - 2 * i]))
                        {
                            dValue1 = dValue1 + (Convert.ToDecimal(oValueList[(iFromSite - 2 * i) + 2]) - (Convert.ToDecimal(oValueList[iFromSite - 2 * i]))) * Convert.ToDecimal(oValueList[(iFromSite - 2 * i) + 1]);
                        }
                        else
                        {
                            dValue1 = dValue1 + (Convert.ToDecimal(oValueList[(iFromSite - 2 * i) + 2]) - dError) * Convert.ToDecimal(oValueList[(iFromSite - 2 * i) + 1]);
                            break;
                        }

                    }
                }
                else if (dError > 0)
                {
                    // The right side mirrors the left. With the same arguments, a deviation of 7
                    // adds (7-5)*2 = 4, then (5-0)*1 = 5, giving 9; a deviation of 3 adds only
                    // (3-0)*1 = 3.
                    if (dError > Convert.ToDecimal(oValueList[oValueList.Count - 2]))
                    {
                        dValue1 = dValue1 + (dError - Convert.ToDecimal(oValueList[oValueList.Count - 2])) * Convert.ToDecimal(oValueList[oValueList.Count - 1]);
                    }

                    // The loop runs while 2*i < centre, so 7 arguments give one iteration on each
                    // side. A deviation of exactly 0 matches neither side and gives 0.
                    for (int i = 1; 2 * i < iFromSite; i++)
                    {
                        if (dError > Convert.ToDecimal(oValueList[iFromSite + 2 * i]))
                        {
                            dValue1 = dValue1 + (Convert.ToDecimal(oValueList[iFromSite + 2 * i]) - Convert.ToDecimal(oValueList[iFromSite + 2 * i - 2])) * Convert.ToDecimal(oValueList[iFromSite + 2 * i - 1]);
                        }
                        else
                        {
                            dValue1 = dValue1 + (dError - Convert.ToDecimal(oValueList[iFromSite + 2 * i - 2])) * Convert.ToDecimal(oValueList[iFromSite + 2 * i - 1]);
                            break;
                        }

                    }

                }

                // Unlike most branches, s2 records no trace item.
                dValue = dValue1;

                return true;
            }
            else if (sFunName == "f1fenzhong")
            {
                // f1fenzhong(minCount, dropHigh, dropLow, percent): at least minCount bidders
                // gives a trimmed average, with dropLow removed from the bottom and dropHigh from
                // the top; fewer gives the plain average. Either result is scaled by percent/100
                // and not rounded.
                if (oValueList.Count != 4)
                    return false;
                decimal Mark = 0;
                string dwValueField = "bjffqj";
                System.Data.DataView dv = m_dvDanWeiList;
                // The comparison is count >= arg 0, done as double, so a fractional threshold also
                // works.
                if (dv.Count >= Convert.ToDouble(oValueList[0]))
                {
                    // Worked example, prices 90, 95, 100, 105, 110 with f1fenzhong(5,1,1,95): 90
                    // and 110 are dropped, the average is 100, and the result is 100*95/100 = 95.
                    Mark = GetAverageValue(dv, dwValueField, Convert.ToInt32(oValueList[2]), Convert.ToInt32(oValueList[1]));
                }
                else
                {
                    Mark = GetAverageValue(dv, dwValueField, 0, 0);
                }
                // Not rounded here; only the caller's later rounding applies.
                dValue = Mark * Convert.ToDecimal(oValueList[3]) / 100;

                if (dv.Count >= Convert.ToDouble(oValueList[0]))
                {
                    AddSepFun(sFunName, oValueList, "", dValue,
                        "#投标单位数满足参评人数要求，去掉" + oValueList[1]?.ToString() + "个最高值，去掉" + oValueList[2]?.ToString()
                        + "个最低值，剩下的取平均值再" + oValueList[3]?.ToString() + "#");
                }
                else
                {
                    AddSepFun(sFunName, oValueList, "", dValue,
                        "#投标单位数较少，不满足参评人数要求，取所有投标单位的平均值再"
                        + oValueList[3]?.ToString() + "#");
                }


                return true;
            }
            else if (sFunName == "f2fenzhong")
            {
                // f2fenzhong(p1, p2, minCount, dropLow, dropHigh): takes the average of all
                // prices, keeps prices between p1% and p2% of that average, and averages those,
                // trimming when more than minCount remain. With no rows in the band the result is
                // 0.
                if (oValueList.Count != 5)
                    return false;
                decimal Mark = 0;

                System.Data.DataView dv = m_dvDanWeiList;
                string dwValueField = "bjffqj";
                // The band is derived from the unfiltered average, computed before the filter is
                // set.
                decimal oAver = GetAverageValue(dv, dwValueField, 0, 0);
                decimal AboveValue = oAver * decimal.Parse(oValueList[0].ToString()) / 100;
                decimal DownValue = oAver * decimal.Parse(oValueList[1].ToString()) / 100;

                // The RowFilter is set on the shared list view and the previous filter is restored
                // before returning, so later bidders' calls on the same view see the original rows.
                // The decimal ToString uses the current culture, which the filter parser may not
                // accept.
                string oldFilter = dv.RowFilter;
                dv.RowFilter = dwValueField + ">=" + AboveValue.ToString() + "and " +
                    dwValueField + "<=" + DownValue.ToString();
                // GetAverageValue copies the view with ToTable, which keeps only the rows passing
                // the current filter, so both branches average the in-band prices.
                if (dv.Count > int.Parse(oValueList[2].ToString()))
                {

                    // Arg 3 is removed from the low end and arg 4 from the high end.
                    Mark = GetAverageValue(dv, dwValueField, int.Parse(oValueList[3].ToString()), int.Parse(oValueList[4].ToString()));
                }
                else
                {
                    Mark = GetAverageValue(dv, dwValueField, 0, 0);
                }
                dValue = Mark;

                // These items use fixed names, so with repeated calls the trace keeps only the
                // first bidder's average and band limits.
                AddSepFun("算术平均价格",
                    new ArrayList(), "#全体单位报价的算术平均价#",
                    oAver,
                    "#全体单位报价经过比较后处在最高与最低之间的报价为参加计算#");

                AddSepFun("平均价" + oValueList[0]?.ToString() + "%", new ArrayList()
                    , oAver.ToString() + "*" + oValueList[0]?.ToString() + "%",
                    AboveValue,
                    "#平均价*" + oValueList[0]?.ToString() + "%#");
                AddSepFun("平均价" + oValueList[1]?.ToString() + "%", new ArrayList(), oAver.ToString() + "*" + oValueList[1]?.ToString() + "%",
                    DownValue,
                    "#平均价*" + oValueList[1]?.ToString() + "%#");


                if (dv.Count > int.Parse(oValueList[2].ToString()))
                {
                    AddSepFun(sFunName, oValueList, "", dValue,
                        "#投标总数在" + AboveValue.ToString()
                        + "与" + DownValue.ToString() + "之间的单位,去掉" + oValueList[3]?.ToString() + "个最低值，去掉" + oValueList[4]?.ToString()
                        + "个最高值，剩下的取平均值#");

                }
                else
                {
                    AddSepFun(sFunName, oValueList, "", dValue,
                        "#投标单位投标总数在"
                        + AboveValue.ToString()
                        + "与" + DownValue.ToString() + "之间的记录不足,因此按平均值作为基准值#");
                }

                dv.RowFilter = oldFilter;


                return true;
            }
            else if (sFunName == "c1")
            {
                // c1(full) scores by linear interpolation between the lowest and highest prices:
                // the lowest gets full, the highest 0. For example, lowest 90, highest 110, price
                // 100 and c1(10) give (100-110)/(90-110)*10 = 5.
                if (oValueList.Count != 1)
                    return false;

                decimal Mark = 0;
                System.Data.DataView dv = m_dvDanWeiList;
                // With fewer than two bidders the result stays 0.
                if (dv.Count >= 2)
                {
                    string dwValueField = "bjffqj";
                    // This sorts the shared list view itself, not a copy, and the sort stays in
                    // place after the call.
                    dv.Sort = dwValueField + " asc";

                    decimal dFirst = 0;
                    decimal dLast = 0;
                    decimal dPrice = 0;

                    // A blank price reads as an empty string and leaves the bound at 0.
                    if (dv[0][dwValueField].ToString() != "")
                    {
                        dFirst = Convert.ToDecimal(dv[0][dwValueField]);
                    }
                    if (dv[dv.Count - 1][dwValueField].ToString() != "")
                    {
                        dLast = Convert.ToDecimal(dv[dv.Count - 1][dwValueField]);
                    }

                    dPrice = m_dTouBiaoPrice;
                    // Equality with the highest price is tested first, so when all prices are
                    // equal the result is 0 and not full.
                    if (dPrice == dLast)
                    {
                        Mark = 0;
                    }
                    else if (dPrice == dFirst)
                    {
                        Mark = Convert.ToDecimal(oValueList[0]);
                    }
                    else
                    {
                        // This runs only when the price differs from both ends. With dFirst equal
                        // to dLast the divisor is 0.
                        Mark = (dPrice - dLast) / (dFirst - dLast) * Convert.ToDecimal(oValueList[0]);
                    }
                }
                // This returns a score rather than a deduction, so GetEconMark will subtract it
                // from TotalMark like any other result.
                dValue = Mark;

                return true;
            }
            else if (sFunName == "c2")
            {
                if (oValueList.Count != 2)
                    return false;

                System.Data.DataView dv = m_dvDanWeiList;
                // The bounds are parsed as double and written back into the filter with ToString,
                // so text such as "1e6" is accepted.
                double dFrom = double.Parse(oValueList[0].ToString());
                double dTo = double.Parse(oValueList[1].ToString());
                string dwValueField = "bjffqj";

                // The filter is set once on the shared view and restored afterwards. The result
                // is the lowest price between arg 0 and arg 1, or 0 when the view is empty.
                string oldFilter = dv.RowFilter;
                dv.RowFilter = dwValueField + ">=" + dFrom.ToString() + " and " + dwValueField + "<=" + dTo.ToString();
                // GetAssignedRowValue returns 0 when no price falls inside the band.
                dValue = GetAssignedRowValue(dv, dwValueField, 1, "asc");
                dv.RowFilter = oldFilter;

                return true;
            }
            else if (sFunName == "a4")
            {
                // a4(n, x, y) returns x when the bidder count is strictly less than n, and y
                // otherwise. For example, 4 bidders and a4(5,2,1) give 2. This is the reverse test
                // of a3.
                if (oValueList.Count != 3)
                    return false;

                System.Data.DataView dv = m_dvDanWeiList;
                int iMinCount = int.Parse(oValueList[0].ToString());
                decimal dLessValue = decimal.Parse(oValueList[1].ToString());
                decimal dOtherValue = decimal.Parse(oValueList[2].ToString());

                // At exactly n bidders the result is y, because the test is strict.
                if (dv.Count < iMinCount)
                {
                    dValue = dLessValue;
                }
                else
                {
                    dValue = dOtherValue;
                }

                AddSepFun(sFunName, oValueList, "投标数=" + dv.Count, dValue,
                    "#投标数小于" + iMinCount + "返回" + oValueList[1]?.ToString()
                    + ",否则返回" + oValueList[2]?.ToString() + "#");

                return true;
            }
            else if (sFunName == "a2")
            {
                // a2(stepUp, pointsUp, stepDown, pointsDown) deducts pointsUp per stepUp percent
                // above the benchmark, or pointsDown per stepDown percent below it. For example, a
                // deviation of 3.46 with a2(1,0.5,1,0.25) gives 1.73, and -2 gives 0.5.
                if (oValueList.Count != 4)
                    return false;

                decimal Mark = 0;
                decimal dError = Convert.ToDecimal(m_ChaElv);

                // A zero step divisor skips the branch, leaving 0 instead of dividing by zero. A
                // zero deviation also gives 0, and no trace item is recorded.
                if (dError > 0 && Convert.ToDecimal(oValueList[0]) != 0)
                {
                    Mark = Convert.ToDecimal(oValueList[1]) / Convert.ToDecimal(oValueList[0]) * dError;
                }
                else if (dError < 0 && Convert.ToDecimal(oValueList[2]) != 0)
                {
                    Mark = Convert.ToDecimal(oValueList[3]) / Convert.ToDecimal(oValueList[2]) * dError * (-1);
                }

                dValue = Mark;

                if (dError > 0 && Convert.ToDecimal(oValueList[0]) != 0)
                {
                    AddSepFun(sFunName, oValueList, "投标单位报价=" + m_dTouBiaoPrice
                        + "，基准值=" + m_dJiZhunZhi + "，下浮差率=" + m_dJiZhunZhi.ToString()
                        + "，系数=" + oValueList[1]?.ToString() + "/" + oValueList[0]?.ToString(), dValue,
                        "#报价高于基准值，每" + oValueList[0]?.ToString() + "%扣" + oValueList[1]?.ToString() + "分#");
                }
                else if (dError < 0 && Convert.ToDecimal(oValueList[2]) != 0)
                {
                    AddSepFun(sFunName, oValueList, "投标单位报价=" + m_dTouBiaoPrice
                        + "，基准值=" + m_dJiZhunZhi + "，下浮差率=" + m_dJiZhunZhi.ToString()
                        + "，系数=" + oValueList[3]?.ToString() + "/" + oValueList[2]?.ToString(), dValue,
                        "#报价低于基准值，每" + oValueList[2]?.ToString() + "%扣" + oValueList[3]?.ToString() + "分#");
                }

                return true;
            }
            else if (sFunName == "s3")
            {
                // s3(below, unused-in-math, perPercent): any price below the benchmark, however
                // slightly, deducts the fixed arg 0. Otherwise the rounded deviation times arg 2
                // is deducted. Arg 1 appears only in the trace text.
                if (oValueList.Count != 3)
                    return false;

                decimal Mark = 0;
                decimal dError = m_ChaElv;
                decimal dNumError = m_NumChaElv;

                // The sign comes from the unrounded value, so -0.004% deducts arg 0 even though
                // the rounded deviation reads 0.00.
                if (dNumError < 0)
                {
                    Mark = Convert.ToDecimal(oValueList[0]);
                }
                else
                {
                    // At or above the benchmark the rounded deviation is used, for example 3.46 *
                    // 0.5 = 1.73.
                    Mark = dError * Convert.ToDecimal(oValueList[2]);
                }

                dValue = Mark;

                if (dNumError < 0)
                {
                    AddSepFun(sFunName, oValueList, "投标单位报价=" + m_dTouBiaoPrice
                        + "，基准值=" + m_dJiZhunZhi, dValue,
                        "#报价低于基准值，扣" + oValueList[0]?.ToString() + "分#");
                }
                else
                {
                    AddSepFun(sFunName, oValueList, "投标单位报价=" + m_dTouBiaoPrice
                        + "，基准值=" + m_dJiZhunZhi + "，下浮差率=" + m_dJiZhunZhi.ToString()
                        + "，系数=" + oValueList[2]?.ToString(), dValue,
                        "#参数" + oValueList[1]?.ToString() + ",每1%扣" + oValueList[2]?.ToString() + "分#");
                }

                return true;
            }
            else if (sFunName == "s4")
            {
                // s4 matches s3 except that it tests the rounded deviation, so a deviation
                // rounding to 0.00 deducts 0 and is recorded with the above-benchmark wording.
                if (oValueList.Count != 3)
                    return false;

                decimal Mark = 0;
                decimal dError = m_ChaElv;

                // A deviation of -0.004 rounds to 0.00 here and falls through both branches,
                // unlike in s3.
                if (dError < 0)
                {
                    Mark = Convert.ToDecimal(oValueList[0]);
                }
                else if (dError > 0)
                {
                    Mark = dError * Convert.ToDecimal(oValueList[2]);
                }

                dValue = Mark;

                if (dError < 0)
                {
                    AddSepFun(sFunName, oValueList, "投标单位报价=" + m_dTouBiaoPrice
                        + "，基准值=" + m_dJiZhunZhi, dValue,
                        "#报价低于基准值，扣" + oValueList[0]?.ToString() + "分#");
                }
                else
                {
                    AddSepFun(sFunName, oValueList, "投标单位报价=" + m_dTouBiaoPrice
                        + "，基准值=" + m_dJiZhunZhi + "，下浮差率=" + m_dJiZhunZhi.ToString()
                        + "，系数=" + oValueList[2]?.ToString(), dValue,
                        "#报价高于基准值，每1%扣" + oValueList[2]?.ToString() + "分#");
                }

                return true;
            }
            else if (sFunName == "b1")
            {
                // b1(full) computes the score directly as benchmark / price * full. For example,
                // benchmark 95, price 100 and b1(30) give 28.5.
                if (oValueList.Count != 1)
                    return false;

                decimal dFullMark = Convert.ToDecimal(oValueList[0]);

                if (m_dTouBiaoPrice == 0)
                {
                    dValue = 0;
                }
                else
                {
                    // A lower price gives a higher score, and a price below the benchmark gives
                    // more than full before the caller's rounding.
                    dValue = m_dJiZhunZhi / m_dTouBiaoPrice * dFullMark;
                }

                // GetEconMark uses this as the final score instead of subtracting the formula
                // value from TotalMark.
                m_RealMark = dValue;

                AddSepFun(sFunName, oValueList, "#" + m_dJiZhunZhi.ToString() + "/" + m_dTouBiaoPrice.ToString()
                    + "*" + dFullMark.ToString() + "#", dValue,
                    "#得分=基准值/投标报价*" + oValueList[0]?.ToString());

                return true;
            }
            else if (sFunName == "f14fenzhong")
            {
                // f14fenzhong(minCount, dropLow, dropHigh, percent, lowPct, highPct) averages the
                // prices inside the control-price band, trims them when enough remain, scales by
                // percent and rounds to two places.
                if (oValueList.Count != 6)
                    return false;

                decimal Mark = 0;
                string dwValueField = "bjffqj";
                // Percent arguments are turned into fractions; for example, 85 becomes 0.85.
                decimal LowPercent = Convert.ToDecimal(oValueList[4]) / 100;
                decimal HighPercent = Convert.ToDecimal(oValueList[5]) / 100;
                decimal PricePercent = Convert.ToDecimal(oValueList[3]) / 100;

                System.Data.DataView dv = m_dvDanWeiList;
                // The valid band is arg 4 to arg 5 percent of the control price. As in f2fenzhong,
                // the previous filter is restored before returning.
                string oldFilter = dv.RowFilter;
                // Worked example: a control price of 1000000 with arguments 85 and 100 keeps
                // prices from 850000 to 1000000 inclusive.
                dv.RowFilter = "bjffqj>=" + (m_dZhaoBiaoKzj * LowPercent).ToString()
                    + " and bjffqj<=" + (m_dZhaoBiaoKzj * HighPercent).ToString();

                // With at least minCount in-band prices, dropLow lowest and dropHigh highest are
                // removed before averaging. An empty band gives 0.
                if ((decimal)dv.Count >= Convert.ToDecimal(oValueList[0]))
                {
                    Mark = GetAverageValue(dv, dwValueField, Convert.ToInt32(oValueList[1]), Convert.ToInt32(oValueList[2]));
                }
                else
                {
                    Mark = GetAverageValue(dv, dwValueField, 0, 0);
                }

                // For example, an in-band average of 950000 with percent 95 gives 902500.00.
                dValue = Math.Round(Mark * PricePercent, 2, MidpointRounding.AwayFromZero);

                if (dv.Count >= Convert.ToDouble(oValueList[0]))
                {
                    AddSepFun(sFunName, oValueList, "", dValue,
                        "#有效报价单位数满足要求，去掉" + oValueList[1]?.ToString() + "个最低值，去掉" + oValueList[2]?.ToString()
                        + "个最高值，剩下的取平均值#");
                }
                else
                {
                    AddSepFun(sFunName, oValueList, "", dValue,
                        "#有效报价单位数不足，取所有有效报价的平均值#");
                }

                dv.RowFilter = oldFilter;

                return true;
            }

            // Names not matched above, or matched here with a wrong argument count, reach the
            // extension functions only in the first case; a built-in name with a wrong count has
            // already returned false.
            if (CallExtFunction(sFunName, oValueList, ref dValue))
            {
                return true;
            }

            return false;
        }

        #region Virtual

        /// <summary>
        /// A hook for adding named functions. Built-in names are dispatched before it, so an
        /// override cannot replace them, but it can add new names or choose whether the region
        /// functions run.
        /// </summary>
        protected virtual bool CallExtFunction(string fname, ArrayList parlist, ref  decimal dValue)
        {
            // In this class, the recognised name set comes from ExecDQAnHuiFunction alone.
            if (ExecDQAnHuiFunction(fname, parlist, ref dValue))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion


        /// <summary>
        /// Extension functions matched by uppercase name. F2 returns the lowest price and F3 the
        /// plain average, both rounded. Unlike the built-in branches, a wrong argument count here
        /// throws instead of returning false. Most results are rounded to two places away from
        /// zero.
        /// </summary>
        protected bool ExecDQAnHuiFunction(string fname, ArrayList parlist, ref decimal dValue)
        {
            // The names arrive lowercased from EvaluateUserDefinedFunction, so "f1(...)" in a
            // formula lands here as F1.
            if (fname.ToUpper().Equals("F1"))
            {
                //API_算术平均分_平均价定标
                if (parlist.Count != 3)
                {
                    throw new Exception("啼曝F1曝隈算術平均歳_平均価協宀偐隈宄傍議統崔。");
                }

                // F1(T, w, j) blends the plain average with w*j: average*T + w*j*(1-T).
                decimal T = Convert.ToDecimal(parlist[0]);
                decimal w = Convert.ToDecimal(parlist[1]);
                decimal j = Convert.ToDecimal(parlist[2]);

                decimal AverMark = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);

                // For example, an average of 100 with F1(0.6,100,0.95) gives 60 + 38 = 98.
                dValue = Math.Round(AverMark * T + w * j * (1 - T),2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F2"))
            {
                //API_最低价法

                dValue = GetAssignedRowValue(m_dvDanWeiList, "bjffqj", 1, "asc");

                return true;
            }
            else if (fname.ToUpper().Equals("F3"))
            {
                //API_修正后_算术平均得分

                dValue = Math.Round(GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0), 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F4"))
            {
                // F4(T) returns the smallest price strictly above T% of the average.
                if (parlist.Count != 1)
                {
                    throw new Exception("啼曝F4曝隈強澡曝隈宄傍議統崔。");
                }

                decimal T = Convert.ToDecimal(parlist[0]);

                // Starting at MaxValue means that when no price exceeds the threshold, the result
                // stays decimal.MaxValue.
                dValue = decimal.MaxValue;

                // For example, prices 80, 90, 100, 110 have an average of 95; with T = 100 the
                // threshold is 95 and the result is 100.
                decimal oAver = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0) * T / 100;

                foreach (DataRowView dr in m_dvDanWeiList)
                {
                    decimal row = Convert.ToDecimal(dr["bjffqj"]);

                    if (row > oAver)
                    {
                        // Keeps the running minimum among prices above the threshold; a price
                        // equal to the threshold is excluded.
                        dValue = dValue > row ? row : dValue;
                    }
                }

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F5"))
            {
                if (parlist.Count != 1)
                {
                    throw new Exception("啼曝F5曝隈砲値協宀偐隈宄傍議統崔。");
                }

                // F5(x) returns its argument rounded to two places, so a formula can inject a
                // fixed benchmark.
                dValue = Math.Round(Convert.ToDecimal(parlist[0]), 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F8"))
            {
                //API_算术平均法

                if (parlist.Count != 1)
                {
                    throw new Exception("啼曝F8曝隈算術平均協宀偐隈宄傍議統崔。");
                }
                // F8(cx) scales a possibly trimmed average by cx.
                decimal cx = Convert.ToDecimal(parlist[0]);

                // More than five bidders drops one lowest and one highest price. For example, six
                // prices 80, 90, 95, 100, 105, 130 average 97.5, and with cx 0.97 the result is
                // 94.575, rounded to 94.58.
                if (m_dvDanWeiList.Count > 5)
                {
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 1, 1);
                }
                else
                {
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);
                }

                dValue = Math.Round(dValue * cx, 2, MidpointRounding.AwayFromZero);
                return true;

            }
            else if (fname.ToUpper().Equals("F9"))
            {
                // F9 uses the same trimming rule as F8, then takes the midpoint between that
                // average and the lowest price.
                if (m_dvDanWeiList.Count > 5)
                {
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 1, 1);
                }
                else
                {
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);
                }

                // For example, prices 80, 90, 100, 110 (no trimming) give (95 + 80) / 2 = 87.5.
                dValue = (dValue + GetAssignedRowValue(m_dvDanWeiList, "bjffqj", 1, "asc")) / 2;
                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F6"))
            {
                //API_算术平均分法

                decimal AverMark = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);

                // F6 averages the prices at or below the plain average. For example, 80, 90, 100,
                // 110 with average 95 give (80 + 90) / 2 = 85.
                decimal SumMark = 0;
                int count = 0;

                foreach (DataRowView dr in m_dvDanWeiList)
                {
                    decimal row = Convert.ToDecimal(dr["bjffqj"]);

                    // A price equal to the average is included.
                    if (row <= AverMark)
                    {
                        SumMark += row;

                        count++;
                    }
                }

                // With an empty list the count stays 0 and this division throws
                // DivideByZeroException.
                dValue = Math.Round(SumMark / count, 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F7"))
            {
                //API_AAA

                if (parlist.Count != 3)
                {
                    // The check requires exactly three arguments: base, weight and factor.
                    throw new Exception("啼曝F7曝隈桑AAA協宀偐隈宄傍議統崔。");
                }

                // F7(base, weight, d) averages the prices at or above 90% of base, blends that
                // with base by weight, and scales by d.
                decimal BaseMark = Convert.ToDecimal(parlist[0]);
                decimal weight = Convert.ToDecimal(parlist[1]);
                decimal d = Convert.ToDecimal(parlist[2]);

                // The 90% threshold is fixed, not an argument.
                decimal tempTBase = BaseMark * 0.9m;

                decimal result = 0;
                // This local shadows the trace counter field, so counting here does not affect
                // trace numbering.
                int index = 0;
                foreach (DataRowView dr in m_dvDanWeiList)
                {
                    decimal oTemp = Convert.ToDecimal(dr["bjffqj"]);

                    if (oTemp >= tempTBase)
                    {
                        result += oTemp;
                        index++;
                    }
                }

                // For example, base 100, weight 0.5, d 1 and prices 85, 92, 98, 104 keep 92, 98,
                // 104 (average 98) and give 50 + 49 = 99. With no qualifying price, the division
                // by index 0 throws.
                dValue = (BaseMark * weight + result / index * (1 - weight)) * d;

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
                return true;
            }
            else if (fname.ToUpper().Equals("F10"))
            {
                //API_BBB

                if (parlist.Count != 3)
                {
                    throw new Exception("啼曝F10曝隈桑BBB協宀偐隈宄傍議統崔。");
                }

                // F10(base, lowPct, highPct) averages the prices inside a band of base, then
                // averages again over the prices between the band's lower bound and that first
                // average.
                decimal BaseMark = Convert.ToDecimal(parlist[0]);
                decimal danweinum1 = Convert.ToDecimal(parlist[1]);
                decimal d = Convert.ToDecimal(parlist[2]);
                // For example, F10(100,85,110) gives a band from 85 to 110 inclusive.
                decimal tempBaseMark = BaseMark * danweinum1 / 100;

                // This is the band's upper limit, base * arg 2 / 100.
                decimal tempTBase = BaseMark * d / 100;

                decimal result = 0;
                int index = 0;
                foreach (DataRowView dr in m_dvDanWeiList)
                {
                    decimal oTemp = Convert.ToDecimal(dr["bjffqj"]);

                    if (oTemp >= tempBaseMark && oTemp <= tempTBase)
                    {
                        result += oTemp;
                        index++;
                    }
                }

                // An empty band gives a first average of 0. The second pass then can only keep
                // prices that are both at least the lower bound and at most 0.
                decimal firstAver = index == 0 ? 0 : result / index;

                result = 0;
                index = 0;
                foreach (DataRowView dr in m_dvDanWeiList)
                {
                    decimal oTemp = Convert.ToDecimal(dr["bjffqj"]);

                    // Continuing the example with prices 80, 90, 100, 108: the first average of
                    // 90, 100, 108 is 99.33..., so only 90 qualifies and the result is 90.
                    if (oTemp >= tempBaseMark && oTemp <= firstAver)
                    {
                        result += oTemp;
                        index++;
                    }
                }

                // Both passes guard the zero count and return 0 instead of dividing.
                dValue = index == 0 ? 0 : result / index;

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
                return true;
            }
            else if (fname.ToUpper().Equals("F7PINGJUNFENZHONG"))
            {
                // F7PINGJUNFENZHONG(base, lowPct, highPct) averages the prices in the inclusive
                // band [base*lowPct/100, base*highPct/100]. Its count check raises the same
                // exception as F7.
                if (parlist.Count != 3)
                {
                    throw new Exception("啼曝F7曝隈桑AAA協宀偐隈宄傍議統崔。");
                }

                decimal BaseMark = Convert.ToDecimal(parlist[0]);
                decimal LowPercent = Convert.ToDecimal(parlist[1]);
                decimal HighPercent = Convert.ToDecimal(parlist[2]);

                // For example, base 1000000 with 85 and 100 gives the band 850000 to 1000000.
                decimal oLow = BaseMark * LowPercent / 100;
                decimal oHigh = BaseMark * HighPercent / 100;

                decimal result = 0;
                int count = 0;
                foreach (DataRowView dr in m_dvDanWeiList)
                {
                    decimal oTemp = Convert.ToDecimal(dr["bjffqj"]);

                    if (oTemp >= oLow && oTemp <= oHigh)
                    {
                        result += oTemp;
                        count++;
                    }
                }

                // An empty band returns 0.
                dValue = count == 0 ? 0 : result / count;

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
                return true;
            }
            else if (fname.ToUpper().Equals("F11"))
            {
                // F11(h, l, jzz, pct) has two modes. With at least l bidders, it discards roughly
                // the lowest tenth of distinct price groups and takes the next price. Otherwise it
                // averages the means of 5% bands of jzz. Arg 3 is read but not used in the result.
                if (parlist.Count != 4)
                {
                    throw new Exception("啼曝F11曝隈椎音調、低限於掩曳畦崔。");
                }

                // h is the bidder count at which the band mode drops one highest and one lowest
                // price; l is the count that switches to the removal mode.
                int h = Convert.ToInt32(parlist[0]);
                int l = Convert.ToInt32(parlist[1]);
                decimal jzz = Convert.ToDecimal(parlist[2]);
                decimal JuShuPercent = Convert.ToDecimal(parlist[3]);

                // Sorted ascending, so index 0 is the lowest remaining price.
                List<decimal> lst = new List<decimal>();

                foreach (DataRowView dr in m_dvDanWeiList)
                {
                    lst.Add(Convert.ToDecimal(dr["bjffqj"]));
                }
                lst.Sort();

                // The removal mode is chosen when the bidder count reaches l.
                if (m_dvDanWeiList.Count >= l)
                {
                    // Math.Round on a double with no mode rounds half to even; for example, 20
                    // bidders give 2.
                    int h1 = (int)Math.Round(m_dvDanWeiList.Count * 0.1, 0);
                    // Each pass removes the current lowest price, but the counter drops only when
                    // the next price differs. A run of equal prices therefore counts as one group.
                    while (h1 != 0)
                    {
                        decimal oXXX = lst[0];
                        lst.RemoveAt(0);
                        // Worked example: prices 80, 80, 85, 90 and a counter of 2. Removing the
                        // first 80 leaves the counter at 2, removing the second 80 drops it to 1,
                        // removing 85 drops it to 0, and the result is 90.
                        if (oXXX != lst[0])
                        {
                            h1--;
                        }
                    }
                    // The lowest price left after the removals becomes the value.
                    dValue = lst[0];
                }
                else
                {
                    // In band mode, reaching h bidders drops the single highest and single lowest
                    // price first.
                    if (m_dvDanWeiList.Count >= h)
                    {
                        lst.RemoveAt(lst.Count - 1);
                        lst.RemoveAt(0);
                    }
                    // The bands run downward from 100% of jzz in 5% steps, for 20 bands ending at
                    // 0%.
                    int i = 100;

                    List<List<decimal>> Duan = new List<List<decimal>>();

                    // at is the band's upper bound and at1 its lower bound. For example, with jzz
                    // 100 the first band is 95 to 100.
                    while (i != 0)
                    {
                        decimal at = jzz * (decimal)i / 100;
                        i -= 5;
                        decimal at1 = jzz * (decimal)i / 100;

                        List<decimal> dList = new List<decimal>();
                        foreach (decimal dd in lst)
                        {
                            // Only the top band includes its upper bound. The lower bands exclude
                            // it, so a price on a boundary falls into the upper of the two bands.
                            // Prices above jzz or below 0 fall into no band.
                            if (i + 5 == 100)
                            {
                                if (dd >= at1 && dd <= at)
                                {
                                    dList.Add(dd);
                                }
                            }
                            else
                            {
                                // Lower bands use a half-open range [at1, at) so that boundary
                                // prices are not counted twice.
                                if (dd >= at1 && dd < at)
                                {
                                    dList.Add(dd);
                                }
                            }
                        }

                        Duan.Add(dList);
                    }

                    decimal dPintaiwei = 0;

                    int PingTaiJuShu = 0;
                    foreach (List<decimal> xxLst in Duan)
                    {
                        if (xxLst.Count != 0)
                        {
                            decimal xxadd = 0;

                            foreach (decimal ddd in xxLst)
                            {
                                xxadd = xxadd + ddd;
                            }

                            // Each non-empty band contributes its own mean, so bands weigh equally
                            // whatever their size.
                            xxadd = xxadd / xxLst.Count;

                            dPintaiwei = dPintaiwei + xxadd;

                            PingTaiJuShu++;
                        }
                    }

                    // For example, jzz 100 and prices 96, 98, 91 give band means 97 and 91, and a
                    // result of 94. With no prices inside any band the result is 0.
                    dValue = PingTaiJuShu == 0 ? 0 : dPintaiwei / PingTaiJuShu;
                }

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                return true;

            }
            else if (fname.ToUpper().Equals("F12"))
            {
                // F12(h1, l1, per) picks a method by bidder count: below h1 the lowest price, up
                // to l1 the average reduced by per percent, and above l1 the average of prices
                // below the average.
                if (parlist.Count != 3)
                {
                    throw new Exception("啼曝F12曝隈謳戦綜募像協宀偐隈宄傍議統崔。");
                }

                int h1 = Convert.ToInt32(parlist[0]);
                int l1 = Convert.ToInt32(parlist[1]);
                decimal per = Convert.ToDecimal(parlist[2]);

                // For example, F12(3,5,5) with 2 bidders returns the lowest price.
                if (m_dvDanWeiList.Count < h1)
                {
                    dValue = GetAssignedRowValue(m_dvDanWeiList, "bjffqj", 1, "asc");
                }
                else if (m_dvDanWeiList.Count <= l1)
                {
                    // With 4 bidders and an average of 95, this gives 95 * 0.95 = 90.25.
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0) * (1 - per / 100);
                }
                else
                {
                    // Prices equal to the average are excluded from this second average, and an
                    // empty selection returns 0.
                    decimal OrginAver = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);

                    decimal SuJam = 0;
                    int SuJamCount = 0;
                    foreach (DataRowView dr in m_dvDanWeiList)
                    {
                        decimal row = Convert.ToDecimal(dr["bjffqj"]);
                        if (row < OrginAver)
                        {
                            SuJam += row;

                            SuJamCount++;
                        }

                    }
                    // For example, prices 80, 90, 100, 110, 120, 130 have an average of 105, so
                    // the result is (80 + 90 + 100) / 3 = 90.
                    dValue = SuJamCount == 0 ? 0 : SuJam / SuJamCount;
                }

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F13"))
            {
                // F13(h1, l1, hh, per) extends F12 with a fourth tier. Above hh bidders, it
                // discards the lowest tenth of distinct price groups, as F11 does, and takes the
                // next price.
                if (parlist.Count != 4)
                {
                    throw new Exception("啼曝13曝隈媚於貧兆歌算術平均協宀偐隈宄傍議統崔。");
                }

                int h1 = Convert.ToInt32(parlist[0]);
                int l1 = Convert.ToInt32(parlist[1]);
                int hh = Convert.ToInt32(parlist[2]);
                decimal per = Convert.ToDecimal(parlist[3]);

                // The first three tiers match F12 exactly, with hh as the upper limit of the
                // third.
                if (m_dvDanWeiList.Count < h1)
                {
                    dValue = GetAssignedRowValue(m_dvDanWeiList, "bjffqj", 1, "asc");
                }
                else if (m_dvDanWeiList.Count <= l1)
                {
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0) * (1 - per / 100);
                }
                else if (m_dvDanWeiList.Count <= hh)
                {
                    // This tier applies for counts above l1 and up to hh.
                    decimal OrginAver = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);

                    decimal SuJam = 0;
                    int SuJamCount = 0;
                    foreach (DataRowView dr in m_dvDanWeiList)
                    {
                        decimal row = Convert.ToDecimal(dr["bjffqj"]);
                        if (row < OrginAver)
                        {
                            SuJam += row;

                            SuJamCount++;
                        }

                    }
                    dValue = SuJamCount == 0 ? 0 : SuJam / SuJamCount;
                }
                else
                {
                    //开发方说用分层定标法
                    int removeco = (int)Math.Round(m_dvDanWeiList.Count * 0.1, 0);

                    // Only this tier reads the prices into a list; the earlier tiers work on the
                    // view directly.
                    List<decimal> olst = new List<decimal>();

                    foreach (DataRowView dv in m_dvDanWeiList)
                    {
                        olst.Add(Convert.ToDecimal(dv["bjffqj"]));
                    }
                    olst.Sort();

                    // Equal prices count as one removed group, as in F11. For example, 30 bidders
                    // remove 3 groups.
                    while (removeco != 0)
                    {
                        decimal t1 = olst[0];
                        olst.RemoveAt(0);
                        if (t1 != olst[0])
                        {
                            removeco--;
                        }
                    }
                    // The lowest price left after the removals becomes the value.
                    dValue = olst[0];
                }
                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
                return true;
            }
            else if (fname.ToUpper().Equals("F15"))
            {
                // F15(h1) returns the lowest price below h1 bidders, and otherwise the average of
                // prices strictly below the plain average.
                if (parlist.Count != 1)
                {
                    throw new Exception("啼曝F15曝隈沓弖泣神0歌周痕屎協宀偐隈宄傍議統崔。");
                }

                int h1 = Convert.ToInt32(parlist[0]);

                // For example, F15(3) with 2 bidders returns the lowest price.
                if (m_dvDanWeiList.Count < h1)
                {
                    dValue = GetAssignedRowValue(m_dvDanWeiList, "bjffqj", 1, "asc");
                }
                else
                {
                    // With no price below the average, for example when all are equal, the result
                    // is 0.
                    decimal OrginAver = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);

                    decimal SuJam = 0;
                    int SuJamCount = 0;
                    foreach (DataRowView dr in m_dvDanWeiList)
                    {
                        decimal row = Convert.ToDecimal(dr["bjffqj"]);
                        if (row < OrginAver)
                        {
                            SuJam += row;

                            SuJamCount++;
                        }

                    }
                    dValue = SuJamCount == 0 ? 0 : SuJam / SuJamCount;
                }

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F16"))
            {
                if (parlist.Count != 3)
                {
                    throw new Exception("啼曝F16曝隈壅後算術平均協宀偐隈宄傍議統崔。");
                }

                // F16(minCount, pctA, pctB) trims percentages of the bidder count from both ends
                // when at least minCount bidders exist, and otherwise averages all prices.
                decimal LowPercent = Convert.ToDecimal(parlist[0]);
                decimal minper = Convert.ToDecimal(parlist[1]);
                decimal maxper = Convert.ToDecimal(parlist[2]);

                // The comparison is count >= arg 0, done in decimal.
                if (Convert.ToDecimal(m_dvDanWeiList.Count) >= LowPercent)
                {
                    // These counts round away from zero; for example, 15 bidders at 10% give
                    // round(1.5) = 2.
                    int minloc = Convert.ToInt32(Math.Round(m_dvDanWeiList.Count * minper / 100, 0
                        , MidpointRounding.AwayFromZero));
                    int maxloc = Convert.ToInt32(Math.Round(m_dvDanWeiList.Count * maxper / 100, 0
                        , MidpointRounding.AwayFromZero));

                    // maxloc, from arg 2, is removed from the low end and minloc, from arg 1, from
                    // the high end. With 15 bidders, F16(5,10,20) drops 3 lowest and 2 highest
                    // prices.
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", maxloc, minloc);
                }
                else
                {
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);
                }

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F17"))
            {
                // F17 takes seven arguments: count threshold, deviation cap, small-set size, high
                // and low trim counts, and two multipliers.
                if (parlist.Count != 7)
                {
                    throw new Exception("啼曝F17曝隈紹椎匂匈覆8倍協宀偐隈宄傍議統崔。");
                }

                // jzz here is a bidder count threshold, compared with the number of rows.
                decimal jzz = Convert.ToDecimal(parlist[0]);
                decimal pcbl = Convert.ToDecimal(parlist[1]);
                decimal q = Convert.ToDecimal(parlist[2]);
                int iMaxQuanBBj = Convert.ToInt32(parlist[3]);
                int iMinQuanBBj = Convert.ToInt32(parlist[4]);
                decimal F7 = Convert.ToDecimal(parlist[5]);
                decimal F8 = Convert.ToDecimal(parlist[6]);

                List<decimal> OValue = new List<decimal>();

                // With at least jzz bidders, prices more than the cap above the average are
                // discarded first; with fewer, every price is kept.
                if (Convert.ToDecimal(m_dvDanWeiList.Count) >= jzz)
                {
                    decimal aver = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);
                    foreach (DataRowView dv in m_dvDanWeiList)
                    {
                        decimal tp = Convert.ToDecimal(dv["bjffqj"]);
                        // The cap is a fraction, so 0.1 keeps prices up to 110 when the average is
                        // 100. Prices below the average always pass this test. An average of 0
                        // makes this division throw.
                        if ((tp - aver) / aver <= pcbl)
                        {
                            OValue.Add(tp);
                        }
                    }
                }
                else
                {
                    foreach (DataRowView dv in m_dvDanWeiList)
                    {
                        OValue.Add(Convert.ToDecimal(dv["bjffqj"]));
                    }
                }
                OValue.Sort();

                // If no more than q prices remain, no trimming is done.
                if (Convert.ToDecimal(OValue.Count) <= q)
                {
                    iMaxQuanBBj = 0;
                    iMinQuanBBj = 0;
                }
                decimal tempValue = 0;
                // Sorted ascending, so iMinQuanBBj lowest and iMaxQuanBBj highest prices are
                // skipped.
                for (int i = iMinQuanBBj; i < OValue.Count - iMaxQuanBBj; i++)
                {
                    tempValue += OValue[i];
                }
                // When the trims remove every price, this divides by zero.
                tempValue = tempValue / (OValue.Count - iMinQuanBBj - iMaxQuanBBj);

                // For example, a trimmed average of 100 with multipliers 0.95 and 0.98 gives
                // 93.10.
                dValue = Math.Round(tempValue * F7 * F8, 2, MidpointRounding.AwayFromZero);
                return true;
            }
            else if (fname.ToUpper().Equals("F13JZZFJJ"))
            {
                // F13JZZFJJ(a, b) averages the prices strictly below a*b/100, and returns 0 when
                // none qualify.
                if (parlist.Count != 2)
                {
                    throw new Exception("啼曝13曝隈媚於貧兆歌算術平均協宀偐隈宄傍議統崔。");
                }

                decimal FenCengCount = Convert.ToDecimal(parlist[0]);

                decimal FenCengjiesuan = Convert.ToDecimal(parlist[1]);

                // For example, a = 1000000 and b = 90 give a limit of 900000.
                decimal oMin = FenCengCount * FenCengjiesuan / 100;

                decimal oResult = 0;
                int count = 0;

                foreach (DataRowView dr in m_dvDanWeiList)
                {
                    decimal avalue = Convert.ToDecimal(dr["bjffqj"]);
                    // A price equal to the limit is excluded.
                    if (avalue < oMin)
                    {
                        oResult = oResult + avalue;
                        count++;
                    }
                }
                dValue = Math.Round(count == 0 ? 0 : oResult / count, 2, MidpointRounding.AwayFromZero);
                return true;
            }
            else if (fname.ToUpper().Equals("F18"))
            {
                // F18(f) trims more prices as the field grows, then scales the average by f
                // percent.
                if (parlist.Count != 1)
                {
                    throw new Exception("啼曝F18曝隈評委計算方法協宀偐隈宄傍議統崔。");
                }

                decimal f = Convert.ToDecimal(parlist[0]);

                // Fewer than 5 bidders trims nothing, 5 to 20 trims 1 at each end, 21 to 40 trims
                // 5, and more than 40 trims 10.
                if (m_dvDanWeiList.Count < 5)
                {
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);
                }
                else if (m_dvDanWeiList.Count <= 20)
                {
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 1, 1);
                }
                else if (m_dvDanWeiList.Count <= 40)
                {
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 5, 5);
                }
                else
                {
                    dValue = GetAverageValue(m_dvDanWeiList, "bjffqj", 10, 10);
                }

                // For example, an average of 100 with f 95 gives 95.00.
                dValue = Math.Round(dValue * f / 100, 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F19PJJJAH"))
            {
                // F19PJJJAH works like f1fenzhong, except that the bidder count must be strictly
                // greater than arg 0 and the result is rounded.
                if (parlist.Count != 4)
                {
                    throw new Exception("啼曝F19曝隈楚序楚%協宀偐隈宄傍議統崔。");
                }

                decimal Mark;
                Mark = 0;
                // At exactly arg 0 bidders the plain average is used.
                if (m_dvDanWeiList.Count > Convert.ToDouble(parlist[0]))
                {
                    // Arg 2 is removed from the low end and arg 1 from the high end.
                    Mark = GetAverageValue(m_dvDanWeiList, "bjffqj", Convert.ToInt32(parlist[2]), Convert.ToInt32(parlist[1]));
                }
                else
                {
                    Mark = GetAverageValue(m_dvDanWeiList, "bjffqj", 0, 0);
                }
                // For example, a trimmed average of 100 with arg 3 = 95 gives 95.00.
                dValue = Mark * Convert.ToDecimal(parlist[3]) / 100;
                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("F20PJFAAH"))
            {
                // F20PJFAAH(f1, cl, sh, high, low) averages the selected prices after trimming low
                // from the bottom and high from the top.
                if (parlist.Count != 5)
                {
                    throw new Exception("啼曝F20曝隈平均数協宀偐隈宄傍議統崔。");
                }

                decimal f1 = Convert.ToDecimal(parlist[0]);

                decimal cl = Convert.ToDecimal(parlist[1]);
                decimal sh = Convert.ToDecimal(parlist[2]);
                int high = Convert.ToInt32(parlist[3]);
                int low = Convert.ToInt32(parlist[4]);

                // min and max are f1 multiplied by the two factors, and they are used as the
                // limits of the test below.
                decimal min = f1 * cl;
                decimal max = f1 * sh;

                List<decimal> lst = new List<decimal>();

                decimal fenshu;
                foreach (DataRowView dr in m_dvDanWeiList)
                {
                    decimal i = Convert.ToDecimal(dr["bjffqj"]);


                    // A price is kept when it is at most f1*cl and at least f1*sh.
                    if (i <= min && i >= max)
                    {
                        lst.Add(i);
                    }
                }
                lst.Sort();

                fenshu = 0;

                // With no prices kept, the loop adds nothing and the division below is by zero.
                for (int i = low; i < lst.Count - high; i++)
                {
                    fenshu += lst[i];
                }

                fenshu /= (lst.Count - low - high);


                dValue = Math.Round(fenshu, 2, MidpointRounding.AwayFromZero);
                return true;
            }
            else if (fname.ToUpper().Equals("F21SBJGSQFBLZF")) 
            {
                // F21(p) gives the absolute deviation in percent times p. For example, benchmark
                // 100, price 103 and p 0.5 give 3 * 0.5 = 1.50. A benchmark of 0 throws
                // DivideByZeroException.
                if (parlist.Count != 1)
                {
                    throw new Exception("啼曝F21曝隈返算術平均價格設區間百分比立干涉法協宀偐隈宄傍議統崔。");
                }

                decimal p = Convert.ToDecimal(parlist[0]);

                // Unlike m_ChaElv, this value is not signed and is not rounded before scaling.
                dValue = Math.Round(Math.Abs(m_dTouBiaoPrice - m_dJiZhunZhi) / m_dJiZhunZhi * 100 * p, 2, MidpointRounding.AwayFromZero);

                return true;
            }
            else if (fname.ToUpper().Equals("FJW"))
            {
                // FJW takes no arguments and works out to TotalMark times the absolute fractional
                // deviation. For example, total 30, benchmark 100 and price 103 give 30 - 0.97*30
                // = 0.90. It needs GetEconMark's fields.
                dValue = Math.Round((m_dTotalMark - (1 - Math.Abs(m_dTouBiaoPrice - m_dJiZhunZhi) / m_dJiZhunZhi) * m_dTotalMark), 2, MidpointRounding.AwayFromZero);
                return true;
            }


            // An unmatched name returns false, so awk_Variable leaves Accept unset.
            return false;
        }

        /// <summary>
        /// Returns the smallest valueField among the first assignedRow rows ordered by cxfValue and
        /// the first row of the unsorted copy, which seeds the minimum.
        /// </summary>
        protected decimal GetFaithLowBaoJia(DataView dv, string valueField, string cxfValue, int assignedRow, string sequenceDirection)
        {
            // ToTable copies only the rows passing the view's current filter, so the caller's
            // filter is respected and the caller's view is not re-sorted.
            DataView dv1 = new DataView(dv.ToTable());

            // The seed is read before sorting, so it comes from the copy's original row order. An
            // empty view throws here.
            decimal oMark = Convert.ToDecimal(dv1[0][valueField]);

            // sequenceDirection is appended as text, so it must be "asc" or "desc".
            dv1.Sort = cxfValue + " " + sequenceDirection;

            // assignedRow must not exceed the row count, or the indexer throws.
            for (int i = 0; i < assignedRow; i++)
            {
                if (oMark > Convert.ToDecimal(dv1[i][valueField]))
                {
                    oMark = Convert.ToDecimal(dv1[i][valueField]);
                }
            }

            return oMark;

        }

        /// <summary>
        /// Averages a price column after dropping minRemovedCount lowest and maxRemovedCount
        /// highest rows. If that would leave nothing, it averages every row instead, and it returns
        /// 0 for no rows.
        /// </summary>
        protected decimal GetAverageValue(DataView dv, string ValueField, int minRemovedCount, int maxRemovedCount)
        {
            // Working on a ToTable copy keeps the caller's filter but leaves the caller's sort and
            // rows untouched.
            DataView dv1 = new DataView(dv.ToTable());

            dv1.Sort = ValueField + " asc";

            decimal result;
            result = 0;

            // For example, prices 90, 95, 100, 105, 110 with (1,1) average 95, 100 and 105 to give
            // 100. With (3,3), 5 is not greater than 6, so all five are averaged.
            if (dv1.Count > maxRemovedCount + minRemovedCount)
            {
                for (int i = minRemovedCount; i < dv1.Count - maxRemovedCount; i++)
                {
                    decimal tempMakr;
                    tempMakr = 0;
                    // A blank or unparsable value counts as 0 but still adds to the divisor, so it
                    // pulls the average down.
                    decimal.TryParse(Convert.ToString(dv1[i][ValueField]), out tempMakr);
                    result = result + tempMakr;
                }

                return result = result / (dv1.Count - minRemovedCount - maxRemovedCount);
            }

            else if (dv1.Count > 0)
            {
                // Fallback when the trims would remove every row: the untrimmed average.
                foreach (DataRowView oRow in dv1)
                {
                    decimal tempMakr;
                    tempMakr = 0;
                    decimal.TryParse(Convert.ToString(oRow[ValueField]), out tempMakr);
                    result = result + tempMakr;
                }

                return result = result / dv1.Count;
            }

            // Reached only with an empty view, so an empty list averages to 0 instead of throwing.
            return result;

        }

        /// <summary>
        /// 按指定排序返回第assignedRow行的指定字段值
        /// </summary>
        /// <param name="dv"></param>
        /// <param name="valueField">取值字段</param>
        /// <param name="assignedRow">行号(从1开始)</param>
        /// <param name="sequenceDirection">排序方向</param>
        /// <returns></returns>
        protected decimal GetAssignedRowValue(DataView dv, string valueField, int assignedRow, string sequenceDirection)
        {
            // ToTable keeps only the rows that pass the caller's filter, so the lookup sees the
            // filtered set.
            DataView dv1 = new DataView(dv.ToTable());

            // Reapplying the filter to rows that already pass it leaves the same rows.
            dv1.RowFilter = dv.RowFilter;

            // For example, prices 90, 110, 100 sorted "asc" put 100 at assignedRow 2.
            dv1.Sort = valueField + " " + sequenceDirection;

            decimal result;
            // The count is checked on the caller's view, which matches the copy because both hold
            // the same filtered rows. Too few rows returns 0.
            if (dv.Count >= assignedRow)
            {
                try
                {
                    // Row numbers start at 1. A DBNull price gives an empty string, which fails to
                    // parse.
                    result = decimal.Parse(dv1[assignedRow - 1][valueField].ToString());
                }
                catch
                {
                    // Any parse failure yields 0, so a bidder with no price reads as a price of 0.
                    result = 0;
                }
            }
            else
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// 按指定排序返回第assignedRow行
        /// </summary>
        /// <param name="dv"></param>
        /// <param name="valueField">排序字段</param>
        /// <param name="assignedRow">行号(从1开始)</param>
        /// <param name="sequenceDirection">排序方向</param>
        /// <returns></returns>
        protected DataRow GetAssignedRow(DataView dv, string valueField, int assignedRow, string sequenceDirection)
        {
            // Same copy, filter and sort steps as GetAssignedRowValue, but it returns the whole
            // row so callers can read other columns such as ggppbsxh.
            DataView dv1 = new DataView(dv.ToTable());

            dv1.RowFilter = dv.RowFilter;

            dv1.Sort = valueField + " " + sequenceDirection;

            DataRow result;
            // Too few rows returns null, which awk_Variable handles with the null-conditional
            // operator.
            if (dv.Count >= assignedRow)
            {
                try
                {
                    // The returned row belongs to the copied table, not to the caller's table.
                    result = dv1[assignedRow - 1].Row;
                }
                catch
                {
                    result = null;
                }
            }
            else
            {
                return null;
            }

            return result;
        }
    }
}
