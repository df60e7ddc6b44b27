/*
 * Implements a COM event interface and keeps a reference to the hosting control, which is passed
 * in once when the multicaster is constructed.
 */
using System.Runtime.InteropServices;
using AxHOST = AxevneNia.AxfjcaControl;

namespace AxevneNia
{
    // 代表 EventMulticaster 类，它控制 ActiveX 控件上的事件订阅
    [ClassInterface(ClassInterfaceType.None)]
    public class AxfjcaControlEventMulticaster : evneNia._DfjcaControlEvents
    {
        // 父 ActiveX 控件存储在这里
        private AxHOST parentControl;

        /// <summary>
        /// NoInlining keeps the JIT from inlining this constructor into its callers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AxfjcaControlEventMulticaster(AxHOST parent)
        {
            parentControl = parent;
        }
    }
}
