using NorvoBex.DRANEZA;
using System;

namespace NorvoBex.PRILENO
{
    class PRILENOImp : DRANEZA.DRANEZAImp
    {

        public override int CAType()
        {
            // The type ID differs from the base class, while all certificate, signing and script
            // members come from DRANEZAImp unchanged.
            return 336;
        }

        private object IGetBuffer;

        /// <summary>
        /// 初始化CA实例
        /// </summary>
        /// <param name="CAType"> </param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Creates the COM object from its CLSID at runtime and stores it in a private
                // field of this class; a missing registration throws and gives 0.
                Type objType = Type.GetTypeFromCLSID(new Guid("EA40E81A-7930-42AE-A2AB-53E335D76557"));
                this.IGetBuffer = Activator.CreateInstance(objType);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DRANEZA驱动初始化异常：" + e.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Overridden empty, so closing does not run the base class's close logic.
        /// </summary>
        public override void CAClose()
        {
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }
    }
}
