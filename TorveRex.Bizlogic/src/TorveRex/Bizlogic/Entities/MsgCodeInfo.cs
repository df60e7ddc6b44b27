/*
 * A serializable message record made of eight string properties: code, picture, title,
 * description, content, type, URL and button. Each property is backed by its own private field,
 * and none of them validates or converts its value. Because the class is marked [Serializable],
 * serializers that work on fields capture those private fields.
 */
using System;

namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// 消息实体
    /// </summary>
    [Serializable]
    public class MsgCodeInfo
    {
        /// <summary>
        /// The constructor is empty, so every property is null until it is set.
        /// </summary>
        public MsgCodeInfo()
        { }
        #region Model
        private string _msgcode;
        private string _msgpic;
        private string _msgtitle;
        private string _msgdesp;
        private string _msgcontent;
        private string _msgtype;
        private string _msgurl;
        private string _msgBtn;
        public string MsgCode
        {
            set { _msgcode = value; }
            get { return _msgcode; }
        }
        public string MsgPic
        {
            set { _msgpic = value; }
            get { return _msgpic; }
        }
        public string MsgTitle
        {
            set { _msgtitle = value; }
            get { return _msgtitle; }
        }

        /// <summary>
        /// The name is spelled Msgcontent, with a lowercase "c", unlike the other properties.
        /// Anything that binds by property name must use this exact spelling.
        /// </summary>
        public string Msgcontent
        {
            set { _msgcontent = value; }
            get { return _msgcontent; }
        }

        public string MsgType
        {
            set { _msgtype = value; }
            get { return _msgtype; }
        }

        public string MsgDesp
        {
            set { _msgdesp = value; }
            get { return _msgdesp; }
        }

        public string MsgUrl
        {
            set { _msgurl = value; }
            get { return _msgurl; }
        }

        public string MsgBtn
        {
            set { _msgBtn = value; }
            get { return _msgBtn; }
        }

        #endregion Model
    }
}
