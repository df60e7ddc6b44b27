/*
 * Groups delay bounds by function name under one type name.
 */
using System.Collections.Generic;
namespace TorveRex.Bizlogic.Entities
{
    public class DelayEntity
    {
        public string TypeName;
        public Dictionary<string, int[]> FuncDelay;
    }
}
