/*
 * Sends an XML-to-PDF conversion either to the base converter or, through reflection, to a
 * ConvertXML2PDF method on the given target object. When extra arguments are supplied, it prefers
 * a ten-string overload and passes the first extra argument to it. Otherwise it calls the method
 * found by name with five values.
 */
using Alvorio.ZTB.QingBiao.Common;
using System;
using System.Reflection;
namespace XmlPdfConversion {
    [AreaIdent("145", "", "DQSHENFU", "1", "", "")]
    internal class ReflectivePdfConverter : DocumentConverterBase {
        public override void ConvertXML2PDF(object target, Type targetType, string arg1, string arg2, string arg3, string arg4, string arg5, string arg6, string arg7, string[] extraArgs = null) {
            // arg7 is cleared first, so the caller's value never reaches the base call or either
            // reflected call.
            arg7 = "";
            if (extraArgs == null) {
                base.ConvertXML2PDF(target, targetType, arg1, arg2, arg3, arg4, arg5, arg6, arg7, null);
                return;
            }
            // Matches only an overload whose ten parameters are all strings.
            MethodInfo method = targetType.GetMethod("ConvertXML2PDF", new Type[] {
                typeof(string),
                typeof(string),
                typeof(string),
                typeof(string),
                typeof(string),
                typeof(string),
                typeof(string),
                typeof(string),
                typeof(string),
                typeof(string)
            });
            if (method != null) {
                method.Invoke(target, new object[] {
                    "",
                    arg1,
                    arg2,
                    arg3,
                    arg4,
                    arg5,
                    arg6,
                    arg7,
                    extraArgs[0],
                    ""
                });
                return;
            }
            // The lookup uses the name alone, and the call passes five values, so the method found
            // must take exactly five parameters.
            method = targetType.GetMethod("ConvertXML2PDF");
            method.Invoke(target, new object[] {
                "",
                arg1,
                arg2,
                arg3,
                arg4
            });
        }
        public ReflectivePdfConverter() {
            // Startup initialization runs every time an instance is constructed.
            App.Placeholders.Startup.Initialize();
        }
    }
}
