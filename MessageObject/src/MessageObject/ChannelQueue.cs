using System;
using System.Collections.Generic;

namespace MessageObject
{
    /// <summary>
    /// The remoting object that DetectionTool2 serves (a well-known singleton on an IPC channel)
    /// and IPCCheckServer calls: every message sent goes into the static queue qMsg of the
    /// serving process, which the tool's forms read. qMsg stays null until the first message.
    /// </summary>
    public class ChannelQueue : MarshalByRefObject
    {
        public static Queue<KeyValuePair<string, IpcMsg>> qMsg;

        private static readonly object sync = new object();

        public void SendQueueMsg(KeyValuePair<string, IpcMsg> msg)
        {
            lock (sync)
            {
                if (qMsg == null)
                {
                    qMsg = new Queue<KeyValuePair<string, IpcMsg>>();
                }
                qMsg.Enqueue(msg);
            }
        }

        /// <summary>The queue lives as long as the serving process.</summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
