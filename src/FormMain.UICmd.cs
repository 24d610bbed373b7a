/*
 * Runs the UI command worker, a background loop that takes commands from Globals.XPr3CmdEng and
 * cues or cancels playlist, scene and ticker items. It polls until the worker is cancelled or the
 * program closes, and sets m_bInitUIMgrDone when it starts and m_bUIWorkerStopped when it ends.
 * Commands run one at a time on this thread, in the order GetNextCmd hands them out.
 */
using System;
using System.ComponentModel;
using System.Threading;

using BLSoft;

namespace ElectionsPlayer
{
	public partial class FormMain
	{
		#region UI manager worker

		/// <summary>
		/// Cues (fills the scene data of) the items queued on XPr3CmdEng before they are taken, and cancels cued items
		/// </summary>
		private void BgwrkrUICmd_DoWork( object sender, DoWorkEventArgs e )
		{
			BackgroundWorker bgWorker = (BackgroundWorker)sender;

			m_bUIWorkerStopped = false;
			Globals.XPr3CmdEng.Name = "BgwrkrUICmd";
			m_bInitUIMgrDone = true;

			bool bIgnore = false;
			long lStartTime = 0;

			while ( !bgWorker.CancellationPending && !Globals.IsClosing )
			{
				XPrCmd cmd = Globals.XPr3CmdEng.GetNextCmd( ref bIgnore, ref lStartTime );

				if ( cmd == null || cmd.Type == XPrCmdType.None )
				{
					// The short sleep keeps the loop from spinning while nothing is queued.
					Thread.Sleep( 50 );
					continue;
				}

				try
				{
					// Cancel commands carry the item first and, optionally, a bool second saying
					// the cancel comes from an error; cue commands get the whole argument list.
					PlaylistItem pli = cmd.Args.Count > 0 ? cmd.Args[0] as PlaylistItem : null;
					bool bFromError = cmd.Args.Count > 1 && (bool)cmd.Args[1];

					// Command types not listed here are taken and dropped without effect.
					switch ( cmd.Type )
					{
						case XPrCmdType.CuePlsItem:
							cmdCuePlsItem( cmd.Args );
							break;
						case XPrCmdType.CueScnItem:
							cmdCueScnItem( cmd.Args );
							break;
						case XPrCmdType.CueTckTtlPartyItem:
							cmdCueTckTtlPartyItem( cmd.Args );
							break;
						case XPrCmdType.CueTckUtlPartyItem:
							cmdCueTckUtlPartyItem( cmd.Args );
							break;
						case XPrCmdType.CueTckRdgResultsItem:
							cmdCueTckRdgResultsItem( cmd.Args );
							break;
						case XPrCmdType.CueTckBrkNewsItem:
							cmdCueTckBrkNewsItem( cmd.Args );
							break;
						case XPrCmdType.CueTckNewsItem:
							cmdCueTckNewsItem( cmd.Args );
							break;

						case XPrCmdType.CancelCuePlsItem:
							cancelCuePlsItem( pli, bFromError );
							break;
						case XPrCmdType.CancelCueScnItem:
							cancelCueScnItem( pli, bFromError );
							break;
						case XPrCmdType.CancelCueTckTtlPartyItem:
							cancelCueTckTtlPartyItem( pli, bFromError );
							break;
						case XPrCmdType.CancelCueTckUtlPartyItem:
							cancelCueTckUtlPartyItem( pli, bFromError );
							break;
						case XPrCmdType.CancelCueTckRdgResultsItem:
							cancelCueTckRdgResultsItem( pli, bFromError );
							break;
						case XPrCmdType.CancelCueTckBrkNewsItem:
							cancelCueTckBrkNewsItem( pli, bFromError );
							break;
						case XPrCmdType.CancelCueTckNewsItem:
							cancelCueTckNewsItem( pli, bFromError );
							break;
					}
				}
				catch ( Exception ex )
				{
					// A failure ends only that command; it is logged with the command type and the
					// loop goes on with the next one.
					ErrorLog.LogError( string.Format( "UICmd: Exception occurred while attempting the {0} command. Reason: ", cmd.Type ) + ex.Message );
				}
			}

			m_bUIWorkerStopped = true;
		}

		#endregion
	}
}
