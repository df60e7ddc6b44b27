/*
 * Adapts an ActiveX signing control, hosted on a form, to the NorvoBex.CommonCA contract. It
 * selects a certificate, reads its details, signs and verifies detached signatures, wraps and
 * unwraps envelope data, and emits client-side script text. All certificate work goes through the
 * single Signer field, which is null until something creates the control. CAInit fills it,
 * CheckCert and the file branch of GetEncryptSK fill it lazily, and CAClose clears it. Most
 * readers call SetCert first and treat a nonzero result as failure, while IsPersionalKey and
 * GetCertValidDate rely on whatever an earlier call selected. Most methods catch errors, log them
 * through ShowLog and return an empty string or a fixed table entry; GetDeviceNum and
 * IsPersionalKey let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using ThoughtWorks.QRCode;
using System.IO;
using log4net;
using Newtonsoft.Json.Linq;
using AlvorioServiceSecurity;
using System.Runtime.CompilerServices;
using AxJITDSIGNLib_JXCA;

namespace CertSigning
{
	internal class CertSignProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Program identifiers filled by the constructor; GetProgID hands out this same array, so a
		/// caller that edits it changes what later calls return.
		/// </summary>
		string[] PrgID;

		/// <summary>
		/// Form that owns the signing control; CAInit and CheckCert replace it together with
		/// Signer, so both always come from the same form.
		/// </summary>
		private NorvoBex.JXCA.Form1 prDef;
		/// <summary>
		/// Shared control behind every certificate call; it is null before initialisation and after
		/// CAClose, and calls made then throw inside most methods' try blocks and return their
		/// failure value.
		/// </summary>
		public AxJITDSIGNLib_JXCA.AxJITDSign Signer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
		{
			return 12;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
		{
			return PrgID;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsPersionalKey()
		{
           // Reads info type 0 of the currently selected certificate without calling SetCert, so
           // it depends on an earlier selection; the key counts as personal when the marker string
           // is absent, and errors are not caught here.
           object v = Signer.GetCertInfo(ResourceStrings.StringTable.tBpGVyvFAV(279018), 0, "");
               
            if (!v.ToString().Contains(ResourceStrings.StringTable.tBpGVyvFAV(279230)))
            {
                return true;
            }

            return false;
			
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int NotSigning)
		{
			try
			{
                // Constructing the form creates its controls, and Signer is taken from it; any
                // exception is logged and turns the result into 0 instead of 1.
                prDef = new NorvoBex.JXCA.Form1();
                Signer = prDef.axJITDSign2;
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1561308) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
				return 0;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
		{
           
			// Only the control reference is dropped; prDef still holds the form, and the next
			// initialisation builds a new one.
			Signer = null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int CertType, string Cert, string Sign)
		{
			try
			{
				// Choose type 1 is set before selection, as CheckCert and the no-path branch of
				// GetEncryptSK also do.
				Signer.SetCertChooseType(1);
				var re = Convert.ToBoolean(Signer.SetCert(ResourceStrings.StringTable.tBpGVyvFAV(279018), "", "", "", ResourceStrings.StringTable.tBpGVyvFAV(1561360), ""));
                // A zero SetCert result (false) means the certificate was selected and yields 1;
                // nonzero yields 0, the same failure meaning the other readers use when they
                // return "".
                if (!re)
                    return 1;
				else
                    return 0;
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1561564) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
				return 0;
			}
		}
		
		 

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
		{
			try
			{
                // Re-selects the certificate on every call so the serial comes from a fresh
                // selection; a nonzero result returns "" without reading.
                if (Convert.ToBoolean(Signer.SetCert(ResourceStrings.StringTable.tBpGVyvFAV(279018), "", "", "", ResourceStrings.StringTable.tBpGVyvFAV(1561360), "")))
                {
                    return "";
                }
                // Info type 2 is returned as text; an exception is logged and gives "".
                var sn = Signer.GetCertInfo(ResourceStrings.StringTable.tBpGVyvFAV(279018), 2, ""); ;
                return sn.ToString();
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1561592) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
				return "";
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
		{
            object o;
			int beginPos = 0; int endPos = 0;
            string UnitName;
			try
			{

                if (Convert.ToBoolean(Signer.SetCert(ResourceStrings.StringTable.tBpGVyvFAV(279018), "", "", "", ResourceStrings.StringTable.tBpGVyvFAV(1561360), "")))
                {
                    return ""; ;
                }

                o = Signer.GetCertInfo(ResourceStrings.StringTable.tBpGVyvFAV(279018), 0, "");

                // IsPersionalKey reads the info again from the control; its false result means the
                // marker is present, which is the case this branch parses.
                if (!IsPersionalKey())
                {
                    // Skips 2 characters past the marker, e.g. a marker at index 10 gives beginPos
                    // 12; if IndexOf returned -1, beginPos would be 1.
                    beginPos = o.ToString().IndexOf(ResourceStrings.StringTable.tBpGVyvFAV(279230)) + 2;


                    string unitName1 = o.ToString().Substring(beginPos);
                    // Keeps the text up to the first comma; with no comma the whole remainder is
                    // returned.
                    UnitName= unitName1.Split(',')[0];

                }
                else
                {
                    // Searches a different marker and skips 3 characters past it, then returns
                    // everything to the end of the string with no comma split.
                    beginPos = o.ToString().IndexOf(ResourceStrings.StringTable.tBpGVyvFAV(221924)) + 3;
                    UnitName= o.ToString().Substring(beginPos);
                }

				return UnitName;

			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1561624) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
				return "";
			}

		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
		{
			try
			{
                // No SetCert call, so info type 6 comes from whichever certificate was last
                // selected.
                var o = Signer.GetCertInfo(ResourceStrings.StringTable.tBpGVyvFAV(279018), 6, ""); ;
                return o.ToString();
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1561658) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
				return "";
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string Cert)
		{
			try
			{
                // Returns a fixed table entry whatever Cert holds.
                return ResourceStrings.StringTable.tBpGVyvFAV(1561694);
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1561912) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
				return "";
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
		{
			try
			{
                if (Convert.ToBoolean(Signer.SetCert(ResourceStrings.StringTable.tBpGVyvFAV(279018), "", "", "", ResourceStrings.StringTable.tBpGVyvFAV(1561360), "")))
                {
                    return ""; ;
                }

                // Info type 8 of the signing selection; GetEncryptSK's no-path branch feeds the
                // same info type, from another selector, back into SetCert as certificate content.
                var cert = Signer.GetCertInfo(ResourceStrings.StringTable.tBpGVyvFAV(279018), 8, "");
                return cert.ToString();
				
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1561948) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
				return "";
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string Cert, short IsBase64)
		{
			try
			{
                 
                if (Convert.ToBoolean(Signer.SetCert(ResourceStrings.StringTable.tBpGVyvFAV(279018), "", "", "", ResourceStrings.StringTable.tBpGVyvFAV(1561360), "")))
                {
                    return "";
                }

                // The Cert argument is the data to sign, passed second to DetachSign with an empty
                // first argument; on error it is also appended to the log line.
                var sginData = Signer.DetachSign("", Cert);
                return sginData.ToString(); ;
			}
			catch (Exception ex)
			{
               
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1561986) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace+ ResourceStrings.StringTable.tBpGVyvFAV(11418) + Cert);
				return "";
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string pszCertB64, string SrcData, string SignData, short isdetach, string digstValue, short DigstAlg, short SrcIsHex)
		{
			try
			{
				
               // Only SignData and pszCertB64 reach the control; its result is compared as a
               // string below.
               object vtOutResult = Signer.VerifyDetachedSign(SignData, pszCertB64);
				

				// The result is translated: a control result equal to entry 4504 returns entry
				// 4400, anything else returns 4504, which is also what an exception yields.
				if (vtOutResult.ToString().Equals(ResourceStrings.StringTable.tBpGVyvFAV(4504)))
				{
					return ResourceStrings.StringTable.tBpGVyvFAV(4400);
				}
				else
				{
					return ResourceStrings.StringTable.tBpGVyvFAV(4504);
				}
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1562008) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace + ResourceStrings.StringTable.tBpGVyvFAV(11418) + pszCertB64 + ResourceStrings.StringTable.tBpGVyvFAV(24196) + SrcData + ResourceStrings.StringTable.tBpGVyvFAV(24218) + SignData);
				return ResourceStrings.StringTable.tBpGVyvFAV(4504);
			}
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string signData, string strOriData, string cert)
        {
            try
            {
                // Returns the same fixed entry for every input, the value DataVerify gives for a
                // non-matching result or an error.
                return ResourceStrings.StringTable.tBpGVyvFAV(4504);
            }
            catch (Exception ex)
            {
                return ResourceStrings.StringTable.tBpGVyvFAV(4400);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
		{
			try
			{
                // Uses a second selector string, distinct from the one the signing methods use,
                // and returns its info type 8; a nonzero SetCert result returns "".
                if(Convert.ToBoolean(Signer.SetCert(ResourceStrings.StringTable.tBpGVyvFAV(1562030), "", "", "", ResourceStrings.StringTable.tBpGVyvFAV(1561360), "")))
                {
                    return "";
                }
                var certBase64 = Signer.GetCertInfo(ResourceStrings.StringTable.tBpGVyvFAV(1562030), 8, "");
                return certBase64.ToString();
				
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1562038) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
				return "";
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string encryCert, string cerPath)
		{
			// File branch takes the certificate text from cerPath; the else branch reads it from
			// the selected certificate instead.
			if (File.Exists(cerPath))//带路径
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1562076));
				string cerTxt = File.ReadAllText(cerPath);
				// Four table strings are stripped from the file text before it becomes the last
				// SetCert argument, the position the no-path branch fills with info type 8.
				cerTxt = cerTxt.Replace(ResourceStrings.StringTable.tBpGVyvFAV(752), "").Replace(ResourceStrings.StringTable.tBpGVyvFAV(810), "");
				cerTxt = cerTxt.Replace(ResourceStrings.StringTable.tBpGVyvFAV(864), "");
				cerTxt = cerTxt.Replace(ResourceStrings.StringTable.tBpGVyvFAV(870), "");
				try
				{
					// Only this branch creates a missing control; the else branch uses Signer as
					// it is, so there a null Signer ends in the catch and "".
					if (Signer == null)
					{
						CAInit(-1);

					}
					// Loads the cleaned text under selector 279154; a nonzero result returns ""
					// before any encryption.
					if (Convert.ToBoolean(Signer.SetCert(ResourceStrings.StringTable.tBpGVyvFAV(279154), "", "", "", "", cerTxt)))
					{
						return "";
					}
					// encryCert is the data enveloped for the loaded certificate; the control's
					// result is returned as text.
					var cipher = Signer.EncryptEnvelop("", encryCert);
					
					return cipher.ToString();
				}
				catch (Exception ex)
				{
					ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1562104) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
					return "";
				}
			}
			else//不带路径
			{

				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1562134));
				try
				{
					// Selects the 1562030 certificate, copies its info type 8 and loads that under
					// selector 279154, so the envelope is made for the certificate chosen here.
					Signer.SetCertChooseType(1);
					Signer.SetCert(ResourceStrings.StringTable.tBpGVyvFAV(1562030), "", "", "", "", "");
					var certBase64 = Signer.GetCertInfo(ResourceStrings.StringTable.tBpGVyvFAV(1562030), 8, "");
					Signer.SetCert(ResourceStrings.StringTable.tBpGVyvFAV(279154), "", "", "", "", certBase64.ToString());
					var cipher = Signer.EncryptEnvelop("", encryCert);
					return cipher.ToString();
				}
				catch (Exception ex)
				{
					ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1562162) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
					return "";
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryStr)
		{
			try
			{
                // Decryption takes two calls: DecryptEnvelop reports a status, and GetData then
                // returns the data the control holds, so it must follow a successful decrypt.
                var result = Signer.DecryptEnvelop(encryStr);

                if (result.ToString().Equals(ResourceStrings.StringTable.tBpGVyvFAV(4504)))
                {
                    return Signer.GetData();
                }

                // Any other status is logged and gives "".
                ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1562192));
                return "";


			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.tBpGVyvFAV(1562210) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.tBpGVyvFAV(1561336) + ex.StackTrace);
				return "";
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
		{
			// Filled line by line from table entries, each AppendLine adding one line of script
			// text.
			StringBuilder sbJS = new StringBuilder();

            // UseCustomLayOut picks between two bodies that share the first line and most closing
            // lines; the middle lines and the line after entry 29928 differ.
            if (UseCustomLayOut)
            {
                #region '如果是自定义印章'

                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1562236));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1562894));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1563550));
                                                                                            
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1564556));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1565590));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1566194));
                                                        
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(701264));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(357076));

                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1315702));

                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1566898));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(29928));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1567226));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1567826));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1568190));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1569022));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1569616));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(49128));
             
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1570038));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(489206));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(491226));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1570316));
                #endregion

            }
            else {
                #region '如果不是自定义印章'
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1562236));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1570880));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(476768));

                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1571618));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1572702));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1573400));

                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(604804));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(481286));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(605608));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(481956));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(29928));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1574202));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1567826));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1568190));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1569022));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1569616));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(49128));
                
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1570038));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(489206));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(491226));
                sbJS.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1570316));
                #endregion
            }
			return sbJS;
            
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
		{
			// A new builder with three fixed lines is made on each call.
			StringBuilder sbJsiObj = new StringBuilder();
			
			sbJsiObj.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(1574948));
			sbJsiObj.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(50532));
			sbJsiObj.AppendLine(ResourceStrings.StringTable.tBpGVyvFAV(389310));

			return sbJsiObj;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
		{
	
			return "";
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
		{
			// A fresh empty builder each call, so appending to it never affects later calls.
			StringBuilder sbJS4JS = new StringBuilder();

			return sbJS4JS;
		}
		
		
	     
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
		{
			// Fixed table entry.
			return ResourceStrings.StringTable.tBpGVyvFAV(20854);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string UserPin)
		{
			try
			{

                // The ActiveX control needs a host: it is added to a new Form between BeginInit
                // and EndInit so it is created before CheckUserPin runs.
                AxIWEBOALib.AxDocEdit axDoc = new AxIWEBOALib.AxDocEdit();
				System.Windows.Forms.Form form = new System.Windows.Forms.Form();
				((System.ComponentModel.ISupportInitialize)(axDoc)).BeginInit();
				form.Controls.Add(axDoc);
				((System.ComponentModel.ISupportInitialize)(axDoc)).EndInit();

				// Returns 1 only when the control reports 1 for first argument 6; any other result
				// gives 0, and an exception gives 2, so callers can tell a non-matching result
				// from an error.
				if (axDoc.CheckUserPin(6, UserPin, "") == 1)
                    return 1;
                else
                	return 0;
             }
             catch (Exception ex)
             {
                return 2;
             }
		 }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
		{
			return 1;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
		{
           // Hosted on a new Form the same way as in CheckUserPin.
           AxiSignaturePortalLib.AxiSignaturePortal _Portal = null;
              System.Windows.Forms.Form form = null;
              try
              {
                  _Portal = new AxiSignaturePortalLib.AxiSignaturePortal();
                  ((System.ComponentModel.ISupportInitialize)(_Portal)).BeginInit();
                  form = new System.Windows.Forms.Form();
                  form.Controls.Add(_Portal);
                  ((System.ComponentModel.ISupportInitialize)(_Portal)).EndInit();
                  // Turns off the control's own messages before reading the key serial.
                  _Portal.WebShowInternalMsg(false);
                  string KeySn = _Portal.WebGetKeySn();
                  return KeySn;
              }
              catch (Exception ex)
              {
                  // Unlike most methods here, errors reach the caller instead of being logged.
                  throw ex;
              }
              finally
              {
                  // The control is disposed on every path, success or error; the form is only
                  // dereferenced.
                  if (_Portal != null) // Guard against null
                      _Portal.Dispose();
                  form = null;
              }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
		{
			try
			{
                // Same lazy creation as CAInit but without its logging; an exception here is
                // caught below and gives entry 4504.
                if (Signer == null)
                {
                    prDef = new NorvoBex.JXCA.Form1();
                    Signer = prDef.axJITDSign2;                   
                }
                Signer.SetCertChooseType(1);
                var re =Convert.ToBoolean( Signer.SetCert(ResourceStrings.StringTable.tBpGVyvFAV(279018), "", "", "", ResourceStrings.StringTable.tBpGVyvFAV(1561360), ""));
                if (!re)
                {

                     string d = Signer.GetCertInfo(ResourceStrings.StringTable.tBpGVyvFAV(279018), 0, "").ToString();

                    // Entry 4400 is returned only when selection succeeded and the type 0 info
                    // contains either of two markers; every other outcome, exceptions included,
                    // gives 4504.
                    if (d.Contains(ResourceStrings.StringTable.tBpGVyvFAV(492364)) || d.Contains(ResourceStrings.StringTable.tBpGVyvFAV(492382)))
                    {
                        return ResourceStrings.StringTable.tBpGVyvFAV(4400);
                    }
                    else
                    {
                        return ResourceStrings.StringTable.tBpGVyvFAV(4504);
                    }
                   
                }
                else
                { 
                    return ResourceStrings.StringTable.tBpGVyvFAV(4504);
                }
			}
			catch (Exception ex)
			{
				return ResourceStrings.StringTable.tBpGVyvFAV(4504);
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
		{
			// A new dictionary of three fixed pairs is built on each call.
			Dictionary<string, string> T_dic = new Dictionary<string, string>();

			T_dic.Add(ResourceStrings.StringTable.tBpGVyvFAV(21008), ResourceStrings.StringTable.tBpGVyvFAV(21020));
			T_dic.Add(ResourceStrings.StringTable.tBpGVyvFAV(21032), ResourceStrings.StringTable.tBpGVyvFAV(1575168));
			T_dic.Add(ResourceStrings.StringTable.tBpGVyvFAV(23024), ResourceStrings.StringTable.tBpGVyvFAV(1577460));

			return T_dic;

		}
		

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertSignProvider()
		{
			// Two entries, later returned by GetProgID as this same array.
			PrgID = new string[2]
			{
				ResourceStrings.StringTable.tBpGVyvFAV(53744),
				ResourceStrings.StringTable.tBpGVyvFAV(1580792)
			};
			

		}

    }
}
