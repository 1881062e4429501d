/*
 * Three-level message sink; ActivationServiceCaller uses only Warn and accepts a null logger.
 */
namespace TalmeRia.App.Common
{
    public interface ILogger
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }
}
