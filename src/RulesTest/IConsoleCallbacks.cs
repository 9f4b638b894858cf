/*
 * Console output hooks for rules tests: plain logging, plus one write-line method for each of five
 * colors.
 */
using Rules;

namespace RulesTest
{
    public interface IConsoleCallbacks
    {
        void Log(string text);
        void WriteLineGreen(string s);
        void WriteLineYellow(string s);
        void WriteLineBlue(string s);
        void WriteLineCyan(string s);
        void WriteLineRed(string s);
    }
}
