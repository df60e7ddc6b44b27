using System;
using System.Reflection;

namespace Alvorio.ZTB.QingBiao.Common
{
    /// <summary>
    /// Base of the regional XML-to-PDF converter plug-ins. The PDF is written by the region's writer
    /// object (target, of targetType), which is called by reflection; a region whose writer needs
    /// other arguments overrides ConvertXML2PDF (see App's ReflectivePdfConverter).
    /// </summary>
    public abstract class DocumentConverterBase
    {
        /// <summary>
        /// The base path: the writer's eight-string ConvertXML2PDF gets an empty first argument and
        /// arg1..arg7; a writer without it is called by its five-argument form ("" and arg1..arg4).
        /// extraArgs is for overriding converters; the base path does not use it.
        /// </summary>
        public virtual void ConvertXML2PDF(object target, Type targetType, string arg1, string arg2, string arg3, string arg4, string arg5, string arg6, string arg7, string[] extraArgs = null)
        {
            Type s = typeof(string);
            MethodInfo method = targetType.GetMethod("ConvertXML2PDF", new Type[] { s, s, s, s, s, s, s, s });
            if (method != null)
            {
                method.Invoke(target, new object[] { "", arg1, arg2, arg3, arg4, arg5, arg6, arg7 });
                return;
            }
            method = targetType.GetMethod("ConvertXML2PDF");
            method.Invoke(target, new object[] { "", arg1, arg2, arg3, arg4 });
        }
    }
}
