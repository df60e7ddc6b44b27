/*
 * Checks the locks for a module settings dictionary by one of two routes, picked by which keys it
 * holds. The proxy route reads lock info once, throws on any error text and hands back the lock
 * number or the product's validity field. The other route reads every lock, logs each result and
 * reports failure through a message box and a false return.
 */
namespace TorveRex
{
	using System;
	using System.Collections.Generic;
	using TorveRex.Bizlogic;
	using TorveRex.Bizlogic.Common;
	using ZaldaLio.Common;

	public class Sense5
	{
		public static bool GetDogsInfo(ref string strDogNum, Dictionary<string, string> module)
		{
			if (module == null)
			{
				return false;
			}
			// Only the presence of either key matters here, not its value.
			if (module.ContainsKey("SerialNo7Access") || module.ContainsKey("SerialNoNw7.0Access"))
			{
				AllOneInfo info = new ZtbAllOneExternalProxy().GetDogsInfo(module, "");
				if (!string.IsNullOrEmpty(info.ErrorInfo))
				{
					throw new Exception(info.ErrorInfo);
				}
				// On the other route strDogNum is left unchanged.
				strDogNum = info.DogNum;
			}
			else
			{
				List<ReadDog5NewResult> dogsYXQ = Sense5New.GetDogsYXQ(module);
				bool flag2 = false;
				// One successful read is enough to pass, but every lock is still logged.
				foreach (ReadDog5NewResult dog in dogsYXQ)
				{
					if (dog.IfReadSuccess)
					{
						flag2 = true;
					}
					Golobal.Log.Info(string.Concat(new object[] { "(全新锁)的加密锁, 锁序列号为:", dog.zy, "，有效期判断：", dog.IfReadSuccess ? "成功" : dog.ErrorMsg }));
				}
				// An empty list also leaves flag2 false and lands here. A "MissModelRegCode" entry
				// replaces the generic prompt.
				if (!flag2)
				{
					if (module.ContainsKey("MissModelRegCode"))
					{
						MsgBox.ShowError(module["MissModelRegCode"]);
						return false;
					}
					MsgBox.ShowInformation("请确认已经安装最新的全新锁驱动程序,否则无法读取锁数据!");
					return false;
				}
			}
			return true;
		}

		public string GetProductYXQ(Dictionary<string, string> module)
		{
			if (module == null)
			{
				throw new Exception("module为空, 无法进行单个项目有效期的读取");
			}
			AllOneInfo info = new ZtbAllOneExternalProxy().GetDogsInfo(module, "");
			if (!string.IsNullOrEmpty(info.ErrorInfo))
			{
				throw new Exception(info.ErrorInfo);
			}
			return info.ProductYXQ;
		}
	}
}
