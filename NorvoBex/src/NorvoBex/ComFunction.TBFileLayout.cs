using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using NorvoBex.TBFile;

namespace NorvoBex
{
    /// <summary>
    /// ComFunction, continued: how the bid-file creators (CreateTBFile11-14, TbFileCreation2) lay out
    /// the encrypted files in a TB file's Cryptograph node, and the parameter keys of the ZB creator.
    /// The layout follows the reader, TbFileBuilder.SeekMarkerByte: each file's Base64 text, its logo
    /// file after CompactSectionMarker, the files of one TB file apart by SectionMarker.
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>Between the files of one TB file; the creators write SPLITSTR_FILE_MULTI there.</summary>
        public const string SectionMarker = SPLITSTR_FILE_MULTI;

        /// <summary>
        /// Between a file and its logo file. The reader stops an original file's Base64 text at its
        /// first character; the parts don't hold its value, so this one is chosen outside Base64.
        /// </summary>
        public const string CompactSectionMarker = "$_@_$";

        // The parameter keys and XML names of the tender-file (ZB) creator, TBFileCreation.TBFileCreator:
        // its callers and the file it writes use them alike. The parts hold the names only; each
        // value is its name without "sm".
        public const string smAppend = "Append";
        public const string smBiddingType = "BiddingType";
        public const string smChildFile = "ChildFile";
        public const string smCommDescribe = "CommDescribe";
        public const string smCreateOrgName = "CreateOrgName";
        public const string smCreateTime = "CreateTime";
        public const string smCreateTimeKey = "CreateTimeKey";
        public const string smEncryCreateTime = "EncryCreateTime";
        public const string smEncryptedSK = "EncryptedSK";
        public const string smExchCertSN = "ExchCertSN";
        public const string smFileFlag = "FileFlag";
        public const string smFilePath = "FilePath";
        public const string smGUID = "GUID";
        public const string smHashAlgID = "HashAlgID";
        public const string smHashAlgIDAttr = "HashAlgIDAttr";
        public const string smLotID = "LotID";
        public const string smMDCreateTime = "MDCreateTime";
        public const string smMultiIndex = "MultiIndex";
        public const string smOriginFileHash = "OriginFileHash";
        public const string smPlatform = "Platform";
        public const string smProjectName = "ProjectName";
        public const string smProjectType = "ProjectType";
        public const string smSecAlgID = "SecAlgID";
        public const string smSecAlgIDAttr = "SecAlgIDAttr";
        public const string smSignCertB64 = "SignCertB64";
        public const string smSignCertSN = "SignCertSN";
        public const string smStationType = "StationType";
        public const string smStdSignMethod = "StdSignMethod";
        public const string smSymEncrSk = "SymEncrSk";
        public const string smTenderProjectCode = "TenderProjectCode";
        public const string smZBFileVersion = "ZBFileVersion";

        /// <summary>
        /// Reads the files of a bid: OrgFilePath, LogoFilePath and TBFilePath may each hold several
        /// paths joined by SPLITSTR_FILE_MULTI. One TB path takes all the files; as many TB paths as
        /// files take one file each. The n-th logo file (if any) goes with the n-th file.
        /// fileCount is the number of original files.
        /// </summary>
        public static RtnMsg AssemblingFileInfo(List<OutFileBean> outFiles, string orgFilePath, string logoFilePath, string tbFilePath, out int fileCount)
        {
            string[] split = new string[] { SPLITSTR_FILE_MULTI };
            string[] orgs = (orgFilePath ?? "").Split(split, StringSplitOptions.RemoveEmptyEntries);
            string[] logos = (logoFilePath ?? "").Split(split, StringSplitOptions.None);
            string[] tbs = (tbFilePath ?? "").Split(split, StringSplitOptions.RemoveEmptyEntries);
            fileCount = orgs.Length;
            if (orgs.Length == 0 || tbs.Length == 0 || (tbs.Length != 1 && tbs.Length != orgs.Length))
            {
                return RtnMsg.Error(EpCAErrorCode.FILEER_ORG_FILE_MISS, "原始文件与投标文件的数量不符.");
            }
            for (int i = 0; i < orgs.Length; i++)
            {
                if (!File.Exists(orgs[i]))
                {
                    return RtnMsg.Error(EpCAErrorCode.FILEER_ORG_FILE_MISS, "原始文件不存在." + orgs[i]);
                }
                OrgSingleFileBean org = new OrgSingleFileBean();
                org.FilePath = orgs[i];
                org.LogoFilePath = i < logos.Length ? logos[i] : "";
                if (tbs.Length == 1 && outFiles.Count == 1)
                {
                    outFiles[0].orgs.Add(org);
                    continue;
                }
                OutFileBean outFile = new OutFileBean();
                outFile.Index = outFiles.Count;
                outFile.OutFilePath = tbs[outFiles.Count];
                outFile.orgs.Add(org);
                outFiles.Add(outFile);
            }
            return RtnMsg.Good;
        }

        /// <summary>
        /// Writes the index-th original file (and its logo file after CompactSectionMarker) to the TB
        /// file as Base64 text of its encryption by transform, and adds the written text to hash.
        /// isMulti: the file is one of several in this TB file (the creator writes SectionMarker
        /// between them); for the last file (isMulti false) the hash is finished, as the creators
        /// read its value next.
        /// </summary>
        public static void WriteOrgFile(OrgSingleFileBean org, FileStream tbFile, HashAlgorithm hash, int index, bool isMulti, ICryptoTransform transform)
        {
            ShowLog(String.Format("写入第{0}份文件{1}", index, org.FilePath));
            WriteEncrypted(org.FilePath, tbFile, hash, transform);
            if (!String.IsNullOrEmpty(org.LogoFilePath))
            {
                byte[] marker = Encoding.UTF8.GetBytes(CompactSectionMarker);
                hash.TransformBlock(marker, 0, marker.Length, marker, 0);
                tbFile.Write(marker, 0, marker.Length);
                WriteEncrypted(org.LogoFilePath, tbFile, hash, transform);
            }
            if (!isMulti)
                hash.TransformFinalBlock(new byte[0], 0, 0);
        }

        private static void WriteEncrypted(string path, FileStream tbFile, HashAlgorithm hash, ICryptoTransform transform)
        {
            byte[] plain = File.ReadAllBytes(path);
            byte[] encodedCipher = Encoding.ASCII.GetBytes(Convert.ToBase64String(transform.TransformFinalBlock(plain, 0, plain.Length)));
            hash.TransformBlock(encodedCipher, 0, encodedCipher.Length, encodedCipher, 0);
            tbFile.Write(encodedCipher, 0, encodedCipher.Length);
        }
    }
}
