/*
 * Contract for reporting error and informational messages as plain strings.
 */
namespace LanmeNex
{
    public interface ILogger
	{
		void LogError(string message);
		void LogInfo(string message);
    }
}
