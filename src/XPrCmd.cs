/*
 * Keeps an output's commands in one shared list, from which a worker takes them one at a time.
 * Send calls append to the end and Insert calls put the command at the front, so inserted commands
 * run before queued ones and the latest insert runs first. GetNextCmd skips any command whose
 * ExecuteAtTime has not come and returns the first due one in list order. Each public member that
 * touches the list locks its SyncRoot. The if-not-exists and remove-existing methods hold that
 * lock across the search and the add.
 */
using System;
using System.Collections;
using System.Threading;
using BLSoft;

namespace ElectionsPlayer
{
	/// <summary>
	/// Command given to an output (XPr) command engine
	/// </summary>
	public class XPrCmd
	{
		public XPrCmd(XPrCmdType type, params Object[] args)
		{
			Type = type;
			Args = new ArrayList();
			if (args != null)
				Args.AddRange(args);
			// Interlocked gives each command its own ID even when commands are built on several
			// threads; the first gets 1.
			ID = Interlocked.Increment(ref s_nCmdID);
		}

		public int ID = -1;
		public XPrCmdType Type;
		public ArrayList Args;
		/// <summary>
		/// Left at 0, the command is due at once, since 0 is never above the current tick.
		/// </summary>
		public long ExecuteAtTime; // If set (DateTime ticks), not run before that time
		private static int s_nCmdID = 0;
	}

	/// <summary>
	/// Queue of output commands, drained by one worker (see DbCmdEngine)
	/// </summary>
	public class XPrCmdEngine
	{
		public string Name { get; set; }
		public bool IsEmpty { get { lock (m_alsCmds.SyncRoot) return m_alsCmds.Count == 0; } }

		public void SendXPrCmd(XPrCmdType cmdType, params Object[] args) { addCmd(new XPrCmd(cmdType, args), false); }
		public void InsertXPrCmd(XPrCmdType cmdType, params Object[] args) { addCmd(new XPrCmd(cmdType, args), true); }
		public void InsertXPrCmdWithExecuteTime(long nExecTicks, XPrCmdType cmdType, params Object[] args)
		{
			XPrCmd cmdXPr = new XPrCmd(cmdType, args);
			// nExecTicks is a delay from now, not an absolute time: 10,000,000 ticks queues the
			// command one second ahead.
			cmdXPr.ExecuteAtTime = DateTime.Now.Ticks + nExecTicks;
			addCmd(cmdXPr, true);
		}
		public void SendXPrCmdIfNotExists(XPrCmdType cmdType, params Object[] args)
		{
			lock (m_alsCmds.SyncRoot)
			{
				if (indexOf(cmdType, args) < 0)
					addCmd(new XPrCmd(cmdType, args), false);
			}
		}
		public void InsertXPrCmdAndRemoveExisting(XPrCmdType cmdType, params Object[] args)
		{
			lock (m_alsCmds.SyncRoot)
			{
				// Searches again after each removal because RemoveAt shifts the later indexes;
				// every equal command goes before the new one is put first.
				for (int nCmd = indexOf(cmdType, args); nCmd >= 0; nCmd = indexOf(cmdType, args))
					m_alsCmds.RemoveAt(nCmd);
				addCmd(new XPrCmd(cmdType, args), true);
			}
		}
		public void ClearCommands() { lock (m_alsCmds.SyncRoot) m_alsCmds.Clear(); }

		/// <summary>Next command whose time has come, or null</summary>
		public XPrCmd GetNextCmd(ref bool bSleepUntil, ref long nWakeUpTick)
		{
			XPrCmd objCmd = null;
			lock (m_alsCmds.SyncRoot)
			{
				long nTickNow = DateTime.Now.Ticks;
				// Stops at the first due command, so other due commands wait for later calls.
				for (int nCmd = 0; nCmd < m_alsCmds.Count && objCmd == null; nCmd++)
				{
					XPrCmd objXPrCmd = (XPrCmd)m_alsCmds[nCmd];
					if (objXPrCmd.ExecuteAtTime <= nTickNow)
					{
						objCmd = objXPrCmd;
						m_alsCmds.RemoveAt(nCmd);
					}
				}
			}
			if (objCmd != null && Globals.VerboseLog)
				ErrorLog.LogDebug(string.Format("{0}: NextCmd - CmdID={1} {2}", Name, objCmd.ID, objCmd.Type));
			return objCmd;
		}

		#region Internals
		private ArrayList m_alsCmds = new ArrayList();

		private void addCmd(XPrCmd cmdXPr, bool bFirst)
		{
			lock (m_alsCmds.SyncRoot)
			{
				if (bFirst)
					m_alsCmds.Insert(0, cmdXPr);
				else
					m_alsCmds.Add(cmdXPr);
			}
		}
		/// <summary>
		/// Takes no lock itself: every caller already holds SyncRoot.
		/// </summary>
		private int indexOf(XPrCmdType cmdType, Object[] args)
		{
			for (int nCmd = 0; nCmd < m_alsCmds.Count; nCmd++)
				if (((XPrCmd)m_alsCmds[nCmd]).Type == cmdType && isSameArgs(((XPrCmd)m_alsCmds[nCmd]).Args, args))
					return nCmd;
			return -1;
		}
		/// <summary>Whether a queued command's arguments are the ones given (the same item, tab...)</summary>
		private static bool isSameArgs(ArrayList alsArgs, Object[] args)
		{
			// Null args match only a command queued with no arguments, and differing counts never
			// match.
			if (args == null || alsArgs.Count != args.Length)
				return args == null && alsArgs.Count == 0;
			for (int nArg = 0; nArg < args.Length; nArg++)
				if (!Equals(alsArgs[nArg], args[nArg]))
					return false;
			return true;
		}
		#endregion
	}
}
