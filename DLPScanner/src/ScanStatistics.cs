/*
 * Accumulates match statistics for each pattern definition id across the files of a scan. Collect
 * and AdjustDistinct change a pending per-file count, Update then folds every pending count into
 * cumulative threshold buckets and clears it, and Save writes the buckets for a chosen set of ids
 * to storage. Collect, AddCutOff, SetSkip and AdjustDistinct create an entry the first time they
 * see an id, while the read methods return 0 or false for ids never seen.
 */
using System;
using System.Collections.Generic;
using DLPScanner.Patterns;

namespace DLPScanner
{
	public class ScanStatistics
	{
		public class StatisticsData
		{
			public long TotalHitsCount1 { get; set; }
			public long TotalHitsCount2 { get; set; }
			public long TotalHitsCount5 { get; set; }
			public long TotalHitsCount10 { get; set; }
			public long TotalHitsCount25 { get; set; }
			public long TotalHitsCount50 { get; set; }
			public long TotalHitsCount99 { get; set; }
			public long TotalFilesCount1 { get; set; }
			public long TotalFilesCount2 { get; set; }
			public long TotalFilesCount5 { get; set; }
			public long TotalFilesCount10 { get; set; }
			public long TotalFilesCount25 { get; set; }
			public long TotalFilesCount50 { get; set; }
			public long TotalFilesCount99 { get; set; }
			/// <summary>
			/// Pending count for the current file, which Update adds to the totals and then resets
			/// to 0.
			/// </summary>
			public long PerFileCount { get; set; }
			public long CutOffCount { get; set; }
			public bool Skip { get; set; }
		};

		private readonly Dictionary<Guid, StatisticsData> _statPerPatternId = new Dictionary<Guid, StatisticsData>();

		/// <summary>
		/// Should run once per finished file, after all Collect and AdjustDistinct calls for that
		/// file; calling it earlier would split one file's hits across two file tallies.
		/// </summary>
		public void Update()
		{
			foreach (var item in _statPerPatternId)
			{

				// Example: a pending count of 7 adds 7 to TotalHitsCount1, 2 and 5 and 1 to each
				// of those file counts, and leaves the 10, 25, 50 and 99 buckets unchanged.
				if (item.Value.PerFileCount >= 1)
				{
					item.Value.TotalHitsCount1 += item.Value.PerFileCount;
					item.Value.TotalFilesCount1 += 1;

				}

				if (item.Value.PerFileCount >= 2)
				{
					item.Value.TotalHitsCount2 += item.Value.PerFileCount;
					item.Value.TotalFilesCount2 += 1;
				}

				if (item.Value.PerFileCount >= 5)
				{
					item.Value.TotalHitsCount5 += item.Value.PerFileCount;
					item.Value.TotalFilesCount5 += 1;
				}

				if (item.Value.PerFileCount >= 10)
				{
					item.Value.TotalHitsCount10 += item.Value.PerFileCount;
					item.Value.TotalFilesCount10 += 1;
				}

				if (item.Value.PerFileCount >= 25)
				{
					item.Value.TotalHitsCount25 += item.Value.PerFileCount;
					item.Value.TotalFilesCount25 += 1;
				}

				if (item.Value.PerFileCount >= 50)
				{
					item.Value.TotalHitsCount50 += item.Value.PerFileCount;
					item.Value.TotalFilesCount50 += 1;
				}

				if (item.Value.PerFileCount >= 99)
				{
					item.Value.TotalHitsCount99 += item.Value.PerFileCount;
					item.Value.TotalFilesCount99 += 1;
				}

				// Reset for every entry, including those whose count stayed 0 or went negative;
				// such counts pass no threshold, so Update records nothing for them.
				item.Value.PerFileCount = 0;
			}
		}

		public void Collect(PatternMatch match)
		{
			StatisticsData stat = null;
			if (!_statPerPatternId.TryGetValue(match.PatternDefinitionId, out stat))
			{
				stat = new StatisticsData();
				_statPerPatternId[match.PatternDefinitionId] = stat;
			}
			// Called once per match, so the pending count equals the number of matches seen for
			// that pattern in the current file.
			stat.PerFileCount += 1;
		}

		public void AddCutOff(Guid id)
		{
			StatisticsData stat = null;
			if (!_statPerPatternId.TryGetValue(id, out stat))
			{
				stat = new StatisticsData();
				_statPerPatternId[id] = stat;
			}
			stat.CutOffCount += 1;
		}

		public long CutOffCount(Guid id)
		{
			StatisticsData stat = null;
			if (_statPerPatternId.TryGetValue(id, out stat))
			{
				return stat.CutOffCount;
			}

			return 0;
		}

		public void SetSkip(Guid id, bool v)
		{
			StatisticsData stat = null;
			if (!_statPerPatternId.TryGetValue(id, out stat))
			{
				stat = new StatisticsData();
				_statPerPatternId[id] = stat;
			}
			stat.Skip = v;
		}

		public bool GetSkip(Guid id)
		{
			StatisticsData stat = null;
			return _statPerPatternId.TryGetValue(id, out stat) && stat.Skip;
		}

		public void AdjustDistinct(Guid patternDefinitionId, long valueToSubtract)
		{
			StatisticsData stat = null;
			if (!_statPerPatternId.TryGetValue(patternDefinitionId, out stat))
			{
				stat = new StatisticsData();
				_statPerPatternId[patternDefinitionId] = stat;
			}
			// The pending count can drop to 0 or below here, and Update then records nothing for
			// this id.
			stat.PerFileCount -= valueToSubtract;
		}

		/// <summary>
		/// Writes only the cumulative buckets: PerFileCount, CutOffCount and Skip are not passed to
		/// storage, and ids not in toSave are skipped; toSave.Contains scans the whole list for
		/// each entry.
		/// </summary>
		public void Save(Storage storage, long domainId, long serverId, long resourceId, List<Guid> toSave)
		{
			foreach (var item in _statPerPatternId)
			{
				if (toSave.Contains(item.Key))
				{
					storage.InsertStat(domainId, serverId, resourceId, item.Key, item.Value.TotalHitsCount1, item.Value.TotalHitsCount2, item.Value.TotalHitsCount5, item.Value.TotalHitsCount10, item.Value.TotalHitsCount25, item.Value.TotalHitsCount50, item.Value.TotalHitsCount99, item.Value.TotalFilesCount1, item.Value.TotalFilesCount2, item.Value.TotalFilesCount5, item.Value.TotalFilesCount10, item.Value.TotalFilesCount25, item.Value.TotalFilesCount50, item.Value.TotalFilesCount99);
				}
			}
		}
	}
}
