/*
 * Packs a source file together with seal, certificate and signature data into one output file,
 * written as text in a fixed sequence of sections. Each of the three public methods follows the
 * same path: validate the two paths, optionally run the certificate check, write the header
 * sections, stream the source file as Base64 into both the output and a temporary sibling file,
 * and append the signer and signature sections. Each then hashes the temporary file with SHA1,
 * deletes it, and writes the hash with the closing sections. The methods differ in their trailing
 * sections, in the order of the hash and encrypted-signature sections, and in whether the caller
 * supplies the local check value or it is derived from the pack time.
 */
using System;
using System.Runtime.CompilerServices;

namespace CaContracts
{
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// 新的文件签章
        /// </summary>
        /// <param name="sourceFile">源文件</param>
        /// <param name="outputFile">输出的Tbp文件</param>
        /// <param name="sealBase64">印章Base64编码</param>
        /// <param name="certDn">输出证书的DN编码</param>
        /// <param name="signer">签章人</param>
        /// <param name="signerCert">签章人证书</param>
        /// <param name="signValue">签名值</param>
        /// <param name="signTimeStamp">签章时间戳</param>
        /// <param name="signType">签章类型</param>
        /// <param name="sealId">印章的ID</param>
        /// <param name="sealUnitName">印章的单位名称</param>
        /// <param name="sealCode">图章唯一编码</param>
        /// <param name="randomFactor">随机因子</param>
        /// <param name="timeStampCert">时间戳服务的证书</param>
        /// <param name="extraInfo">附加信息，可为null</param>
        /// <param name="localSignNo">本地签章编号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int PackFile(string sourceFile, string outputFile,
              string sealBase64, string certDn, string signer, string signerCert, string signValue, string signTimeStamp, int signType, string sealId,
              string sealUnitName, string sealCode, string randomFactor, string timeStampCert, string extraInfo, string localSignNo, string localSignCheck)
        {
            // Returns 1 once every section is written and the output is flushed and closed.
            // Returns 0 if either path is null or empty, or if anything in the body throws.
            // Returns -1 if the certificate check reports a problem. Nothing is written to disk
            // before the two early returns.
            try
            {
                ShowLog(StringTable.StringTable.GetString2(90864));
                ShowLog(StringTable.StringTable.GetString2(83288));
                // Checked before any file is opened, so an empty path never creates or truncates a
                // file.
                if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(outputFile))
                {
                    return 0;
                }

                // The check runs only when IsNeedCheckCertEncrypt allows it and a certificate was
                // supplied. An empty signerCert skips it and packing continues.
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(signerCert))
                {
                    var checkencrypt = NorvoBex.ComFunction.CheckCertIsSymmetric(this, signer, signerCert, certDn);
                    // Any RtnContent other than "" counts as a rejection, including a null one.
                    // The message is logged and -1 is returned before the output file is created.
                    if (checkencrypt != null && checkencrypt.RtnContent != "")
                    {
                        ShowLog(checkencrypt.RtnContent);
                        return -1;
                    }
                }

                ShowLog(StringTable.StringTable.GetString2(83288) + outputFile);

                // The temporary file sits next to the output and is named from the output path
                // plus a suffix. It receives exactly the Base64 body bytes, so they can be hashed
                // on their own afterwards.
                string tmpfilename = outputFile + StringTable.StringTable.GetString2(84834);
                // FileMode.Create truncates any existing file at this path before the new content
                // is written.
                System.IO.FileStream fso = System.IO.File.Open(outputFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                System.IO.FileStream fso2 = System.IO.File.Open(tmpfilename, System.IO.FileMode.Create,
                                                               System.IO.FileAccess.Write);
                ShowLog(StringTable.StringTable.GetString2(84846));
                // The header text and opening sections go out before the body, so the body always
                // follows the seal image and certificate DN sections.
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(84862));
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(90944));
                WriteXmlSection(fso, StringTable.StringTable.GetString2(91076), sealBase64);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85168), certDn);
                string s;
                s = string.Format(StringTable.StringTable.GetString2(91092));
                ShowLog(s);
                // Opens the body region. Everything written between here and the closing text
                // after the loop is the Base64 of the source file.
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(91160));
                byte[] bytesdata = new byte[777];
                byte[] encdata = new byte[1200];
                int readlen = 0;
                int writedatalen = 0;
                // The length is taken up front and used only as the loop bound. The loop also
                // stops on a zero-byte read, so a file that shrinks while being read still ends
                // the loop.
                long filelen = new System.IO.FileInfo(sourceFile).Length;
                System.IO.FileStream fsi = System.IO.File.Open(sourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                // For an empty source file the do-while runs once, Read returns 0 and the loop
                // breaks. This leaves an empty body and an empty temporary file to hash.
                do
                {
                    // Reads at most 768 bytes into the 777-byte buffer. 768 is a multiple of 3, so
                    // under standard Base64 each full chunk encodes without padding and the chunks
                    // join into one continuous encoding; only the last, shorter chunk can carry
                    // padding.
                    readlen = fsi.Read(bytesdata, 0, 768);
                    if (readlen == 0)
                        break;
                    writedatalen += readlen;
                    // readlen is reused to hold the encoded length returned by Base64Enc. For a
                    // full 768-byte chunk, standard Base64 gives 1024 bytes, which fits within the
                    // 1200-byte encdata buffer.
                    readlen = NorvoBex.ComFunction.Base64Enc(bytesdata, encdata, readlen);
                    // The same encoded bytes go to both streams, so the temporary file is an exact
                    // copy of the body section.
                    fso.Write(encdata, 0, readlen);
                    fso2.Write(encdata, 0, readlen);
                } while (writedatalen < filelen);
                fsi.Close();
                // The temporary stream is closed here, before HashFile opens the same path below.
                // This flushes all encoded bytes to disk and releases the file from writing.
                fso2.Close();
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(91194));
                s = string.Format(StringTable.StringTable.GetString2(91234));
                ShowLog(s);
                // Four table strings are stripped from the signer before it is written, and the
                // same four are removed from signerCert below. A null signer or signerCert throws
                // at this point, and the catch turns that into a return of 0.
                WriteXmlSection(fso, StringTable.StringTable.GetString2(91288),
                      signer.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), ""));
                s = string.Format(StringTable.StringTable.GetString2(91316));
                ShowLog(s);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85724),
                      signerCert.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), ""));
                s = string.Format(StringTable.StringTable.GetString2(91384));
                ShowLog(s);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(91450), signValue);
                // When signTimeStamp is null its section is left out entirely. The sections around
                // it are written whatever their values.
                if (signTimeStamp != null)
                {
                    WriteXmlSection(fso, StringTable.StringTable.GetString2(91492), signTimeStamp);
                }
                WriteXmlSection(fso, StringTable.StringTable.GetString2(91542), signType.ToString());
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85914), sealId);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85938), sealUnitName);
                // Only this method writes the caller's extraInfo section; the other two methods
                // have no such section.
                WriteXmlSection(fso, StringTable.StringTable.GetString2(90146), extraInfo);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85966), sealCode);
                // The pack time is read from the local clock at this moment, formatted with a
                // table pattern, and written as its own section.
                string nowstring = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86028), nowstring);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86108), randomFactor);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86244), timeStampCert);
                // The SHA1 hash covers the Base64 text in the temporary file, not the raw bytes of
                // the source file.
                string hashstr = NorvoBex.ComFunction.HashFile(tmpfilename,
                                                           NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.
                                                               SHA1);
                // The temporary file is removed once its hash is taken, so after a successful call
                // only the output file remains.
                System.IO.File.Delete(tmpfilename);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86230), hashstr);
                // EncryptStr receives a fixed table string as its first argument and the signature
                // value as its second. Its result is stored alongside the plain signValue written
                // above.
                string encstr = EncryptStr(StringTable.StringTable.GetString2(86306), signValue);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86338), encstr);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86376), localSignNo);
                // localSignCheck is written exactly as the caller passed it. The other two methods
                // compute this section themselves from the pack time and localSignNo.
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86402), localSignCheck);
                // The closing text is written last, and the output stream is flushed and closed
                // only after it. A return of 1 therefore means every section has been written.
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(91564));
                fso.Flush();
                fso.Close();
                ShowLog(StringTable.StringTable.GetString2(91586));
                return 1;
            }
            catch (Exception exp)
            {
                // Any exception from opening, reading, encoding, hashing or writing lands here.
                // The stack trace and full exception text are logged, and the method falls through
                // to return 0.
                ShowLog(StringTable.StringTable.GetString2(91840) + exp.StackTrace + exp.ToString());
            }
            return 0;
        }

        /// <summary>
        /// hash签章
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int PackFileWithSignature(string sourceFile, string outputFile,
              string sealBase64, string certDn, string signer, string signerCert, string signValue, string signTimeStamp, int signType, string sealId,
              string sealUnitName, string sealCode, string randomFactor, string timeStampCert, string localSignNo, string reserved)
        {
            // Follows the same steps as PackFile but uses different header, body-delimiter and
            // signature section names and writes no extraInfo section. It also derives the local
            // check value itself instead of taking one from the caller. Returns 1, 0 or -1 under
            // the same conditions.
            try
            {
                ShowLog(StringTable.StringTable.GetString2(83288));
                if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(outputFile))
                {
                    return 0;
                }

                // Same certificate check as in PackFile: it is skipped when not required or when
                // signerCert is empty. Any RtnContent other than "" returns -1 before files are
                // opened.
                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(signerCert))
                {
                    var checkencrypt = NorvoBex.ComFunction.CheckCertIsSymmetric(this, signer, signerCert, certDn);
                    if (checkencrypt != null && checkencrypt.RtnContent != "")
                    {
                        ShowLog(checkencrypt.RtnContent);
                        return -1;
                    }
                }

                ShowLog(StringTable.StringTable.GetString2(91900) + outputFile);

                // Same temporary-file scheme: the Base64 body is mirrored into this file so it can
                // be hashed and then deleted.
                string tmpfilename = outputFile + StringTable.StringTable.GetString2(84834);
                System.IO.FileStream fso = System.IO.File.Open(outputFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                System.IO.FileStream fso2 =
                    System.IO.File.Open(tmpfilename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                ShowLog(StringTable.StringTable.GetString2(84846));
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(84862));
                // The header and body-delimiter strings differ from PackFile. The DN section and
                // most later sections use the same table entries.
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(91932));
                WriteXmlSection(fso, StringTable.StringTable.GetString2(92064), sealBase64);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85168), certDn);
                string s;
                s = string.Format(StringTable.StringTable.GetString2(92080));
                ShowLog(s);
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(92146));
                byte[] bytesdata = new byte[777];
                byte[] encdata = new byte[1200];
                int readlen = 0;
                int writedatalen = 0;
                long filelen = new System.IO.FileInfo(sourceFile).Length;
                System.IO.FileStream fsi = System.IO.File.Open(sourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                // Identical chunked Base64 loop: 768-byte reads, with the same encoded bytes sent
                // to the output and the temporary file. It stops on a zero read or when the raw
                // byte count reaches the file length.
                do
                {
                    readlen = fsi.Read(bytesdata, 0, 768);
                    if (readlen == 0)
                        break;
                    writedatalen += readlen;
                    readlen = NorvoBex.ComFunction.Base64Enc(bytesdata, encdata, readlen);
                    fso.Write(encdata, 0, readlen);
                    fso2.Write(encdata, 0, readlen);
                } while (writedatalen < filelen);
                fsi.Close();
                // Closed before the hash is computed, for the same reason as in PackFile.
                fso2.Close();
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(92180));
                s = string.Format(StringTable.StringTable.GetString2(91234));
                ShowLog(s);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(91288),
                      signer.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), ""));
                s = string.Format(StringTable.StringTable.GetString2(91316));
                ShowLog(s);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85724), signerCert.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), ""));
                s = string.Format(StringTable.StringTable.GetString2(91384));
                ShowLog(s);
                // The signature value and optional timestamp go into sections named by different
                // table entries than in PackFile.
                WriteXmlSection(fso, StringTable.StringTable.GetString2(92220), signValue);
                if (signTimeStamp != null)
                {
                    WriteXmlSection(fso, StringTable.StringTable.GetString2(92262), signTimeStamp);
                }

                WriteXmlSection(fso, StringTable.StringTable.GetString2(91542), signType.ToString());
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85914), sealId);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85938), sealUnitName);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85966), sealCode);
                string nowstring = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86028), nowstring);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86108), randomFactor);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86244), timeStampCert);

                // The hash and encrypted signature are computed as in PackFile but written in
                // reverse order: encrypted signature first, then hash.
                string hashstr = NorvoBex.ComFunction.HashFile(tmpfilename,
                                                           NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.
                                                               SHA1);
                System.IO.File.Delete(tmpfilename);
                string encstr = EncryptStr(StringTable.StringTable.GetString2(86306), signValue);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86338), encstr);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86230), hashstr);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86376), localSignNo);
                // The check value is HashString over the pack time string followed by localSignNo.
                // This ties the sign number to the time written in the earlier section; for
                // example, a time string T and number N give HashString(T + N).
                s = nowstring + localSignNo;
                s = NorvoBex.ComFunction.HashString(s);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86402), s);
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(92312));
                fso.Flush();
                fso.Close();
                ShowLog(StringTable.StringTable.GetString2(92338));
                return 1;
            }
            catch (Exception exp)
            {
                // Same handling as PackFile: the exception is logged with its stack trace and the
                // method returns 0.
                ShowLog(StringTable.StringTable.GetString2(92382) + exp.StackTrace + exp.ToString());
            }
            return 0;
        }

        /// <summary>
        /// 新的PDF签章
        /// </summary>
        /// <param name="sourceFile">源文件</param>
        /// <param name="outputFile">输出的Tbp文件</param>
        /// <param name="sealBase64">印章Base64编码</param>
        /// <param name="certDn">输出证书的DN编码</param>
        /// <param name="signer">签章人</param>
        /// <param name="signerCert">签章人证书</param>
        /// <param name="signValue">签名值</param>
        /// <param name="signTimeStamp">签章时间戳</param>
        /// <param name="signType">签章类型</param>
        /// <param name="sealId">印章的ID</param>
        /// <param name="sealUnitName">印章的单位名称</param>
        /// <param name="sealCode">图章唯一编码</param>
        /// <param name="randomFactor">随机因子</param>
        /// <param name="timeStampCert">时间戳服务的证书</param>
        /// <param name="localSignNo">本地签章编号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int PackFileWithDoubleHash(string sourceFile, string outputFile,
            string sealBase64, string certDn, string signer, string signerCert, string signValue, string signTimeStamp, int signType, string sealId, string sealUnitName,
            string sealCode, string randomFactor, string timeStampCert, string localSignNo, string reserved, string signerAttr, string extraData)
        {
            // Builds the same file as PackFileWithSignature, with two differences. The signer
            // section is assembled from raw text so that signerAttr can sit inside its opening. An
            // extraData section is also appended, together with a check value derived from it.
            // Returns 1, 0 or -1 under the same conditions as the other two methods.
            try
            {
                ShowLog(StringTable.StringTable.GetString2(83288));
                if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(outputFile))
                {
                    return 0;
                }

                if (IsNeedCheckCertEncrypt() && !string.IsNullOrEmpty(signerCert))
                {
                    var checkencrypt = NorvoBex.ComFunction.CheckCertIsSymmetric(this, signer, signerCert, certDn);
                    if (checkencrypt != null && checkencrypt.RtnContent != "")
                    {
                        ShowLog(checkencrypt.RtnContent);
                        return -1;
                    }
                }

                // The log line and the path checks above match PackFileWithSignature, so output
                // creation starts from the same state.
                ShowLog(StringTable.StringTable.GetString2(91900) + outputFile);

                string tmpfilename = outputFile + StringTable.StringTable.GetString2(84834);
                System.IO.FileStream fso = System.IO.File.Open(outputFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                System.IO.FileStream fso2 =
                    System.IO.File.Open(tmpfilename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                ShowLog(StringTable.StringTable.GetString2(84846));
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(84862));
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(91932));
                WriteXmlSection(fso, StringTable.StringTable.GetString2(92064), sealBase64);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85168), certDn);
                string s;
                s = string.Format(StringTable.StringTable.GetString2(92080));
                ShowLog(s);
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(92146));
                byte[] bytesdata = new byte[777];
                byte[] encdata = new byte[1200];
                int readlen = 0;
                int writedatalen = 0;
                // The body loop and temporary-file handling match the other two methods, including
                // the 768-byte chunking and the zero-read exit.
                long filelen = new System.IO.FileInfo(sourceFile).Length;
                System.IO.FileStream fsi = System.IO.File.Open(sourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                do
                {
                    readlen = fsi.Read(bytesdata, 0, 768);
                    if (readlen == 0)
                        break;
                    writedatalen += readlen;
                    readlen = NorvoBex.ComFunction.Base64Enc(bytesdata, encdata, readlen);
                    fso.Write(encdata, 0, readlen);
                    fso2.Write(encdata, 0, readlen);
                } while (writedatalen < filelen);
                fsi.Close();
                fso2.Close();
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(92180));
                s = string.Format(StringTable.StringTable.GetString2(91234));
                ShowLog(s);
                // Writes the signer's opening text with signerAttr placed between two table
                // strings. This method does not alter signerAttr, so its content lands in the file
                // exactly as passed.
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(91682) + signerAttr + StringTable.StringTable.GetString2(91730));
                // The signer text, with the same four table strings stripped as in the other
                // methods, is written between the opening and closing pieces instead of through
                // WriteXmlSection. A null signer throws here and leads to a return of 0.
                WriteUtf8Text(fso, signer.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), ""));
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(91738));
                s = string.Format(StringTable.StringTable.GetString2(91316));
                ShowLog(s);
                // From the certificate section on, the order matches PackFileWithSignature up to
                // the local check value.
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85724), signerCert.Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), ""));
                s = string.Format(StringTable.StringTable.GetString2(91384));
                ShowLog(s);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(92220), signValue);
                if (signTimeStamp != null)
                {
                    WriteXmlSection(fso, StringTable.StringTable.GetString2(92262), signTimeStamp);
                }
                
                WriteXmlSection(fso, StringTable.StringTable.GetString2(91542), signType.ToString());
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85914), sealId);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85938), sealUnitName);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(85966), sealCode);
                string nowstring = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86028), nowstring);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86108), randomFactor);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86244), timeStampCert);
                string hashstr = NorvoBex.ComFunction.HashFile(tmpfilename,
                                                           NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.
                                                               SHA1);
                System.IO.File.Delete(tmpfilename);
                string encstr = EncryptStr(StringTable.StringTable.GetString2(86306), signValue);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86338), encstr);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86230), hashstr);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86376), localSignNo);
                // Same derived check as PackFileWithSignature: HashString over the pack time
                // followed by localSignNo.
                s = nowstring + localSignNo;
                s = NorvoBex.ComFunction.HashString(s);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(86402), s);
                // extraData is written after the local check value and before the closing text.
                WriteXmlSection(fso, StringTable.StringTable.GetString2(91776), extraData);
                // Its companion check is HashString over the same pack time string followed by
                // extraData. Both derived values therefore share the one timestamp taken earlier
                // in this call.
                s = nowstring + extraData;
                s = NorvoBex.ComFunction.HashString(s);
                WriteXmlSection(fso, StringTable.StringTable.GetString2(91804), s);
                // The closing text is shared with PackFileWithSignature, and the stream is flushed
                // and closed only after it.
                WriteUtf8Text(fso, StringTable.StringTable.GetString2(92312));
                fso.Flush();
                fso.Close();
                ShowLog(StringTable.StringTable.GetString2(92338));
                return 1;
            }
            catch (Exception exp)
            {
                ShowLog(StringTable.StringTable.GetString2(92382) + exp.StackTrace + exp.ToString());
            }
            // Reached only after an exception. The early path checks return 0 themselves, and the
            // success path returns 1.
            return 0;
        }
    }
}
