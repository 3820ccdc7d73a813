/*
 * Runs the import on a background thread, taking an ImportPaths as the work argument. It empties
 * the output folder, writes a PNG for each pattern thumbnail, then writes tags.txt. The source is
 * either a SQLite pattern database or folders of .tag and .jpg files, chosen by ImportPaths.Mach3.
 * Thumbnails must come first, because TagConsolidator takes its pattern list from the PNGs in the
 * output folder and drops tags for any other name. The _progress snapshot is replaced after each
 * item and sent with ReportProgress.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Mono.Data.Sqlite;

namespace AutopilotPatternSyncer.Logic
{
	public class ImportWorker : BackgroundWorker
	{
		/// <summary>
		/// Opened by setupDatabase and used by both database read steps; closed only when the run
		/// completes.
		/// </summary>
		SqliteConnection _dbConnection;
		ImportProgress _progress;
		
		public ImportWorker()
		{
			WorkerReportsProgress = true;
			WorkerSupportsCancellation = true;
		}

		/// <summary>
		/// Cancellation is checked once per item. The steps stop early, but tags.txt is still
		/// written from whatever was read, and e.Cancel is set afterwards so the completion handler
		/// sees the cancel.
		/// </summary>
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			ImportPaths importPaths = (ImportPaths)e.Argument;

			if (importPaths.Mach3)
			{
				setupDatabase(importPaths);
				readPatternDatabase(importPaths);
				readTagDatabase(importPaths);
				// The connection must stay open across both reads, so it is closed from the
				// completion event.
				RunWorkerCompleted += (sender, arg) =>
				{
					_dbConnection.Close();
				};
			}
			else
			{
				SetupStep(importPaths);
				ImportThumbnails(importPaths);
				ImportTags(importPaths);
			}			

			if(CancellationPending) { e.Cancel = true; }
			base.OnDoWork(e);
		}

		/// <summary>
		/// Totals come from the top-level *.tag and *.jpg counts, so the first report is 0%, or
		/// 100% when both are zero. Every file directly in the output folder is then deleted;
		/// subfolders are left alone.
		/// </summary>
		private void SetupStep(ImportPaths importPaths)
		{
			DirectoryInfo tagsIn = new DirectoryInfo(importPaths.TagsIn);
			DirectoryInfo thumbsIn = new DirectoryInfo(importPaths.ThumbsIn);

			int totalTags = tagsIn.GetFiles("*.tag").Length;
			int totalThumbs = thumbsIn.GetFiles("*.jpg").Length;
			_progress = new ImportProgress(totalTags, totalThumbs, 0, 0, "");
			ReportProgress(_progress.CalculatePercent(), _progress);

			if (!Directory.Exists(importPaths.Out))
			{
				Directory.CreateDirectory(importPaths.Out);
			}

			DirectoryInfo outDirectoryInfo = new DirectoryInfo(importPaths.Out);

			foreach (FileInfo fi in outDirectoryInfo.GetFiles())
			{
				fi.Delete();
			}
		}

		/// <summary>
		/// Each .tag file's name without extension must match a PNG written earlier, or its tags
		/// are ignored.
		/// </summary>
		private void ImportTags(ImportPaths importPaths)
		{
			var tagsOutPath = Path.Combine(importPaths.Out, "tags.txt");

			var tagsInDirInfo = new DirectoryInfo(importPaths.TagsIn);
			TagConsolidator tagConsolidator = new TagConsolidator();
			tagConsolidator.InitializeWithPngDirectory(importPaths.Out);
			foreach (FileInfo fi in tagsInDirInfo.EnumerateFiles("*.tag"))
			{
				if (CancellationPending) { break; }
				tagConsolidator.AddTagsFromOldFile(fi.FullName);
				_progress = _progress.WithProcessedTagsCount(_progress.ProcessedTagsCount + 1);
				ReportProgress(_progress.CalculatePercent(), _progress);
			}
			tagConsolidator.OutputToFile(tagsOutPath);
		}

		private void ImportThumbnails(ImportPaths importPaths)
		{
			DirectoryInfo thumbsInDirInfo = new DirectoryInfo(importPaths.ThumbsIn);
			DirectoryInfo outDirectoryInfo = new DirectoryInfo(importPaths.Out);

			foreach (FileInfo fi in thumbsInDirInfo.EnumerateFiles("*.jpg"))
			{
				if (CancellationPending) { break; }
				// The output keeps the base name, so a.jpg becomes a.png, which later links the
				// pattern to its tags.
				string baseFileName = System.IO.Path.GetFileNameWithoutExtension(fi.Name);

				var outPath = System.IO.Path.Combine(outDirectoryInfo.FullName, baseFileName + ".png");
				JpgToTransparentPng.Convert(fi.FullName, outPath);
				
				_progress = _progress.WithProcessedThumbsCount(_progress.ProcessedThumbsCount + 1);
				ReportProgress(_progress.CalculatePercent(), _progress);
			}
		}

		/// <summary>
		/// Totals are the TagDB row count and the non-null Image count; SQLite returns COUNT as a
		/// long, narrowed here to int.
		/// </summary>
		void setupDatabase(ImportPaths importPaths)
		{
			_dbConnection = new SqliteConnection("Data Source= " + importPaths.DBLoc + ";Version=3;");
			_dbConnection.Open();

			SqliteCommand tagCountCommand = new SqliteCommand("Select Count(*) From  TagDB", _dbConnection);
			SqliteCommand imageCountCommand = new SqliteCommand("Select Count(Image) From  PatternDB", _dbConnection);

			var totalTags = (long)tagCountCommand.ExecuteScalar();
			var totalThumbs = (long)imageCountCommand.ExecuteScalar();

			_progress = new ImportProgress((int)totalTags, (int)totalThumbs, 0, 0, "");
			ReportProgress(_progress.CalculatePercent(), _progress);

			if (!Directory.Exists(importPaths.Out))
			{
				Directory.CreateDirectory(importPaths.Out);
			}

			DirectoryInfo outDirectoryInfo = new DirectoryInfo(importPaths.Out);

			foreach (FileInfo fi in outDirectoryInfo.GetFiles())
			{
				fi.Delete();
			}
		}

		/// <summary>
		/// Column 0 names the output PNG. The blob in column 1 is decoded through the Bitmap type
		/// converter and flipped vertically (a 180° turn plus a horizontal flip) before conversion.
		/// An empty blob writes no file but still counts as processed, and cancellation returns at
		/// once.
		/// </summary>
		void readPatternDatabase(ImportPaths importPaths)
		{
			DirectoryInfo outDirectoryInfo = new DirectoryInfo(importPaths.Out);
			

			SqliteCommand command = new SqliteCommand("Select Pattern, Image From PatternDB", _dbConnection);
			SqliteDataReader reader = command.ExecuteReader();
			while (reader.Read())
			{
				if (CancellationPending) { return; }
				string fileNameNoExt = reader.GetString(0);
				var file = Path.Combine(outDirectoryInfo.FullName, fileNameNoExt + ".png");
				var tc = System.ComponentModel.TypeDescriptor.GetConverter(typeof(System.Drawing.Bitmap));

				// Count(Image) leaves out rows whose image is NULL, so they are skipped uncounted.
				if (reader.IsDBNull(1)) { continue; }
				var bytes = (byte[])reader.GetValue(1);

				if (bytes.Count() > 0)
				{
					Bitmap bmp = (Bitmap)tc.ConvertFrom(bytes);
					bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
					JpgToTransparentPng.Convert(bmp, file);
				}
				_progress = _progress.WithProcessedThumbsCount(_progress.ProcessedThumbsCount + 1);
				ReportProgress(_progress.CalculatePercent(), _progress);
			}
		}

		void readTagDatabase(ImportPaths importPaths)
		{
			var tagsOutPath = Path.Combine(importPaths.Out, "tags.txt");

			// Each joined row is one pattern-tag pair and counts as one processed tag. Pairs whose
			// pattern has no PNG, or that repeat a tag, are dropped by the consolidator.
			SqliteCommand command = new SqliteCommand("Select PatternDB.Pattern, TagDB.Name From PatternDB, TagDB, Pat2Tag WHERE PatternDB.ID == Pat2Tag.PatID AND Pat2Tag.TagID == TagDB.ID", _dbConnection);
			SqliteDataReader reader = command.ExecuteReader();
			TagConsolidator tagConsolidator = new TagConsolidator();
			tagConsolidator.InitializeWithPngDirectory(importPaths.Out);
			while (reader.Read())
			{
				if(CancellationPending) { break; }
				tagConsolidator.AddTagExplicit(reader.GetString(0), reader.GetString(1));
				_progress = _progress.WithProcessedTagsCount(_progress.ProcessedTagsCount + 1);
				ReportProgress(_progress.CalculatePercent(), _progress);
			}
			tagConsolidator.OutputToFile(tagsOutPath);
		}
	}
}
