/*
 * Holds a certificate's integer type, common name and description, and stores or returns each one
 * as given, with no checks or conversion.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace Certificates
{
    internal class CertificateInfo
    {
        public int CertType
        {
            // NoInlining keeps each accessor a real call instead of letting the JIT fold it into
            // its caller.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => certType;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => certType = value;
        }

        public string CommonName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => commonName;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => commonName = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDescription()
        {
            return description;
        }

        /// <summary>
        /// Stores null or empty values unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDescription(string d)
        {
            description = d;
        }

        private int certType;

        /// <summary>
        /// Null until set.
        /// </summary>
        private string commonName;

        private string description;
    }
}
