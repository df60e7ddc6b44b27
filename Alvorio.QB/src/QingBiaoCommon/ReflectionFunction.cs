/*
 * Calls a JSON-taking method on a type loaded at run time. Each method loads an assembly by file
 * name from the application base directory and looks up the type by its full name, passed as
 * NameSpace. It then creates an instance with the parameterless constructor, invokes a fixed
 * public method with the one string argument and casts the result. The three methods differ in the
 * method name and return type they expect, and only the string variant swallows failures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Alvorio.QB.QingBiaoCommon
{
    public class ReflectionFunction
    {
        /// <summary>
        /// 反射调用方法
        /// </summary>
        public string GetInvokeMethod(string dllName, string NameSpace, string jsonObject)
        {
            // Any failure returns null. This covers a missing file, an unknown type (GetType gives
            // null, so GetMethod throws), a missing method or an exception from the invoked code.
            try
            {
                Type t = Assembly.LoadFrom(System.AppDomain.CurrentDomain.BaseDirectory + dllName).GetType(NameSpace);
                MethodInfo method = t.GetMethod("GetJsonResultS", new Type[] { typeof(String) });
                object instance = Activator.CreateInstance(t);
                object[] invokeArgs = new object[] { jsonObject };
                return (string)method.Invoke(instance, invokeArgs);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 反射调用方法
        /// </summary>
        public DataView GetInvokeMethod_DV(string dllName, string NameSpace, string jsonObject)
        {
            // Unlike GetInvokeMethod, failures propagate here. An exception inside the target
            // arrives wrapped in TargetInvocationException, and a result of another type makes the
            // cast throw.
            Type t = Assembly.LoadFrom(System.AppDomain.CurrentDomain.BaseDirectory + dllName).GetType(NameSpace);
            MethodInfo method = t.GetMethod("GetJsonResultS_DV", new Type[] { typeof(String) });
            object instance = Activator.CreateInstance(t);
            object[] invokeArgs = new object[] { jsonObject };
            return (DataView)method.Invoke(instance, invokeArgs);
        }

        /// <summary>
        /// 反射调用方法
        /// </summary>
        public Dictionary<string, string> GetInvokeMethod_List(string dllName, string NameSpace, string jsonObject)
        {
            Type t = Assembly.LoadFrom(System.AppDomain.CurrentDomain.BaseDirectory + dllName).GetType(NameSpace);
            MethodInfo method = t.GetMethod("GetJsonResultS_List", new Type[] { typeof(String) });
            object instance = Activator.CreateInstance(t);
            object[] invokeArgs = new object[] { jsonObject };
            return (Dictionary<string, string>)method.Invoke(instance, invokeArgs);
        }
    }

}
