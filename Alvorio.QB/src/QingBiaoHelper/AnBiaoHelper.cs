/*
 * Forwards tender-checking requests to an external component through ReflectionFunction. Each
 * query method fills an AnBiaoJson with the method name, the area code (sent as both XiaQuCode and
 * DQArea), the unit name and the format path from GlobalQingBiao.gPro, serializes it with
 * Json.NET, and passes it under GlobalMacro's fixed method and type names. GetAnBiaoErrCnt drives
 * the main path: GetTecDocFile asks GetAnBiaoFilePath for a folder, which first confirms the
 * format file exists and, for area 902, unzips the documents. The top-level .docx files then go to
 * GetCheckListResult. Every request calls GetAnBiaoFormatPath, which rewrites the global format
 * path for areas 901 and 902.
 */
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoModel;
using Alvorio.ZTBIntelligentEvaluation.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alvorio.QB.QingBiaoHelper
{
    public class AnBiaoHelper
    {
        #region 加载按标检查项

        /// <summary>
        /// 检索按标检查项，开始进行按标检查的时候调用
        /// </summary>
        public static string GetCheckListCount()
        {
            //调用接口
            ReflectionFunction rf = new ReflectionFunction();
            //方法名，接口参数
            var parameter = new AnBiaoJson
            {
                MethodName = SystemMacroVariables.GetHeTongBiaoJian_GetCheckListCount,
                XiaQuCode = GlobalQingBiao.gPro.AreaCode,
                DQArea = GlobalQingBiao.gPro.AreaCode,
                DanWeiName = GlobalQingBiao.gPro.DWName,
                anbiaoFormatPath = AnBiaoHelper.GetAnBiaoFormatPath(),
            };
            // GetInvokeMethod returns the component's reply as a single string, while the other
            // checklist queries use GetInvokeMethod_List to get a dictionary.
            return rf.GetInvokeMethod(GlobalMacro.AnBiaoMethodName, GlobalMacro.AnBiaoType, Newtonsoft.Json.JsonConvert.SerializeObject(parameter));
        }

        /// <summary>
        /// 检索按标检查项，开始进行按标检查的时候调用
        /// </summary>
        public static Dictionary<string, string> GetCheckList()
        {
            //调用接口
            ReflectionFunction rf = new ReflectionFunction();
            //方法名，接口参数
            var parameter = new AnBiaoJson
            {
                MethodName = SystemMacroVariables.GetHeTongBiaoJian_GetCheckList,
                XiaQuCode = GlobalQingBiao.gPro.AreaCode,
                DQArea = GlobalQingBiao.gPro.AreaCode,
                DanWeiName = GlobalQingBiao.gPro.DWName,
                anbiaoFormatPath = AnBiaoHelper.GetAnBiaoFormatPath(),
            };
            return rf.GetInvokeMethod_List(GlobalMacro.AnBiaoMethodName, GlobalMacro.AnBiaoType, Newtonsoft.Json.JsonConvert.SerializeObject(parameter));
        }

        /// <summary>
        /// 获取需要检查的检查点
        /// </summary>
        public static Dictionary<string, string> GetCheckListRequirement()
        {
            //调用接口
            ReflectionFunction rf = new ReflectionFunction();
            //方法名，接口参数
            var parameter = new AnBiaoJson
            {
                MethodName = SystemMacroVariables.GetHeTongBiaoJian_GetCheckList_GetCheckListRequirement,
                XiaQuCode = GlobalQingBiao.gPro.AreaCode,
                DQArea = GlobalQingBiao.gPro.AreaCode,
                DanWeiName = GlobalQingBiao.gPro.DWName,
                anbiaoFormatPath = AnBiaoHelper.GetAnBiaoFormatPath(),
            };
            return rf.GetInvokeMethod_List(GlobalMacro.AnBiaoMethodName, GlobalMacro.AnBiaoType, Newtonsoft.Json.JsonConvert.SerializeObject(parameter));
        }

        /// <summary>
        /// 根据需要检查的文件，获取检查后的结果
        /// </summary>
        /// <param name="anBiaoFilePath"></param>
        public static Dictionary<string, string> GetCheckListResult(string[] anBiaoFilePath)
        {
            //调用接口
            ReflectionFunction rf = new ReflectionFunction();
            //方法名，接口参数
            var parameter = new AnBiaoJson
            {
                MethodName = SystemMacroVariables.GetHeTongBiaoJian_GetCheckListResult,
                XiaQuCode = GlobalQingBiao.gPro.AreaCode,
                DQArea = GlobalQingBiao.gPro.AreaCode,
                DanWeiName = GlobalQingBiao.gPro.DWName,
                filePath = anBiaoFilePath,
                anbiaoFormatPath = AnBiaoHelper.GetAnBiaoFormatPath(),
            };
            // Only this request assigns filePath; the other requests leave it unassigned.
            return rf.GetInvokeMethod_List(GlobalMacro.AnBiaoMethodName, GlobalMacro.AnBiaoType, Newtonsoft.Json.JsonConvert.SerializeObject(parameter));
        }

        #endregion 加载按标检查项

        #region 软件操作标检

        /// <summary>
        /// 标检数据格式化
        /// </summary>
        /// <param name="file">Word格式文件地址</param>
        public static string YHWordFormat(string file)
        {
            //调用接口
            ReflectionFunction rf = new ReflectionFunction();
            //方法名，接口参数
            var parameter = new AnBiaoJson
            {
                MethodName = SystemMacroVariables.METHODNAME_YUNHONG_FORMAT,
                XiaQuCode = GlobalQingBiao.gPro.AreaCode,
                DQArea = GlobalQingBiao.gPro.AreaCode,
                DanWeiName = GlobalQingBiao.gPro.DWName,
                file = file,
                anbiaoFormatPath = AnBiaoHelper.GetAnBiaoFormatPath(),
            };
            // The single Word file path goes in the file property, unlike GetCheckListResult,
            // which sends an array in filePath.
            return rf.GetInvokeMethod(GlobalMacro.AnBiaoMethodName, GlobalMacro.AnBiaoType, Newtonsoft.Json.JsonConvert.SerializeObject(parameter));
        }

        /// <summary>
        /// 判断是否存在按标格式化文件
        /// </summary>
        /// <returns></returns>
        public static string isAnbiaoFormatFileExist()
        {
            //调用接口
            ReflectionFunction rf = new ReflectionFunction();
            //方法名，接口参数
            var parameter = new AnBiaoJson
            {
                MethodName = SystemMacroVariables.METHODNAME_YUNHONG_FORMAT_ISEXIST,
                XiaQuCode = GlobalQingBiao.gPro.AreaCode,
                DQArea = GlobalQingBiao.gPro.AreaCode,
                DanWeiName = GlobalQingBiao.gPro.DWName,
                anbiaoFormatPath = AnBiaoHelper.GetAnBiaoFormatPath(),
            };
            // GetAnBiaoFilePath compares this reply with the literal "存在" and treats any other
            // reply as a missing format tool.
            return rf.GetInvokeMethod(GlobalMacro.AnBiaoMethodName, GlobalMacro.AnBiaoType, Newtonsoft.Json.JsonConvert.SerializeObject(parameter));
        }

        /// <summary>
        /// Returns the format folder for the current area: areas 901 and 902 get a folder under the
        /// application base directory, and all others keep the configured value.
        /// </summary>
        public static string GetAnBiaoFormatPath()
        {
            // For any other area, the stored gPro.AnBiaoFormatPath is returned unchanged.
            string AnBiaoFormatPath = GlobalQingBiao.gPro.AnBiaoFormatPath;
            if (GlobalQingBiao.gPro.AreaCode == "901" || GlobalQingBiao.gPro.AreaCode == "902")
            {
                // Writes the path back into the shared gPro, so later readers of AnBiaoFormatPath
                // see it too. For area 901 with base directory C:\App\ the result is
                // C:\App\tempdata\901\anbiao格式化文件; no separator is inserted before tempdata, so
                // BaseDirectory must end with one.
                GlobalQingBiao.gPro.AnBiaoFormatPath = AppDomain.CurrentDomain.BaseDirectory + @"tempdata\"
                    + GlobalQingBiao.gPro.AreaCode + @"\anbiao格式化文件";
                AnBiaoFormatPath = GlobalQingBiao.gPro.AnBiaoFormatPath;
            }
            return AnBiaoFormatPath;
        }

        /// <summary>
        /// 获取技术文件需要按标的文件所在文件
        /// </summary>
        /// <returns></returns>
        public static AnBiaoReturnInfo GetAnBiaoFilePath()
        {
            // Starts as success with an empty message; each failed check sets isSuccess to false
            // with a user-facing message and returns at once, so anBiaoFilePath is filled only on
            // success.
            AnBiaoReturnInfo returnInfo = new AnBiaoReturnInfo();
            returnInfo.isSuccess = true;
            returnInfo.msg = "";
            // Default folder for areas other than 902: the technical document folder with a
            // trailing backslash.
            string anBiaoFilePath = GlobalQingBiao.gPro.TechDocFilePath + @"\";
            //判断按标运行文件是否存在
            if (AnBiaoHelper.isAnbiaoFormatFileExist() != "存在")
            {
                returnInfo.msg = "相关按标工具有误，请联系运维人员";
                returnInfo.isSuccess = false;
                return returnInfo;
            }
            // For area 902 the checked folder is the TechDoc extraction target rather than the
            // document folder itself.
            if (GlobalQingBiao.gPro.AreaCode == "902")
            {
                anBiaoFilePath = GlobalQingBiao.gPro.TechDocFilePath + @"\DocAndDocx";//解压的目录为DocAndDocx 只读取word文件
                //解压文件
                string zipFileDir = GlobalQingBiao.gPro.TechDocFilePath + @"\TechDoc";
                if (System.IO.Directory.Exists(anBiaoFilePath))
                {
                    // The archive has a fixed file name inside DocAndDocx and is extracted into
                    // TechDoc.
                    anBiaoFilePath = anBiaoFilePath + @"\中科云图.zip";
                    try
                    {
                        //解压文件
                        ZipFile.UnZipFile(anBiaoFilePath, zipFileDir, "");
                    }
                    catch (Exception ex)
                    {
                        // An extraction failure is logged with its stack trace and reported as a
                        // failed lookup instead of being rethrown.
                        Log.Write2LogFiles("取得按标文件时错误：" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                        returnInfo.msg = "技术文档进行解压时出现异常，请联系AB角人员";
                        returnInfo.isSuccess = false;
                        return returnInfo;
                    }
                }
                // When DocAndDocx is absent no extraction runs, and an existing TechDoc folder is
                // used as it is.
                anBiaoFilePath = zipFileDir;
                if (!Directory.Exists(zipFileDir))
                {
                    returnInfo.msg = "技术文档进行解压操作后没有找到相关可用文件，请联系AB角人员";
                    returnInfo.isSuccess = false;
                    return returnInfo;
                }
            }
            else
            {
                // Only existence is checked here; an empty folder still succeeds and later yields
                // zero .docx files.
                if (!System.IO.Directory.Exists(anBiaoFilePath))
                {
                    returnInfo.msg = "没有可供按标检查的技术文件";
                    returnInfo.isSuccess = false;
                    return returnInfo;
                }
            }

            returnInfo.anBiaoFilePath = anBiaoFilePath;
            return returnInfo;
        }

        /// <summary>
        /// 获取按标文件
        /// </summary>
        public static void GetAnBiaoErrCnt()
        {
            // GetTecDocFile yields an empty array on any lookup failure, which skips the remote
            // check.
            string[] arrDocxFiles = GetTecDocFile();
            if (arrDocxFiles.Length > 0)
            {
                Dictionary<string, string> kcResult = AnBiaoHelper.GetCheckListResult(arrDocxFiles);
                foreach (KeyValuePair<string, string> kvp in kcResult)
                {
                    // The error details are read from the database once per result entry, inside
                    // the loop.
                    List<Alvorio.QB.ZLGLEntity.CheckPointError> listShowErrorInfo = new Alvorio.QB.AnBiaoBizlogic.DBOperate(new Alvorio.QB.AnBiaoBizlogic.Common().GetNewDBPath()).GetShowErrorInfo();
                    // Only types the component flags with value "1" are recorded, and only when
                    // the database holds some errors. The entry keeps just the errors whose
                    // CheckPointType equals the flagged key, which can leave it empty. For
                    // example, the result {A:"1", B:"0"} adds one entry, for A.
                    if (kvp.Value == "1" && listShowErrorInfo.Count > 0)
                    {
                        QingBiao_Data_AnBiaoErrDetail anBiaoErrDetail = new QingBiao_Data_AnBiaoErrDetail();
                        anBiaoErrDetail.ErrType = kvp.Key;
                        anBiaoErrDetail.listAnBiaoErrDetail = listShowErrorInfo.Where(s => s.CheckPointType == kvp.Key).ToList();
                        GlobalQingBiao.gDate.listAnBiaoErrDetail.Add(anBiaoErrDetail);
                    }
                }
            }
            // ErrCnt counts recorded error types, not individual errors; the list is not cleared
            // here, so the count includes entries already present before this call.
            GlobalQingBiao.gDate.AnBiaoInfo.ErrCnt = GlobalQingBiao.gDate.listAnBiaoErrDetail.Count;
        }

        /// <summary>
        /// Returns the .docx files in the top level of the folder from GetAnBiaoFilePath;
        /// subfolders and .doc files are not searched.
        /// </summary>
        public static string[] GetTecDocFile()
        {
            //先获取需要按标的文件目录
            string[] arrDocxFiles;
            var retMsg = AnBiaoHelper.GetAnBiaoFilePath();
            if (retMsg.isSuccess)
            {
                //确认解压后的文件夹道德内容
                arrDocxFiles = System.IO.Directory.GetFiles(retMsg.anBiaoFilePath, "*.docx");
            }
            else
            {
                // An empty array rather than null lets callers test Length directly; the failure
                // message from GetAnBiaoFilePath is dropped.
                arrDocxFiles = new string[0];
            }
            return arrDocxFiles;
        }

        #endregion 软件操作标检
    }
}
