using System;
using NetFwTypeLib;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// Windows Firewall exceptions (written for the build: PDFShowHelper.getAvaliablePort calls
    /// INetFwManger.NetFwAddPorts but the first commit holds no copy; the interfaces are 019's
    /// NetFwTypeLib). Where the firewall manager is missing (no HNetCfg.FwMgr, as off Windows) or
    /// refuses, nothing is added: a firewall failure does not stop the port search.
    /// </summary>
    public static class INetFwManger
    {
        /// <summary>
        /// Opens <paramref name="port"/> under <paramref name="name"/>, unless an entry for that
        /// port and protocol is there already. "TCP" opens TCP; any other value opens UDP (the
        /// caller passes "" for its "…UDP" entry).
        /// </summary>
        public static void NetFwAddPorts(string name, int port, string protocol)
        {
            try
            {
                Type mgrType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
                Type portType = Type.GetTypeFromProgID("HNetCfg.FWOpenPort");
                if (mgrType == null || portType == null)
                    return;
                INetFwMgr mgr = (INetFwMgr)Activator.CreateInstance(mgrType);
                NET_FW_IP_PROTOCOL_ proto = "TCP".Equals(protocol, StringComparison.OrdinalIgnoreCase)
                    ? NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP
                    : NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
                INetFwOpenPorts ports = mgr.LocalPolicy.CurrentProfile.GloballyOpenPorts;
                foreach (INetFwOpenPort existing in ports)
                {
                    if (existing.Port == port && existing.Protocol == proto)
                        return;
                }
                INetFwOpenPort open = (INetFwOpenPort)Activator.CreateInstance(portType);
                open.Name = name;
                open.Port = port;
                open.Protocol = proto;
                open.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
                open.Enabled = true;
                ports.Add(open);
            }
            catch (Exception ex)
            {
                Golobal.Log.Info("添加防火墙例外失败：" + name, ex);
            }
        }
    }
}
