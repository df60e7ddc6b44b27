// Stands in for Start.exe, the maker's launcher, which no part holds: TorveRex.exe's Install
// registers it as the program the project file types open with, and Program.GetAllInstalledTools
// takes an edition's folder as installed only where it lies. This starts TorveRex.exe beside it
// with the same arguments.
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Start
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            Process.Start(Path.Combine(folder, "TorveRex.exe"), string.Join(" ", args.Select(a => "\"" + a + "\"")));
        }
    }
}
