using MessageObject;

namespace IPCCheckServer
{
    /// <summary>
    /// The checker's INI file, which CheckCertificates writes the mobile certificate into
    /// ([mpcert]) with a parameterless Ini: 014's ZaldaLio.Common.Ini on the file that
    /// DetectionContext reads (the setting "MessageObject.ConfigIni", default Config.ini).
    /// </summary>
    public class Ini : ZaldaLio.Common.Ini
    {
        public Ini()
            : base(DetectionContext.IniPath)
        {
        }
    }
}
