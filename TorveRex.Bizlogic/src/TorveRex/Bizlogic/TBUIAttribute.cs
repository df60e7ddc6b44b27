using System;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Marks a plug-in form or module (written for the build: 024's plug-in and 026's splash use it,
    /// the first commit holds no copy). The splash (frmScreen.LoadAssembly) registers each marked type
    /// under <see cref="DisplayType"/>, the code the program asks for; a type marked with
    /// <see cref="ReplaceBZB"/> takes the place of one already registered under that code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class TBUIAttribute : Attribute
    {
        public TBUIAttribute(string displayType, bool replaceBZB)
        {
            DisplayType = displayType;
            ReplaceBZB = replaceBZB;
        }

        /// <summary>Registers the form under <paramref name="displayType"/> without replacing a standard
        /// one (027's ZDYZiLiaoInfo is marked so).</summary>
        public TBUIAttribute(string displayType) : this(displayType, false)
        {
        }

        /// <summary>The code the form is registered under.</summary>
        public string DisplayType { get; private set; }

        /// <summary>Whether this form replaces the standard one registered under the same code.</summary>
        public bool ReplaceBZB { get; private set; }
    }
}
