/*
 * Writes a DataSet to the given file with ExportToExcel, then opens Windows Explorer with that
 * file selected; any exception in either step is caught and reported in a modal message box
 * instead of reaching the caller.
 */
using Alvorio.CommonUI.Forms;
using Alvorio.QB.QingBiaoCommon;
using System;
using System.Data;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace RalreMex.AnBiaoOptimization.Bizlogic
{
    public class ImportExcel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ImportAll(string FilePath, DataSet ds)
        {
            try
            {                
                ExportToExcel.Export(ds, FilePath);

                string strPath = @"explorer.exe";
                Process CmdProcess = new Process();
                CmdProcess.StartInfo.FileName = strPath;
                // The path is wrapped in quotes so a path containing spaces stays one argument to
                // the /select switch.
                CmdProcess.StartInfo.Arguments = "/select,\"" + FilePath + "\"";
                CmdProcess.Start();
            }
            catch (Exception e)
            {
                new MessageForm("导出失败", 2).ShowDialog();
            }
           
        }
    }
}
