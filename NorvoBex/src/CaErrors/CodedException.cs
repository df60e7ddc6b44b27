/*
 * An exception that carries an integer error code with its message; GetErrorCode returns it.
 */
using System;

namespace CaErrors
{
    class CodedException : Exception
    {
        int Facandeo;

        public CodedException()
        {

            Facandeo = 0;
        }
        /// <summary>
        /// The code stays zero here, the int default.
        /// </summary>
        public CodedException(String Message)
            : base(Message)
        {
        }
        public CodedException(int m, String Message)
            : base(Message)
        {
            Facandeo = m;
        }
        public int GetErrorCode()
        {
            return Facandeo;
        }


    }
}
