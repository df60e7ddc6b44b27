using System;

namespace MessageObject.Bizlogic
{
    /// <summary>
    /// An error of the checking tool that carries its own error code beside the message
    /// (callers throw it as new DeException("", message[, inner]) and the programs show
    /// "ErrorCode: Message"; an empty code is only logged).
    /// </summary>
    public class DeException : Exception
    {
        public string ErrorCode { get; private set; }

        public DeException(string errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public DeException(string errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }
    }
}
