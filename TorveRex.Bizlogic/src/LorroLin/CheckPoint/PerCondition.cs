using TorveRex.Bizlogic;

namespace LorroLin.CheckPoint
{
    /// <summary>
    /// The per-step conditions of the main program's start (written for the build: 026's splash
    /// calls it when BasicDB.IfStartGetPerConditions is on; the first commit holds no copy): the
    /// delays configured per window and per message (TBContext.DelayConfig, which PerDelay reads at
    /// each step of the splash), loaded before the first step instead of at it.
    /// </summary>
    public class PerCondition
    {
        private TBContext context;

        public void Init(TBContext tbContext)
        {
            context = tbContext;
        }

        /// <summary>
        /// Loads the context's per-message delays when they are not loaded yet, and gives the ones
        /// of window <paramref name="typeName"/> and message <paramref name="funcName"/> ("" for
        /// every window or message), or null when none are configured.
        /// </summary>
        public System.Collections.Generic.List<TorveRex.Bizlogic.Entities.DelayEntity> GetMsgPerConfig(string typeName, string funcName)
        {
            if (context.DelayConfig == null)
                context.InitDelayconfig();
            if (context.DelayConfig == null)
                return null;
            return context.DelayConfig.FindAll(d => (typeName == "" || d.TypeName.ToLower() == typeName.ToLower())
                && (funcName == "" || (d.FuncDelay != null && d.FuncDelay.ContainsKey(funcName))));
        }
    }
}
