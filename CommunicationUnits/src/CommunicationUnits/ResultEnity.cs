using UpdateCertUnits;

namespace CommunicationUnits
{
    /// <summary>
    /// Envelope with a typed custom part. The constraints admit only ICustom types for T and
    /// IStatus types for R.
    /// </summary>
    public class ResultEnity<T, R>
        where T : ICustom
        where R : IStatus
    {
        private string controlsValue2;

        private T customValue;

        private R statusValue;

        /// <remarks/>
        public string controls
        {
            get
            {
                return this.controlsValue2;
            }
            set
            {
                this.controlsValue2 = value;
            }
        }

        /// <remarks/>
        public T custom
        {
            get
            {
                return this.customValue;
            }
            set
            {
                this.customValue = value;
            }
        }

        /// <remarks/>
        public R status
        {
            get
            {
                return this.statusValue;
            }
            set
            {
                this.statusValue = value;
            }
        }
    }

    /// <summary>
    /// Same envelope, but custom stays a raw string instead of an ICustom type. It can share the
    /// name with the two-parameter form because C# tells generic types apart by parameter count.
    /// </summary>
    public class ResultEnity<R>
        where R : IStatus
    {
        private string controlsValue;

        private string customValue2;

        private R statusValue2;

        /// <remarks/>
        public string controls
        {
            get
            {
                return this.controlsValue;
            }
            set
            {
                this.controlsValue = value;
            }
        }

        /// <remarks/>
        public string custom
        {
            get
            {
                return this.customValue2;
            }
            set
            {
                this.customValue2 = value;
            }
        }

        /// <remarks/>
        public R status
        {
            get
            {
                return this.statusValue2;
            }
            set
            {
                this.statusValue2 = value;
            }
        }
    }
}
