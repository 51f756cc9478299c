/*
 * Supplies the memory template file name that Build looks up for each board type.
 */
namespace VTBBuilder
{
    public interface IBuilderProvider
    {
        string GetTargetMemFilename(int id);
        void WriteOutput(string str);
    }
}
