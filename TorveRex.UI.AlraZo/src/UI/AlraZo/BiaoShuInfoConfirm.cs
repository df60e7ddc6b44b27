/*
 * Validates the bid-information confirmation grid when the user presses OK, then checks the
 * confirmed values against the bid list document before closing the dialog with an OK result.
 * btnOK_Click first collects messages for empty or badly formatted rows; only when there are none
 * does it run CompareTBBJ, CompareTBBJQD and CompareXMJL in that order, stopping at the first that
 * returns false. CompareTBBJQD walks the KBYLB rows, loads the list file (type "330") once,
 * optionally zlib-decompressing it, and compares each mapped value with the one read through
 * GetQDAttributeValue. GetQDHashTable supplies that mapping from the project's list-file type,
 * project type, section type and XSDCheckArea, and CheckKBYLBDW excludes percent-based total rows
 * for one template code.
 */
using DelSole.DotZLibCompressor;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Common;
using TorveRex.UI.GenBiaoShu;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

namespace TorveRex.UI.AlraZo
{
    /// <summary>
    /// Exposes the form type to COM; it derives from the GenBiaoShu confirmation form and overrides
    /// the OK handler and the list-location table.
    /// </summary>
    [ComVisible(true)]
    public class BiaoShuInfoConfirm : TorveRex.UI.GenBiaoShu.BiaoShuInfoConfirm
    {
        /// <summary>
        /// Shows one combined message for every row problem found, so the user sees all of them at
        /// once; the dialog result is set only when there are no messages and every comparison
        /// passes.
        /// </summary>
        protected override void btnOK_Click(object sender, EventArgs e)
        {
            string message = "";
            // Column 0 of the grid holds the row label used in every message and column 1 holds
            // the entered value; each row is also bound to a DataRowView with Attribute, Type and
            // value fields.
            for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
            {
                DataRowView dataBoundItem = this.dataGridView1.Rows[i].DataBoundItem as DataRowView;
                // A value counts as empty after trimming, so a cell holding only spaces is treated
                // the same as a blank one.
                if (this.dataGridView1[1, i].Value.ToString().Trim() == "")
                {
                    // Rows whose label contains ComFunction.RemarkFilterName are allowed to stay
                    // empty: a single space is written to both the cell and the bound row's
                    // "value" field and the row is skipped entirely, including the format check
                    // below.
                    if (this.dataGridView1[0, i].Value.ToString().Contains(ComFunction.RemarkFilterName))
                    {
                        this.dataGridView1[1, i].Value = " ";
                        (this.dataGridView1.Rows[i].DataBoundItem as DataRowView)["value"] = " ";
                        continue;
                    }
                    // The attribute decides which message the user gets for an empty required row.
                    string attribute = dataBoundItem["Attribute"].ToString();
                    // The negations reduce to: the attribute is non-empty and starts with "EP_" or
                    // "sys_TBDW". Such rows get a message pointing the user back to the bid letter
                    // page, and the continue skips the format check for them.
                    if (!(string.IsNullOrEmpty(attribute) || !(attribute.StartsWith("EP_") || attribute.StartsWith("sys_TBDW"))))
                    {
                        message = message + "还有\"" + this.dataGridView1[0, i].Value.ToString() + "\"未填写,请返回投标函页面进行填写！\r\n";
                        continue;
                    }
                    // Other empty rows get the general fill-in message; there is no continue here,
                    // so an empty String-type row still goes through the NumVer check below.
                    message = message + "还有\"" + this.dataGridView1[0, i].Value.ToString() + "\"未填写,请先填写完毕！\r\n";
                }
                // Only rows whose Type equals ComFunction.BiaoShuDataType.String are passed to the
                // base NumVer check; other types are not checked here.
                if (dataBoundItem["Type"].ToString() == ComFunction.BiaoShuDataType.String)
                {
                    string cellValue = this.dataGridView1[1, i].Value.ToString();
                    // NumVer takes the cell text by reference; any text it returns is appended to
                    // the combined message, and whatever it leaves in cellValue is written back to
                    // the grid cell on the next line.
                    message = message + base.NumVer(ref cellValue, this.dataGridView1[0, i].Value.ToString());
                    this.dataGridView1[1, i].Value = cellValue;
                }
            }
            // A non-empty message means at least one row failed, so the tips dialog "GZ013" is
            // shown with the text under "Message" and an empty "_solutionTitle", and the form
            // stays open.
            if (!string.IsNullOrEmpty(message))
            {
                new MsgTips("GZ013", new Dictionary<string, string>
                {
                {
                    "Message",
                    message
                },
                {
                    "_solutionTitle",
                    ""
                }
                }).ShowDialog();
            }
            else
            {
                // The three comparisons run only after every row passed; each reports its own
                // problems, and a false result returns without setting DialogResult, so later
                // comparisons are not run.
                if (!this.CompareTBBJ())
                {
                    return;
                }
                if (!this.CompareTBBJQD())
                {
                    return;
                }
                if (!this.CompareXMJL())
                {
                    return;
                }
                // Setting DialogResult to OK closes the modal form with a success result.
                base.DialogResult = DialogResult.OK;
            }
        }
        /// <summary>
        /// Returns true when no mapped KBYLB value differs from the list document or when no list
        /// file of type "330" exists; otherwise it shows all differences in one information box and
        /// returns false. The document is loaded lazily at the first row that needs it, so nothing
        /// is read when every row is filtered out.
        /// </summary>
        public bool CompareTBBJQD()
        {
            XmlDocument qdDocument = null;
            string qdValue = string.Empty;
            string message = string.Empty;
            // The mapping table is built once before the loop; its keys are matched against a
            // row's AttributeBeiZhu first and its Key second, each value being a node path plus a
            // field name passed to GetQDAttributeValue.
            Dictionary<string, string[]> qDHashTable = this.GetQDHashTable();
            this.TBContext.ProjectFileInfo.GetProjectInforEx("TBQDFile");
            foreach (DataRowView dataRowView in base.KBYLB.DefaultView)
            {
                // Rows for which CheckKBYLBDW returns true, percent-unit "tbzj" rows under the
                // BZBDZJYSG template, are left out of the comparison.
                if (!this.CheckKBYLBDW(dataRowView["keyExt"].ToString(), dataRowView["AttributeBeiZhu"].ToString(), dataRowView["Key"].ToString()))
                {
                    string attribute = dataRowView["Attribute"].ToString();
                    string attributeBeiZhu = dataRowView["AttributeBeiZhu"].ToString();
                    string value = dataRowView["value"].ToString();
                    string key = dataRowView["Key"].ToString();
                    string keyExt = dataRowView["keyExt"].ToString();
                    // A row whose AttributeBeiZhu is "tbzj" in any letter case is compared only
                    // when its unit (keyExt) is exactly "元"; for example a "tbzj" row with unit
                    // "%" is skipped here even outside that template.
                    if (!(attributeBeiZhu.ToLower() == "tbzj" && keyExt != "元"))
                    {
                        if (qdDocument == null)
                        {
                            string filename = "";
                            // The largest ZBDYTimes in TBFiles is passed to GetFileByFileType, so
                            // the type "330" file stored for that value is the one fetched.
                            int iMaxZBDYCS = this.TBContext.ProjectFileInfo.ExecuteToInt("select max(ZBDYTimes) from TBFiles", null);
                            byte[] fileByFileType = this.TBContext.ProjectFileInfo.GetFileByFileType("330", out filename, iMaxZBDYCS);
                            if (fileByFileType == null)
                            {
                                // Returning true here ends the whole check as passed; no message
                                // can exist yet, because comparisons only start after the document
                                // has loaded.
                                return true;
                            }
                            string pMReplaceFilePath = this.TBContext.TemplateTmpPath;
                            // Any existing file of the same name in the temporary template folder
                            // is removed before the fetched bytes are written there.
                            if (File.Exists(pMReplaceFilePath + "\\" + filename))
                            {
                                File.Delete(pMReplaceFilePath + "\\" + filename);
                            }
                            File.WriteAllBytes(pMReplaceFilePath + "\\" + filename, fileByFileType);
                            qdDocument = new XmlDocument();
                            // The written file is checked for zlib content; a compressed file is
                            // expanded to a separate XML file and that file is loaded, while a
                            // plain file is loaded from where it was written.
                            if (ComFunction.IsZlibFile(pMReplaceFilePath + "\\" + filename))
                            {
                                // The new GUID in the name gives each decompression its own path
                                // under the template "tmp" folder, ending in "QD.xml".
                                string decompressedPath = this.TBContext.GetTemplatePath() + "\\tmp\\" + Guid.NewGuid().ToString() + "QD.xml";
                                try
                                {
                                    DotZLib.Decompress(pMReplaceFilePath + "\\" + filename, decompressedPath);
                                }
                                catch (Exception)
                                {
                                }
                                qdDocument.Load(decompressedPath);
                            }
                            else
                            {
                                qdDocument.Load(pMReplaceFilePath + "\\" + filename);
                            }
                        }
                        // Attributes containing "sys_" are never compared. Lookup is by the
                        // mapping's exact keys, so AttributeBeiZhu must match case as well, e.g.
                        // "Tbzj" matches but "tbzj" does not and falls through to the Key lookup
                        // below.
                        if (!attribute.Contains("sys_") && qDHashTable.ContainsKey(attributeBeiZhu))
                        {
                            qdValue = this.GetQDAttributeValue(key, qdDocument, qDHashTable[attributeBeiZhu]);
                            // The two values are compared as strings, so any textual difference
                            // counts. Example: Key "K", value "100", keyExt "元", list value "90"
                            // appends lines for K, then the confirmation value "100元", then the
                            // list value "90元".
                            if (qdValue != value)
                            {
                                string previousMessage = message;
                                message = string.Concat(new string[]
                                {
                                    previousMessage,
                                    key,
                                    "与清单中的不一致\r\n",
                                    "标书信息确认：",
                                    value,
                                    keyExt,
                                    "\r\n",
                                    "清单：",
                                    qdValue,
                                    keyExt,
                                    "\r\n"
                                });
                            }
                        }
                        else if (!attribute.Contains("sys_") && qDHashTable.ContainsKey(key))
                        {
                            // Same comparison as above, but found through the row's Key; this
                            // branch runs only when AttributeBeiZhu has no entry in the mapping.
                            qdValue = this.GetQDAttributeValue(key, qdDocument, qDHashTable[key]);
                            if (qdValue != value)
                            {
                                string previousMessage = message;
                                message = string.Concat(new string[]
                                {
                                    previousMessage,
                                    key,
                                    "与清单中的不一致\r\n",
                                    "标书信息确认：",
                                    value,
                                    keyExt,
                                    "\r\n",
                                    "清单：",
                                    qdValue,
                                    keyExt,
                                    "\r\n"
                                });
                            }
                        }
                    }
                }
            }
            // All differences collected across the rows are shown together in one information box
            // before returning false.
            if (!string.IsNullOrEmpty(message))
            {
                MsgBoxA.ShowInformation(message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the map from a confirmation row name to a two-element array: the slash-separated
        /// node path in the list document and the field name read there. The list-file type is
        /// checked first ("ydbx", then "jssltb"); only when neither matches is the project and
        /// section type consulted, and then XSDCheckArea. Any combination not covered returns an
        /// empty map, which makes CompareTBBJQD compare nothing.
        /// </summary>
        protected override Dictionary<string, string[]> GetQDHashTable()
        {
            Dictionary<string, string[]> qdLocations = new Dictionary<string, string[]>();
            string tbqdFile = this.TBContext.ProjectFileInfo.GetProjectInforEx("TBQDFile");
            // The list-file type is compared case-insensitively through ToLower, so "YDBX" and
            // "ydbx" select the same entry.
            if (tbqdFile.ToLower().Equals("ydbx"))
            {
                qdLocations.Add("Tbzj", new string[]
                {
                    "ConstructionProject/TotalCosts/CostItem",
                    "Total"
                });
            }
            else if (tbqdFile.ToLower().Equals("jssltb"))
            {
                qdLocations.Add("Tbzj", new string[]
                {
                    "JingJiBiao/TouBiaoXx",
                    "Tbzj"
                });
            }
            else if (this.TBContext.ProjectFileInfo.CurrentProject.XMType == "1" && this.TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType == "1")
            {
                if (this.TBContext.BasicDB.XSDCheckArea == "180" || this.TBContext.BasicDB.XSDCheckArea == "145" || this.TBContext.BasicDB.XSDCheckArea == "147" || this.TBContext.BasicDB.XSDCheckArea == "269" || this.TBContext.BasicDB.XSDCheckArea == "252" || this.TBContext.BasicDB.XSDCheckArea == "284" || this.TBContext.BasicDB.XSDCheckArea == "243" || this.TBContext.BasicDB.XSDCheckArea == "163" || this.TBContext.BasicDB.XSDCheckArea == "259" || this.TBContext.BasicDB.XSDCheckArea == "420" || this.TBContext.BasicDB.XSDCheckArea == "356" || this.TBContext.BasicDB.XSDCheckArea == "355" || this.TBContext.BasicDB.XSDCheckArea == "533" || this.TBContext.BasicDB.XSDCheckArea == "528")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Tbzj"
                    });
                }
                // In this area "Zlcn" and "Zl" point to the same field, as do "Tbbzj" and "Bzj",
                // so rows named with either key are compared against the same list value.
                if (this.TBContext.BasicDB.XSDCheckArea == "234")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "工程项目/工程项目投标信息表",
                        "投标总价小写"
                    });
                    qdLocations.Add("Gq", new string[]
                    {
                        "工程项目/工程项目投标信息表",
                        "工期"
                    });
                    qdLocations.Add("Zlcn", new string[]
                    {
                        "工程项目/工程项目投标信息表",
                        "质量承诺"
                    });
                    qdLocations.Add("Tbbzj", new string[]
                    {
                        "工程项目/工程项目投标信息表",
                        "投标保证金"
                    });
                    qdLocations.Add("Zl", new string[]
                    {
                        "工程项目/工程项目投标信息表",
                        "质量承诺"
                    });
                    qdLocations.Add("Bzj", new string[]
                    {
                        "工程项目/工程项目投标信息表",
                        "投标保证金"
                    });
                    qdLocations.Add("Xmjl", new string[]
                    {
                        "工程项目/工程项目投标信息表",
                        "项目经理或注册建造师"
                    });
                }
                // Here "Zl" is an alias of "Zlcn" and reads the same "Zlcn" field.
                if (this.TBContext.BasicDB.XSDCheckArea == "264" || this.TBContext.BasicDB.XSDCheckArea == "333")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Tbzj"
                    });
                    qdLocations.Add("Gq", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Gq"
                    });
                    qdLocations.Add("Zlcn", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Zlcn"
                    });
                    qdLocations.Add("Bzj", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Bzj"
                    });
                    qdLocations.Add("Zl", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Zlcn"
                    });
                }
                // All entries for this area share one node path and differ only in field name;
                // "Zl" again reads the same field as "Zlcn".
                if (this.TBContext.BasicDB.XSDCheckArea == "183")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "浙江省建设工程计价成果文件数据标准/建设项目投标报价信息表",
                        "投标总价"
                    });
                    qdLocations.Add("Gq", new string[]
                    {
                        "浙江省建设工程计价成果文件数据标准/建设项目投标报价信息表",
                        "工期"
                    });
                    qdLocations.Add("Zlcn", new string[]
                    {
                        "浙江省建设工程计价成果文件数据标准/建设项目投标报价信息表",
                        "质量承诺"
                    });
                    qdLocations.Add("Bzj", new string[]
                    {
                        "浙江省建设工程计价成果文件数据标准/建设项目投标报价信息表",
                        "投标保证金"
                    });
                    qdLocations.Add("Xmjl", new string[]
                    {
                        "浙江省建设工程计价成果文件数据标准/建设项目投标报价信息表",
                        "项目经理或注册建造师"
                    });
                    qdLocations.Add("Zl", new string[]
                    {
                        "浙江省建设工程计价成果文件数据标准/建设项目投标报价信息表",
                        "质量承诺"
                    });
                }
                // These three areas map six names to the "JingJiBiao/TouBiaoXx" node, with "Zl"
                // reading the "Zlcn" field.
                if (this.TBContext.BasicDB.XSDCheckArea == "109" || this.TBContext.BasicDB.XSDCheckArea == "134" || this.TBContext.BasicDB.XSDCheckArea == "223")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Tbzj"
                    });
                    qdLocations.Add("Gq", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Gq"
                    });
                    qdLocations.Add("Zlcn", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Zlcn"
                    });
                    qdLocations.Add("Bzj", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Bzj"
                    });
                    qdLocations.Add("Xmjl", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Xmjl"
                    });
                    qdLocations.Add("Zl", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Zlcn"
                    });
                }
                // This area maps only four names; no project-manager entry is added, so that row
                // is not compared here.
                if (this.TBContext.BasicDB.XSDCheckArea == "173")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Tbzj"
                    });
                    qdLocations.Add("Gq", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Gq"
                    });
                    qdLocations.Add("Zlcn", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Zlcn"
                    });
                    qdLocations.Add("Bzj", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Bzj"
                    });
                }
                // The list-file types "sxgltb" and "nxgltb" qualify in any area, while "jltbx"
                // qualifies only when XSDCheckArea is "0" or "315"; the node path is the
                // root-level "JingJiBiao".
                if (this.TBContext.BasicDB.XSDCheckArea == "351" || tbqdFile.ToLower().Equals("sxgltb") || this.TBContext.BasicDB.XSDCheckArea == "247" || tbqdFile.ToLower() == "nxgltb" || ((this.TBContext.BasicDB.XSDCheckArea == "0" || this.TBContext.BasicDB.XSDCheckArea == "315") && tbqdFile.ToLower() == "jltbx"))
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "JingJiBiao",
                        "Tbzj"
                    });
                }
                if (this.TBContext.BasicDB.XSDCheckArea == "289" || this.TBContext.BasicDB.XSDCheckArea == "115" || this.TBContext.BasicDB.XSDCheckArea == "475" || this.TBContext.BasicDB.XSDCheckArea == "490")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "建设项目/投标信息表",
                        "总报价"
                    });
                }
                // The field name is empty for these areas; the full path already ends at the
                // total-price node, and GetQDAttributeValue receives the empty field as given.
                if (this.TBContext.BasicDB.XSDCheckArea == "148" || this.TBContext.BasicDB.XSDCheckArea == "242")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "清单计价文件/工程描述/工程投标信息/投标总价",
                        ""
                    });
                }
                if (this.TBContext.BasicDB.XSDCheckArea == "352")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "湖南建设工程造价电子数据标准/项目工程/工程项目标段概况/投标信息",
                        "投标总价元"
                    });
                }
                if (this.TBContext.BasicDB.XSDCheckArea == "251")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "建设项目/投标信息",
                        "投标总价"
                    });
                }
                if (this.TBContext.BasicDB.XSDCheckArea == "93")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "建设项目/投标信息",
                        "投标总价"
                    });
                    qdLocations.Add("Gq", new string[]
                    {
                        "建设项目/投标信息",
                        "投标工期"
                    });
                    qdLocations.Add("Zlcn", new string[]
                    {
                        "建设项目/投标信息",
                        "质量承诺"
                    });
                    qdLocations.Add("Bzj", new string[]
                    {
                        "建设项目/投标信息",
                        "投标保证金"
                    });
                    qdLocations.Add("Xmjl", new string[]
                    {
                        "建设项目/投标信息",
                        "项目经理"
                    });
                }
                if (this.TBContext.BasicDB.XSDCheckArea == "257")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Tbzj"
                    });
                    qdLocations.Add("Gq", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Gq"
                    });
                    qdLocations.Add("Zlcn", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Zlcn"
                    });
                    qdLocations.Add("Bzj", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Bzj"
                    });
                    qdLocations.Add("Xmjl", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Xmjl"
                    });
                }
                if (this.TBContext.BasicDB.XSDCheckArea == "222" || this.TBContext.BasicDB.XSDCheckArea == "362")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "经济标/投标信息",
                        "投标总价"
                    });
                }
                // This area keys its single entry by the text "投标总价" rather than "Tbzj", so it
                // matches rows whose AttributeBeiZhu or Key is that text.
                if (this.TBContext.BasicDB.XSDCheckArea == "522")
                {
                    qdLocations.Add("投标总价", new string[]
                    {
                        "清单计价文件/工程描述/工程投标信息/投标总价",
                        ""
                    });
                }
            }
            else if (this.TBContext.ProjectFileInfo.CurrentProject.XMType == "2" && this.TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType == "1")
            {
                if (this.TBContext.BasicDB.XSDCheckArea == "295")
                {
                    qdLocations.Add("投标总价", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Tbzj"
                    });
                }
                else
                {
                    qdLocations.Add("投标总价", new string[]
                    {
                        "JingJiBiao",
                        "Tbzj"
                    });
                    qdLocations.Add("工期", new string[]
                    {
                        "JingJiBiao",
                        "Gq"
                    });
                    qdLocations.Add("项目经理", new string[]
                    {
                        "JingJiBiao",
                        "Xmjl"
                    });
                    qdLocations.Add("投标保证金", new string[]
                    {
                        "JingJiBiao",
                        "Tbbzj"
                    });
                }
            }
            else if (this.TBContext.ProjectFileInfo.CurrentProject.XMType == "3" && this.TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType == "1")
            {
                if (this.TBContext.BasicDB.XSDCheckArea == "259")
                {
                    qdLocations.Add("Tbzj", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Tbzj"
                    });
                }
                else
                {
                    qdLocations.Add("投标总价", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Tbzj"
                    });
                    qdLocations.Add("工期", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Gq"
                    });
                    qdLocations.Add("项目经理", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Xmjl"
                    });
                    qdLocations.Add("质量承诺", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Zlcn"
                    });
                    qdLocations.Add("投标保证金", new string[]
                    {
                        "JingJiBiao/TouBiaoXx",
                        "Bzj"
                    });
                }
            }
            return qdLocations;
        }

        /// <summary>
        /// Returns true only when the current project's UseZBTempCode is exactly "BZBDZJYSG", the
        /// unit DW is exactly "%" and AttributeBeiZhu is "tbzj" in any letter case; KeyName is not
        /// used. A true result makes CompareTBBJQD skip the row, so for example a "%" total row
        /// under any other template code is still handled by the unit filter there.
        /// </summary>
        public bool CheckKBYLBDW(string DW, string AttributeBeiZhu, string KeyName)
        {
            if (this.TBContext.ProjectFileInfo.CurrentProject.UseZBTempCode.Equals("BZBDZJYSG"))
            {
                if (DW.Equals("%") && AttributeBeiZhu.ToLower().Equals("tbzj"))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
