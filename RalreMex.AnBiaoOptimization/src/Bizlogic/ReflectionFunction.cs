/*
 * Calls an API method by reflection. Each method loads an assembly from the application base
 * directory, looks up a type by its full name, creates an instance with its parameterless
 * constructor and invokes a method taking one string, passing the JSON text. The three methods
 * differ only in the target method name and the cast applied to the result. Only the string
 * variant catches failures and returns null; the DataView and Dictionary variants let load,
 * lookup, invocation and cast exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace RalreMex.AnBiaoOptimization.Bizlogic
{
    public class ReflectionFunction
    {
        //API函数返回string
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetInvokeMethod(string dllName, string NameSpace, string jsonObject)
        {
            try
            {
                // dllName is appended directly to BaseDirectory with no separator added, so it
                // must be a file name or a path relative to the application folder.
                Assembly ass1 = Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + dllName);
                Type ty = ass1.GetType(NameSpace);//获取指定的类型
                // When the type or method is not found, a null is returned and the next use of it
                // throws; the catch below turns that into a null result.
                MethodInfo Method = ty.GetMethod("ExecuteAPI", new Type[] { typeof(string) });//获得它所包含的方法         
                object o = Activator.CreateInstance(ty);//实例化构造一个类的实例
                object[] parm = new object[] { jsonObject };//对象数组为这个方法的实参赋值 无参数方法这里要写 null
                string result = (string)Method.Invoke(o, parm);//动态调用方法     
                return result;
            }
            catch
            {
                return null;
            }
        }
        //API函数返回DataView
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataView GetInvokeMethod_DV(string dllName, string NameSpace, string jsonObject)
        {
            Assembly ass1 = Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + dllName);
            Type ty = ass1.GetType(NameSpace);//获取指定的类型
            MethodInfo Method = ty.GetMethod("ExecuteAPI_DataView", new Type[] { typeof(string) });//获得它所包含的方法         
            object o = Activator.CreateInstance(ty);//实例化构造一个类的实例
            object[] parm = new object[] { jsonObject };//对象数组为这个方法的实参赋值 无参数方法这里要写 null
            DataView dataView = (DataView)Method.Invoke(o, parm);//动态调用方法     
            return dataView;
        }

        //API函数返回Dictionary
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetInvokeMethod_List(string dllName, string NameSpace, string jsonObject)
        {
            Assembly ass1 = Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + dllName);
            Type ty = ass1.GetType(NameSpace);//获取指定的类型
            MethodInfo Method = ty.GetMethod("ExecuteAPI_List", new Type[] { typeof(string) });//获得它所包含的方法         
            object o = Activator.CreateInstance(ty);//实例化构造一个类的实例
            object[] parm = new object[] { jsonObject };//对象数组为这个方法的实参赋值 无参数方法这里要写 null
            Dictionary<string, string> dic = (Dictionary<string, string>)Method.Invoke(o, parm);//动态调用方法     
            return dic;
        }
    }
}
