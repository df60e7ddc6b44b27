/*
 * Holds the result of an order query: a paid flag and the service's text. UpdateCert.queryOrder
 * fills it through the two properties, which only read and write their backing fields.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UpdateCertUnits.Util;

namespace UpdateCertUnits
{
	public class OrderCustomEnity : ICustom
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public OrderCustomEnity()
		{
		}

		public bool paystatus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.paystatusValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.paystatusValue = value;
			}
		}

		public string text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.textValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.textValue = value;
			}
		}

		/// <summary>
		/// Stays false until queryOrder assigns it.
		/// </summary>
		private bool paystatusValue;

		private string textValue;
	}
}
