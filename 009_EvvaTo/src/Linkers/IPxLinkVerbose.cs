/*
 * Extends IPxVerbose with numbered error and warning reports for linking.
 */
namespace EvvaTo.Linkers {
    public interface IPxLinkVerbose : IPxVerbose {
        void AddError(int errNumber, string msg);
        void AddWarning(int errNumber, string msg);
    }
}
