using System;
using System.Collections.Generic;

using BLSoft;
using ReaderUtils;

namespace ElectionsPlayer
{
	/// <summary>
	/// Class containing database instances used by the data vending machine.
	/// </summary>
	public class DbPoolMgr
	{
		#region Data

		/// <summary>
		/// Fallback pool size, used when the constructor is given zero or a negative count.
		/// </summary>
		private const int MIN_POOL_SIZE = 4;

		private bool m_bInited;
		private bool m_bClosing;
		private int m_nPoolSize = MIN_POOL_SIZE;

		/// <summary>
		/// Both lists are filled in step, so index i always pairs m_lstDbs[i] with m_lstEngs[i].
		/// getAvailCmdEngine checks the DB instance and hands out the engine at the same index.
		/// </summary>
		private List<DbSupport> m_lstDbs = new List<DbSupport>();
		private List<DbCmdEngine> m_lstEngs = new List<DbCmdEngine>();

		#endregion


		#region Init

		public DbPoolMgr(int nPoolSize = MIN_POOL_SIZE)
		{
			// For example, 0 or -2 gives 4 instances and 6 gives 6.
			m_nPoolSize = (nPoolSize > 0 ? nPoolSize : MIN_POOL_SIZE);
			
			// Create the DB objects and command engines.
			for (int i = 0; i < m_nPoolSize; i++)
			{
				m_lstDbs.Add(new DbSupport());
				// Each engine is built with its list index. GetCmdEngine later treats a command's
				// EngineID as a list index, so the two have to agree.
				m_lstEngs.Add(new DbCmdEngine(i));
			}

			// Init the DB objects.
			string strErrMsg = "";
			int nInited = 0;

			for (int i = 0; i < m_lstDbs.Count; i++)
			{
				if (m_lstDbs[i] != null)
				{
					if (!m_lstDbs[i].Init(ref strErrMsg))
					{
						ErrorLog.LogError(String.Format("Failed to create Db instance #{0}. Reason: ", i + 1) + strErrMsg);
						// Initialisation stops at the first failure. Later instances are never
						// initialised and keep Inited false, so getAvailCmdEngine never hands out
						// their engines.
						break;
					}
					else
					{
						nInited++;
					}
				}
			}

			// True only when every instance initialised. With a pool of 4 where #3 fails, nInited
			// is 2 and Inited is false, though the first two instances remain usable.
			m_bInited = (nInited == m_nPoolSize);
		}

		#endregion


		#region Properties

		public bool Inited
		{
			get { return m_bInited; }
		}

		public bool Closing
		{
			get { return m_bClosing; }
			set { m_bClosing = value; }
		}

		#endregion


		#region Methods

		/// <summary>
		/// Blocking call to wait for all pending commands to be proceseed.
		/// </summary>
		public void WaitAllDone()
		{
			// Give them some time. It's a long loop for this.
			while (!AllFree())
			{
				// Polls every 20 ms with no timeout, so this blocks for as long as any engine
				// stays busy. Setting Closing does not end this wait.
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Check all command engines to see if they're all free.
		/// </summary>
		/// <returns>True if all free, false otherwise.</returns>
		public bool AllFree()
		{
			// An empty engine list counts as all free.
			bool bAllFree = true;

			for (int i = 0; i < m_lstEngs.Count; i++)
			{
				if (m_lstEngs[i].IsBusy)
				{
					bAllFree = false;
					break;
				}
			}

			return bAllFree;
		}

		public bool HasResults(DbCmdInfo objCmdInfo)
		{
			// An EngineID outside the list gives a null engine here, which is reported as no
			// results.
			DbCmdEngine objEng = GetCmdEngine(objCmdInfo.EngineID);

			return (objEng != null && objEng.HasResults(objCmdInfo));
		}

		public object GetResults(DbCmdInfo objCmdInfo)
		{
			DbCmdEngine objEng = GetCmdEngine(objCmdInfo.EngineID);

			// Returns null when the EngineID is out of range.
			if (objEng != null)  return objEng.GetResults(objCmdInfo);

			return null;
		}

		/// <summary>
		/// Return the command engine instance at the specified index.
		/// </summary>
		/// <param name="nDbNdx">The index of the list.</param>
		/// <returns>The command engine at that index in the list, or null if the index is invalid.</returns>
		public DbCmdEngine GetCmdEngine(int nDbNdx)
		{
			if (nDbNdx < 0 || m_lstEngs.Count <= nDbNdx)
			{
				return null;
			}

			return m_lstEngs[nDbNdx];
		}

		public DbSupport GetDb(int nDbNdx)
		{
			if (nDbNdx < 0 || m_lstDbs.Count <= nDbNdx)
			{
				return null;
			}

			return m_lstDbs[nDbNdx];
		}


		#region Queued Database Queries

		/// <summary>
		/// Each queued request blocks until an engine is free. It returns null only if Closing
		/// becomes true while waiting.
		/// </summary>
		public DbCmdInfo InitHubs()
		{
			return cmdInitsHandler(DbCmdType.InitHubs);
		}

		public DbCmdInfo InitDbSceneTypes()
		{
			return cmdInitsHandler(DbCmdType.InitDbSceneTypes);
		}

		public DbCmdInfo InitResultsSortTypes()
		{
			return cmdInitsHandler(DbCmdType.InitResultsSortTypes);
		}

		public DbCmdInfo InitEvents()
		{
			return cmdInitsHandler(DbCmdType.InitEvents);
		}

		public DbCmdInfo InitDistricts()
		{
			return cmdInitsHandler(DbCmdType.InitDistricts);
		}

		public DbCmdInfo InitOffices()
		{
			return cmdInitsHandler(DbCmdType.InitOffices);
		}

		public DbCmdInfo InitBoards()
		{
			return cmdInitsHandler(DbCmdType.InitBoards);
		}

		public DbCmdInfo InitContestPlaylists()
		{
			return cmdInitsHandler(DbCmdType.InitContestPlaylists);
		}

		public DbCmdInfo InitPlaylistBins()
		{
			return cmdInitsHandler(DbCmdType.InitPlaylistBins);
		}

		public DbCmdInfo InitParties()
		{
			return cmdInitsHandler(DbCmdType.InitParties);
		}

		public DbCmdInfo GetCandidate(int nCandID)
		{
			int nAvailEngine = getAvailCmdEngine();

			if (nAvailEngine >= 0)
			{
				return m_lstEngs[nAvailEngine].SendDbCmd(DbCmdType.GetCandidate, nCandID);
			}

			return null;
		}

		public DbCmdInfo GetCandidatesForContest(ContestInfo objContest, ResultsSortTypeInfo objSortType = null)
		{
			int nAvailEngine = getAvailCmdEngine();

			if (nAvailEngine >= 0)
			{
				return m_lstEngs[nAvailEngine].SendDbCmd(DbCmdType.GetCandidatesForContest, objContest, objSortType);
			}

			return null;
		}

		public DbCmdInfo GetPartiesForContestPlaylist(ContestPlaylist objConPls,
				  ElectionSortOrder eOrder = ElectionSortOrder.ID, bool bSkipZeroVoteContests = false,
				  ResultsSortTypeInfo objResSortOrder = null)
		{
			int nAvailEngine = getAvailCmdEngine();

			if (nAvailEngine >= 0)
			{
				return m_lstEngs[nAvailEngine].SendDbCmd(DbCmdType.GetPartiesForContestPlaylist, objConPls, eOrder, bSkipZeroVoteContests, objResSortOrder);
			}

			return null;
		}

		public DbCmdInfo GetPartiesForEvent(EventInfo objEvent,
				  ElectionSortOrder eOrder = ElectionSortOrder.ID, bool bSkipZeroVoteContests = false,
				  ResultsSortTypeInfo objResSortOrder = null)
		{
			int nAvailEngine = getAvailCmdEngine();

			if (nAvailEngine >= 0)
			{
				return m_lstEngs[nAvailEngine].SendDbCmd(DbCmdType.GetPartiesForEvent, objEvent, eOrder, bSkipZeroVoteContests, objResSortOrder);
			}

			return null;
		}

		#endregion

		#endregion


		#region Private Members

		/// <summary>
		/// Return the index of the first command engine available to be used.
		/// WARNING! If there are no more engines available, this call will
		/// block until one is!
		/// </summary>
		/// <returns>The index of the first available engine.</returns>
		private int getAvailCmdEngine()
		{
			// Loops until an engine is free; Closing is the only way out without one, and then the
			// result is -1. If no DB instance initialised, this waits until Closing is set.
			while (!m_bClosing)
			{
				for (int i = 0; i < m_lstDbs.Count; i++)
				{
					// Only engines whose paired DB initialised are candidates. The lowest free
					// index always wins, so low indexes take most of the load.
					if (m_lstDbs[i].Inited && !m_lstEngs[i].IsBusy)
					{
						return i;
					}
				}

				System.Threading.Thread.Sleep(20);
			}

			return -1;
		}

		/// <summary>
		/// Return the command engine object with the fewest pending commands in its list.
		/// </summary>
		/// <returns>The command engine with the fewest pending commands.</returns>
		private DbCmdEngine getLeastBusyCmdEngine()
		{
			// nMinCount starts at 0, but the null check makes the first busy engine the baseline.
			// On equal queue lengths the earlier engine is kept. Returns null when no DB instance
			// initialised.
			int nMinCount = 0;
			DbCmdEngine objLeastBusy = null;

			for (int i = 0; i < m_lstDbs.Count; i++)
			{
				if (m_lstDbs[i].Inited)
				{
					// If any are not busy, use that one right away.
					if (!m_lstEngs[i].IsBusy)
					{
						return m_lstEngs[i];
					}

					// Else look for the one with the smallest queue.
					int nCount = m_lstEngs[i].CmdCount;

					if (objLeastBusy == null || nCount < nMinCount)
					{
						objLeastBusy = m_lstEngs[i];
						nMinCount = nCount;
					}
				}
			}

			return objLeastBusy;
		}

		private DbCmdInfo cmdInitsHandler(DbCmdType eType)
		{
			int nAvailEngine = getAvailCmdEngine();

			if (nAvailEngine >= 0)
			{
				return m_lstEngs[nAvailEngine].SendDbCmd(eType);
			}

			return null;
		}
		#endregion
	}
}
