using System;
using System.Xml.Serialization;
using EpSignature.epsignature.bean.req;

namespace TorveRex.Bizlogic.EntityPro
{
    /// <summary>
    ///  XML配置内容
    ///     SignType：盖章类型
    // PositionX：X轴坐标
    // PositionY:Y轴坐标
    // PicturePath：全路径签章名称
    // Height：Y轴方向尺寸
    // Width：X轴方向尺寸
    // Keyword：关键字
    /// </summary>
    public class BatchSignInfo
    {
        /// <summary>
        /// 签章类型 BA01-投标单位盖章; BA02-投标单位项目负责人签名;BA03-投标单位法定代表人签名; BA11-招标单位盖章; 
        /// </summary>
        public String SignType { get; set; }

        /// <summary>
        /// Coordinates are Single, while the image width and height below are held as text.
        /// </summary>
        public Single PositionX { get; set; }

        public Single PositionY { get; set; }

        /// <summary>
        /// Width and height are strings, so a caller needing numbers has to parse them.
        /// </summary>
        public String SignImg { get; set; }

        public String ImgWidth { get; set; }
        
        public String ImgHeight { get; set; }

        /// <summary>
        /// 查找章标记 使用方初始设置字符和随机加密字符合成一个,使用关键字定位印章
        /// </summary>
        public String KeyWord { get; set; }


    }

    /// <summary>
    /// 批量签章的信息+指定定位签章的位置
    /// </summary>
    public class BatchSignInfoWithPos
    {
        /// <summary>
        /// 签名基本信息
        /// </summary>
        public BatchSignInfo signInfo { get; set; }

        /// <summary>
        /// 固定定位位置信息
        /// </summary>
        public MultiPageWithUnfxiedPosSignReq.Position position { get; set; }
    }
}
