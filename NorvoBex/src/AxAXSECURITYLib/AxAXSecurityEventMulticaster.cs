/*
 * Defines a COM event sink implementing _DAXSecurityEvents that keeps the AxAXSecurity instance it
 * was constructed with.
 */
namespace AxAXSECURITYLib {
    
    
	/// <summary>
	/// ClassInterfaceType.None makes COM see only the implemented event interface, with no
	/// generated class interface.
	/// </summary>
	[System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class AxAXSecurityEventMulticaster : AXSECURITYLib._DAXSecurityEvents {
		
		private AxAXSecurity parent;
		
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public AxAXSecurityEventMulticaster(AxAXSECURITYLib.AxAXSecurity parent) {
			this.parent = parent;
		}
	}
}
