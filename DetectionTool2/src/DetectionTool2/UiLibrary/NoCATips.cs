using System.Windows.Forms;

namespace DetectionTool2.UiLibrary
{
    public partial class NoCATips : UserControl
    {
    }
}
