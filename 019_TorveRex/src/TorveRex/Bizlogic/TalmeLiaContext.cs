using System;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// What the main program hands on to the bid-checking tool (TalmeLia) that works beside it
    /// (written for the build: 026's splash pushes its progress through TBContext.TalmeLiaContext;
    /// the first commit holds no copy). Each push keeps the latest value and tells whoever listens.
    /// </summary>
    public class TalmeLiaContext
    {
        /// <summary>The program's start progress (0–100) and its step, as pushed last.</summary>
        public int TBProgress { get; private set; }
        public string TBProgressMessage { get; private set; }

        /// <summary>Raised after each PushTBProgressInfo.</summary>
        public event EventHandler TBProgressInfoPushed;

        /// <summary>Hands on the start progress and the step the program is at.</summary>
        public void PushTBProgressInfo(int progress, string message)
        {
            TBProgress = progress;
            TBProgressMessage = message;
            if (TBProgressInfoPushed != null)
                TBProgressInfoPushed(this, EventArgs.Empty);
        }
    }
}
