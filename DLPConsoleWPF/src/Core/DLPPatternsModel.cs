/*
 * Keeps the pattern definitions in memory as three lists, split into exception, system and custom
 * patterns, next to the pattern set of DLPDbContext. Callers use the one shared instance. Load or
 * Reload refill the lists from the store, while Add and Remove change the lists and the store
 * together. Listeners learn of each change through the four events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DLPConsoleWPF.Core
{
	public class DLPPatternsModel
	{
		public delegate void OnPatternAddedHandler(PatternDefinition patternDefinition);

		public delegate void OnPatternRemovedHandler(PatternDefinition patternDefinition);

		public delegate void OnPatternUpdatedHandler(PatternDefinition patternDefinition);

		public delegate void OnPatternsLoadedHandler();

		/// <summary>
		/// Created once when the type is initialized. The three lists are never reassigned, so
		/// references handed out by the properties stay valid after Load or Reload, which clear and
		/// refill them in place.
		/// </summary>
		private static readonly DLPPatternsModel _instance = new DLPPatternsModel();
		private readonly List<PatternDefinition> _customPatterns = new List<PatternDefinition>();
		private readonly List<PatternDefinition> _exceptionPatterns = new List<PatternDefinition>();
		private readonly List<PatternDefinition> _systemPatterns = new List<PatternDefinition>();

		public static DLPPatternsModel Instance
		{
			get { return _instance; }
		}

		public List<PatternDefinition> CustomPatterns
		{
			get { return _customPatterns; }
		}

		public List<PatternDefinition> SystemPatterns
		{
			get { return _systemPatterns; }
		}

		public List<PatternDefinition> ExceptionPatterns
		{
			get { return _exceptionPatterns; }
		}

		public event OnPatternAddedHandler OnPatternAdded;
		public event OnPatternRemovedHandler OnPatternRemoved;
		public event OnPatternUpdatedHandler OnPatternUpdated;
		public event OnPatternsLoadedHandler OnPatternsLoaded;

		/// <summary>
		/// Only raises OnPatternUpdated. Nothing in the lists or the store changes here.
		/// </summary>
		public void UpdatePatternDefinition(PatternDefinition p)
		{
			if (OnPatternUpdated != null)
			{
				OnPatternUpdated(p);
			}
		}

		/// <summary>
		/// Uses the same split as Load but holds DbLock throughout. It raises OnPatternUpdated for
		/// every pattern, exception patterns included, then OnPatternsLoaded once.
		/// </summary>
		public void Reload()
		{
			lock (DLPDbContext.Instance.DbLock)
			{
				_exceptionPatterns.Clear();
				_customPatterns.Clear();
				_systemPatterns.Clear();

				List<PatternDefinition> patterns = DLPDbContext.Instance.Patterns.ToList();
				patterns.ForEach(p =>
				{
					if (p.Type == PatternDefinition.PatternType.Exception)
					{
						_exceptionPatterns.Add(p);
					}
					else
					{
						// RestoreChildren receives the whole loaded list, not only the patterns
						// handled so far.
						p.RestoreChildren(patterns);
						if (p.IsSystem)
						{
							SystemPatterns.Add(p);
						}
						else
						{
							CustomPatterns.Add(p);
						}
					}
					if (OnPatternUpdated != null)
					{
						OnPatternUpdated(p);
					}
				});

				if (OnPatternsLoaded != null)
				{
					OnPatternsLoaded();
				}
			}
		}

		/// <summary>
		/// Runs without taking DbLock. OnPatternAdded fires only for system and custom patterns,
		/// because exception patterns return early. OnPatternsLoaded fires once at the end.
		/// </summary>
		public void Load()
		{
			_exceptionPatterns.Clear();
			_customPatterns.Clear();
			_systemPatterns.Clear();

			List<PatternDefinition> patterns = DLPDbContext.Instance.Patterns.ToList();
			patterns.ForEach(p =>
			{
				if (p.Type == PatternDefinition.PatternType.Exception)
				{
					_exceptionPatterns.Add(p);
					return;
				}

				p.RestoreChildren(patterns);
				if (p.IsSystem)
				{
					SystemPatterns.Add(p);
				}
				else
				{
					CustomPatterns.Add(p);
				}
				if (OnPatternAdded != null)
				{
					OnPatternAdded(p);
				}
			});
			if (OnPatternsLoaded != null)
			{
				OnPatternsLoaded();
			}
		}

		/// <summary>
		/// The pattern always goes to CustomPatterns, whatever its IsSystem value, and to the
		/// store's pattern set. No save call is made here.
		/// </summary>
		public void Add(PatternDefinition p)
		{
			lock (DLPDbContext.Instance.DbLock)
			{
				CustomPatterns.Add(p);
				DLPDbContext.Instance.Patterns.Add(p);

				if (OnPatternAdded != null)
				{
					OnPatternAdded(p);
				}
			}
		}

		/// <summary>
		/// Matches by Id against the materialized store and against Local before removing. It takes
		/// the pattern out of CustomPatterns only, then strips each ScanPattern link to its Id from
		/// every scan. OnPatternRemoved fires last.
		/// </summary>
		public void Remove(PatternDefinition p)
		{
			lock (DLPDbContext.Instance.DbLock)
			{
				List<PatternDefinition> list = DLPDbContext.Instance.Patterns.ToList();
				if (list.Any(x => x.Id == p.Id))
				{
					DLPDbContext.Instance.Patterns.Remove(p);
				}

				ObservableCollection<PatternDefinition> l = DLPDbContext.Instance.Patterns.Local;
				if (l.Any(x => x.Id == p.Id))
				{
					DLPDbContext.Instance.Patterns.Local.Remove(p);
				}

				if (CustomPatterns.Contains(p))
				{
					CustomPatterns.Remove(p);
				}

				foreach (Scan s in DLPDbContext.Instance.Scans)
				{
					// ToList copies the matches first, so removing from s.Patterns does not change
					// the sequence being enumerated.
					foreach (ScanPattern sp in s.Patterns.Where(c => c.PatternId == p.Id).ToList())
					{
						s.Patterns.Remove(sp);
					}
				}

				if (OnPatternRemoved != null)
				{
					OnPatternRemoved(p);
				}
			}
		}
	}
}
