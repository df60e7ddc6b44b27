/*
 * Writes XML elements as UTF-8 bytes into a FileStream set by the caller, optionally encrypting
 * each element's value and marking it with an isEncrypt attribute. A static helper also prepares
 * output directories. Callers must assign Write before writing, and must set Transform and
 * IsEncrypt to get encryption. WriteXMLNode cleans the value, builds the element text and passes
 * each piece to WriteFileStr.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace NorvoBex.Bizlogic
{
    public class FileHelper
    {
        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="StrDirPath">文件夹路径</param>
        /// <param name="Override">目录已存在是否覆盖</param>
        public static void CreateDir(string StrDirPath, bool Override)
        {
            if (!System.IO.Directory.Exists(StrDirPath))
            {
                System.IO.Directory.CreateDirectory(StrDirPath);
            }
            else
            {
                //如果目录已存在
                if (Override)
                {
                    //覆盖，先删除再重新创建
                    try
                    {
                        // When overriding, the existing directory and all its contents are deleted
                        // recursively and then recreated empty; an exception from either step is
                        // swallowed and the method returns normally.
                        System.IO.Directory.Delete(StrDirPath, true);
                        System.IO.Directory.CreateDirectory(StrDirPath);
                    }
                    catch
                    {
                        //ignore exception
                    }
                }
            }
        }

        /// <summary>
        /// This is the target for every write, so it must be assigned before WriteXMLNode or
        /// WriteFileStr is called.
        /// </summary>
        public FileStream Write;
        public System.Security.Cryptography.ICryptoTransform Transform; //加密器
        /// <summary>
        /// Written as is as the isEncrypt attribute value on encrypted elements.
        /// </summary>
        public string IsEncrypt;

        /// <summary>
        /// 写XML元
        /// </summary>
        /// <param name="NodeName">元素名称</param>
        /// <param name="Value">元素值</param>
        /// <param name="Attr">属性字典</param>
        /// <param name="NeedEncry">是否加密</param>
        /// <returns>处理后真实写入的字符串，为防止读取失败时替换而返回</returns>
        public string WriteXMLNode(string NodeName, string Value, Dictionary<string, string> Attr = null, bool NeedEncry = true)
        {
            //去除不允许出现在xml中的部分
            Value = ComFunction.ReplaceXmlSpc(Value);

            // With no attributes and no encryptor, the value goes between bare tags, for example
            // <Name>abc</Name>.
            if (Attr == null && Transform == null)
            {
                //无属性字典完整输出
                WriteFileStr("<" + NodeName + ">");
                WriteFileStr(Value);
                WriteFileStr("</" + NodeName + ">");
            }
            else
            {
                //若存在属性输入内容，使用UTF8转换为Byte后放入Encry进行转换
                if (Transform != null & NeedEncry)
                {
                    // Runs only when Transform is set and NeedEncry is true: the UTF-8 bytes are
                    // encrypted as one final block and the value becomes their Base64 text.
                    byte[] origBuffer = System.Text.Encoding.UTF8.GetBytes(Value); //使用UTF8编码转到Byte
                    //若是该加密方式，要重置IV
                    if (Transform is FlushableCrypto.EncryptionTransform)
                    {
                        ((FlushableCrypto.EncryptionTransform)Transform).ResetIV();
                    }
                    Value = Convert.ToBase64String(Transform.TransformFinalBlock(origBuffer, 0, origBuffer.Length));  //转换后转为Base64
                    if (Attr == null)
                        Attr = new Dictionary<string, string>();
                    // The passed dictionary itself is changed, and Dictionary.Add throws if it
                    // already holds an isEncrypt key.
                    Attr.Add("isEncrypt", IsEncrypt); //添加数据是否加密的识别属性
                }

                // Attributes become the opening-tag text, for example {a:1, b:2} gives <Node a="1"
                // b="2">.
                string faS = "";
                if (Attr != null)
                {
                    foreach (var dicNode in Attr)
                    {
                        faS += " " + dicNode.Key + "=\"" + dicNode.Value + "\"";
                    }
                    WriteFileStr("<" + NodeName + faS + ">");
                    WriteFileStr(Value);
                    WriteFileStr("</" + NodeName + ">");
                }
                else
                {
                    // Reached when a transform exists but NeedEncry is false and no attributes
                    // were given, so the value goes out unencrypted between bare tags.
                    WriteFileStr("<" + NodeName + ">");
                    WriteFileStr(Value);
                    WriteFileStr("</" + NodeName + ">");
                }
            }
            // The return value is the text actually written, cleaned and, if encrypted, Base64
            // ciphertext rather than the input.
            return Value;
        }

        /// <summary>
        /// 把字符串编辑成Byte后写入文件
        /// </summary>
        /// <param name="str">需写入的字符串</param>
        public void WriteFileStr(string str)
        {
            // No separator or length prefix is added, so consecutive strings are appended at the
            // stream's current position.
            byte[] info = System.Text.Encoding.UTF8.GetBytes(str);
            Write.Write(info, 0, info.Length);
        }
    }
}
