/*
 * Locates assemblies in the application's folder, loads them, and creates objects from named types
 * inside them. LoadAssembly looks for a file next to the running executable, or under
 * ZaldaLioBinPath when ZaldaLioMock is set. It reports failures through Error.ErrorMsg and returns
 * null instead of throwing. The GetFormObject methods build instances with Activator. Only the
 * overload taking constructor arguments goes through LoadAssembly; the other two use
 * Assembly.Load's normal resolution. Each creation method catches its own errors, passes them to
 * MsgBox.ShowError and returns null.
 */
namespace ZaldaLio.Common
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Windows.Forms;

    /// <summary>
    /// 反射模块
    /// </summary>
    public class Reflect
    {
        /// <summary>
        /// 子系统开发模式下，通过本参数去读取win\bin 目录下的资源
        /// </summary>
        public static bool ZaldaLioMock = false;

        /// <summary>
        /// Used as the assembly folder only while ZaldaLioMock is true; it is never derived from
        /// the executable path.
        /// </summary>
        private static string _ZaldaLioBinPath = null;

        /// <summary>
        /// LoadAssembly reads this on every call while ZaldaLioMock is on, so it must be set before
        /// the first load, and changing it redirects later loads.
        /// </summary>
        public static string ZaldaLioBinPath
        {
            get
            {
                return _ZaldaLioBinPath;
            }
            set
            {
                _ZaldaLioBinPath = value;
            }
        }

        /// <summary>
        /// 根据一个程序集名称，加载相应程序集
        /// </summary>
        /// <param name="AssemblyName"></param>
        /// <returns></returns>
        public static Assembly LoadAssembly(string AssemblyName)
        {
            try
            {
                // The folder is the executable path cut at its last directory separator, so
                // "C:\app\main.exe" gives "C:\app".
                string exepath = Application.ExecutablePath;
                string apptruepath = exepath.Substring(0, exepath.LastIndexOf(Path.DirectorySeparatorChar));
                if (ZaldaLioMock)
                {
                    apptruepath = Reflect.ZaldaLioBinPath;
                }
                // A name holding a backslash is taken as a relative sub-path and always gets
                // ".dll", with no existence check, so "Plugins\Orders" loads
                // "<folder>\Plugins\Orders.dll".
                if (AssemblyName.Contains("\\"))
                {
                    return Assembly.LoadFile(apptruepath + "\\" + AssemblyName + ".dll");
                }
                string fullFilePath = apptruepath + "\\" + AssemblyName;
                // Otherwise ".dll" is preferred over ".exe". If neither exists, the bare path
                // without an extension is loaded, which fails and ends in the catch below.
                if (File.Exists((fullFilePath + ".dll")))
                {
                    fullFilePath += ".dll";
                }
                else if (File.Exists((fullFilePath + ".exe")))
                {
                    fullFilePath += ".exe";
                }
                return Assembly.LoadFile(fullFilePath);
            }
            catch (Exception ex)
            {
                Error.ErrorMsg(ex.Message);
                // Callers get null on any failure, so they must check the result before use.
                return null;
            }
        }

        public static object GetFormObject(string assemblyName, string formName)
        {
            object result = null;
            try
            {
                // Resolves by assembly name through the normal probing rules, not through
                // LoadAssembly, so ZaldaLioMock has no effect here.
                Assembly assembly = Assembly.Load(assemblyName);
                result = Activator.CreateInstance(assembly.GetType(formName));
            }
            catch (Exception ex)
            {
                MsgBox.ShowError("请联系开发人员处理：" + ex.Message, ex);
            }
            return result;
        }

        public static object GetFormObject(string assemblyName, string formName, object[] args)
        {
            object result = null;
            try
            {
                // Unlike the two-argument overload, this one honours ZaldaLioMock. A null from
                // LoadAssembly makes GetType throw, which lands in the catch.
                Assembly assembly = LoadAssembly(assemblyName);
                result = Activator.CreateInstance(assembly.GetType(formName), args);
            }
            catch (Exception ex)
            {
                MsgBox.ShowError("请联系开发人员处理：" + ex.Message, ex);
            }
            return result;
        }

        public static object GetFormObject_FromUrl(string FormUrl, object[] args)
        {
            object result = null;
            try
            {
                // FormUrl has the form "AssemblyName;Full.Type.Name". With no ';' the index fails,
                // the error is shown and null is returned.
                string ClassName = FormUrl.Split(new char[] { ';' })[1];
                string AssemblyName = FormUrl.Split(new char[] { ';' })[0];
                Assembly assembly = Assembly.Load(AssemblyName);
                result = Activator.CreateInstance(assembly.GetType(ClassName), args);
            }
            catch (Exception ex)
            {
                MsgBox.ShowError("请联系开发人员处理：" + ex.Message, ex);
            }
            return result;
        }
    }
}
