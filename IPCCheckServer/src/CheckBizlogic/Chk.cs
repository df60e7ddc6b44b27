/*
 * Defines the categories of checks and the interface that each check implements to return a
 * message.
 */
using log4net;

namespace IPCCheckServer.CheckBizlogic
{	
	public enum CheckGroup
	{
		a建议修复项,
		b证书检测,
		e控件检测,
		f手机证书检测,
		g开标大厅配置检测,
		h系统检测,
        s手动检测
	}

	/// <summary>
	/// The Check method has the same signature as DoHandler, so it can be bound to that delegate.
	/// </summary>
	internal interface ICheck
	{
		ChkMsg Check(object obj);
	}
}
