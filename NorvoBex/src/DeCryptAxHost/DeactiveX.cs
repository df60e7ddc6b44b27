/*
 * Hosts a COM ActiveX control in a Windows Forms AxHost so its three string methods can be called
 * from managed code. AttachInterfaces casts the hosted object to the control's dispatch interface
 * and stores it in ocx. CreateSink then uses ocx to connect an event sink through a connection
 * point cookie, which DetachSink later disconnects. Each public method throws
 * InvalidActiveXStateException while ocx is null; otherwise it passes its argument to the control
 * and returns the control's string.
 */
using DeCryptAxHost;
using DeCryptAxSinks;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DeCryptAxHost
{
    [DesignTimeVisible(true)]
    [AxHost.Clsid("{f87e0652-4ef7-403e-802c-1baf0a74920a}")]
    internal partial class DeCryptAxControl : AxHost
    {
        private ConnectionPointCookie cookie;
        private DeCryptAxEventSink eventSink;
        private NorvoBex.CYRAVEX.DeCryptAxLib._DDeCryptAx ocx;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AttachInterfaces()
        {
            try
            {
                // If GetOcx or the cast throws, the exception is swallowed and ocx stays null, so
                // every later method call throws InvalidActiveXStateException.
                ocx = (NorvoBex.CYRAVEX.DeCryptAxLib._DDeCryptAx)GetOcx();
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CreateSink()
        {
            try
            {
                eventSink = new DeCryptAxEventSink(this);
                // This relies on ocx having been set by AttachInterfaces. If the connection fails,
                // the error is swallowed and cookie stays null.
                cookie = new ConnectionPointCookie(ocx, eventSink, typeof(NorvoBex.CYRAVEX.DeCryptAxLib._DDeCryptAxEvents));
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DetachSink()
        {
            try
            {
                // If CreateSink never assigned cookie, the resulting exception is swallowed here
                // as well.
                cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetCertFromTwiceEncryptedSK(string data)
        {
            if (ocx == null)
            {
                // The exception message is looked up in the string table by its numeric key.
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74532), ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetCertFromTwiceEncryptedSK(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetDeCryptSK(string data)
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(74504), ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetDeCryptSK(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string GetLastError()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException(StringTable.StringTable.GetString2(9356), ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetLastError();
        }
    }
}
namespace DeCryptAxSinks
{
    [ClassInterface(ClassInterfaceType.None)]
    internal class DeCryptAxEventSink : NorvoBex.CYRAVEX.DeCryptAxLib._DDeCryptAxEvents
    {
        /// <summary>
        /// The sink defines no event handlers of its own and only keeps the control that created
        /// it.
        /// </summary>
        private DeCryptAxControl parent;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DeCryptAxEventSink(DeCryptAxControl control)
        {
            parent = control;
        }
    }
}
