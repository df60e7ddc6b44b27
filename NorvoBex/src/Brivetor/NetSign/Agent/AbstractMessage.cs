/*
 * Holds the fields shared by agent messages: processor name, type name, integer result and error
 * text. Each has a public getter and an internal setter, so only this assembly can change them.
 */
using System;
namespace Brivetor.NetSign.Agent
{
	
	
	internal class AbstractMessage
	{
		public System.String GetProcessor()
		{
			return this.processor;
		}
		
		internal void  SetProcessor(System.String processor)
		{
			this.processor = processor;
		}
		
		/// <summary>
		/// This hides object.GetType, so a call made through an AbstractMessage reference returns
		/// the stored string, not the runtime Type.
		/// </summary>
		public System.String GetType()
		{
			return this.type;
		}
		
		internal void  SetType(System.String type)
		{
			this.type = type;
		}
		
		public int GetResult()
		{
			return this.result;
		}
		
		internal void  SetResult(int result)
		{
			this.result = result;
		}
		
		public System.String GetErrMsg()
		{
			return this.errMsg;
		}
		
		internal void  SetErrMsg(System.String errMsg)
		{
			this.errMsg = errMsg;
		}
		
		private System.String processor;
		private System.String type;
		/// <summary>
		/// Result reads 1 until SetResult stores another value.
		/// </summary>
		private int result = 1;
		private System.String errMsg;
	}
}
