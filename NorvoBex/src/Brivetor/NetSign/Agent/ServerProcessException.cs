/*
 * An exception that carries a numeric error code, which defaults to 0 and can only be set through
 * the internal constructor.
 */
using System;

namespace Brivetor.NetSign.Agent
{
	internal class ServerProcessException:Exception
	{
        private int errorCode = 0;
        public ServerProcessException()
        {
        }

        public ServerProcessException(String msg) : base(msg)
        {
        }

        internal ServerProcessException(int errorCode, String msg) : base(msg)
        {
            this.errorCode = errorCode;
        }

        public int GetErrorCode()
        {
            return errorCode;
        }
    }
}
