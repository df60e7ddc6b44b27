/*
 * Builds a ZXGXInterface from the caller's request string and returns the string its CheckNetWork
 * call gives back, and any exception is passed on to the caller.
 */
using System;
using System.Runtime.CompilerServices;
using SDKZXG;

namespace App.Network
{
    internal class NetworkCheckRunner
    {
        /// <summary>
        /// 检测网络连接状态
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String CheckNetwork(String request)
        {
            try
            {
                // A null request throws here, before any interface is built.
                var _json = request.ToString();
                //调用联网核查
                ZXGXInterface pojo = new ZXGXInterface(_json);
                //返回响应字符串
                return pojo.CheckNetWork();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
