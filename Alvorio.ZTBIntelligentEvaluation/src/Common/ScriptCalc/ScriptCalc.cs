/*
 * Evaluates an arithmetic expression of decimal numbers, the operators + - * /, parentheses and
 * named tokens, and returns a decimal. CalcStr works in two passes. The first pass scans the text
 * and uses an operator stack to build a postfix string of '|'-separated tokens. The second pass
 * evaluates that string with a value stack. Named tokens, including function-style text such as
 * "f(x)", are passed whole to a caller-supplied callback for their values. An instance keeps an
 * expression in L and evaluates it on each read of Val, using the Variable event as that callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Alvorio.ZTBIntelligentEvaluation.Common.ScriptCalc
{
    public class ScriptCalc
    {
        /// <summary>
        /// The handler receives the token text by ref and must set Value and set Accept to 1;
        /// CalcStr throws for any other Accept value, naming the token.
        /// </summary>
        public delegate void VariableEventHandler(ref string Variable, ref decimal Value, ref short Accept);
        /// <summary>
        /// Val passes this event as the callback, so with no subscribers every named token in L
        /// makes evaluation throw.
        /// </summary>
        public event VariableEventHandler Variable;


        string _Expression;
        public string L
        {
            get { return _Expression; }
            set { _Expression = value; }
        }

        /// <summary>
        /// Each read recalculates from L; nothing is cached, so results follow later changes to L
        /// or to the event's handlers.
        /// </summary>
        public decimal Val
        {
            get
            {
                return CalcStr(L, Variable);
            }
        }


        #region 计算表达式
        /// <summary>
        /// 计算表达式(可带变量)
        /// </summary>
        /// <param name="Expression">正规表达式</param>
        /// <returns>返回计算结果</returns>
        public static decimal CalcStr(string Expression)
        {
            // With no callback, any named token in the expression throws "变量未赋值".
            return CalcStr(Expression, null);
        }
        /// <summary>
        /// 计算表达式
        /// <para>可算加减乘除</para>
        /// <para>可取得变量值带入计算</para>
        /// <para>可带括号()可判断</para>
        /// </summary>
        /// <param name="Expression">正规表达式</param>
        /// <typeparam name="sVariable">变量名</typeparam>
        /// <typeparam name="dValue">变量对应值</typeparam>
        /// <typeparam name="shAccept">对Variable的处理确认标志：为其它，表示无变量处理；为1，表示已处理变量；为255,表示用户终止计算，并返回Variable给调用程序查询</typeparam>
        /// <returns>返回表达式计算结果</returns>
        /// <example>
        ///  计算不带变量的表达式：
        /// <code>Response.Write(ScriptCalc.CalcStr("1-2-3-4-5*67*(55+100)"));</code>
        ///  计算带变量的表达式：
        /// <code>
        ///  Response.Write(ScriptCalc.CalcStr("1-2-a-b-5*67*(55+100)", 
        ///  new ScriptCalc.VariableEventHandler(delegate(ref string Variable, ref decimal Value, ref short Accept)
        ///  {
        ///      switch (Variable)
        ///      {
        ///          case "a":
        ///              Value = Convert.ToDecimal(a.Value);
        ///              Accept = 1;
        ///              break;
        ///          case "b":
        ///              Value = Convert.ToDecimal(b.Value);
        ///              Accept = 1;
        ///              break;
        ///      }
        ///  }
        ///  )));
        /// </code>
        /// </example>

        public static decimal CalcStr(string Expression, VariableEventHandler outfun)
        {
            //定义一个栈
            Stack<string> stackOperate = new Stack<string>();
            // For example, "1+2*3" becomes "1|2|3|*|+|", and the trailing '|' yields the empty
            // token that stops evaluation.
            string suffixExpress = "";	//后缀的表达式，结果为：操作数|操作数|操作符
            int pos = 0;				//字符串Expression的单位索引初始值为0
            string Nums;				//单字或组合字到用"|"结束为一个操作数，放在suffixExpress里
            while (pos < Expression.Length) 	//将Expression以中缀变后缀方式赋与suffixExpress
            {
                switch (Expression[pos])
                {
                    case ' '://如果Expression[pos]是空白，跳过
                        pos++; break;
                    default:
                        // A '-' right after '(' is read by GetNum as a sign. So "(-3" gives the
                        // literal -3, and a leading '-' also counts as a sign at position 0.
                        if (Char.IsNumber(Expression[pos]) || (pos == 0 && Expression[pos] == '-') || (pos > 0 && Expression[pos - 1] == '(' && Expression[pos] == '-')) //如果是数字或是负数
                        {
                            // GetNum advances pos past the whole literal, so no pos++ is needed
                            // here.
                            suffixExpress += GetNum(Expression, ref pos) + "|";
                            break;
                        }
                        else if (Expression[pos].ToString() == "(") //如果是左括号
                        {
                            stackOperate.Push("(");
                            pos++; break;
                        }
                        else if (Expression[pos].ToString() == ")") //如果是右括号
                        {
                            string popOp = "";	//在stackOperate栈中弹出到操作符char型
                            // The matching "(" is popped and discarded; a ")" with no open "("
                            // empties the stack, and Pop then throws InvalidOperationException.
                            while ((popOp = stackOperate.Pop()) != "(")
                            {
                                suffixExpress += popOp + "|";
                            }
                            pos++; break;
                        }
                        else if (IsOperate(Expression[pos]))  //如果是操作符（"+":43	"-":45	"*":42	"/":47	"(":40	")":41）
                        {
                            string curOp = Expression[pos].ToString();	//在Expression[pos]里当前的操作符(+,-,*,/)
                            // verifyOperatorPriority is true only for * or / over + or -, so equal
                            // priority also pops, giving left-to-right order: "1-2+3" becomes
                            // "1|2|-|3|+|" = 2, while "1+2*3" pushes '*' above '+'.
                            while (stackOperate.Count > 0 && stackOperate.Peek() != "(" && !verifyOperatorPriority(curOp, stackOperate.Peek()))					//如果stackOperate栈中有数据，表示有操作符还没有匹配到操作数。
                            {
                                string peekOp = stackOperate.Peek();	//临时取得stackOperate中取得当前操作符的栈顶的操作符char类型
                                // Top operators of equal or higher priority are moved to the
                                // output, one by one, until a '(' or a lower-priority operator
                                // is on top.
                                if (peekOp != "(" && !verifyOperatorPriority(curOp, peekOp))//当不是"("并且When the curOp priority is greater than peekOp，将curOp存入stackOperate栈
                                {
                                    // curOp priority <=peekOp,将peekOp斥出并凿入suffixExpress 
                                    suffixExpress += stackOperate.Pop() + "|";
                                }
                            }
                            // The current operator waits on the stack until a lower-priority
                            // operator, a ')' or the end of input releases it.
                            stackOperate.Push(curOp);
                            pos++; break;
                        }
                        else if (!Char.IsNumber(Expression[pos]))
                        {
                            //变量通过解析正则表达式进行动态解析
                            Nums = new Regex(@"[A-Za-z0-9\[\]]*(\((?<V>([^()]*|\((?<C>)|\)(?<-C>))*(?(C)(?!)))\))?").Match(Expression, pos).Value;
                            // The match is empty when the character at pos is none of those, for
                            // example '%'.
                            if (string.IsNullOrEmpty(Nums))
                            {
                                Nums = Expression + "|"; //避免死循环
                            }
                            if (Nums.Contains("("))//如果此字串包含"("，作为函数处理
                            {
                                // k tracks nesting depth from pos; the scan stops on the ')' that
                                // brings it back to zero, so "f(a,(b))+1" yields the token
                                // "f(a,(b))".
                                int k = 0;
                                int p = pos;
                                //解析函数内部的()，去除最外层的()
                                for (; p < Expression.Length; p++)
                                {
                                    if (Expression[p] == '(')
                                        k++;
                                    else if (Expression[p] == ')')
                                    {
                                        k--;
                                        if (k == 0)
                                            break;
                                    }
                                }
                                Nums = Expression.Substring(pos, p - pos + 1);
                                pos += Nums.Length;
                                Nums += "|";
                            }
                            else//否则作为变量处理
                            {
                                // Drops the '|' added by the fallback above.
                                if (Nums.EndsWith("|"))
                                    Nums = Nums.Substring(0, Nums.Length - 1);
                                pos += Nums.Length;
                                Nums += "|";
                            }
                            // The whole name or function text becomes one token, which the
                            // evaluation pass hands to the callback unchanged.
                            suffixExpress += Nums;
                            break;
                        }
                        else
                        {
                            throw new Exception("null keyword!");
                        }
                }
            }
            // Operators still waiting are emitted from the top down, so the most recently pushed
            // one is applied first.
            while (stackOperate.Count != 0) 				//将stackOperate栈中所有数据赋于suffixExpress
            {
                suffixExpress += stackOperate.Pop() + "|";
            }
            #region 计算suffixExpress
            Stack<decimal> Res = new Stack<decimal>(); 	//用来存储解析后的表达式的栈
            string[] suffixExpressArr = suffixExpress.Split('|'); 
            for (int i = 0; i < suffixExpressArr.Length; i++)
            {
                // Evaluation stops at the first empty token, which is normally the one after the
                // final '|'.
                if (suffixExpressArr[i] == "") break;	//如果为空
                // Requiring length > 1 keeps a lone "-" operator from being read as a negative
                // number, while "-3" passes.
                if (Char.IsNumber(suffixExpressArr[i], 0) || (suffixExpressArr[i].Length > 1 && suffixExpressArr[i][0] == '-'))	//如果是数字或是负数
                {
                    // Convert.ToDecimal reads the literal with the invariant culture, matching
                    // the '.' that GetNum writes.
                    Res.Push(Convert.ToDecimal(suffixExpressArr[i], CultureInfo.InvariantCulture));
                }
                else if (IsOperate(suffixExpressArr[i][0]))//如果是操作符
                {
                    // The right operand is popped first because it was pushed last: "8|2|/" gives
                    // 8 / 2 = 4.
                    decimal operand2 = Res.Pop();	//decimal型的操作数2
                    decimal operand1 = Res.Pop();	//decimal型的操作数1
                    Res.Push(calculate(operand1, operand2, suffixExpressArr[i]));
                }
                else
                {
                    decimal _val = 0;
                    short _Accept = 0;
                    if (outfun != null)
                        outfun(ref suffixExpressArr[i], ref _val, ref _Accept);
                    if(_Accept!=1)throw new Exception("变量未赋值："+suffixExpressArr[i]);
                    Res.Push(_val);
                }
            }
            #endregion
            // An empty or all-space expression leaves nothing on the stack, so this Pop throws
            // InvalidOperationException.
            return Res.Pop();	//返回最终的计算结果
        }
        #endregion
        //Get数字
        private static string GetNum(string Expression, ref int pos)
        {
            // Reads an optional leading '-', then digits, then at most one '.' with its fraction
            // digits; "-12.5*2" gives "-12.5" and leaves pos on '*'.
            string ResStr = "";
            bool isFirst = true;
            // isFirst lets '-' be taken only as the first character, so the '-' in "3-4" ends the
            // literal "3".
            while (pos < Expression.Length && (Char.IsNumber(Expression[pos]) || (isFirst && Expression[pos] == '-')))
            {
                ResStr += Expression[pos].ToString();
                pos++;
                isFirst = false;
            }
            // A second '.' is not consumed, so "1.2.3" yields "1.2" and scanning resumes at the
            // next '.'.
            if (pos < Expression.Length && Expression[pos] == '.')
            {
                ResStr += ".";
                pos++;
                while (pos < Expression.Length && Char.IsNumber(Expression[pos]))
                {
                    ResStr += Expression[pos].ToString();
                    pos++;
                }
            }
            return ResStr;
        }
        /// <summary>
        /// 判断操作符operator2的优先级是否小于操作数operator1的优先级，如果小于则返回true，否则false
        /// </summary>
        private static bool verifyOperatorPriority(string Operator1, string Operator2)
        {
            // Only the two high-priority operators over the two low-priority ones return true; any
            // other pair, including equal priorities, returns false.
            if (Operator1 == "*" && Operator2 == "+")
                return true;
            if (Operator1 == "*" && Operator2 == "-")
                return true;
            if (Operator1 == "/" && Operator2 == "+")
                return true;
            if (Operator1 == "/" && Operator2 == "-")
                return true;
            return false;
        }
        /// <summary>
        /// 获取操作运算的结果 operand1 operator operand2
        /// </summary>
        private static decimal calculate(decimal operand1, decimal operand2, string operator2)
        {
            switch (operator2)
            {
                case "*": return operand1 * operand2;
                // Decimal division by zero throws DivideByZeroException, and results too large for
                // decimal throw OverflowException.
                case "/": return operand1 / operand2;
                case "+": return operand1 + operand2;
                case "-": return operand1 - operand2;
            }
            return operand1;
        }
        /// <summary>
        /// 判断为操作符
        /// </summary>
        private static bool IsOperate(char op)
        {
            // Parentheses are not included here because CalcStr handles '(' and ')' in separate
            // branches before it calls this test.
            switch (op)
            {
                case '+':
                case '-':
                case '*':
                case '/':
                    return true;
                default:
                    return false;
            }
        }
    }
}
