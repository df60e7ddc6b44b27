/*
 * Holds the three fields of the JSON wrapper that CryptData.EncodeJson writes and DecodeJson
 * reads: the cipher text in param, the algorithm tag in mode (only "sm4" is acted on), and type.
 */
namespace ZaldaLio.Common
{

    /// <summary>
    /// 加密的参数Json对象
    /// </summary>
    public class ParamInfo
    {
        /// <summary>
        /// 加密的参数
        /// </summary>
        private string _param;
        /// <summary>
        /// 模式
        /// </summary>
        private string _mode;
        private string _type;

        public string param
        {
            set { _param = value; }
            get { return _param; }
        }

        public string mode
        {
            set { _mode = value; }
            get { return _mode; }
        }

        public string type
        {
            set { _type = value; }
            get { return _type; }
        }
    }

}
