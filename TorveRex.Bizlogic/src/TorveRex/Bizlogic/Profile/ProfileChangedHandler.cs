using ZaldaLio.Common;
namespace TorveRex.Bizlogic.Profile
{
	/// <summary>
	/// 处理<see cref="IProfile"/>的Changed事件。
	/// </summary>
	public delegate void ProfileChangedHandler(object sender, ProfileChangedArgs e);
}
