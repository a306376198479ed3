/*
 * Groups the option enums the app picks from: dialog outcomes, the four split modes, the two
 * export formats and the progress bar styles.
 */
namespace SyviZo.Helpers
{
    public class Enums
    {
        public enum DialogResult
        {
            None,
            Ok,
            Cancel,
            Error
        }
    }

    public enum SplitOption
    {
        ByDate,
        ByEmail,
        ByFolder,
        BySize
    }

    public enum ExportType
    {
        MSG,
        EML
    }

    public enum ProgressBarStyle
    {
        Modern,
        Classic
    }
}
