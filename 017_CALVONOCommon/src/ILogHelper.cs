/*
 * Contract for writing log output one line or a batch of lines at a time.
 */
namespace CALVONO.Common
{
    public interface ILogHelper
    {
        void WriteLine(string line);
        void WriteLines(string[] lines);
    }
}
