/*
 * Scans a PDF page by page for a keyword pattern and returns each sentence-like fragment that
 * contains it, tagged with its page. The parameterless GetOriginalWarnInfo finds the first level-1
 * tender technical file for the current section and runs the path-based overload on it with a
 * fixed keyword. That overload extracts each page's text, normalises it, and asks CutContent for
 * fragments only when the whole page matches. The parameterless overload then numbers the results
 * 1-based in page order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity;
using Alvorio.ZTBIntelligentEvaluation.Common;

using itSub = iTextSharp2.text;
using itPdf = iTextSharp2.text.pdf;
using itPath = iTextSharp2.text.pdf.parser;

namespace Alvorio.ZTBIntelligentEvaluation.Util
{
    public class OriginalWarn
    {
        private ZTBIntelEvalHelper ztbHelper;
        public OriginalWarn(ZTBIntelEvalHelper helper)
        {
            this.ztbHelper = helper;
        }

        /// <summary>
        /// KeyWords is used as a regular expression, not a literal, so regex metacharacters in it
        /// change what matches. The result is empty when no page matches.
        /// </summary>
        public List<OriginalWarnEntity> GetOriginalWarnInfo( string PdfPath, string KeyWords)
        {
            List<OriginalWarnEntity> entityList = new List<OriginalWarnEntity>();

            itPdf::PdfReader reader = new itPdf::PdfReader(PdfPath);

            int pageCount = reader.NumberOfPages;

            // PdfReader pages are 1-based, so the loop runs from 1 to NumberOfPages inclusive, and
            // i doubles as the printed page number.
            for (int i = 1; i <= pageCount; i++)
            {
                itPath::ITextExtractionStrategy strategy = new itPath::SimpleTextExtractionStrategy();
                
                string PdfText = itPath::PdfTextExtractor.GetTextFromPage(reader, i, strategy);

                PdfText = PdfText.Replace("　　",""); //去掉空格
                PdfText = PdfText.Replace("\n", "");  //去掉换行

                // Drops as many leading characters as the page number has digits: page 7 loses 1
                // character and page 12 loses 2. Text shorter than that is kept whole.
                if (PdfText.Length >= i.ToString().Length)
                {
                    PdfText = PdfText.Substring(i.ToString().Length); //去掉开头的页码
                }

                Regex rgx2 = new Regex( KeyWords,RegexOptions.Singleline);

                // Checking the whole page first skips splitting on pages without the keyword. A
                // match that spans a delimiter such as 。 passes here but fails on every fragment,
                // so that page adds nothing.
                if (rgx2.IsMatch(PdfText))
                {
                    foreach (string fragment in CutContent(PdfText))
                    {
                        if (rgx2.IsMatch(fragment))
                        {
                            OriginalWarnEntity entity = new OriginalWarnEntity();
                            // PageNo is display text such as 第3页, not a number.
                            entity.PageNo = "第" + i.ToString() + "页";
                            entity.Details = fragment;

                            entityList.Add(entity);
                        }
                    }
                }
            }

            reader.Close();

            return entityList;
        }

        /// <summary>
        /// Queries technical files with max_file_level=1 for the section GUID held in the global
        /// cache, and uses only the first row. The first character of FilePath is dropped before
        /// appending it to AppStartupPath. With no file, the list stays empty.
        /// </summary>
        public List<OriginalWarnEntity> GetOriginalWarnInfo()
        {
            List<OriginalWarnEntity> entityList = new List<OriginalWarnEntity>();

            string BiaoDianFileSql = "max_file_level=1";
            string PdfPath = "";
            List<PingBiao_ZB_TechFile> BiaoDianFileList = PingBiao_ZB_TechFile.QueryList(ztbHelper.DBOptBase, BiaoDianFileSql, new DBCmdParameter
            {
                FieldName = "tenderSectionGuidW",
                DbType = DbType.String,
                Value = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid
            });
            if (BiaoDianFileList.Count > 0)
            {
                PdfPath = ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath + BiaoDianFileList[0].FilePath.Substring(1);
                string KeyWords = "原始警示";
                entityList = GetOriginalWarnInfo(PdfPath, KeyWords);
            }

            // Xu is assigned after all pages are scanned, so numbering runs across pages in the
            // order found.
            for (int i = 0; i < entityList.Count; i++)
            {
                entityList[i].Xu = i + 1;
            }

            return entityList;
        }

        /// <summary>
        /// 把一段文本切分开，因为一个地方出现警示词，但是整段文本里其实有多处警示，需要识别出来
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private List<string> CutContent(string content)
        {
            // Splits by priority: full-width 。 first, then full-width ；, then full-width ：, and
            // ASCII : only when no full-width colon is present. For example, "甲：乙；丙:丁。戊" yields 甲,
            // 乙, 丙, 丁, 戊, plus an empty piece if the text ends with 。. Empty pieces from adjacent
            // or trailing delimiters are kept.
            List<string> rtnList = new List<string>();

            if (content.Contains('。')) //如果存在句号
            {
                foreach (string sentence in content.Split('。')) 
                {
                    if (sentence.Contains('；')) //如果存在分号
                    {
                        foreach (string clause in sentence.Split('；'))
                        {
                            // Full-width colon wins: a clause containing both ： and : is split
                            // only on ：, so the ASCII colon stays inside a part.
                            if (clause.Contains('：'))
                            {
                                foreach (string part in clause.Split('：'))
                                {
                                    rtnList.Add(part);
                                }
                            }
                            else if(clause.Contains(':'))
                            {
                                foreach (string part in clause.Split(':'))
                                {
                                    rtnList.Add(part);
                                }
                            }
                            else
                            {
                                rtnList.Add(clause);
                            }
                        }
                    }
                    else if (sentence.Contains('：')) //如果存在冒号
                    {
                        foreach (string part in sentence.Split('：'))
                        {
                            rtnList.Add(part);
                        }
                    }
                    else if (sentence.Contains(':'))
                    {
                        foreach (string part in sentence.Split(':'))
                        {
                            rtnList.Add(part);
                        }
                    }
                    else
                    {
                        rtnList.Add(sentence);
                    }
                }
            }
            else if (content.Contains('；')) //如果存在分号
            {
                foreach (string clause in content.Split('；'))
                {
                    if (clause.Contains('：'))
                    {
                        foreach (string part in clause.Split('：'))
                        {
                            rtnList.Add(part);
                        }
                    }
                    else if (clause.Contains(':'))
                    {
                        foreach (string part in clause.Split(':'))
                        {
                            rtnList.Add(part);
                        }
                    }
                    else
                    {
                        rtnList.Add(clause);
                    }
                }
            }
            else if (content.Contains('：'))
            {
                foreach (string part in content.Split('：'))
                {
                    rtnList.Add(part);
                }
            }
            else if(content.Contains(':'))
            {
                foreach (string part in content.Split(':'))
                {
                    rtnList.Add(part);
                }
            }
            else
            {
                // Text with none of the delimiters comes back as a single fragment.
                rtnList.Add(content);
            }

            return rtnList;
        }

    }
}
