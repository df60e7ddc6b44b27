/*
 * A certificate-authority provider that answers the NorvoBex.CommonCA contract with fixed results.
 * Its overrides either return a constant, return the progIds field, or look up text in StringTable
 * by numeric key. None of them reads its arguments. The client script, the object markup and the
 * sign-info map are rebuilt on every call. The only state is progIds, which is set once in the
 * constructor.
 */
namespace CertClientBridge {
    using CaContracts;
    using System.Text;
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;

    /// <summary>
    /// Reports a fixed authority type 54 and certificate type 1, and accepts every init request
    /// with 1.
    /// </summary>
    class CertClientProvider : NorvoBex.CommonCA {
        #region Override Methods
        /// <summary>
        /// The only instance field, read only by GetProgID.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// NoInlining stops the JIT from inlining this override into its callers; every member here
        /// carries the same attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType() {
            return 54;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID() {
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int type) {
            // The type argument is never read, so any value, including zero or a negative number,
            // yields 1.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string source, string p_strSignature, string p_strCertificate) {
            try {
                // Source, signature and certificate are never read, so every call returns the same
                // table string. The catch branch returns a second table string only if the lookup
                // itself throws.
                return StringTable.StringTable.GetString2(69826);
            } catch (System.Exception) {
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS() {
            StringBuilder tmp = new StringBuilder();

            // Each entry is appended as its own line, in this order, so reordering or merging the
            // calls changes the script sent to the client.
            tmp.AppendLine(StringTable.StringTable.GetString2(3350918));
            tmp.AppendLine(StringTable.StringTable.GetString2(2676504));
            tmp.AppendLine(StringTable.StringTable.GetString2(3351050));
            tmp.AppendLine(StringTable.StringTable.GetString2(3351666));
            tmp.AppendLine(StringTable.StringTable.GetString2(3352170));
            tmp.AppendLine(StringTable.StringTable.GetString2(3352624));
            tmp.AppendLine(StringTable.StringTable.GetString2(3353002));
            tmp.AppendLine(StringTable.StringTable.GetString2(2689064));
            tmp.AppendLine(StringTable.StringTable.GetString2(3353408));
            tmp.AppendLine(StringTable.StringTable.GetString2(3353844));
            tmp.AppendLine(StringTable.StringTable.GetString2(3354228));
            tmp.AppendLine(StringTable.StringTable.GetString2(2690490));
            tmp.AppendLine(StringTable.StringTable.GetString2(3354580));
            tmp.AppendLine(StringTable.StringTable.GetString2(3354908));
            tmp.AppendLine(StringTable.StringTable.GetString2(3355584));
            tmp.AppendLine(StringTable.StringTable.GetString2(2386720));
            tmp.AppendLine(StringTable.StringTable.GetString2(3356142));
            tmp.AppendLine(StringTable.StringTable.GetString2(3356590));
            tmp.AppendLine(StringTable.StringTable.GetString2(3357516));
            tmp.AppendLine(StringTable.StringTable.GetString2(3358306));
            tmp.AppendLine(StringTable.StringTable.GetString2(3359086));
            tmp.AppendLine(StringTable.StringTable.GetString2(3359968));
            tmp.AppendLine(StringTable.StringTable.GetString2(3360316));
            tmp.AppendLine(StringTable.StringTable.GetString2(3360728));

            // A new builder is made on each call, so a caller may append to it without changing
            // what later calls return.
            return tmp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj() {
            StringBuilder tmp = new StringBuilder();

            // Append is used rather than AppendLine, so unlike EpClientJS the result has no
            // trailing line break.
            tmp.Append(StringTable.StringTable.GetString2(2699616));

            return tmp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string p_PinCode) {
            // The PIN is never read, so every input, including null or empty, gives 2.
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType() {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo() {
            // A new three-entry dictionary is built on each call. The collection initializer calls
            // Add, so if two key lookups returned equal strings, building the dictionary would
            // throw ArgumentException.
            return new Dictionary<string, string>() {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(3361400) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(3365084) }
            };
        }
        #endregion

        #region Construct methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertClientProvider() {
            // Runs before any field is set, so progIds is still null while it executes.
            Bootstrap.NoOpHelper.Initialize();

            // Assigned here and never replaced in the shown code, so GetProgID always returns an
            // empty array, never null.
            progIds = new string[0];
        }
        #endregion
    }
}
