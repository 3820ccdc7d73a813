/*
 * Immutable snapshot of import progress, sent with each progress report; the With methods return a
 * copy with one count changed and a fresh status text.
 */
namespace AutopilotPatternSyncer.Logic
{
	public struct ImportProgress
	{
		public readonly int TotalTagsCount;
		public readonly int TotalThumbsCount;
		public readonly int ProcessedTagsCount;
		public readonly int ProcessedThumbsCount;
		public readonly string ProgressText;

		public ImportProgress(int totalTagsCount, int totalThumbsCount, int processedTagsCount, int processedThumbsCount, string progressText)
		{
			TotalTagsCount = totalTagsCount;
			TotalThumbsCount = totalThumbsCount;
			ProcessedTagsCount = processedTagsCount;
			ProcessedThumbsCount = processedThumbsCount;
			ProgressText = progressText;
		}

		public ImportProgress WithProcessedTagsCount(int count)
		{
			string text = $"Importing tags: {count} of {TotalTagsCount}";
			return new ImportProgress(TotalTagsCount, TotalThumbsCount, count, ProcessedThumbsCount, text);
		}

		public ImportProgress WithProcessedThumbsCount(int count)
		{
			string text = $"Importing thumbnails: {count} of {TotalThumbsCount}";
			return new ImportProgress(TotalTagsCount, TotalThumbsCount, ProcessedTagsCount, count, text);
		}

		/// <summary>
		/// Tags and thumbnails count equally. 100 is multiplied first so integer division keeps
		/// precision, e.g. 4 tags and 6 thumbs done out of 10 and 30 gives 1000/40 = 25. With
		/// nothing to import it reports 100.
		/// </summary>
		public int CalculatePercent()
		{
			if (TotalTagsCount + TotalThumbsCount == 0) { return 100; }
			return 100 * (ProcessedTagsCount + ProcessedThumbsCount) / (TotalTagsCount + TotalThumbsCount);
		} 
	}
}
