using System;
using System.Reflection;

namespace Security.Tests.AlvorioXSDHelper
{
    /// <summary>
    /// Runs a static method of the tests in an application domain whose base folder is the test output folder
    /// with a trailing separator, as an installed program's is (and, if given, the program's settings file): the engine builds its paths as
    /// BaseDirectory + "Temp\\…", and the test host's domain gives the folder without the separator.
    /// </summary>
    public sealed class InProgramFolder : MarshalByRefObject
    {
        public static object Run(Type type, string method, params object[] args)
        {
            return RunWithConfig(null, type, method, args);
        }

        /// <summary>The same, with the program's settings read from configFile.</summary>
        public static object RunWithConfig(string configFile, Type type, string method, params object[] args)
        {
            InProgramFolder runner;
            lock (Domains)
            {
                string key = configFile ?? "";
                if (!Domains.TryGetValue(key, out runner))
                {
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + System.IO.Path.DirectorySeparatorChar;
                    AppDomainSetup setup = new AppDomainSetup { ApplicationBase = baseDir };
                    if (configFile != null)
                        setup.ConfigurationFile = configFile;
                    // The domains stay loaded for the test run: unloading them under Mono while other
                    // tests run can bring the test host down.
                    AppDomain domain = AppDomain.CreateDomain("program-folder-" + Domains.Count, null, setup);
                    runner = (InProgramFolder)domain.CreateInstanceAndUnwrap(
                        typeof(InProgramFolder).Assembly.FullName, typeof(InProgramFolder).FullName);
                    Domains[key] = runner;
                }
            }
            return runner.Invoke(type.AssemblyQualifiedName, method, args);
        }

        private static readonly System.Collections.Generic.Dictionary<string, InProgramFolder> Domains =
            new System.Collections.Generic.Dictionary<string, InProgramFolder>();

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public object Invoke(string typeName, string method, object[] args)
        {
            try
            {
                return Type.GetType(typeName, true).GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                throw new Exception(e.InnerException.ToString());
            }
        }
    }
}
