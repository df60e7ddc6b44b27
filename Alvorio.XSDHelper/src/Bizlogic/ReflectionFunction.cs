using Alvorio.XSDHelper.Bizlogic;
using Alvorio.ZTBIntelligentEvaluation.Common;
using System;
using System.Reflection;

namespace Alvorio.XSDHelper.Bizlogic
{
    public class ReflectionFunction
    {
        /// <summary>
        /// 反射获取xsd等版本
        /// </summary>
        /// <param name="areaCode"></param>
        /// <param name="methodName"></param>
        /// <param name="jsonObject"></param>
        /// <returns></returns>
        public string GetInvokeMethod(string areaCode, string methodName, string jsonObject)
        {
            try
            {
                Type t = GetInstance(areaCode);
                MethodInfo mi = t.GetMethod(methodName, new Type[] { typeof(string) });
                object instance = Activator.CreateInstance(t);

                object[] parameters = new object[1];
                parameters[0] = jsonObject;

                return (string)mi.Invoke(instance, parameters);
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("反射调用函数异常" + methodName + System.Environment.NewLine + ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Area codes name a namespace, e.g. "DQZenbeNo" resolves
        /// Alvorio.XSDHelper.DQZenbeNo.AreaXSDInfoNew. Type.GetType without an assembly name
        /// searches only the calling assembly and mscorlib.
        /// </summary>
        private Type GetInstance(string DQXiaQu)
        {
            Type t = Type.GetType("Alvorio.XSDHelper." + DQXiaQu + ".AreaXSDInfoNew");
            if (t != null)
            {
                return t;
            }
            t = Type.GetType("Alvorio.XSDHelper.Common.AreaXSDInfo");
            return t;
        }
    }
}
