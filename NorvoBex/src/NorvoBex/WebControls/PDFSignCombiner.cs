/*
 * Chooses how to combine electronic seal data with a PDF. CombinePDFSign checks the first entry of
 * the signature list and logs the request. It then compares the type string against a long chain
 * of literal and StringTable-resolved values, hands the path and list to the first matching
 * routine, and returns that routine's result. Log messages go out through the LogInfo event via
 * RaiseLog, and unmatched types or thrown exceptions are logged at Error level and rethrown. The
 * class also declares native entry points in external DLLs and an OCX for seal merging and file
 * hashing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace NorvoBex.WebControls
{
    using StringTable = global::StringTable.StringTable;

    public partial class PDFSignCombiner
    {
        /// <summary>
        /// Subscribers receive every message built by RaiseLog as a level plus text; with none
        /// attached, messages are silently dropped.
        /// </summary>
        public event loginDelegate LogInfo;

        private static object LockObject;
        private static object FirstCache;
        private static object SecondCache;

        /// <summary>
        /// Strings are marshaled as ANSI with the Winapi convention, and the bool return is
        /// marshaled as a four-byte Win32 BOOL, so any nonzero native value reads as true.
        /// </summary>
        [DllImport("XS_API_MergeSignature.dll", CallingConvention = CallingConvention.Winapi, CharSet = CharSet.Ansi)]
        private static extern bool XS_API_MergeSignature(string inPath, string outPath, int envelopedMode, string inAPPKEY, int IsSecurityKey);

        /// <summary>
        /// Central logging helper that CombinePDFSign uses for both its info and error messages.
        /// </summary>
        private void RaiseLog(LogLevel level, string msg)
        {
            // This guard keeps logging optional: without a subscriber the call does nothing
            // instead of throwing NullReferenceException.
            if (LogInfo != null)
            {
                LogInfo(level, msg);
            }
        }

        /// <summary>
        /// 组织电子印章
        /// </summary>
        /// <param name="PDFType">文件类型</param>
        /// <param name="PDFPath">原文件路径</param>
        /// <param name="SingLst">证书信息列表</param>
        /// <returns>是否合成成功</returns>
        public bool CombinePDFSign(String PDFType, String PDFPath, List<String> SingLst)
        {
            // Only the first list entry is checked, and the check runs before the try block. An
            // empty list therefore throws ArgumentOutOfRangeException, and a null first entry
            // throws NullReferenceException, without either being logged by the handler below.
            if (SingLst[0].Length < 50)
            {
                // A short first entry means nothing is merged. For example, a 30-character entry
                // logs "Done30" and the method returns false.
                RaiseLog(LogLevel.Info, "Done" + SingLst[0].Length);
                return false;
            }
            try
            {
                // Type, path and entry count are recorded before dispatch, so each attempt can be
                // traced even if the chosen routine throws.
                RaiseLog(LogLevel.Info, "组织电子印章 签章类型：" + PDFType + "，文件路径：" + PDFPath + "，签章数量：" + SingLst.Count);

                // String == is an exact, case-sensitive ordinal match. "PDF" or " pdf" falls
                // through to later branches and, if nothing matches, to the error branch.
                if (PDFType == ("pdf"))
                {
                    // Each handler receives only the path and the list, not the type string, so
                    // types grouped into one branch are handled identically.
                    return ApplyXmlSignatures(PDFPath, SingLst);
                }
                else if (PDFType == ("pdf+aes") || PDFType == ("pdf+bmp") || PDFType == ("pdf+gif") || PDFType == ("pdf+ico") || PDFType == ("pdf+jpeg") || PDFType == ("pdf+jpg") || PDFType == ("pdf+png") || PDFType == ("pdf+tif"))
                {
                    // All eight image-suffixed and "pdf+aes" variants share this one routine.
                    return MergeSignatureFiles(PDFPath, SingLst);
                }
                else if (PDFType == ("pdf+_AESjdyj_EncodeCer") || PDFType == ("pdf+_AESjdyj_EncodeSignCert") || PDFType == ("pdf+_AESjdyj_SSL") || PDFType == ("pdf+_GWPdf_AESjdyj_EncodeCer"))
                {
                    return VerifySignatureList(PDFPath, SingLst);
                }
                else if (PDFType == ("p7") || PDFType == ("pdf+_AESjdyj_EncodeCer+gf") || PDFType == ("pdf+aes+p7") || PDFType == ("pdf+p7_yungui") || PDFType == ("pdf+p7+base64") || PDFType == ("pdf+p7+bmp") || PDFType == ("pdf+p7+gif") || PDFType == ("pdf+p7+ico") || PDFType == ("pdf+p7+jpeg") || PDFType == ("pdf+p7+jpg") || PDFType == ("pdf+p7+png") || PDFType == ("pdf+p7+tif"))
                {
                    // "pdf+_AESjdyj_EncodeCer+gf" lands here with the p7 family because only the
                    // exact strings listed in the previous branch go there.
                    return SignPdfViaOcx(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(69794) || PDFType == StringTable.GetString2(1580834))
                {
                    // From here on, types are compared against strings that StringTable.GetString2
                    // resolves by numeric key, with one call per comparison. A type matched late
                    // in the chain therefore causes many lookups, and if two keys resolve to the
                    // same text, the earlier branch wins.
                    return InvokeRemoteSigner(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1520588))
                {
                    return CombineFilesLocked(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580842))
                {
                    return MergeSealsIntoPdf(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580850))
                {
                    return MergeSeals(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580858))
                {
                    return MergeSealsViaService(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580866) || PDFType == StringTable.GetString2(1580874))
                {
                    return SignViaReflectionLoader(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(782402) || PDFType == StringTable.GetString2(1580882) || PDFType == StringTable.GetString2(1580890) || PDFType == StringTable.GetString2(1580898) || PDFType == StringTable.GetString2(1580906) || PDFType == StringTable.GetString2(1580914) || PDFType == StringTable.GetString2(1580922))
                {
                    // Seven resolved keys share this routine. The type string itself is lost, so
                    // CheckPdfIntegrity cannot tell them apart.
                    return CheckPdfIntegrity(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580930) || PDFType == StringTable.GetString2(1580938))
                {
                    return MergeSignaturesByType(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580946))
                {
                    return MergeLargeSignatureBlocks(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580954) || PDFType == StringTable.GetString2(782236))
                {
                    return InsertXmlSignatures(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580962))
                {
                    return SignWithDecodedPayloads(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580970))
                {
                    return SignWithBase64Payloads(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580978))
                {
                    return MergeSignaturesWithConfig(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1580986) || PDFType == StringTable.GetString2(1580994))
                {
                    return SignWithComObject(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581002))
                {
                    return MergeTimestampFile(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581010))
                {
                    return SignFilesViaOcx(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581018) || PDFType == StringTable.GetString2(1581026) || PDFType == StringTable.GetString2(1581034) || PDFType == StringTable.GetString2(1581042))
                {
                    // Four resolved keys map to the same batch routine, which receives the whole
                    // list at once.
                    return BatchSignViaWebService(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581050) || PDFType == StringTable.GetString2(1581058) || PDFType == StringTable.GetString2(1581066) || PDFType == StringTable.GetString2(1581074))
                {
                    return CombineWhithNewZALBEVANJinGe(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581082))
                {
                    return MergeSeals2(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581090))
                {
                    return SignWithComObject2(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581098))
                {
                    return PackPdfSealParts(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(82156))
                {
                    return MergeSealsViaDll(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581106))
                {
                    return MergeSealsWithFallback(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581114))
                {
                    return ConvertFilesRemotely(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581122))
                {
                    return PackPdfSealsViaAssembly(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581130) || PDFType == StringTable.GetString2(1581138) || PDFType == StringTable.GetString2(1581146) || PDFType == StringTable.GetString2(1581156) || PDFType == StringTable.GetString2(1581166) || PDFType == StringTable.GetString2(1581176) || PDFType == StringTable.GetString2(1581186))
                {
                    return MergeWithSignatureApi(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581194))
                {
                    return SendSignRequest(PDFPath, SingLst);
                }
                else if (PDFType == StringTable.GetString2(1581202))
                {
                    return MergeSignatureFile(PDFPath, SingLst);
                }
                else
                {
                    // Reached when no branch matched. The exception thrown next is caught by the
                    // handler below, so this case is logged twice at Error level.
                    RaiseLog(LogLevel.Error, "组织电子印章 签章类型：" + PDFType + "未找到匹配的合成方法");
                    throw new Exception("未找到不到" + PDFType + "未找到匹配的合成方法");
                }

            }
            catch (Exception e)
            {
                // Exceptions from a handler or from the unmatched-type branch are logged with
                // their full text and then rethrown. Failures that throw therefore reach the
                // caller as exceptions, not as a false result.
                RaiseLog(LogLevel.Error, "组织电子印章 签章类型：" + PDFType + "发生异常：" + e.ToString());
                throw e;
            }
        }

        /// <summary>
        /// No CallingConvention or CharSet is given, so the defaults apply: Winapi convention and
        /// ANSI marshaling of the strings. The byte array is passed as a pointer to its first
        /// element.
        /// </summary>
        [DllImport("HWPostil.ocx")]
        public static extern int InternalCmd(int ControlID, int openID, string QianMingInfo, string OutPutPath, byte[] e);


        /// <summary>
        /// Uses StdCall with ANSI strings, and the int result is passed through unchanged for
        /// callers to interpret.
        /// </summary>
        [DllImport("GTXD_PDF_API.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GTXD_MergeSeal(string SourcePDF, string SignInfo);
        /// <summary>
        /// The StringBuilder is marshaled as a writable buffer sized by its Capacity. Callers must
        /// allocate enough capacity before the call for the native side to fill HashDataXml.
        /// </summary>
        [DllImport("GTXD_PDF_API.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GTXD_FileHash(string SourcePDF, StringBuilder HashDataXml);
        /// <summary>
        /// Uses the same convention as the other GTXD entry points, and all three arguments are
        /// input strings.
        /// </summary>
        [DllImport("GTXD_PDF_API.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GTXD_MergeSealByFileName(string SourcePDF, string FileNameID, string MultiP7DataXml);
    }
}
