using ZaldaLio.Common;
namespace TorveRex.Bizlogic.Profile
{
	/// <summary> 处理<see cref="IProfile"/>的Changing事件。 </summary>
	public delegate void ProfileChangingHandler(object sender, ProfileChangingArgs e);
}
