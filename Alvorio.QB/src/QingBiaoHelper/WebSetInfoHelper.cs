/*
 * Returns the Url attribute of the /Root/QingBiao element whose Key attribute equals Key. The data
 * comes from QingBiaoApp.ini beside the executable, loaded through the decrypting XmlHelper
 * constructor. If the file, element or attribute is missing, the error is logged and an empty
 * string is returned.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using System;
using System.Runtime.CompilerServices;

namespace Alvorio.QB.QingBiaoHelper
{
    public class WebSetInfoHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetUrl(string Key)
        {
            try
            {
                XmlHelper _XmlHelper = new XmlHelper(AppDomain.CurrentDomain.BaseDirectory + "QingBiaoApp.ini", 1);
                string bidProsecution = _XmlHelper.doc.SelectSingleNode("/Root/QingBiao[@Key='" + Key + "']").Attributes["Url"].Value;
                return bidProsecution;
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("无法获取文件：" + ex.Message);
                return string.Empty;
            }
        }
    }
}
