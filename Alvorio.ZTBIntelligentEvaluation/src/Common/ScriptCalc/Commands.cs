/*
 * Pairs a command string with a Token in one value type, both set together.
 */
namespace Alvorio.ZTBIntelligentEvaluation.Common.ScriptCalc
{
    struct Commands
    {
        public string command;
        public Token tok;

        public Commands(string cmd, Token tok)
        {
            command = cmd;
            this.tok = tok;
        }
    }
}
