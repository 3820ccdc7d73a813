/*
 * Collects tags per pattern and writes them as one tab-separated line per pattern. The map must be
 * seeded first, usually from the PNG names in a folder. Every add method then ignores patterns not
 * in the map and skips tags already present, keeping first-seen order. Output is sorted by pattern
 * name using the SortedDictionary's default string comparer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace AutopilotPatternSyncer.Logic
{
	public class TagConsolidator
	{
		IDictionary<string, List<string>> _patternToTagsMap = new SortedDictionary<string, List<string>>();

		/// <summary>
		/// Captures the first non-whitespace run after TagName, allowing spaces around the equals
		/// sign: "TagName = Floral" gives Floral.
		/// </summary>
		static Regex _tagRegex = new Regex(@"TagName *= *(\S+)", RegexOptions.Compiled);


		/// <summary>
		/// Names already present are reset to an empty tag list.
		/// </summary>
		public void InitializeWithPatternNames(IEnumerable<string> names)
		{
			foreach(var name in names)
			{
				_patternToTagsMap[name] = new List<string>();
			}
		}

		public void InitializeWithPngDirectory(string path)
		{
			DirectoryInfo dirInfo = new DirectoryInfo(path);
			InitializeWithPatternNames(dirInfo.GetFiles("*.png").Select(f => Path.GetFileNameWithoutExtension(f.Name)));
		}

		public void AddTagsExplicit(string pattern, IEnumerable<string> tags)
		{
			bool exists = _patternToTagsMap.ContainsKey(pattern);
			if (exists)
			{
				foreach(var tag in tags)
				{
					bool tagExists = _patternToTagsMap[pattern].Contains(tag);
					if (!tagExists)
					{
						_patternToTagsMap[pattern].Add(tag);
					}
				}
			}
		}

		public void AddTagExplicit(string pattern, string tag)
		{
			bool exists = _patternToTagsMap.ContainsKey(pattern);
			if (exists)
			{
				bool tagExists = _patternToTagsMap[pattern].Contains(tag);
				if (!tagExists)
				{
					_patternToTagsMap[pattern].Add(tag);
				}
			}
		}

		public void AddTagsFromOldFile(string filePath)
		{
			var patternName = Path.GetFileNameWithoutExtension(filePath);
			
			if (_patternToTagsMap.ContainsKey(patternName))
			{
				var tags = new List<string>();

				using (var sr = new StreamReader(filePath))
				{
					while(sr.Peek() != -1)
					{
						var line = sr.ReadLine();
						Match m = _tagRegex.Match(line);
						if (m.Success && m.Groups[1].Success)
						{
							tags.Add(m.Groups[1].Value);
						}
					}
				}
				AddTagsExplicit(patternName, tags);
			}
		}

		/// <summary>
		/// Lines are separated by a newline, with none after the last line; a pattern with no tags
		/// is written with the single tag Uncategorized.
		/// </summary>
		public void OutputToFile(string outputPath)
		{
			using (var sw = new StreamWriter(outputPath))
			{
				bool firstLine = true;
				foreach (var item in _patternToTagsMap)
				{
					if (firstLine)
					{
						firstLine = false;
					}
					else
					{
						sw.Write("\n");
					}

					var filename = item.Key;
					var tags = item.Value;
					var tagsString = (tags.Count == 0) ? "Uncategorized" : string.Join("\t", tags);

					var line = $"{filename}\t{tagsString}";

					sw.Write(line);
				}
			}
		}
	}
}
