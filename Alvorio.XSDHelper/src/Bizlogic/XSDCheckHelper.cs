/*
 * Validates bill-of-quantities files by loading an external XSDHelper.dll from the application's
 * XSD folder at runtime and calling its checking methods through reflection and dynamic binding.
 * ChecXSD chooses the route: with an xsd code it maps the file type onto one slot of the
 * ten-argument XsdCheck and treats an empty message as success. Otherwise it defers to CheckCJZXsd
 * for a city-code prefix, or accepts ".ov" files. XsdCheck joins the plugin's messages for each
 * supplied file, while the three-argument XsdCheck and Fanyi load a per-area copy of the plugin.
 * JudgeQD scans an XML file for one kind of Excel element.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.XSDHelper.Bizlogic;
using Alvorio.ZTBIntelligentEvaluation.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Alvorio.XSDHelper.Bizlogic
{
    public class XSDCheckHelper
    {
        /// <summary>
        /// Returns true only on a branch that sets resule. If none of the three branches apply, the
        /// result is false.
        /// </summary>
        public static bool ChecXSD(string areaCode, string qdFile, string qdType, string xsdCode, string ciytCode, string XsdCheckPath, string projectType = "1")
        {
            bool resule = false;
            string errorMessage = "";
            if (!string.IsNullOrEmpty(xsdCode))
            {
                //验证xsd
                if (!string.IsNullOrEmpty(qdType) && !string.IsNullOrEmpty(qdFile) && File.Exists(qdFile))
                {
                    // Each recognised type fills exactly one file slot and its own biaoDuanType.
                    // For example, "tbqd" passes the file as tbQDFilePath with "5". An
                    // unrecognised type, or a missing file, leaves errorMessage empty, so the
                    // check below still reports success.
                    switch (qdType ?? "")
                    {
                        case "zbqd":
                            errorMessage = XsdCheck("", qdFile, "", "", "", "", areaCode, xsdCode, projectType, "4");
                            break;
                        case "tbqd":
                            errorMessage = XsdCheck("", "", "", qdFile, "", "", areaCode, xsdCode, projectType, "5");
                            break;
                        case "bdqd":
                            errorMessage = XsdCheck("", "", "", "", "", qdFile, areaCode, xsdCode, projectType, "1");
                            break;
                    }
                }
                // Whitespace-only output, such as lone newlines, also counts as a pass.
                if (string.IsNullOrWhiteSpace(errorMessage))
                {
                    resule = true;
                }
            }
            else if (ciytCode.StartsWith("370600"))
            {
                // The result comes entirely from CheckCJZXsd, and errorMessage stays empty, so the
                // log line below records no detail for this branch.
                resule = new CheckCJZXsd().XSDCheckQD(qdFile, XsdCheckPath, qdType);
            }
            else if (Path.GetExtension(qdFile).ToLower() == ".ov")
            {
                // Files with this extension are accepted without any schema check when no xsd code
                // is given.
                resule = true;
            }
            // This line runs on every path, so an empty message is logged too.
            Log.Write2LogFiles("智能文法检验：" + errorMessage);
            return resule;
        }



        /// <summary>
        /// Each non-empty path triggers one plugin call with its own file-kind code, passed as a
        /// string. The codes are 1, 15, 2, 16, 3 and 17 for zb, zbQD, tb, tbQD, bd and bdQD, in
        /// that order. Every returned message is followed by a newline. When no path is given, or
        /// the plugin reports nothing, the result is "".
        /// </summary>
        public static string XsdCheck(string zbFilePath, string zbQDFilePath, string tbFilePath, string tbQDFilePath, string bdFilePath, string bdQDFilePath, string areaCode, string xsdCode, string projectType = "1", string biaoDuanType = "1")
        {
            // This uses the shared XSD folder, not the per-area subfolder that the other two
            // loaders use.
            string path = AppDomain.CurrentDomain.BaseDirectory + "\\XSD\\XSDHelper.dll";
            if (!File.Exists(path))
            {
                // This text is returned in the same channel as validation errors, so ChecXSD
                // counts a missing dll as a failed check.
                return "未找到相关智能文法dll！";
            }
            Assembly assembly = Assembly.LoadFile(path);
            Type type = assembly.GetType("XSDHelper.Bizlogic.XSDCheckHelper");
            // Calls on checker are bound at runtime, so a missing plugin method throws a binder
            // exception instead of producing a message. A return value that is not a List<string>
            // throws an invalid cast exception.
            dynamic checker = Activator.CreateInstance(type);
            // The same empty value is sent to every plugin call.
            string isShenHe = "";
            StringBuilder myStringBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(zbFilePath))
            {
                ((List<string>)checker.XsdCheck(zbFilePath, xsdCode, projectType, biaoDuanType, 1.ToString(), isShenHe, "", "", "")).ForEach(delegate (string f)
                {
                    myStringBuilder.Append(f + Environment.NewLine);
                });
            }
            if (!string.IsNullOrEmpty(zbQDFilePath))
            {
                ((List<string>)checker.XsdCheck(zbQDFilePath, xsdCode, projectType, biaoDuanType, 15.ToString(), isShenHe, "", "", "")).ForEach(delegate (string f)
                {
                    myStringBuilder.Append(f + Environment.NewLine);
                });
            }
            if (!string.IsNullOrEmpty(tbFilePath))
            {
                ((List<string>)checker.XsdCheck(tbFilePath, xsdCode, projectType, biaoDuanType, 2.ToString(), isShenHe, "", "", "")).ForEach(delegate (string f)
                {
                    myStringBuilder.Append(f + Environment.NewLine);
                });
            }
            if (!string.IsNullOrEmpty(tbQDFilePath))
            {
                ((List<string>)checker.XsdCheck(tbQDFilePath, xsdCode, projectType, biaoDuanType, 16.ToString(), isShenHe, "", "", "")).ForEach(delegate (string f)
                {
                    myStringBuilder.Append(f + Environment.NewLine);
                });
            }
            if (!string.IsNullOrEmpty(bdFilePath))
            {
                ((List<string>)checker.XsdCheck(bdFilePath, xsdCode, projectType, biaoDuanType, 3.ToString(), isShenHe, "", "", "")).ForEach(delegate (string f)
                {
                    myStringBuilder.Append(f + Environment.NewLine);
                });
            }
            if (!string.IsNullOrEmpty(bdQDFilePath))
            {
                ((List<string>)checker.XsdCheck(bdQDFilePath, xsdCode, projectType, biaoDuanType, 17.ToString(), isShenHe, "", "", "")).ForEach(delegate (string f)
                {
                    myStringBuilder.Append(f + Environment.NewLine);
                });
            }
            if (myStringBuilder == null)
            {
                return "";
            }
            return myStringBuilder.ToString();
        }

        /// <summary>
        /// 获取数量
        /// </summary>
        /// <param name="areaCode">地区编码</param>
        public static string XsdCheck(string zbFilePath, string tbFilePath, string areaCode)
        {
            // Stays empty when the plugin type or its GetCountNumberM method cannot be found.
            string result = "";
            // The plugin is resolved per area. For example, areaCode "A1" gives BaseDirectory +
            // "\XSD\A1\XSDHelper.dll".
            string path = AppDomain.CurrentDomain.BaseDirectory + "\\XSD\\" + areaCode + "\\XSDHelper.dll";
            if (!File.Exists(path))
            {
                result = "请联系管理员,未找到相关智能文法dll！";
                return result;
            }
            Assembly assembly = Assembly.LoadFile(path);

            Type type = assembly.GetType("XSDHelper.Bizlogic.XSDCheckHelper");

            if (type != null)
            {
                object checker = Activator.CreateInstance(type);
                // This looks up a public method by exact name, so a renamed method silently leaves
                // the result empty.
                MethodInfo GetCountNumberMethod = type.GetMethod("GetCountNumberM");
                if (GetCountNumberMethod != null)
                {
                    // The dynamic result is converted to string at assignment, so a non-string
                    // return value throws here.
                    result = ((dynamic)GetCountNumberMethod.Invoke(checker, new object[]
                    {
                        zbFilePath,
                        tbFilePath
                    }));
                }
            }

            return result;
        }


        /// <summary>
        /// 将文法返回的结果进行转换
        /// </summary>
        private static string Fanyi(string fileType, string ErrorInfo, string areaCode)
        {
            // The caller's own text is returned unchanged when the plugin or its Fanyi method is
            // absent.
            string result = ErrorInfo;
            string path = AppDomain.CurrentDomain.BaseDirectory + "\\XSD\\" + areaCode + "\\XSDHelper.dll";
            string path1 = AppDomain.CurrentDomain.BaseDirectory + "\\XSD\\" + areaCode + "\\XSDHelper.dll";
            if (File.Exists(path) || File.Exists(path1))
            {
                Assembly assembly = File.Exists(path) ? Assembly.LoadFile(path) : Assembly.LoadFile(path1);
                Type type = assembly.GetType("XSDHelper.Bizlogic.XSDCheckHelper");
                if (type != null)
                {
                    object checker = Activator.CreateInstance(type);
                    MethodInfo GetCountNumberMethod = type.GetMethod("Fanyi");
                    if (GetCountNumberMethod != null)
                    {
                        // The plugin's translated text replaces ErrorInfo entirely.
                        result = ((dynamic)GetCountNumberMethod.Invoke(checker, new object[]
                        {
                        fileType,
                        ErrorInfo
                        }));
                    }
                }
            }

            return result;
        }

        /// <summary>
        ///  判断是不是清单封皮
        /// </summary>
        /// <returns></returns>
        public static bool JudgeQD(string filePath)
        {
            // A missing file is simply treated as not a cover sheet.
            if (!File.Exists(filePath))
            {
                return false;
            }
            XmlReader reader = XmlReader.Create(filePath);
            try
            {
                // Reading is forward-only and stops at the first Excel element that has a
                // non-empty cust attribute and CustTypeCode "40". Later content is never read.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Excel")
                    {
                        string cust = reader.GetAttribute("cust");
                        if (!string.IsNullOrEmpty(cust) && reader.GetAttribute("CustTypeCode") == "40")
                        {
                            // Returning here still passes through the finally block, so the reader
                            // is closed.
                            return true;
                        }
                    }
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                // Malformed XML is logged and ends in false rather than propagating the exception.
                Log.Write2LogFiles("文件内容不正确,请检查文件名/清单文件内容:" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            finally
            {
                // This runs on every exit from the try, including after the close on the normal
                // path.
                reader.Close();
            }

            return false;
        }
    }
}
