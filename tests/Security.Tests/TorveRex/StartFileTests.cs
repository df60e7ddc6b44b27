using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Alvorio.Data;
using TorveRex;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.@global;
using Xunit;
using ZaldaLio.Common;

namespace Security.Tests.TorveRexPart
{
    /// <summary>
    /// A project file on TorveRex.exe's command line: Main unpacks it, reads its region
    /// (T_ProjectInfo.DQInfo) and opens it only in the edition whose region database accepts it,
    /// among the editions registered as openers of project files (GetAllInstalledTools).
    /// </summary>
    public class StartFileTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "startfile-" + Guid.NewGuid().ToString("N"));
        private readonly bool wasMock = TBContext.Instance.IsMock;
        private readonly string wasBin = TBContext.Instance.BinPath;

        public StartFileTests()
        {
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(Path.Combine(bin, "BasicDB"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BasicDB", "ZJOpenGC.db3"), Path.Combine(bin, "BasicDB", "ZJOpenGC.db3"));
            TBContext.Instance.IsMock = true;
            TBContext.Instance.BinPath = bin;
            BasicDB.Instance.InitDB();
            MsgBox.ZaldaLioMock = true;
        }

        public void Dispose()
        {
            MsgBox.ZaldaLioMock = false;
            TBContext.Instance.IsMock = wasMock;
            TBContext.Instance.BinPath = wasBin;
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>A packed project (its data file p.tbp under the project password) of the region.</summary>
        private string Project(string region)
        {
            string folder = Path.Combine(root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "p.tbp"), new byte[0]);
            ProjectDB db = new ProjectDB(Path.Combine(folder, "p.tbp"));
            db.ExecuteNonQuery("create table T_ProjectInfo (DQInfo text, UseZBTempCode text)");
            db.ExecuteNonQuery("insert into T_ProjectInfo (DQInfo, UseZBTempCode) values (@DQInfo, @UseZBTempCode)", new P<string>(region), new P<string>("T1"));
            db.CloseConn();
            string zip = Path.Combine(root, Path.GetFileName(folder) + ".zip");
            Assert.Equal("", new TorveRex.Bizlogic.Common.ZipFile().MakeZipFile(folder, new[] { folder }, zip, 6, "to:/", "", false));
            return zip;
        }

        [Fact]
        public void A_project_file_opens_here_only_when_this_editions_region_database_takes_its_region_else_in_the_installed_edition_that_does()
        {
            MethodInfo read = typeof(frmScreen).Assembly.GetType("TorveRex.Program").GetMethod("GetProjectDQInfo", BindingFlags.NonPublic | BindingFlags.Static);
            BasicDB.ProjectInfo here = (BasicDB.ProjectInfo)read.Invoke(null, new object[] { Project(BasicDB.Instance.SoftWareArea) });
            BasicDB.ProjectInfo other = (BasicDB.ProjectInfo)read.Invoke(null, new object[] { Project("某某专区") });

            Assert.Equal(BasicDB.Instance.SoftWareArea, here.DQInfo);
            Assert.Equal("T1", here.UseZBTempCode);
            Assert.True(BasicDB.Instance.GetIsSupportExe(here, BasicDB.Instance, false));
            Assert.True(BasicDB.Instance.GetIsSupportExe(here, BasicDB.Instance, true));
            // Another region's file: neither this edition's region nor one of its database's regions.
            Assert.Equal("某某专区", other.DQInfo);
            Assert.False(BasicDB.Instance.GetIsSupportExe(other, BasicDB.Instance, false));
            Assert.False(BasicDB.Instance.GetIsSupportExe(other, BasicDB.Instance, true));

            // An edition installed elsewhere, registered as Install does it under Mono (command
            // "<folder>/TorveRex.exe "%1"", key name lower-cased by Mono's registry store), with
            // its Start.exe and a region database that also takes 某某专区.
            string edition = Path.Combine(root, "other");
            Directory.CreateDirectory(Path.Combine(edition, "BasicDB"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BasicDB", "ZJOpenGC.db3"), Path.Combine(edition, "BasicDB", "ZJOpenGC.db3"));
            DB db = new DB(Path.Combine(edition, "BasicDB", "ZJOpenGC.db3"), "AlvorioBZBTB", ProviderType.SQLite);
            db.ExecuteNonQuery("insert into DQBasicInfo (SoftWare, IsShowPBBF) values ('某某专区', '1')");
            db.CloseConn();
            File.WriteAllBytes(Path.Combine(edition, "Start.exe"), new byte[0]);
            string key = Guid.NewGuid().ToString("N") + "TorveRex";
            Registry.ClassesRoot.CreateSubKey(key + @"\Shell\open\command").SetValue("", Path.Combine(edition, "TorveRex.exe") + " \"%1\"");
            try
            {
                string[] tools = (string[])read.DeclaringType.GetMethod("GetAllInstalledTools", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                Assert.Contains(Path.Combine(edition, "Start.exe"), tools);
                BasicDB installed = new BasicDB(Path.Combine(edition, "Start.exe"));
                Assert.True(installed.GetIsSupportExe(other, installed, true));
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(key);
            }
        }
    }
}
