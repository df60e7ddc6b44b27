using System;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace Alvorio.PingBiao.QingBiao
{
    /// <summary>
    /// The maker's runner of a region's 清标 checks (missing from the first commit), as 007's OldQingDanPlug
    /// calls it: the checks themselves are in the region's plug-in (QingBiaoSoft.dll, loaded from the path
    /// given), in the class that has QingBiaoReset and CheckItem; this runs them on the caller's database
    /// and connection and passes the plug-in's progress on through processEvent.
    /// </summary>
    public class QingBiaoHelper
    {
        /// <summary>A step of the checks: its name, the unit and unit project it is at, and the percent done.</summary>
        public delegate void ProcessHandle(string stepName, string dWName, string dWGCName, int process);

        public event ProcessHandle processEvent;

        private readonly object checker;
        private readonly MethodInfo reset;
        private readonly MethodInfo checkItem;

        /// <summary>Loads the plug-in; one without a class that checks throws.</summary>
        public QingBiaoHelper(string pluginPath)
        {
            Assembly plugin = Assembly.LoadFile(pluginPath);
            Type type = plugin.GetTypes().FirstOrDefault(t => t.GetMethod("QingBiaoReset") != null && t.GetMethod("CheckItem") != null);
            if (type == null)
            {
                throw new InvalidOperationException(pluginPath + " has no 清标 checks (QingBiaoReset, CheckItem).");
            }
            checker = Activator.CreateInstance(type);
            reset = type.GetMethod("QingBiaoReset");
            checkItem = type.GetMethod("CheckItem");
            EventInfo progress = type.GetEvent("processEvent");
            if (progress != null)
            {
                progress.AddEventHandler(checker, Delegate.CreateDelegate(progress.EventHandlerType, this, typeof(QingBiaoHelper).GetMethod("OnProcess", BindingFlags.Instance | BindingFlags.NonPublic)));
            }
        }

        private void OnProcess(string stepName, string dWName, string dWGCName, int process)
        {
            ProcessHandle handler = processEvent;
            if (handler != null)
            {
                handler(stepName, dWName, dWGCName, process);
            }
        }

        /// <summary>Clears the results of the named checks ("ALL": every check) from the database.</summary>
        public void QingBiaoReset(string checkItems, object db, DbConnection conn, string areaCode, string projectType)
        {
            Invoke(reset, checkItems, db, conn, areaCode, projectType);
        }

        /// <summary>Runs the named checks ("ALL": every check) of the bid list against the tender list.</summary>
        public void CheckItem(string checkItems, string zbType, string tbType, object db, DbConnection conn, string areaCode, string projectType)
        {
            Invoke(checkItem, checkItems, zbType, tbType, db, conn, areaCode, projectType);
        }

        private void Invoke(MethodInfo method, params object[] args)
        {
            try
            {
                method.Invoke(checker, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
