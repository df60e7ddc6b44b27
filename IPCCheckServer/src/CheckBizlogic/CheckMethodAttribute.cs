/*
 * Attribute that tags a check class with a group, a description, an Xh number and an AreaFlag.
 */
using System;

namespace IPCCheckServer.CheckBizlogic
{
    public class CheckMethodAttribute : Attribute
    {
        public CheckGroup GName;

        public string Des_CN = "";

        public int Xh = -1;

        public string AreaFlag = "";
    }
}
