/*
 * Declares a delegate for a handler that takes any object and returns a check message.
 */
namespace IPCCheckServer.Bizlogic
{
	public delegate CheckBizlogic.ChkMsg DoHandler(object obj);
}
