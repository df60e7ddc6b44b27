using System.Management;
using System.Net.NetworkInformation;

using System.Windows.Forms;
using System.Xml.XPath;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Description of SystemHelper.
    /// </summary>
    public class SystemHelper
    {
        /// <summary>
        /// 判断USB端口状态
        /// </summary>
        /// <returns></returns>
        public static bool BQPortStatus()
        {
           // Always reports false, so every caller takes the port-inactive path.
           return  false;
        }
    }
}
