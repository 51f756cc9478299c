/*
 * Declares a two-method contract for writing text output, plain or by line.
 */
namespace Velrazo.Core.Diagnostics
{
    public interface IPxProcessOutput
    {
        void Write(string str);
        void WriteLine(string text);
    }
}
