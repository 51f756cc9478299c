/*
 * A contract of four logging methods at fatal, error, warning and info levels, each taking a
 * message and an exception.
 */
namespace Velrazo.Plugins
{
    public interface IPxPluginsManagerProvider
    {
        #region Member Methods.
        void LogFatal(string message, System.Exception e);

        void LogError(string message, System.Exception e);

        void LogWarn(string message, System.Exception e);

        void LogInfo(string message, System.Exception e);
        #endregion
    }
}
