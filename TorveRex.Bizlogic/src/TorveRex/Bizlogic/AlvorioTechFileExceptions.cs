using System;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Turning the technical bid into PDF found outline nodes with no document imported (written for
    /// the build: 024's GenTouBiaoFile tells the user the nodes, its message; the first commit holds
    /// no copy).
    /// </summary>
    public class AlvorioLackTechFileException : Exception
    {
        public AlvorioLackTechFileException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Turning the technical bid into PDF found bookmarks not linked to an outline node (written for
    /// the build: 024's GenTouBiaoFile tells the user the nodes, its message; the first commit holds
    /// no copy).
    /// </summary>
    public class AlvorioLinkTechBookmarkException : Exception
    {
        public AlvorioLinkTechBookmarkException(string message)
            : base(message)
        {
        }
    }
}
