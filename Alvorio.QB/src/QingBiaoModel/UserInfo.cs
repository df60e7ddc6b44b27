/*
 * Serializable holder of the current user's selected area, kept in selArea.
 */
using System;

namespace Alvorio.QB.QingBiaoModel
{
    /// <summary>
    /// 当前用户信息
    /// </summary>
    [Serializable()]
    public class UserInfo
    {
        public string selArea { get; set; }
    }
}
