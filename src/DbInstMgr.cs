using System;
using System.Collections.Generic;
using System.Linq;

using BLSoft;

namespace ElectionsPlayer
{
	/// <summary>
	/// Class containing global (and some local) database instances.
	/// </summary>
	public class DbInstMgr
	{
		#region Data

		/// <summary>
		/// DateTime ticks are 100 ns, so 40,000,000 ticks is 4 seconds. This is compared against
		/// DateTime.Now.Ticks differences in GetDbInst.
		/// </summary>
		private const long MAX_WAIT = 40000000L;			// 4 seconds

		private const int MAX_POOL_SIZE = 6;
		private const int MIN_POOL_SIZE = 2;

		private bool m_bInited;
		private bool m_bClosing;
		private int m_nPoolSize = MIN_POOL_SIZE;

		private List<DbPoolInst> m_lstDbs = new List<DbPoolInst>();
		private List<DbPoolInst> m_lstBusyDbs = new List<DbPoolInst>();
		private object m_objLock = new object();

		#endregion


		#region Init

		public DbInstMgr(int nPoolSize = MIN_POOL_SIZE)
		{
			// Adjust pool size as needed.
			if (nPoolSize > 0)
			{
				// Values of zero or less fall back to MIN_POOL_SIZE, and values above
				// MAX_POOL_SIZE are capped. For example, 10 becomes 6.
				m_nPoolSize = (nPoolSize <= MAX_POOL_SIZE ? nPoolSize : MAX_POOL_SIZE);
			}
			else
			{
				m_nPoolSize = MIN_POOL_SIZE;
			}

			string strErrMsg = "";

			// Create and init the Db instances to put in the pool.
			for (int i = 0; i < m_nPoolSize; i++)
			{
				DbSupport objDb = new DbSupport();

				if (objDb.Init(ref strErrMsg))
				{
					DbPoolInst objPoolInst = new DbPoolInst(objDb);

					m_lstDbs.Add(objPoolInst);
				}
				else
				{
					ErrorLog.LogError("DbInstMgr: Failed to init Db instance #" + (i + 1) + " - " + strErrMsg);
				}
			}

			// The manager counts as initialized if at least one instance was created. If every
			// Init fails, GetDbInst always returns null.
			m_bInited = (m_lstDbs.Count > 0);

			if (LogVerbose)
			{
				ErrorLog.LogDebug(String.Format("DbInstMgr: Starting with {0} Db instances", m_lstDbs.Count));
			}
		}

		#endregion


		#region Properties

		public bool Inited
		{
			get { return m_bInited; }
		}

		public bool LogVerbose { get; set; }
	
		public bool Closing
		{
			get { return m_bClosing; }
			set { m_bClosing = value; }
		}

		#endregion


		#region Methods

		/// <summary>
		/// Allocate a Db Instance from the pool.
		/// </summary>
		/// <param name="bWait">If true, wait the maximum time until a Db instance is
		/// available, even if all are busy at the moment.</param>
		/// <param name="strCaller">The name of the method asking for the instance.</param>
		/// <returns>The Db instance from the pool.</returns>
		public DbPoolInst GetDbInst(bool bWait = true, string strCaller = "")
		{
			// Do nothing if the manager is not initialized.
			if (!Inited)
			{
				return null;
			}

			if (LogVerbose && !String.IsNullOrEmpty(strCaller))
			{
				ErrorLog.LogDebug("GetDbInst: Getting Db instance for '" + strCaller + "'.");
			}

			// Allocate a Db instance.
			DbPoolInst objInst = null;

			bool bDone = false;
			long lWaitStartTime = 0L;

			string strErrMsg = "";
			bool bCreateErr = false;
			bool bShouldCreate = false;
			int nPoolSize = 0;

			do
			{
				lock (m_objLock)
				{
					// Check pool.
					if (m_lstDbs.Count > 0)
					{
						// Instances are taken from the front and freed ones are appended at the
						// end, so the free list is used in rotation.
						objInst = m_lstDbs[0];

						m_lstDbs.RemoveAt(0);
						m_lstBusyDbs.Add(objInst);
					}
					else if (!bCreateErr && m_lstBusyDbs.Count < MAX_POOL_SIZE && !Closing)
					{
						// Create a new instance.
						bShouldCreate = true;
						// This number is used only in the log messages. With 3 busy instances, the
						// new one is logged as "#4". Creation is only tried when the free list is
						// empty, so the busy count is the whole pool and MAX_POOL_SIZE caps it.
						nPoolSize = m_lstBusyDbs.Count + 1;

						// The new instance is created and initialized while the lock is held, so
						// other GetDbInst and FreeDbInst callers block until Init returns.
						DbSupport objNewDb = getNewDb(ref strErrMsg);

						if (objNewDb != null)
						{
							objInst = new DbPoolInst(objNewDb);

							m_lstBusyDbs.Add(objInst);
						}
						else
						{
							// Once creation fails, this call never tries to create again. It only
							// waits for an instance to be freed.
							bCreateErr = true;
						}
					}
				}

				if (bShouldCreate)
				{
					bShouldCreate = false;

					if (bCreateErr)
					{
						ErrorLog.LogError(String.Format("GetDbInst: Failed to create Db instance #{0}. Reason: ", nPoolSize) + strErrMsg);
					}
					else if (LogVerbose)
					{
						ErrorLog.LogDebug(String.Format("GetDbInst: Added new Db Instance #{0}", nPoolSize));
					}
				}

				// If we want an instance but don't have it yet, wait the maximum time
				// to check for one. By that time there may be one if one is added
				// to the pool or one of the existing instances is freed.
				if (objInst == null && bWait)
				{
					// Start the wait timer.
					if (lWaitStartTime == 0L)
					{
						// The first pass without an instance only starts the timer. Later passes
						// poll every 100 ms until MAX_WAIT is exceeded, which is about 40 polls.
						lWaitStartTime = DateTime.Now.Ticks;
					}
					else if (DateTime.Now.Ticks - lWaitStartTime > MAX_WAIT)
					{
						// OK, end the wait.
						bDone = true;
					}

					// If re-checking, wait a little first.
					if (!bDone && !Closing)
					{
						System.Threading.Thread.Sleep(100);
					}
				}
				else
				{
					// We either got the instance or we don't want to wait.
					bDone = true;
				}
			}
			while (!bDone);
	
			if (LogVerbose)
			{
				if (objInst != null)
				{
					ErrorLog.LogDebug(String.Format("GetDbInst: Assigning Db Instance #{0}.", objInst.InstNum));
				}
				else if (!String.IsNullOrEmpty(strCaller))
				{
					ErrorLog.LogDebug("GetDbInst: Unable to assign a Db Instance for '" + strCaller + "'.");
				}
				else
				{
					ErrorLog.LogDebug("GetDbInst: Unable to assign a Db Instance.");
				}
			}

			return objInst;
		}

		/// <summary>
		/// Free an allocated Db Instance, so it can be reused later.
		/// </summary>
		/// <param name="objDbInst">The Db instance to free.</param>
		public void FreeDbInst(DbPoolInst objDbInst)
		{
			// Do nothing if the instance is not initialized.
			if (objDbInst == null)
			{
				return;
			}

			bool bFreed = false;
			bool bAlreadyFreed = false;

			lock (m_objLock)
			{
				// Locate the instance in our list.
				if (m_lstBusyDbs.Count > 0)
				{
					// Instances are matched by InstNum, not by reference.
					int nNdx = m_lstBusyDbs.FindIndex(i => i.InstNum == objDbInst.InstNum);

					if (nNdx >= 0)
					{
						// Remove from busy list and add to free list.
						m_lstBusyDbs.RemoveAt(nNdx);
						m_lstDbs.Add(objDbInst);

						bFreed = true;
					}
					else
					{
						// Make sure it didn't somehow already get freed.
						nNdx = (m_lstDbs.Count > 0 ? m_lstDbs.FindIndex(i => i.InstNum == objDbInst.InstNum) : -1);

						bAlreadyFreed = (nNdx >= 0);
					}
				}
			}

			if (LogVerbose)
			{
				if (bFreed)
				{
					ErrorLog.LogDebug(String.Format("FreeDbInst: Freed Db Instance #{0}.", objDbInst.InstNum));
				}
				else if (bAlreadyFreed)
				{
					ErrorLog.LogDebug(String.Format("FreeDbInst: Db Instance #{0} was already freed.", objDbInst.InstNum));
				}
				else
				{
					ErrorLog.LogDebug(String.Format("FreeDbInst: Db Instance #{0} is not found!", objDbInst.InstNum));
				}
			}
		}
		#endregion


		#region Private Members

		/// <summary>
		/// Create a local Db instance. The caller is responsible for persisting the
		/// instance and closing it when done.
		/// </summary>
		/// <param name="strErrMsg">Any error message will be returned here.</param>
		/// <returns>The new instance if successful, or null otherwise.</returns>
		private DbSupport getNewDb(ref string strErrMsg)
		{
			DbSupport objInst = new DbSupport();

			if (objInst.Init(ref strErrMsg))
			{
				return objInst;
			}
			else
			{
				objInst = null;
			}

			return objInst;
		}

		#endregion
	}
}
