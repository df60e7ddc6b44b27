/*
 * Builds the client-side script and markup strings that EpDocShowCtl emits for three PDF viewer
 * variants, each a nested subclass of AbstractDoc implementing IPdf. Every text fragment is
 * fetched from StringTable.GetString2 by numeric id and joined with values read from the parent
 * control: ObjId, PDFTip, ID, the requested size and the CanOpenCloseFile, CanPrintFile,
 * CanSignFile and CanRemarkFile flags. CreateObjScript yields the embedding markup, InitScript the
 * setup script, FunctionScript the per-control function lines, and OpenScript and CloseScript
 * fixed snippets. HasSeal scans a file on disk as text for marker strings, and the remaining
 * members return fixed or empty values.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Configuration;
namespace Alvorio.ZTB.WebControls
{
	public partial class EpDocShowCtl : WebControl
	{
		public partial class PDF26 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
		{
			/// <summary>
			/// NoInlining stops the JIT from inlining this method into its callers; every method in
			/// these classes carries the same attribute.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
			{
				// Nine parts alternate fixed fragments with control values: ObjId at index 1,
				// Width at 3, Height at 5 and PDFTip at 7. Unit.ToString renders a pixel width of
				// 100 as "100px" and an empty Unit as an empty string.
				string[] parts = new string[9];
				parts[0] = StringTable.StringTable.GetString2(3500268);
				parts[1] = parent.ObjId;
				parts[2] = StringTable.StringTable.GetString2(3515512);
				parts[3] = Width.ToString();
				parts[4] = StringTable.StringTable.GetString2(3500424);
				parts[5] = Height.ToString();
				parts[6] = StringTable.StringTable.GetString2(3515640);
				parts[7] = parent.PDFTip;
				parts[8] = StringTable.StringTable.GetString2(3515660);
				return string.Concat(parts);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string InitScript(EpDocShowCtl parent)
			{
				StringBuilder script = new StringBuilder();
				// Each flag goes in as bool.ToString, which gives "True" or "False" with a capital
				// letter, between its own prefix and the suffix fragment shared by all the flag
				// lines.
				script.Append( StringTable.StringTable.GetString2(3758926) +  parent.CanOpenCloseFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3515864) +  parent.CanPrintFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3515922) +  parent.CanSignFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				// CanSignFile is used twice: its value is written out above, and here it also
				// picks which of two fixed fragments follows.
				if ( parent.CanSignFile)
				{
					script.Append( StringTable.StringTable.GetString2(3515972));
				}
				else
				{
					script.Append( StringTable.StringTable.GetString2(3516012));
				}
				// The test is negated, so a false CanRemarkFile takes the first fragment and a
				// true one takes the second.
				if (! parent.CanRemarkFile)
				{
					script.Append( StringTable.StringTable.GetString2(3516052));
				}
				else
				{
					script.Append( StringTable.StringTable.GetString2(3516114));
				}
				 // configValue is an instance field that the constructor sets to "" and each call
				 // overwrites. AppSettings returns null for a missing key, so a missing or empty
				 // setting skips all three appends below.
				 configValue = ConfigurationManager.AppSettings[ StringTable.StringTable.GetString2(1590006)];
				if (! string.IsNullOrEmpty( configValue))
				{
					script.Append( StringTable.StringTable.GetString2(3516174) +  configValue +  StringTable.StringTable.GetString2(3386400));
					script.Append( StringTable.StringTable.GetString2(3516216));
					script.Append( StringTable.StringTable.GetString2(3516268));
				}
				// This closing fragment is appended whichever branches were taken above.
				script.Append( StringTable.StringTable.GetString2(3816140));
				// Both replacements run over the finished script, including the configured value,
				// and in this order, so text produced by the first Replace can still be matched by
				// the second.
				return script.ToString().Replace( StringTable.StringTable.GetString2(591690),  StringTable.StringTable.GetString2(132)).Replace( StringTable.StringTable.GetString2(3501694),  StringTable.StringTable.GetString2(3501708));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string FunctionScript(EpDocShowCtl parent)
			{
				StringBuilder script = new StringBuilder();
				// Lines here are prefixed with parent.ID, not ObjId as in CreateObjScript.
				// AppendLine ends each line with Environment.NewLine, giving fourteen lines, and
				// the last two fragment ids are shared with PDF27.
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3516366));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3758996));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3517028));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3517186));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3816188));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3751332));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3518646));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3816904));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3518958));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3519116));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3519280));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3817074));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3514862));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3515220));
				return script.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string OpenScript()
			{
				return  StringTable.StringTable.GetString2(3521342);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string CloseScript()
			{
				return  StringTable.StringTable.GetString2(3521556);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string SignEvent(EpDocShowCtl parent)
			{
				// ObjId is inserted twice, between three fixed fragments, and the first fragment
				// is the same one PDF27 uses.
				return  StringTable.StringTable.GetString2(3521588) +  parent.ObjId +  StringTable.StringTable.GetString2(3521664) +  parent.ObjId +  StringTable.StringTable.GetString2(3521806);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public StringBuilder CreateJSObject()
			{
				// Returns a fresh, empty builder on each call, so no state is shared between
				// callers.
				return new StringBuilder();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool HasSeal(string PDFPath)
			{
				bool sealFound = false;
				StreamReader reader = null;
				try
				{
					// StreamReader decodes the file as text with its default encoding and splits
					// it at \n, \r or \r\n. A binary PDF is therefore searched line by line as
					// decoded characters, and the loop stops at the first match.
					reader = new StreamReader(PDFPath);
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						// Contains(string) is an ordinal, case-sensitive comparison.
						if (line.Contains(StringTable.StringTable.GetString2(3521930)))
						{
							sealFound = true;
							break;
						}
					}
				}
				catch
				{
					// Any exception returns false: a null or empty path, a missing file, denied
					// access or a read error. The finally block still runs and closes the reader.
					return false;
				}
				finally
				{
					if (reader != null)
					{
						reader.Close();
					}
					reader = null;
				}
				return sealFound;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetImgStr(int idx, string strLicenseKey)
			{
				// Both arguments are ignored, and the lookup id is the same one PDF27 uses.
				return  StringTable.StringTable.GetString2(81660);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Dictionary<string, string> T_PDFSignInfo()
			{
				// Entries are set through the indexer, so if both looked-up keys were equal the
				// second assignment would overwrite the first and leave a single entry.
				Dictionary<string, string> signInfo = new Dictionary<string, string>();
				string key =  StringTable.StringTable.GetString2(3515466);
				signInfo[key] =  StringTable.StringTable.GetString2(3817228);
				signInfo[ StringTable.StringTable.GetString2(3515498)] =  StringTable.StringTable.GetString2(3817246);
				return signInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetQZEndTime(string strLic)
			{
				// Ignores strLic and returns an empty string.
				return "";
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public PDF26()
			{
				 // Starts configValue as empty until InitScript replaces it.
				 configValue = "";
			}
		}
		public class PDF27 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
			{
				string[] parts = new string[9];
				parts[0] = StringTable.StringTable.GetString2(3500268);
				parts[1] = parent.ObjId;
				parts[2] = StringTable.StringTable.GetString2(3707782);
				parts[3] = Width.ToString();
				parts[4] = StringTable.StringTable.GetString2(3500424);
				parts[5] = Height.ToString();
				parts[6] = StringTable.StringTable.GetString2(3515640);
				parts[7] = parent.PDFTip;
				parts[8] = StringTable.StringTable.GetString2(3707910);
				// Differs from PDF26 in the fragments at index 2 and 8, and in one extra fragment
				// appended after the concatenation.
				return string.Concat(parts) + StringTable.StringTable.GetString2(3823010);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string InitScript(EpDocShowCtl parent)
			{
				StringBuilder script = new StringBuilder();
				// Unlike PDF26 there is no branching: two fixed fragments come first, then
				// CanOpenCloseFile is written under four prefixes, CanPrintFile once, CanSignFile
				// under four prefixes and CanRemarkFile under two.
				script.Append( StringTable.StringTable.GetString2(3707948));
				script.Append( StringTable.StringTable.GetString2(3707988));
				script.Append( StringTable.StringTable.GetString2(3708026) +  parent.CanOpenCloseFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3708074) +  parent.CanOpenCloseFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3708124) +  parent.CanOpenCloseFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3708172) +  parent.CanOpenCloseFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3708224) +  parent.CanPrintFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3708274) +  parent.CanSignFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3708332) +  parent.CanSignFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3708390) +  parent.CanSignFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3708448) +  parent.CanSignFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3708556));
				script.Append( StringTable.StringTable.GetString2(3708628) +  parent.CanRemarkFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				script.Append( StringTable.StringTable.GetString2(3708686) +  parent.CanRemarkFile.ToString() +  StringTable.StringTable.GetString2(3515914));
				// Kept in a local variable, so nothing is stored on the instance, unlike PDF26.
				string serverAddress = ConfigurationManager.AppSettings[ StringTable.StringTable.GetString2(1590006)];
				if (! string.IsNullOrEmpty(serverAddress))
				{
					// The setting must hold a colon. "abc:81" gives host "abc" and port "81", and
					// "a:b:c" gives "a" and "b". Without a colon, index [1] throws
					// IndexOutOfRangeException, which is not caught here.
					string serverHost = serverAddress.Split(new char[]
					{
						':'
					})[0];
					string serverPort = serverAddress.Split(new char[]
					{
						':'
					})[1];
					script.Append( StringTable.StringTable.GetString2(3708744));
					script.Append( StringTable.StringTable.GetString2(3708790) + serverHost +  StringTable.StringTable.GetString2(3708832) + serverPort +  StringTable.StringTable.GetString2(3708842));
				}
				// Applies the same two replacements, in the same order, as PDF26.
				return script.ToString().Replace( StringTable.StringTable.GetString2(591690),  StringTable.StringTable.GetString2(132)).Replace( StringTable.StringTable.GetString2(3501694),  StringTable.StringTable.GetString2(3501708));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string OpenScript()
			{
				return  StringTable.StringTable.GetString2(3708852);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string CloseScript()
			{
				return  StringTable.StringTable.GetString2(3708900);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string SignEvent(EpDocShowCtl parent)
			{
				// Same shape as PDF26.SignEvent: ObjId twice, with the last two fragments specific
				// to this class.
				return  StringTable.StringTable.GetString2(3521588) +  parent.ObjId +  StringTable.StringTable.GetString2(3708936) +  parent.ObjId +  StringTable.StringTable.GetString2(3709070);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string FunctionScript(EpDocShowCtl parent)
			{
				StringBuilder script = new StringBuilder();
				// Twelve lines, each prefixed with parent.ID, and the final two fragments are the
				// same ones PDF26 ends with.
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3823188));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3556688));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3709146));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3709360));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3709494));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3709654));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3823704));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3824686));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3710586));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3710730));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3514862));
				script.AppendLine( parent.ID +  StringTable.StringTable.GetString2(3515220));
				return script.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public StringBuilder CreateJSObject()
			{
				return new StringBuilder();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool HasSeal(string PDFPath)
			{
				bool sealFound = false;
				StreamReader reader = null;
				try
				{
					reader = new StreamReader(PDFPath);
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						// A line matches only if it both starts with one marker and contains
						// another. StartsWith(string) compares using the current culture, while
						// Contains is ordinal.
						if (line.StartsWith(StringTable.StringTable.GetString2(3711422)) && line.Contains(StringTable.StringTable.GetString2(3711446)))
						{
							sealFound = true;
							break;
						}
					}
				}
				catch
				{
					// As in PDF26, any exception yields false and the finally block still closes
					// the reader.
					return false;
				}
				finally
				{
					if (reader != null)
					{
						reader.Close();
					}
					reader = null;
				}
				return sealFound;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetImgStr(int idx, string strLicenseKey)
			{
				return  StringTable.StringTable.GetString2(81660);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Dictionary<string, string> T_PDFSignInfo()
			{
				Dictionary<string, string> signInfo = new Dictionary<string, string>();
				string key =  StringTable.StringTable.GetString2(3515466);
				signInfo[key] =  StringTable.StringTable.GetString2(3711466);
				// The second entry is given an empty string, where PDF26 stores a looked-up value.
				signInfo[ StringTable.StringTable.GetString2(3515498)] = "";
				return signInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetQZEndTime(string strLic)
			{
				return "";
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public PDF27()
			{
			}
		}
		public partial class PDF28 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
		{
			public bool IsHtml5;
			private object comObject;
			private string licenseCode;
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
			{
				// Same layout as PDF26.CreateObjScript, including its final fragment, differing
				// only in the fragment at index 2 that follows the object id.
				string[] parts = new string[9];
				parts[0] = StringTable.StringTable.GetString2(3500268);
				parts[1] = parent.ObjId;
				parts[2] = StringTable.StringTable.GetString2(3825030);
				parts[3] = Width.ToString();
				parts[4] = StringTable.StringTable.GetString2(3500424);
				parts[5] = Height.ToString();
				parts[6] = StringTable.StringTable.GetString2(3515640);
				parts[7] = parent.PDFTip;
				parts[8] = StringTable.StringTable.GetString2(3515660);
				return string.Concat(parts);
			}
		}
	}
}
