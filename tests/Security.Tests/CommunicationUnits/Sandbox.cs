using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

namespace Security.Tests.CommunicationUnitsTests
{
    /// <summary>
    /// Runs product code as a program with its own App.config would: a new AppDomain whose
    /// configuration file holds the given appSettings (server addresses of the stand-ins), so
    /// that the code's static settings are read afresh. T is a MarshalByRefObject of the test
    /// assembly that makes the calls inside the domain.
    /// </summary>
    public sealed class Sandbox<T> : IDisposable where T : MarshalByRefObject
    {
        private readonly AppDomain domain;
        private readonly string configFile;
        public readonly T Runner;

        public Sandbox(IDictionary<string, string> settings)
        {
            configFile = Path.Combine(Path.GetTempPath(), "sandbox-" + Guid.NewGuid().ToString("N") + ".config");
            using (StreamWriter writer = new StreamWriter(configFile))
            {
                writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                writer.WriteLine("<configuration><appSettings>");
                foreach (KeyValuePair<string, string> setting in settings)
                {
                    writer.WriteLine("<add key=\"" + SecurityElement.Escape(setting.Key) + "\" value=\"" + SecurityElement.Escape(setting.Value) + "\" />");
                }
                writer.WriteLine("</appSettings></configuration>");
            }
            AppDomainSetup setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = configFile,
            };
            domain = AppDomain.CreateDomain("Sandbox" + Guid.NewGuid().ToString("N"), null, setup);
            Runner = (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            File.Delete(configFile);
        }
    }
}
