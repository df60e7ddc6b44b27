using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
namespace NorvoBex.CYRAVEX.AxDeCryptAxLib
{
	/// <summary>
	/// This class contains all the events raised by AxDeCryptAxLib.AxDeCryptAx
	/// </summary>

    [ClassInterface(ClassInterfaceType.None)]
    internal class AxDeCryptAxEventMulticaster : NorvoBex.CYRAVEX.DeCryptAxLib._DDeCryptAxEvents
	{
		
		 /// <summary>
		 /// Kept so events raised by the control can be forwarded to the host; the event interface
		 /// declares no handlers here.
		 /// </summary>
		 AxDeCryptAx parent;

		internal AxDeCryptAxEventMulticaster(AxDeCryptAx parent)
		{
			this.parent=parent;
		}
	}

	/// <summary>
	/// This class represents the creatable and remotable class CDeCryptAx declared 
	/// in Type Library AxDeCryptAxLib.
	/// Use this class to create an instance of CDeCryptAx.
	/// (This type is also fully scriptable.)
    /// </summary>
	/// <remarks>
	/// Registered ProgIDs :
	/// <list type="table">
	/// <listheader><term>ProgId</term><description>Name</description></listheader>
	/// <item><term></term><description>DECRYPTAX.DeCryptAxCtrl.1</description></item>
	/// </list>
	/// </remarks>

	[ClsidAttribute("{f87e0652-4ef7-403e-802c-1baf0a74920a}")]
    [DesignTimeVisible(true)]
	internal class AxDeCryptAx : AxHost
	{
		
		private AxHost.ConnectionPointCookie cookie;
		private AxDeCryptAxEventMulticaster eventMulticaster;
		private NorvoBex.CYRAVEX.DeCryptAxLib._DDeCryptAx ocx;

		/// <summary>
		/// Initializes the host with the CLSID of the ActiveX control.
        /// </summary>
		public AxDeCryptAx() : 
         base("f87e0652-4ef7-403e-802c-1baf0a74920a")
		{
        }

		/// <summary>
		/// Called when the attached ActiveX control has been created.
		/// </summary>
		protected override void AttachInterfaces() 
		{
                // A failed cast leaves ocx null, and every method below then throws
                // InvalidActiveXStateException instead of a cast error.
                try 
			    {
				 this.ocx = (NorvoBex.CYRAVEX.DeCryptAxLib._DDeCryptAx) GetOcx();
			    }
			    catch (Exception) 
			    {
			    }
		}

		/// <summary>
		/// Creates the event sinks.
		/// </summary>
		protected override void CreateSink() 
		{
			try 
			{
				this.eventMulticaster = new AxDeCryptAxEventMulticaster(this);
				// Sinks events on ocx; if attach failed the null ocx makes this throw, and the
				// swallowed exception leaves cookie null.
				cookie = new AxHost.ConnectionPointCookie(this.ocx,this.eventMulticaster,typeof(NorvoBex.CYRAVEX.DeCryptAxLib._DDeCryptAxEvents)); 
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Detaches the event sinks.
		/// </summary>
		protected override void DetachSink() 
		{
			try 
			{
				// A null cookie throws here too, and that exception is deliberately swallowed.
				cookie.Disconnect();
			}
			catch(Exception)
			{
			}
		}


		public virtual string GetCertFromTwiceEncryptedSK(string bstrEncryptedTwiceSymKey) 
		{
			// Each wrapper checks ocx first so that calling before the control is created gives a
			// clear AxHost state error rather than a NullReferenceException.
			if ( ocx == null ) 
			{
				throw new AxHost.InvalidActiveXStateException("GetCertFromTwiceEncryptedSK", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.GetCertFromTwiceEncryptedSK(bstrEncryptedTwiceSymKey);
		}

		public virtual string GetDeCryptSK(string strEncryptedSK) 
		{
			if ( ocx == null ) 
			{
				throw new AxHost.InvalidActiveXStateException("GetDeCryptSK", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.GetDeCryptSK(strEncryptedSK);
		}

		public virtual string GetLastError() 
		{
			if ( ocx == null ) 
			{
				throw new AxHost.InvalidActiveXStateException("GetLastError", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.GetLastError();
		}

	}
}
