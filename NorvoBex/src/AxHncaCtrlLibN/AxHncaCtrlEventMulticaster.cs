/*
 * Derives from _DHncaCtrlEvents and keeps the AxHncaCtrl it is built for; the constructor only
 * stores that parent, and no other members are declared.
 */
using System.Runtime.InteropServices;
using Microsoft.CSharp;
using System.Windows.Forms.Design;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using AxHost = System.Windows.Forms.AxHost;
using System.Windows.Forms;
using System.Security.Permissions;
namespace AxHncaCtrlLibN {
    /// <summary>
    /// No class interface is generated for COM clients.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxHncaCtrlEventMulticaster : HncaCtrlLibN._DHncaCtrlEvents {
        private AxHncaCtrl parent;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AxHncaCtrlEventMulticaster(AxHncaCtrl parent) : base() {
            this.parent = parent;
        }
    }
}
