/*
 * Turns an XML string into a list of Area objects through XmlSerialize. On any failure it logs the
 * message and stack trace, then returns an empty list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoModel;
using Alvorio.ZTBIntelligentEvaluation.Common;

namespace Alvorio.QB.ZLGLCommon
{
	public class ReadXML
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<Area> ReadAreaInfo(string strXml)
		{
			try
			{
				return new XmlSerialize().DeserializeXmlString<List<Area>>(strXml);
			}
			catch (Exception ex)
			{
				Log.Write2LogFiles(EncryptedStrings.Get(1912) + ex.Message + Environment.NewLine + ex.StackTrace);
				return new List<Area>();
			}
		}
	}
}
