using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DetectionTool2.SkinControl;

namespace DetectionTool2.UiLibrary
{
    partial class ShowADPic
    {
        private System.ComponentModel.IContainer components = null;
        private SkinPictureBox resultPicbox;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ShowADPic()
        {
            InitializeComponent();

            _imageUrls = new Dictionary<int, string>();
            _indicatorPictureBoxes = new List<PictureBox>();

            // 创建底部面板
            indicatorPanel = new Panel
            {
                Dock = DockStyle.None,
                Height = 30,
                BackColor = Color.Transparent
            };
            this.Controls.Add(indicatorPanel);

            LoadImages();
        }
      
       
        /// <summary>
        /// 加载图片资源
        /// </summary>
        private void LoadImages()
        {
            _loadedImages = new Image[] { Properties.Resources.NoCA };

            _imageUrls[0] = "http://203.0.113.10:8026/bsfwtCP/commonTips.jsp?type=notice&code=idCardTimeError";

            resultPicbox.SizeMode = PictureBoxSizeMode.Zoom;

            LoadImagesFromConfig();

            if ((_imagePaths == null || _imagePaths.Length == 0) &&
                (_loadedImages == null || _loadedImages.Length == 0))
            {
                MessageBox.Show("找不到可用的图片资源");
                return;
            }

            SetupIndicators(GetImageCount());
            UpdateImageDisplay();

            _timer = new Timer { Interval = 3000 };
            _timer.Tick += OnTimerTick;
            _timer.Start();
        }

        /// <summary>
        /// 从配置文件加载图片
        /// </summary>
        private void LoadImagesFromConfig()
        {
            try
            {
                // 获取配置文件路径
                string uploadPath = System.IO.Path.Combine(
                    System.Windows.Forms.Application.StartupPath,
                    "ShowADPic");

                string configPath = System.IO.Path.Combine(uploadPath, "image_urls.json");

                if (!System.IO.Directory.Exists(uploadPath))
                {
                    return;
                }

                // 检查配置文件是否存在
                if (System.IO.File.Exists(configPath))
                {
                    Dictionary<string, string> config = null;
                    try
                    {
                        string jsonText = System.IO.File.ReadAllText(configPath);
                        config = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonText);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("无法读取或解析配置文件: " + ex.Message);
                        return;
                    }

                    // 筛选出配置中列出的图片文件
                    string[] imageExtensions = new[] { ".jpg", ".jpeg", ".png", ".bmp" };
                    _imagePaths = System.IO.Directory.GetFiles(uploadPath, "*.*")
                        .Where(f => imageExtensions.Contains(System.IO.Path.GetExtension(f).ToLower()))
                        .Where(f => config.ContainsKey(System.IO.Path.GetFileName(f)))
                        .ToArray();
                    // 清空URL字典
                    _imageUrls.Clear();

                    // 加载每张图片对应的URL
                    for (int i = 0; i < _imagePaths.Length; i++)
                    {
                        string fileName = System.IO.Path.GetFileName(_imagePaths[i]);
                        _imageUrls[i] = config[fileName];
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("从配置文件加载图片出错: " + ex.Message);
            }
        }

        /// <summary>
        /// 设置指示器标记
        /// </summary>
        /// <param name="count">图片数量</param>

        private void SetupIndicators(int count)
        {
            // 移除旧的指示器
            foreach (var picBox in _indicatorPictureBoxes)
            {
                indicatorPanel.Controls.Remove(picBox);
                picBox.Dispose();
            }
            _indicatorPictureBoxes.Clear();

            if (count <= 1) return;  // 只有一张图片不显示指示器

            int indicatorWidth = 18;
            int indicatorHeight = 6;
            int spacing = 20;

            // 计算总宽度和起始位置（使居中）
            int totalWidth = count * indicatorWidth + (count - 1) * spacing;
            int startX = (indicatorPanel.Width - totalWidth) / 2;

            // 创建指示标记
            for (int i = 0; i < count; i++)
            {
                PictureBox picBox = new PictureBox
                {
                    Size = new Size(indicatorWidth, indicatorHeight),
                    // 计算居中位置
                    Location = new Point(startX + i * (indicatorWidth + spacing), 8),
                    SizeMode = PictureBoxSizeMode.CenterImage,
                    Tag = i,
                    Cursor = Cursors.Hand
                };
                picBox.Click += PictureBox_Click;

                indicatorPanel.Controls.Add(picBox);
                _indicatorPictureBoxes.Add(picBox);
            }

            UpdateIndicatorStates();

            // 计算居中位置
            indicatorPanel.Location = new Point(
                resultPicbox.Location.X + (resultPicbox.Width - indicatorPanel.Width) / 2, resultPicbox.Bottom
            );
        }

        /// <summary>
        /// 更新指示器状态
        /// </summary>
        private void UpdateIndicatorStates()
        {
            int count = GetImageCount();
            if (count <= 1) return;

            // 更新所有指示标记外观
            for (int i = 0; i < _indicatorPictureBoxes.Count; i++)
            {
                bool isActive = (i == _currentIndex % count);
                _indicatorPictureBoxes[i].Image = isActive ? Properties.Resources.大白点 : Properties.Resources.小白点;
            }
        }

        /// <summary>
        /// 更新显示图片，自动选择图片源
        /// </summary>
        private void UpdateImageDisplay()
        {
            if (_imagePaths != null && _imagePaths.Length > 0)
            {
                LoadImageFromPath(_imagePaths[_currentIndex % _imagePaths.Length]);
            }
            else if (_loadedImages != null && _loadedImages.Length > 0)
            {
                LoadImageFromResources(_loadedImages[_currentIndex % _loadedImages.Length]);
            }
        }




        /// <summary>
        /// 从文件路径加载图片
        /// </summary>
        private void LoadImageFromPath(string path)
        {
            try
            {
                
                if (resultPicbox.Image != null)
                {
                    resultPicbox.Image.Dispose();
                }

                // 直接加载图片
                resultPicbox.Image = Image.FromFile(path);
                _consecutiveLoadFailures = 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("加载图片失败：" + path + " - " + ex.Message);
                if (_consecutiveLoadFailures++ < GetImageCount())
                {
                    HandleLoadError();
                }
            }
        }

        /// <summary>
        /// 从资源数组加载图片
        /// </summary>
        private void LoadImageFromResources(Image image)
        {
            if (resultPicbox.Image != null)
            {
                resultPicbox.Image.Dispose();
            }
            resultPicbox.Image = (Image)image.Clone();
        }

        /// <summary>
        /// 切换到下一张图片
        /// </summary>
        private void HandleLoadError()
        {
            _currentIndex++;
            UpdateImageDisplay();
            UpdateIndicatorStates();
        }

        /// <summary>
        /// 重置计时器
        /// </summary>
        private void ResetTimer()
        {
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// 定时器触发时切换图片
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            HandleLoadError();
        }

        /// <summary>
        /// 图片点击事件处理
        /// </summary>
        private void ResultPicbox_Click(object sender, EventArgs e)
        {
            int index = _currentIndex;
            int count = GetImageCount();
            if (count > 0)
            {
                index = index % count;  // 计算实际对应的图片索引
            }

            if (_imageUrls.ContainsKey(index))
            {
                try
                {
                    System.Diagnostics.Process.Start(_imageUrls[index]);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("打开链接失败: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// 指示标记点击事件处理
        /// </summary>
        private void PictureBox_Click(object sender, EventArgs e)
        {
            int index = (int)((PictureBox)sender).Tag;
            if (index != _currentIndex % GetImageCount())
            {
                _currentIndex = index;
                UpdateImageDisplay();
                ResetTimer();
            }
            UpdateIndicatorStates();
        }

        /// <summary>
        /// 获取当前可用图片数量
        /// </summary>
        private int GetImageCount()
        {
            if (_imagePaths != null && _imagePaths.Length > 0)
            {
                return _imagePaths.Length;
            }
            if (_loadedImages != null && _loadedImages.Length > 0)
            {
                return _loadedImages.Length;
            }
            return 0;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.resultPicbox = new DetectionTool2.SkinControl.SkinPictureBox();
               ((System.ComponentModel.ISupportInitialize)(this.resultPicbox)).BeginInit();
            this.SuspendLayout();
            // 
            // resultPicbox
            // 
            this.resultPicbox.BackColor = System.Drawing.Color.Transparent;
            this.resultPicbox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.resultPicbox.Location = new System.Drawing.Point(14, 6);
            this.resultPicbox.Name = "resultPicbox";
            this.resultPicbox.Size = new System.Drawing.Size(297, 254);
            this.resultPicbox.TabIndex = 0;
            this.resultPicbox.TabStop = false;
            this.resultPicbox.Click += new System.EventHandler(this.ResultPicbox_Click);
            // 
            // ADShow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.resultPicbox);
            this.Name = "ADShow";
            this.Size = new System.Drawing.Size(326, 282);
            
            ((System.ComponentModel.ISupportInitialize)(this.resultPicbox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
