/*
 * Implements the NorvoBex.CommonCA contract, but most members return fixed values: empty strings,
 * constants, or results of a try body that cannot throw, with a catch that logs through ShowLog.
 * Real work happens only in DataVerify and DataVerifyOnServer. Both call GetEpClientDllType, which
 * maps a server path through the current HttpContext, loads an assembly from it and fetches a
 * type. They then use reflection to find a method by name, create an instance, invoke it with
 * seven arguments and map its string result to one of two string-table values. EpClientJS and
 * EpClientObj build their text from fixed sequences of string-table entries. The only per-instance
 * state is progIds, set once by the constructor.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;

namespace CertificateBridge16
{
   /// <summary>
   /// Every override is marked NoInlining; none of the members reads or writes shared state apart
   /// from progIds.
   /// </summary>
   internal class CertificateProvider13 : NorvoBex.CommonCA
   {
      /// <summary>
      /// Filled in the constructor with two empty strings. GetProgID hands out this same array
      /// reference, so a caller that writes into it changes what later callers receive.
      /// </summary>
      private string[] progIds;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
      {
         // Fixed identifier returned on every call, whatever state the instance is in.
         return 187;
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int certType)
      {
         // The try body cannot throw, so CAInit always returns 1 and certType has no effect; the
         // catch branch, which would log and return 0, is never reached.
         try
         {
           return 1;
         }
         catch (Exception ex)
         {
             // Log entries in this class share one layout: a per-method prefix, the exception
             // message, a newline, the label from key 2058336, then the stack trace.
             ShowLog(StringTable.StringTable.GetString2(2058304) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);
            return 0;
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
      {
         return progIds;
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
      {
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int flag, string userName, string pwd)
      {
         try
         {
             // Returns 0 for any flag, user name and password; the catch also returns 0, so
             // callers cannot tell the two outcomes apart.
             return 0;
         }
         catch (Exception ex)
         {
             ShowLog(StringTable.StringTable.GetString2(2058364) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);
            return 0;
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertSN()
      {
         // The certificate getters in this class all start from an empty string and return it
         // unchanged.
         string retValue = "";
         try
         {
            return retValue;
         }
         catch (Exception ex)
         {
             ShowLog(StringTable.StringTable.GetString2(2058396) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);

            return retValue;
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
      {
         string retValue = "";
         try
         {
            return retValue;
         }
         catch (Exception ex)
         {
             ShowLog(StringTable.StringTable.GetString2(2058432) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);

            return retValue;
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
      {
         string retValue = "";
         try
         {
            return retValue;
         }
         catch (Exception ex)
         {
             ShowLog(StringTable.StringTable.GetString2(2058470) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);

            return retValue;
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertDN(string flag)
      {
         // The flag argument does not influence the result; the empty string is returned for any
         // value.
         string retValue = "";
         try
         {
            return retValue;
         }
         catch (Exception ex)
         {
             ShowLog(StringTable.StringTable.GetString2(2058510) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);

            return retValue;
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertConext()
      {
         string retValue = "";
         try
         {
            return retValue;
         }
         catch (Exception ex)
         {
             ShowLog(StringTable.StringTable.GetString2(2058550) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);

            return retValue;
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignData(string data, short dataType)
      {
         try
         {
            return "";

         }
         catch (Exception ex)
         {
             // Unlike the getters, this log entry also appends the data argument after the label
             // from key 94638.
             ShowLog(StringTable.StringTable.GetString2(2058592) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);

            return "";
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerify(string cert, string p7sign, string plainText, short cerType, string plainTextFilePath, short signType, short bContainsCert)
      {
         try
         {
            // Any exception from GetEpClientDllType, such as a missing HttpContext, a failed load
            // or a missing type, lands in the catch below and yields the non-match result.
            Type t = GetEpClientDllType();
            // Type.GetMethod(string) finds public methods by name only. If the type has overloads
            // with that name it throws AmbiguousMatchException, which also ends in the catch.
            System.Reflection.MethodInfo mi = t.GetMethod(StringTable.StringTable.GetString2(105358));
            if (mi == null)
            {
                throw new System.Exception(StringTable.StringTable.GetString2(195464));
            }
            // A fresh instance is created on every call with no caching; Activator.CreateInstance
            // needs an accessible parameterless constructor.
            object t1 = Activator.CreateInstance(t);
            // Arguments are passed in this method's parameter order. If the invoked method throws,
            // reflection wraps the error in TargetInvocationException, so the logged ex.Message is
            // the wrapper's message.
            object verifyResult = mi.Invoke(t1, new object[] {cert, p7sign, plainText, cerType, plainTextFilePath, signType, bContainsCert});
            // The result is converted with Convert.ToString and compared for exact equality with
            // the string from key 11324. A match returns that same string; any other value,
            // including null, returns the string from key 69826.
            return (verifyResult != null && Convert.ToString(verifyResult) == StringTable.StringTable.GetString2(11324)) ? StringTable.StringTable.GetString2(11324) : StringTable.StringTable.GetString2(69826);
         }
         catch (Exception ex)
         {
             // The catch logs cert, p7sign and plainText after their labels and returns the same
             // value as a non-match.
             ShowLog(StringTable.StringTable.GetString2(2058618) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + cert + StringTable.StringTable.GetString2(94774) + p7sign + StringTable.StringTable.GetString2(94796) + plainText);

             return StringTable.StringTable.GetString2(69826);
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string cert, string p7sign, string plainText)
      {
         try
         {
            // Uses the same assembly, type and method name (key 105358) as DataVerify.
            Type t = GetEpClientDllType();
            System.Reflection.MethodInfo mi = t.GetMethod(StringTable.StringTable.GetString2(105358));
            if (mi == null)
            {
                throw new System.Exception(StringTable.StringTable.GetString2(195464));
            }
            object t1 = Activator.CreateInstance(t);
            // Only cert, p7sign and plainText come from the caller. The rest are fixed: cerType 0,
            // an empty file path, signType 0 and bContainsCert 1, boxed as short to match the
            // argument types DataVerify passes.
            object[] o = {cert, p7sign, plainText, (short)0, "", (short)0, (short)1};
            object verifyResult = mi.Invoke(t1, o);

            // Here a match returns the string from key 69826 and everything else returns the one
            // from key 11324. This is the reverse of DataVerify's mapping, so callers must read
            // the results of the two methods differently.
            if (verifyResult != null && Convert.ToString(verifyResult) == StringTable.StringTable.GetString2(11324)) return StringTable.StringTable.GetString2(69826);

            return StringTable.StringTable.GetString2(11324);
         }
         catch (Exception ex)
         {
             // Failures are written with WriteLog at Error level instead of ShowLog, without the
             // input values. They return the same value as a non-match.
             WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2058644) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);
             return StringTable.StringTable.GetString2(11324);
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Type GetEpClientDllType()
      {

          // HttpContext.Current is null outside an ASP.NET request, so calling this from a
          // background thread throws before any loading happens. MapPath turns the virtual path
          // into a physical directory.
          string serverPath = System.Web.HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178));
          System.Reflection.Assembly a;
          try
          {
              // The file path is built by plain string concatenation, so the mapped directory and
              // the file-name string must between them supply the path separator.
              a = System.Reflection.Assembly.LoadFile(serverPath + StringTable.StringTable.GetString2(1460082));
          }
          catch
          {
              // Any load failure is replaced by a fixed-message exception, so the original cause
              // (missing file, bad image) does not reach the caller's log.
              throw new System.Exception(StringTable.StringTable.GetString2(1460134));
          }
          // Assembly.GetType(string) returns null rather than throwing when the name is not found,
          // hence the explicit check.
          Type t = a.GetType(StringTable.StringTable.GetString2(1460234));
          if (t == null)
          {
              throw new System.Exception(StringTable.StringTable.GetString2(195378));
          }
          return t;
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
      {
          string retValue = "";
         try
         {
            return retValue;
         }
         catch (Exception ex)
         {
             ShowLog(StringTable.StringTable.GetString2(2058676) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);

            return retValue;
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string randomPwd, string path)
      {
         // File existence only chooses which message is logged; both branches return an empty
         // string.
         if (System.IO.File.Exists(path))
         {
            ShowLog(StringTable.StringTable.GetString2(2058718));
             try
             {                return "";}
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2058750) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);
                return "";
            }
         }
         else
         {
            ShowLog(StringTable.StringTable.GetString2(2058784));
            try
            {
               return "";
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(2058816) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);
               return "";
            }
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string path)
      {
         // Returns an empty string for any path.
         string retValue = "";
         try
         {
            return retValue;
         }
         catch (Exception ex)
         {
             ShowLog(StringTable.StringTable.GetString2(2058850) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2058336) + ex.StackTrace);
            return retValue;
         }
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
      {
         // Seventeen string-table lines are appended in a fixed order, each followed by
         // Environment.NewLine from AppendLine; changing the order changes the emitted text.
         StringBuilder retValue = new StringBuilder();
         retValue.AppendLine(StringTable.StringTable.GetString2(280476));
         retValue.AppendLine(StringTable.StringTable.GetString2(2058880));
         retValue.AppendLine(StringTable.StringTable.GetString2(2059322));
         retValue.AppendLine(StringTable.StringTable.GetString2(2060400));
         retValue.AppendLine(StringTable.StringTable.GetString2(2060842));
         retValue.AppendLine(StringTable.StringTable.GetString2(296826));
         retValue.AppendLine(StringTable.StringTable.GetString2(2061288));
         retValue.AppendLine(StringTable.StringTable.GetString2(297682));
         retValue.AppendLine(StringTable.StringTable.GetString2(2061738));
         retValue.AppendLine(StringTable.StringTable.GetString2(2062112));
         retValue.AppendLine(StringTable.StringTable.GetString2(2062474));
         retValue.AppendLine(StringTable.StringTable.GetString2(268986));
         retValue.AppendLine(StringTable.StringTable.GetString2(269392));
         retValue.AppendLine(StringTable.StringTable.GetString2(269676));
         retValue.AppendLine(StringTable.StringTable.GetString2(2062918));
         retValue.AppendLine(StringTable.StringTable.GetString2(2063080));
         retValue.AppendLine(StringTable.StringTable.GetString2(102530));
         return retValue;
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
      {
         // Seven lines are appended the same way as in EpClientJS; a new builder is returned on
         // each call, so callers may modify it freely.
         StringBuilder retValue = new StringBuilder();
         retValue.AppendLine(StringTable.StringTable.GetString2(275236));
         retValue.AppendLine(StringTable.StringTable.GetString2(275464));
         retValue.AppendLine(StringTable.StringTable.GetString2(275688));
         retValue.AppendLine(StringTable.StringTable.GetString2(275910));
         retValue.AppendLine(StringTable.StringTable.GetString2(104264));
         retValue.AppendLine(StringTable.StringTable.GetString2(2063364));
         retValue.AppendLine(StringTable.StringTable.GetString2(2063570));
         return retValue;
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
      {
         // A new empty builder is returned each call.
         return new StringBuilder();
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
      {
         return "";
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
      {
         // Returns the string-table entry with key 69820 unchanged.
         return StringTable.StringTable.GetString2(69820);
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string uesrPin)
      {
         // Returns 1 for any PIN, including null or empty.
         return 1;
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
      {
         return "";
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetCerType()
      {
         // Constant result; no certificate is inspected.
         return 1;
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
      {
         // A new three-entry dictionary is built on each call. The collection initializer uses
         // Add, so if two key strings were ever equal the call would throw ArgumentException.
         return new Dictionary<string, string>
         {
            {StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920)},
            {StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1350574)},
            {StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1353322)}
         };
      }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CertificateProvider13()
      {
         // Two empty entries; GetProgID returns this array as is.
         progIds = new string[]{ "", ""};
      }
   }
}
