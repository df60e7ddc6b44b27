/*
 * Fails when a running process matches an entry from the UninstallInfo setting. The setting is
 * 3DES-decrypted and parsed as a JSON array of objects with ExecType, DirectoryName and
 * uninstallinfo fields. For each entry with ExecType 3, CheckExistExe looks for its DirectoryName
 * among process names, and the loop stops at the first match. An empty setting, or any exception
 * such as malformed JSON or a missing field, passes the check.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// 冲突驱动检测
    /// </summary>
    [CheckMethod( GName = CheckGroup.h系统检测, Des_CN = "冲突驱动检测", Xh = 27, AreaFlag = "nomoralsys" )]
    public class ConflictDriverCheck : CheckBase
    {
        public override ChkMsg Check( object param )
        {
            JArray objDriverNameArray = new JArray();
            try
            {
                string strDriverInfo = "";
                try
                {
                    // Reading the setting may throw. The empty default then leads to a passing
                    // result.
                    strDriverInfo = MessageObject.DetectionContext.Instance.UninstallInfo;
                }
                catch { }

                if (!string.IsNullOrEmpty( strDriverInfo ))
                {
                    strDriverInfo = MessageObject.Helpers.TripleDES.Decrypt3DES( strDriverInfo, "YOUR_3DES_KEY" );
                }
                // An empty string deserializes to null, so the count test below skips the loop.
                // JSON that is not an array makes the cast throw, and the outer catch turns that
                // into a pass.
                objDriverNameArray = (JArray)JsonConvert.DeserializeObject( Convert.ToString( strDriverInfo ) );

                bool IsDirectoryExist = false;

                if (objDriverNameArray != null && objDriverNameArray.Count > 0)
                {
                    for (int i = 0; i < objDriverNameArray.Count; i++)
                    {
                        // Every entry must carry all three fields. A missing one makes ToString
                        // throw, and the whole check passes through the catch.
                        int execType = Convert.ToInt32( objDriverNameArray[i]["ExecType"].ToString() );//3：进程检测方式
                        string DirectoryName = objDriverNameArray[i]["DirectoryName"].ToString();
                        string uninstallinfo = objDriverNameArray[i]["uninstallinfo"].ToString();
                        if (execType == 3)
                        {//检测程序存在进程中，判断失败
                            IsDirectoryExist = CheckExistExe( DirectoryName );
                        }
                        // Entries with any other ExecType leave the flag unchanged.
                        if (IsDirectoryExist)
                        {
                            break;
                        }
                    }
                }

                if (IsDirectoryExist)
                {
                    return new ChkMsg() { rtnResut = false };
                }
                else
                {

                    return new ChkMsg() { rtnResut = true };
                }
            }
            catch (Exception e)
            {
                return new ChkMsg() { rtnResut = true };
            }
        }

        /// <summary>
        /// Matches by case-sensitive substring on the process name, which has no extension. For
        /// example, "abc" matches a process named "abcService", and an empty name matches any
        /// process. Errors while enumerating count as no match.
        /// </summary>
        private static bool CheckExistExe( string uninstallinfo )
        {
            try
            {
                Process[] processes = Process.GetProcesses();
                foreach (Process process in processes)
                {
                    if (process.ProcessName.Contains( uninstallinfo ))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
