/*
 * Obtains the event connection point of a COM object that implements IConnectionPointContainer;
 * the constructor throws InvalidCastException for any other object. Init looks the point up by an
 * interface ID built from a fixed byte array, then stores it together with a new empty sink list.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;   
namespace NorvoBex.CYRAVEX.DeCryptAxLib
{
    internal sealed class _DDeCryptAxEvents_EventProvider : _DDeCryptAxEvents_Event, IDisposable
    {
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;
        private IConnectionPointContainer m_ConnectionPointContainer;


        public _DDeCryptAxEvents_EventProvider(Object obj1 )
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)obj1;
        }
        /// <summary>
        /// GC回收函数
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            //new 一个连接点
            IConnectionPoint cp = null;
        // The Guid(byte[]) constructor requires exactly 16 bytes.
        byte[] bytes = new byte[]{
          0xAC, 0xAA, 0xE7, 0x3F, 0xE5, 0x96, 0xCC, 0x48, 0xB9, 0x7E, 0x2A, 0x70,
          0x47, 0x2E, 0x05, 0xFA
        };
            //转成ID
            Guid arG = new System.Guid(bytes);
            //从容器中获得点
            m_ConnectionPointContainer.FindConnectionPoint(ref arG,out cp);
            m_ConnectionPoint = cp;
            // The sink list starts empty every time Init runs.
            m_aEventSinkHelpers = new ArrayList();
        }
    }
}
