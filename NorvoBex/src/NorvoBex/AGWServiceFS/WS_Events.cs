using System;
using NorvoBex.AGWServiceMELRILIX;

namespace NorvoBex.AGWServiceFS
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_SymmDecryptCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_SymmDecryptCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public SymmDecResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (SymmDecResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_P7SignCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_P7SignCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public P7SignResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (P7SignResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_IBEVerifyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_IBEVerifyCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public IBEVerifyResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (IBEVerifyResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_P1SignBytesCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_P1SignBytesCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public P1SignResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (P1SignResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_CheckCertCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_CheckCertCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public CkCertResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (CkCertResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_GetUserCertCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_GetUserCertCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public UserCertResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (UserCertResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_SymmEncryptCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_SymmEncryptCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public SymmEncResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (SymmEncResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_P1VerifyBySNCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_P1VerifyBySNCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public P1VerifyResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (P1VerifyResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_P7VerifyPDFCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_P7VerifyPDFCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public P7VerifyResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (P7VerifyResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_P7SignCapicomCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_P7SignCapicomCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public P7SignResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (P7SignResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_IBESignCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_IBESignCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public IBESignResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (IBESignResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_SealTimeStampCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_SealTimeStampCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public SeStampResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (SeStampResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_GetCertUniqueIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_GetCertUniqueIDCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public CertUniqueIDResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (CertUniqueIDResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_GenRandCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_GenRandCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public RandResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (RandResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_P7OpenEnvelopeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_P7OpenEnvelopeCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public OpEnvelopeResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (OpEnvelopeResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_GetSeriviceInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_GetSeriviceInfoCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (string)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_OpenEnvelopeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_OpenEnvelopeCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public OpEnvelopeResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (OpEnvelopeResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_P7SealEnvelopeCapicomCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_P7SealEnvelopeCapicomCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public SeEnvelopeResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (SeEnvelopeResp)this.results[0];
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough()]
    [System.ComponentModel.DesignerCategory("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2556.0")]
    public class WS_P1VerifyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal WS_P1VerifyCompletedEventArgs(
            object[] results,
            System.Exception exception,
            bool cancelled,
            object userState
        ) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public P1VerifyResp Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                RaiseExceptionIfNecessary();
                return (P1VerifyResp)this.results[0];
            }
        }
    }
}
