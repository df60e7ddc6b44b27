using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DetectionTool2.UiLibrary
{
    public partial class ShowADPic : UserControl
    {

        #region 私有字段

        /// <summary>
        /// 存放图片路径数组
        /// </summary>
        private string[] _imagePaths;

        /// <summary>
        /// 备用的资源图片数组，用于没有配置图片时的后备方案
        /// </summary>
        private Image[] _loadedImages;

        /// <summary>
        /// 当前显示的图片索引
        /// </summary>
        private int _currentIndex = 0;

        /// <summary>
        /// 图片自动切换的定时器
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// 存放每个索引对应的跳转URL
        /// </summary>
        private Dictionary<int, string> _imageUrls;

        /// <summary>
        /// 存放指示标记的列表
        /// </summary>
        private List<PictureBox> _indicatorPictureBoxes;

        /// <summary>
        /// 存放指示标记的底部面板
        /// </summary>
        private Panel indicatorPanel;

        /// <summary>
        /// 连续加载失败的次数
        /// </summary>
        private int _consecutiveLoadFailures = 0;

        #endregion

    }
}
