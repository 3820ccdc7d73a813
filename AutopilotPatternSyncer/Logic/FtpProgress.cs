/*
 * Holds an upload position as a current count and a total, and formats it as a status line.
 */
namespace AutopilotPatternSyncer.Logic
{
    public class FtpProgress
    {
        public readonly int Current;
        public readonly int Total;

        public string ProgressText
        {
            get
            {
                // For example, current 3 and total 10 give "Uploading: 3 of 10".
                return string.Format("Uploading: {0} of {1}", Current, Total);
            }
        }

        public FtpProgress(int current, int total)
        {
            Current = current;
            Total = total;
        }
    }
}
