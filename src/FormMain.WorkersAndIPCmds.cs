/*
 * Runs three command paths for the main form. A background worker runs queued live-thumbnail
 * commands. One worker per database index runs queued load commands and returns each result by
 * command ID. A TCP client receives text commands that take, preview, clear or step through four
 * rundowns. Both worker kinds poll their engine with GetNextCmd until cancelled or
 * Globals.IsClosing, and sleep when nothing is queued. Received text is handled on the UI thread,
 * and each command ends up in the same button handlers the operator uses. After a drop, a
 * reconnect timer and a separate worker rebuild the connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ReaderUtils;
using BLSoft;
using SocketMessaging;
using Telerik.WinControls;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.UI;
using Newtonsoft.Json;
using Chameleon.API;

namespace ElectionsPlayer
{
	public partial class FormMain : RadForm
	{
		#region XPr2 Background worker functions...

		#region Playlist related commands...

		private void cmdGetPlsLiveThumbnail( ArrayList alsArgs, BackgroundWorker bgWorker )
		{
			try
			{
				// The arguments are positional: rundown tab index, playlist item, then thumbnail
				// width and height. A wrong count or type throws and is logged by the catch below.
				int nPlsTabNdx = (int)alsArgs[0];
				PlaylistItem pli = (PlaylistItem)alsArgs[1];
				int nWidth = (int)alsArgs[2];
				int nHeight = (int)alsArgs[3];

				// The scene type comes from the rundown tab, so each tab's thumbnail is rendered
				// through the CG manager for that tab's output.
				OutputSceneType nSceneType = Globals.GetPlsSceneType( nPlsTabNdx );

				WebCG cgMgr = getCGMgr( nSceneType, false, true );

				if ( cgMgr == null )
				{
					ErrorLog.LogWarning( "cmdGetPlsLiveThumbnail command ignored. Reason: CG Manager object not available." );
					return;
				}

				// This is checked after fetching the CG manager and again after building the file
				// path, so a shutdown that starts mid-command stops before the render is
				// requested.
				if ( Globals.IsClosing )
					return; // Ignore if we're closing...

				// The rundown data is refreshed in ThumbnailRender mode before rendering. The
				// matching clearBoardSceneTag at the end undoes that mode on the scene, but it is
				// skipped if the method returns early or throws.
				refreshPlsData( nPlsTabNdx, PlayoutType.ThumbnailRender, pli, true, false );

				string strFilePath = Globals.MakePlsLiveThumbnailFile( nPlsTabNdx, pli );

				if ( Globals.IsClosing )
					return; // Ignore if we're closing...

				// NOTE: Getting the thumbnail image is kinda asynchronus
				if ( cgMgr.RenderBoardThumbail( nSceneType, pli.scene, nWidth, nHeight, strFilePath ) )
					Globals.XPr2CmdEng.InsertXPrCmdWithExecuteTime( 5000000L, XPrCmdType.UpdatePlsLiveThumbnail, new object[] { nPlsTabNdx, pli } );

				clearBoardSceneTag( pli.scene, PlayoutType.ThumbnailRender );
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "cmdGetPlsLiveThumbnail failed. Reason: " + ex.Message );
			}
		}

		private void cmdUpdatePlsLiveThumbnail( ArrayList alsArgs, BackgroundWorker bgWorker )
		{
			try
			{
				int nPlsTabNdx = (int)alsArgs[0];
				PlaylistItem pli = (PlaylistItem)alsArgs[1];

				// The path is rebuilt from the same tab index and item used by
				// cmdGetPlsLiveThumbnail, so both commands refer to the same file.
				string strFilePath = Globals.MakePlsLiveThumbnailFile( nPlsTabNdx, pli );

				if ( File.Exists( strFilePath ) )
				{
					// Once the file exists, the render is released on the worker queue and the
					// rundown's thumbnail is updated from the file. Otherwise the same command is
					// queued again with the longer delay, and it keeps re-queuing for as long as
					// the file is missing.
					Globals.XPr2CmdEng.InsertXPrCmd( XPrCmdType.SetOfflinePlsLiveThumbnail, new object[] { pli, strFilePath } );
					updatePlsThumbnail( nPlsTabNdx, pli, strFilePath );
				}
				else
				{
					Globals.XPr2CmdEng.InsertXPrCmdWithExecuteTime( 10000000L, XPrCmdType.UpdatePlsLiveThumbnail, new object[] { nPlsTabNdx, pli } );
				}
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "cmdUpdatePlsLiveThumbnail failed. Reason: " + ex.Message );
			}
		}

		private void cmdSetOfflinePlsLiveThumbnail( ArrayList alsArgs, BackgroundWorker bgWorker )
		{
			try
			{
				PlaylistItem pli = (PlaylistItem)alsArgs[0];
				string strFilePath = (string)alsArgs[1];

				// OutputSceneType.None is passed because this step only releases the render for
				// the scene and file. It does not depend on which output the thumbnail came from.
				WebCG cgMgr = getCGMgr( OutputSceneType.None, false, true );

				if ( cgMgr == null )
				{
					ErrorLog.LogWarning( "cmdSetOfflinePlsLiveThumbnail command ignored. Reason: CG Manager object not available." );
					return;
				}

				cgMgr.ClearRenderBoardThumbnail( pli.scene, strFilePath );
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "cmdSetOfflinePlsLiveThumbnail failed. Reason: " + ex.Message );
			}
		}

		#endregion

		#endregion

		#region Background worker functions...

		private void BgwrkrXpr2_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bgWorker = (BackgroundWorker)sender;

			// The stopped flag is false while the loop runs and is set back to true only after the
			// loop exits normally.
			m_bXpr2WorkerStopped = false;

			// Marks the CG manager as initialised and brings the form to the front, marshalled
			// onto the UI thread.
			initDone2();

			bool bIgnore = false;
			long lStartTime = 0;

			Globals.XPr2CmdEng.Name = "BgwrkrXPr2";

			while ( !bgWorker.CancellationPending && !Globals.IsClosing )
			{
				// bIgnore and lStartTime are passed by reference so the command engine can keep
				// state in them between calls; this method does not read them.
				XPrCmd cmd = Globals.XPr2CmdEng.GetNextCmd( ref bIgnore, ref lStartTime );

				if ( cmd != null && cmd.Type != XPrCmdType.None )
				{
					try
					{
						// Command types not listed here are taken from the queue and dropped
						// without any action.
						switch ( cmd.Type )
						{
							#region Playlist related commands...

							case XPrCmdType.GetPlsLiveThumbnail:
								cmdGetPlsLiveThumbnail( cmd.Args, bgWorker );
								break;

							case XPrCmdType.UpdatePlsLiveThumbnail:
								cmdUpdatePlsLiveThumbnail( cmd.Args, bgWorker );
								break;

							case XPrCmdType.SetOfflinePlsLiveThumbnail:
								cmdSetOfflinePlsLiveThumbnail( cmd.Args, bgWorker );
								break;

							#endregion
						}
					}
					catch ( Exception ex )
					{
						ErrorLog.LogError( string.Format( "XPrCmd2: Exception occurred while attempting the {0} command. Reason: ", cmd.Type ) + ex.Message );
					}
				}
				else
				{
					// Waits 2000 ms when the queue is empty, and skips the wait during shutdown so
					// the loop can exit promptly.
					if ( !Globals.IsClosing )
						Thread.Sleep( 2000 );
				}
			}

			m_bXpr2WorkerStopped = true;
		}

		private void BgwrkrXpr2_ProgressChanged( object sender, ProgressChangedEventArgs e )
		{
			// A progress value of 1 is a second way to set the same init-done flag that initDone2
			// sets.
			if ( e.ProgressPercentage == 1 )
				m_bInitCGMgr2Done = true;
		}

		private void initDone2()
		{
			// Called from the worker thread. BeginInvoke queues the same method on the UI thread
			// and returns without waiting; the second pass sets the flag and calls BringToFront
			// there.
			if ( this.InvokeRequired )
			{
				this.BeginInvoke( (MethodInvoker)delegate()
				{
					initDone2();
				} );
			}
			else
			{
				m_bInitCGMgr2Done = true;

				this.BringToFront();
			}
		}

		private void BgwrkrDb_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bgWorker = (BackgroundWorker)sender;
			// The worker argument is the database index. It selects the database, its command
			// engine and the slots in the per-index flag arrays.
			int nDbNdx = (int)e.Argument;

			m_abDBWorkerStopped[nDbNdx] = false;

			DbSupport db = Globals.DbMgr.GetDb( nDbNdx );
			DbCmdEngine dbCmdEngine = Globals.DbMgr.GetCmdEngine( nDbNdx );

			// On both early exits the stopped and init-done flags are set to true, so this index
			// reads as finished even though no loop ran.
			if ( ( db == null ) || ( dbCmdEngine == null ) )
			{
				m_abDBWorkerStopped[nDbNdx] = true;
				m_abInitDBDone[nDbNdx] = true;
				ErrorLog.LogError( string.Format( "Unknown Db Index of {0} provided on DoWork argument", nDbNdx ) );
				return;
			}

			// The label is one-based; index 0 logs as Db1.
			string strDb = string.Format( @"Db{0}", nDbNdx + 1 );

			// strLastCmdTried names the command in the exception log. Some cases append the
			// playlist or event name to it.
			string strLastCmdTried = "";
			string strReason = "";

			if ( !db.Inited )
			{
				m_abDBWorkerStopped[nDbNdx] = true;
				m_abInitDBDone[nDbNdx] = true;
				ErrorLog.LogError( "Failed to initialize '" + strDb + "'. Reason: " + strReason );
				return;
			}

			m_abInitDBDone[nDbNdx] = true;

			ErrorLog.LogDebug( "Bgwrkr for '" + strDb + "' started" );

			bool bIgnore = false;
			long lStartTime = 0;

			while ( !bgWorker.CancellationPending && !Globals.IsClosing )
			{
				// Each command is answered by calling SetResults with the command's ID, so a
				// caller waiting on that ID gets the value loaded here.
				DbCmd cmd = dbCmdEngine.GetNextCmd( ref bIgnore, ref lStartTime );

				if ( ( cmd != null ) && ( cmd.Type != DbCmdType.None ) )
				{
					try
					{
						strLastCmdTried = cmd.Type.ToString();

						switch ( cmd.Type )
						{
							case DbCmdType.InitHubs:
								// GetHubs returns nothing used here. The value passed on is
								// Globals.LstHubs, read after the call. The other Init cases that
								// call a db method without an assignment follow the same pattern
								// with their own Globals list.
								db.GetHubs();
								dbCmdEngine.SetResults( Globals.LstHubs, true, cmd.ID );
								break;

							case DbCmdType.InitDbSceneTypes:
								db.GetDbSceneTypes();
								dbCmdEngine.SetResults( Globals.LstDbSceneTypes, true, cmd.ID );
								break;

							case DbCmdType.InitResultsSortTypes:
								db.GetDbResultsSortTypes();
								dbCmdEngine.SetResults( Globals.LstResultsSortTypes, true, cmd.ID );
								break;

							case DbCmdType.InitEvents:
								db.GetEvents( Globals.LstEvents, Globals.HubSelected, Globals.CurrentDate, true );

								// After events are reloaded, a current event with a positive ID
								// that is no longer in the list is replaced by the first event. If
								// the list is empty it becomes a new EventInfo. A current event
								// with ID 0 or less is left as it is.
								if ( Globals.CurrentEvent != null )
								{
									if ( Globals.CurrentEvent.ID > 0 )
									{
										if ( Globals.LstEvents.FindIndex(
											delegate ( EventInfo evt )
											{
												return ( evt.ID == Globals.CurrentEvent.ID );
											} ) < 0 )
										{
											Globals.CurrentEvent = ( Globals.LstEvents.Count > 0 ) ? Globals.LstEvents[0] : new EventInfo();
										}
									}
								}

								dbCmdEngine.SetResults( Globals.LstEvents, true, cmd.ID );
								break;

							case DbCmdType.InitDistricts:
								// Districts, offices and parties are assigned to Globals from the
								// return value, unlike the cases that read a list after the call.
								Globals.LstDistricts = db.GetDistricts( Globals.HubSelected, null, Globals.CurrentDate, null, ReaderUtils.ElectionSortOrder.ID, Globals.AreaIgnoreSummaries );
								dbCmdEngine.SetResults( Globals.LstDistricts, true, cmd.ID );
								break;

							case DbCmdType.InitOffices:
								Globals.LstOffices = db.GetOffices( null );
								dbCmdEngine.SetResults( Globals.LstOffices, true, cmd.ID );
								break;

							case DbCmdType.InitBoards:
								db.GetBoards( true );
								dbCmdEngine.SetResults( Globals.LstBoards, true, cmd.ID );
								break;

							case DbCmdType.InitContestPlaylists:
								db.GetContestPlaylists();
								dbCmdEngine.SetResults( Globals.LstContestPlaylists, true, cmd.ID );
								break;

							case DbCmdType.InitPlaylistBins:
								db.GetPlaylistBins( false, true );
								dbCmdEngine.SetResults( Globals.LstPlaylistBins, true, cmd.ID );
								break;

							case DbCmdType.InitParties:
								Globals.LstParties = db.GetParties( Globals.CurrentEvent );
								dbCmdEngine.SetResults( Globals.LstParties, true, cmd.ID );
								break;

							case DbCmdType.GetCandidate:
								{
									int nCandidateID = (int)cmd.Args[0];
									Candidate candidate = db.GetCandidate( nCandidateID );
									dbCmdEngine.SetResults( candidate, true, cmd.ID );
								}
								break;

							case DbCmdType.GetCandidatesForContest:
								{
									ContestInfo contest = (ContestInfo)cmd.Args[0];
									ResultsSortTypeInfo rsti = null;

									// The sort type is optional. With only a contest argument,
									// rsti stays null and is passed through as null.
									if ( cmd.Args.Count > 1 )
										rsti = (ResultsSortTypeInfo)( cmd.Args[1] );

									List<Candidate> lstCandidates = db.GetCandidates( contest, rsti );
									dbCmdEngine.SetResults( lstCandidates, true, cmd.ID );
								}
								break;

							case DbCmdType.GetPartiesForContestPlaylist:
								{
									ContestPlaylist cpl = (ContestPlaylist)cmd.Args[0];
									// Missing trailing arguments take defaults: sort order
									// TurnOut, state-elected-only false, and ResultsDesc.
									// ResultsDesc is also used when a null sort type is passed.
									// For example, Args holding only the playlist yields TurnOut,
									// false and ResultsDesc.
									ElectionSortOrder nContestSortOrder = ( cmd.Args.Count > 1 ) ? (ElectionSortOrder)cmd.Args[1] : ElectionSortOrder.TurnOut;
									bool bStateElectedOnly = ( cmd.Args.Count > 2 ) ? (bool)cmd.Args[2] : false;

									ResultsSortTypeInfo rsti = ( cmd.Args.Count > 3 ) ? (ResultsSortTypeInfo)cmd.Args[3] : ResultsSortTypeInfo.ResultsDesc;
									if ( rsti == null )
										rsti = ResultsSortTypeInfo.ResultsDesc;

									strLastCmdTried += ": Playlist=" + cpl.name;

									// Contests for the playlist's items are loaded first, and the
									// party totals are computed from that list.
									List<ContestInfo> lstContests = db.GetContests( cpl.items, nContestSortOrder, bStateElectedOnly );
									List<Party> lstParties = db.GetPartyTotals( lstContests, rsti );

									dbCmdEngine.SetResults( lstParties, true, cmd.ID );
								}
								break;

							case DbCmdType.GetPartiesForEvent:
								{
									EventInfo evt = (EventInfo)cmd.Args[0];
									ElectionSortOrder nContestSortOrder = ( cmd.Args.Count > 1 ) ? (ElectionSortOrder)cmd.Args[1] : ElectionSortOrder.TurnOut;
									bool bStateElectedOnly = ( cmd.Args.Count > 2 ) ? (bool)cmd.Args[2] : false;

									ResultsSortTypeInfo rsti = ( cmd.Args.Count > 3 ) ? (ResultsSortTypeInfo)cmd.Args[3] : ResultsSortTypeInfo.ResultsDesc;
									if ( rsti == null )
										rsti = ResultsSortTypeInfo.ResultsDesc;

									strLastCmdTried += ": Event=" + evt.name;

									// Same two-step load as the playlist case, but contests come
									// from the event. The fourth argument to GetContests is fixed
									// at false here.
									List<ContestInfo> lstContests = db.GetContests( evt, nContestSortOrder, bStateElectedOnly, false );
									List<Party> lstParties = db.GetPartyTotals( lstContests, rsti );

									dbCmdEngine.SetResults( lstParties, true, cmd.ID );
								}
								break;

						}

						// CmdDone runs only when the switch finishes without throwing. After an
						// exception the catch logs the error and CmdDone is not called for that
						// command.
						dbCmdEngine.CmdDone();
					}
					catch ( Exception ex )
					{
						ErrorLog.LogError( strDb + " - Exception occurred while attempting the " + strLastCmdTried + " command. Reason: " + ex.Message );
					}
				}
				else
				{
					// The idle wait here is 100 ms, much shorter than the 2000 ms wait in the
					// thumbnail worker.
					if ( !Globals.IsClosing )
						Thread.Sleep( 100 );
				}
			}

			ErrorLog.LogDebug( "Bgwrkr for '" + strDb + "' exit" );

			m_abDBWorkerStopped[nDbNdx] = true;
		}

		#endregion

		#region IP Commands

		private void setupIPCmds()
		{
			// The reconnect timer is stopped first so a pending tick cannot start a second
			// connection while this one is attempted.
			TmrIPCmdConnect.Stop();

			if ( Globals.EnableIPCmds )
			{
				StatusSepIPCmdServer.Visibility = ElementVisibility.Visible;
				StatusIPCmdServer.Visibility = ElementVisibility.Visible;

				try
				{
					// Globals.IPCmdServer must be a literal IP address, because IPAddress.Parse
					// does not resolve host names. A bad value throws and falls into the retry
					// path below.
					m_ipCmdClient = SocketMessaging.TcpClient.Connect( System.Net.IPAddress.Parse( Globals.IPCmdServer ), Globals.IPCmdPort );

					m_ipCmdClient.ReceivedRaw += new EventHandler( ipCmdClient_ReceivedRaw );
					m_ipCmdClient.Disconnected += new EventHandler( ipCmdClient_Disconnected );

					setIPCmdSvrStatus( IPSTATUS_CONNECTED );

					if ( Globals.VerboseLog )
						ErrorLog.Log( "IP Commands successfully enabled." );
				}
				catch ( Exception ex )
				{
					// A failed first connect is not final: the reconnect timer is started, and its
					// tick hands the next attempt to BgwrkrIPCmd.
					ErrorLog.LogError( "Enabling IP Commands failed. Reason: " + ex.Message );
					setIPCmdSvrStatus( IPSTATUS_DISCONNECTED );
					TmrIPCmdConnect.Start();
				}
			}
			else
			{
				closeIPCmds();
			}
		}

		private void closeIPCmds()
		{
			TmrIPCmdConnect.Stop();

			if ( m_ipCmdClient != null )
			{
				try
				{
					// The socket is closed before the handlers are detached. Each -= builds a new
					// delegate for the same instance method, which removes the subscription added
					// earlier.
					m_ipCmdClient.Socket.Close();
					m_ipCmdClient.ReceivedRaw -= new EventHandler( ipCmdClient_ReceivedRaw );
					m_ipCmdClient.Disconnected -= new EventHandler( ipCmdClient_Disconnected );
					m_ipCmdClient = null;

					if ( Globals.VerboseLog )
						ErrorLog.Log( "IP Commands successfully disabled." );
				}
				catch ( Exception ex )
				{
					ErrorLog.LogError( "Disabling IP Commands failed. Reason: " + ex.Message );
				}
			}

			// The status elements are hidden only when IP commands are disabled. A close while
			// still enabled leaves them visible with a disconnected status.
			if ( !Globals.EnableIPCmds )
			{
				StatusSepIPCmdServer.Visibility = ElementVisibility.Collapsed;
				StatusIPCmdServer.Visibility = ElementVisibility.Collapsed;
			}

			setIPCmdSvrStatus( IPSTATUS_DISCONNECTED );
		}

		/// <summary>
		/// Returns the integer value of an optional leading minus followed only by digits, and 0
		/// for anything else. Examples: "3" gives 3, "-2" gives -2, "2:" gives 0, "" or null gives
		/// 0, and "-" gives 0 because TryParse fails. A value too large for int also gives 0.
		/// Callers treat 0 as invalid or as no action.
		/// </summary>
		private int getIPCmdNumValue( string strValue )
		{
			bool bIsAllDigits = true;

			int i = 0;

			if ( string.IsNullOrEmpty( strValue ) )
				return 0;

			if ( strValue[0] == '-' )
				i = 1;

			for ( ; i < strValue.Length; i++ )
			{
				if ( ! char.IsDigit( strValue[i] ) )
				{
					bIsAllDigits = false;
					break;
				}
			}

			if ( bIsAllDigits )
			{
				int nNum = 0;

				if ( int.TryParse( strValue, out nNum ) )
					return nNum;
			}

			return 0;
		}

		/// <summary>
		/// Splits a received string into commands and runs each one. Returns true when at least one
		/// command succeeded. Called on the UI thread from ipCmdClient_ReceivedRaw, which lets it
		/// read grid rows and button states directly.
		/// </summary>
		private bool processIPCmds( string strCommands )
		{
			char chCommandDelimiter = '`'; // Our own command delimiter...

			// Every configured delimiter becomes a backtick before splitting. A string without the
			// delimiter gets a trailing backtick, so "<2>" splits into "<2>" and an empty entry,
			// which the length check skips.
			if ( strCommands.Contains( Globals.IPCmdDelimiter ) )
				strCommands = strCommands.Replace( Globals.IPCmdDelimiter, chCommandDelimiter.ToString() );
			else
				strCommands += chCommandDelimiter.ToString();

			string[] asCmds = strCommands.Split( chCommandDelimiter );

			int nTotalCmds = 0;
			int nSuccessfulCmds = 0;

			// The try wraps the whole loop, so an exception stops the remaining commands. Commands
			// already counted as successful still decide the return value.
			try
			{
				for ( int i = 0; i < asCmds.Length; i++ )
				{
					string strCmd = asCmds[i].Trim();

					if ( strCmd.Length < 1 )
						continue;

					if ( Globals.DebugLog )
						ErrorLog.LogDebug( "IPCmd: processing '" + strCmd + "'." );

					nTotalCmds++;

					// Clear-all and preview-clear must match the configured strings exactly after
					// trimming. Each acts on all four rundowns and counts as one success.
					if ( strCmd.Equals( Globals.IPCmdClearAll ) )
					{
						for ( int pl = 0; pl < 4; pl++ )
						{
							BtnPlsClear_Click( m_abtnPlsHide[pl], null );
						}

						nSuccessfulCmds++;

						continue;
					}

					if ( strCmd.Equals( Globals.IPCmdPvwClear ) )
					{
						for ( int pl = 0; pl < 4; pl++ )
						{
							// Only previews whose button text starts with "Hide" are currently
							// showing, so only those are toggled off.
							if ( m_abtnPlsPreview[pl].Text.StartsWith( "Hide" ) )
							{
								BtnPlsPreview_Click( m_abtnPlsPreview[pl], null );
							}
						}

						nSuccessfulCmds++;

						continue;
					}

					bool bTake = false;
					bool bPreview = false;

					// Angle brackets mean take and square brackets mean preview. Any other text is
					// counted in nTotalCmds but does nothing and is not a success.
					if ( strCmd.StartsWith( "<" ) && strCmd.EndsWith( ">" ) )
						bTake = true;
					else if ( strCmd.StartsWith( "[" ) && strCmd.EndsWith( "]" ) )
						bPreview = true;

					if ( bTake || bPreview )
					{
						// Examples: <2>, <2:1>, [2:3], <2:/2:>, <3:clear>, <4:set 3:>, <1:skip 3:>, <4:skip> , <2:skip 20:>
						bool bClearFlag = false;
						string strPlsRdwn, strPlsItem;

						strPlsRdwn = "";
						strPlsItem = "";

						// The brackets are removed, and a leading "/" marks a clear. For example,
						// "[/2]" becomes "2" with the clear flag set, which clears the preview of
						// rundown 2.
						strCmd = strCmd.Substring( 1, strCmd.Length - 2 );

						if ( strCmd.StartsWith( "/" ) )
						{
							bClearFlag = true;
							strCmd = strCmd.Substring( 1 );
						}

						// Text before the first colon is the rundown number. The rest, trimmed and
						// lower-cased, is the item spec. For "<2:set 3>" that gives "2" and "set
						// 3".
						int nSpec = strCmd.IndexOf( ':' );

						if ( nSpec >= 0 )
						{
							strPlsRdwn = strCmd.Substring( 0, nSpec ).Trim();
							strPlsItem = strCmd.Substring( nSpec + 1 ).Trim().ToLower();
						}
						else
						{
							strPlsRdwn = strCmd.Trim();
						}

						int nPlaylistNum = getIPCmdNumValue( strPlsRdwn );

						if ( ( nPlaylistNum <= 0 ) || ( nPlaylistNum > 4 ) )
						{
							ErrorLog.LogWarning( string.Format( "IPCmd: '{0}' has an invalid Rundown specification. It should be a number between 1 and {1}.", strCmd, 4 ) );
							continue;
						}

						// Rundowns are numbered 1 to 4 in commands and 0 to 3 as tab indexes.
						int nPlsTabNdx = nPlaylistNum - 1;

						// A rundown whose play-list button is checked is in auto-play. Its
						// commands are logged, skipped, and not counted as successes.
						if ( m_abtnPlsPlayList[nPlsTabNdx].IsChecked )
						{
							// Ignore the command...

							ErrorLog.Log( "IPCmd '" + strCmd + "' is ignored as the Rundown is in auto-play mode." );
							continue;
						}

						if ( bClearFlag )
						{
							ipCmdPlsClear( nPlsTabNdx, bPreview );
							nSuccessfulCmds++;
						}
						else
						{
							RadGridView dgv;
							int nCurrentGridRow;
							int nTotalGridRows;

							dgv = m_adgvPlsItems[nPlsTabNdx];
							// With no current row, the starting position is row 0.
							nCurrentGridRow = ( dgv.CurrentRow != null ) ? dgv.CurrentRow.Index : 0;
							nTotalGridRows = dgv.RowCount;

							if ( !string.IsNullOrEmpty( strPlsItem ) )
							{
								int nPlaylistItemNum = 0;

								if ( bTake )
								{
									// The skip and set forms are recognised only for takes. In a
									// preview they fall through to the numeric parse below, which
									// yields 0 and logs an invalid-item warning.
									if ( strPlsItem.StartsWith( "skip" ) )
									{
										string strNum = ( strPlsItem.Length > 4 ) ? strPlsItem.Substring( 4 ).Trim() : "";
										// "skip" alone moves one row. "skip N" moves N rows, and a
										// negative N moves back. A value that does not parse gives
										// 0, and the command is dropped without a warning.
										int nPlaylistSkipNum = ( strNum.Length > 0 ) ? getIPCmdNumValue( strNum ) : 1;

										if ( nPlaylistSkipNum == 0 )
											continue;

										bool bWrapFlag = m_abtnPlsShowLoop[nPlsTabNdx].IsChecked;

										if ( nPlaylistSkipNum == 1 )
											movePlsSelection( nPlsTabNdx, true, bWrapFlag );
										else
										{
											// Example with 7 rows and current row 5: "skip 3"
											// gives 8. With loop on it wraps to 1; with loop off
											// it stops at 6. From row 0, "skip -2" gives -2, which
											// wraps to 5 or stops at 0. The while loops handle
											// skips longer than the list. The nTotalGridRows > 0
											// guard keeps them from running on an empty grid.
											int nNewNdx = nCurrentGridRow + nPlaylistSkipNum;

											if ( nNewNdx >= nTotalGridRows )
											{
												if ( bWrapFlag && ( nTotalGridRows > 0 ) )
												{
													while ( nNewNdx >= nTotalGridRows )
														nNewNdx -= nTotalGridRows;
												}
												else
												{
													nNewNdx = nTotalGridRows - 1;
												}
											}
											else if ( nNewNdx < 0 )
											{
												if ( bWrapFlag && ( nTotalGridRows > 0 ) )
												{
													while ( nNewNdx < 0 )
														nNewNdx += nTotalGridRows;
												}
												else
												{
													nNewNdx = 0;
												}
											}

											movePlsSelection( nPlsTabNdx, nNewNdx );
										}

										nSuccessfulCmds++;
										continue;
									}
									else if ( strPlsItem.StartsWith( "set" ) )
									{
										// "set N" only moves the selection to one-based row N
										// without taking it. N must be between 1 and the row
										// count.
										int nGrid = ( strPlsItem.Length > 3 ) ? getIPCmdNumValue( strPlsItem.Substring( 3 ).Trim() ) : 0;

										if ( ( nGrid < 1 ) || ( nGrid > nTotalGridRows ) )
										{
											ErrorLog.LogWarning( string.Format( "IPCmd: '{0}' has an invalid Rundown Item specification. It should be a number between 1 and {1}.", strCmd, nTotalGridRows ) );
											continue;
										}

										movePlsSelection( nPlsTabNdx, nGrid - 1 );
										nSuccessfulCmds++;
										continue;
									}
								}

								// A plain number is a one-based row to select and then take or
								// preview. For example, "<2:3>" takes row index 2 of rundown 2.
								nPlaylistItemNum = getIPCmdNumValue( strPlsItem );

								if ( ( nPlaylistItemNum <= 0 ) || ( nPlaylistItemNum > nTotalGridRows ) )
								{
									ErrorLog.LogWarning( string.Format( "IPCmd: '{0}' has an invalid Rundown Item specification. It should be a number between 1 and {1}.", strCmd, nTotalGridRows ) );
								}
								else
								{
									ipCmdShowPlsItem( nPlsTabNdx, nPlaylistItemNum - 1, bPreview );
									nSuccessfulCmds++;
								}
							}
							else
							{
								// No number specifier, so just take/preview what is currently selected...
								ipCmdShowPlsCurrent( nPlsTabNdx, bPreview );
								nSuccessfulCmds++;
							}
						}
					}
				}
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "ProcessIPCmds failed for command '" + strCommands + "'. Reason: " + ex.Message );
			}

			return ( nSuccessfulCmds > 0 );
		}

		/// <summary>
		/// Each of the three ipCmd helpers re-queues itself through BeginInvoke when called off the
		/// UI thread, so the button handlers always run on the UI thread.
		/// </summary>
		private void ipCmdShowPlsCurrent( int nPlsTabNdx, bool bPreview )
		{
			if ( this.InvokeRequired )
			{
				this.BeginInvoke( (MethodInvoker)delegate()
				{
					ipCmdShowPlsCurrent( nPlsTabNdx, bPreview );
				} );
			}
			else
			{
				if ( bPreview )
				{
					// Button text starting with "Show" means no preview is up, so the click shows
					// one. Otherwise the preview is already visible and is refreshed in place
					// through showPlsCurrent with -1.
					if ( m_abtnPlsPreview[nPlsTabNdx].Text.StartsWith( "Show" ) )
					{
						BtnPlsPreview_Click( m_abtnPlsPreview[nPlsTabNdx], null );
					}
					else
					{
						// Prevent the current selection from falling into the "in queue" state while the preview is showing...
						showPlsCurrent( nPlsTabNdx, bPreview, -1 );
					}
				}
				else
				{
					BtnPlsTake_Click( m_abtnPlsShow[nPlsTabNdx], null );
				}
			}
		}

		private void ipCmdShowPlsItem( int nPlsTabNdx, int nItemNdx, bool bPreview )
		{
			if ( this.InvokeRequired )
			{
				this.BeginInvoke( (MethodInvoker)delegate()
				{
					ipCmdShowPlsItem( nPlsTabNdx, nItemNdx, bPreview );
				} );
			}
			else
			{
				// The selection moves before the take or preview, so the handlers below act on the
				// requested row.
				movePlsSelection( nPlsTabNdx, nItemNdx );

				if ( bPreview )
				{
					if ( m_abtnPlsPreview[nPlsTabNdx].Text.StartsWith( "Show" ) )
					{
						BtnPlsPreview_Click( m_abtnPlsPreview[nPlsTabNdx], null );
					}
					else
					{
						// Prevent the current selection from falling into the "in queue" state while the preview is showing...
						showPlsCurrent( nPlsTabNdx, bPreview, -1 );
					}
				}
				else
				{
					BtnPlsTake_Click( m_abtnPlsShow[nPlsTabNdx], null );
				}
			}
		}

		private void ipCmdPlsClear( int nPlsTabNdx, bool bPreview )
		{
			if ( this.InvokeRequired )
			{
				this.BeginInvoke( (MethodInvoker)delegate()
				{
					ipCmdPlsClear( nPlsTabNdx, bPreview );
				} );
			}
			else
			{
				// A preview clear acts only when a preview is showing, so a repeated clear does
				// not toggle it back on. A take clear always clicks the hide button.
				if ( bPreview )
				{
					if ( m_abtnPlsPreview[nPlsTabNdx].Text.StartsWith( "Hide" ) )
					{
						BtnPlsPreview_Click( m_abtnPlsPreview[nPlsTabNdx], null );
					}
				}
				else
				{
					BtnPlsClear_Click( m_abtnPlsHide[nPlsTabNdx], null );
				}
			}
		}

		private void ipCmdClient_ReceivedRaw( object sender, EventArgs e )
		{
			// The work is queued to the UI thread. The receive, parsing, button clicks and status
			// updates all run there, not on the socket's thread.
			this.BeginInvoke( (EventHandler)( delegate ( object ssender, EventArgs ee )
			{
				// All available bytes are read in one call and decoded with Encoding.Default. A
				// message that arrives split across two events is handled as two separate strings.
				byte[] arrBytesReceived = m_ipCmdClient.Receive( int.MaxValue, SocketFlags.None );
				string strReceived = Encoding.Default.GetString( arrBytesReceived );

				strReceived = strReceived.Trim();

				if ( strReceived.Length == 0 )
					return;

				if ( Globals.DebugLog )
					ErrorLog.Log( "IP Cmd: '" + strReceived + "'" );

				// The status shows success if any command in the batch worked. The raw text is
				// displayed, and the clear-status timer is restarted so the message is removed
				// later.
				if ( processIPCmds( strReceived ) )
					setIPCmdSvrStatus( IPSTATUS_CMD_OK );
				else
					setIPCmdSvrStatus( IPSTATUS_CMD_ERROR );

				statusIPCmdMsg( strReceived );
				startIPCmdClearStatusTimer();
			} ) );
		}

		private void ipCmdClient_Disconnected( object sender, EventArgs e )
		{
			// A disconnect while IP commands are disabled does nothing, so a deliberate close does
			// not start reconnecting.
			if ( Globals.EnableIPCmds )
			{
				ErrorLog.LogWarning( "IPCmd Server disconnected." );
				setIPCmdSvrStatus( IPSTATUS_DISCONNECTED );
				startIPCmdTimer();
			}
		}

		private void startIPCmdTimer()
		{
			if ( this.InvokeRequired )
			{
				this.BeginInvoke( (MethodInvoker)delegate()
				{
					startIPCmdTimer();
				} );
			}
			else
			{
				// Stop then Start restarts the interval, so repeated calls push the next tick back
				// instead of stacking ticks.
				TmrIPCmdConnect.Stop();
				TmrIPCmdConnect.Start();
			}
		}

		private void startIPCmdClearStatusTimer()
		{
			if ( this.InvokeRequired )
			{
				this.BeginInvoke( (MethodInvoker)delegate()
				{
					startIPCmdClearStatusTimer();
				} );
			}
			else
			{
				TmrIPCmdClearStatus.Stop();
				TmrIPCmdClearStatus.Start();
			}
		}

		private void TmrIPCmdConnect_Tick(object sender, EventArgs e)
		{
			if ( Globals.EnableIPCmds )
			{
				// Only one connection attempt runs at a time. If the worker is still busy, the
				// tick does nothing and the timer keeps running.
				if ( ! BgwrkrIPCmd.IsBusy )
				{
					BgwrkrIPCmd.RunWorkerAsync();
					TmrIPCmdConnect.Stop(); // Stop as the BG worker will restart it if it's a failure...
				}
				else
				{
					// Wait until Bgwrkr is done...
					if ( Globals.DebugLog )
						ErrorLog.LogDebug( "Attempt to reconnect to the IPCmd server is delayed." );
				}
			}
			else
			{
				TmrIPCmdConnect.Stop();
			}
		}

		private void TmrIPCmdClearStatus_Tick( object sender, EventArgs e )
		{
			TmrIPCmdClearStatus.Stop();
			statusIPCmdMsg( "" ); // Clear IPCmd output status message...
			// The status falls back to connected or disconnected based on the socket's current
			// state, not on the last command result.
			bool bConnected = ( m_ipCmdClient != null ) ? m_ipCmdClient.IsConnected : false;
			setIPCmdSvrStatus( bConnected ? IPSTATUS_CONNECTED : IPSTATUS_DISCONNECTED );
		}

		private void BgwrkrIPCmd_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker bgWorker = sender as BackgroundWorker;

			// Check to see if we're still connected...
			if ( ( m_ipCmdClient != null ) && m_ipCmdClient.IsConnected )
			{
				if ( Globals.VerboseLog )
					ErrorLog.Log( "Connection to IPCmd server is still active eventhough it should have been disconnected. Attempting to disconnect again." );

				try
				{
					// If we are still connected, something bad has happened... Try to disconnect again...
					m_ipCmdClient.Socket.Close();
					m_ipCmdClient.ReceivedRaw -= new EventHandler( ipCmdClient_ReceivedRaw );
					m_ipCmdClient.Disconnected -= new EventHandler( ipCmdClient_Disconnected );
					m_ipCmdClient = null;
				}
				catch ( Exception ex )
				{
					ErrorLog.LogWarning( "Unable to close old connection to IPCmd server. Reason: " + ex.Message );
				}

				// The outcome is reported through ReportProgress so the status and the reconnect
				// timer are changed in BgwrkrIPCmd_ProgressChanged instead of in this worker.
				bgWorker.ReportProgress( 0 );
				return;
			}

			if ( Globals.VerboseLog )
				ErrorLog.Log( "Attempting to connect to the IPCmd server." );

			// Close the connection if it already exists...
			try
			{
				if ( m_ipCmdClient != null )
				{
					m_ipCmdClient.Socket.Close();
					m_ipCmdClient.ReceivedRaw -= new EventHandler( ipCmdClient_ReceivedRaw );
					m_ipCmdClient.Disconnected -= new EventHandler( ipCmdClient_Disconnected );
					m_ipCmdClient = null;
				}
			}
			catch ( Exception ex )
			{
				ErrorLog.LogWarning( "Unable to close old connection to IPCmd server. Reason: " + ex.Message );
				bgWorker.ReportProgress( 0 );
				return;
			}

			try
			{
				m_ipCmdClient = SocketMessaging.TcpClient.Connect( System.Net.IPAddress.Parse( Globals.IPCmdServer ), Globals.IPCmdPort );

				m_ipCmdClient.ReceivedRaw += new EventHandler( ipCmdClient_ReceivedRaw );
				m_ipCmdClient.Disconnected += new EventHandler( ipCmdClient_Disconnected );

				bgWorker.ReportProgress( 1 );

				if ( Globals.VerboseLog )
					ErrorLog.Log( "Successfully connected to the IPCmd server." );
			}
			catch ( Exception ex )
			{
				ErrorLog.LogWarning( "Unable to connect to IPCmd server. Reason: " + ex.Message );
				bgWorker.ReportProgress( 0 );
			}
		}

		private void BgwrkrIPCmd_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			switch ( e.ProgressPercentage )
			{
				// 0 means no connection, so the timer is restarted for another attempt. 1 means
				// connected, so the timer is stopped.
				case 0:
					setIPCmdSvrStatus( IPSTATUS_DISCONNECTED ); // disconnected...
					TmrIPCmdConnect.Start();
					break;

				case 1:
					setIPCmdSvrStatus( IPSTATUS_CONNECTED ); // connected...
					TmrIPCmdConnect.Stop();
					break;
			}
		}

		#endregion

		#region TCP Cmds...

		#region Score command functions...

		// NOTE: These are not so much commands as they are hooks into the system for the BGs...

		private void cmdCueScnItem( ArrayList alsArgs )
		{
			// Each cue wrapper takes the playlist item from the first argument, ignores a null
			// item, and logs any failure instead of throwing to its caller.
			try
			{
				PlaylistItem pli = (PlaylistItem)alsArgs[0];

				if ( pli != null )
					cueScnItem( pli );
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "cmdCueScnItem failed. Reason: " + ex.Message );
			}
		}

		private void cmdCueTckTtlPartyItem( ArrayList alsArgs )
		{
			try
			{
				// Same unpack-and-forward pattern, forwarding to cueTckTtlParty.
				PlaylistItem pli = (PlaylistItem)alsArgs[0];

				if ( pli != null )
					cueTckTtlParty( pli );
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "cmdCueTckTtlPartyItem failed. Reason: " + ex.Message );
			}
		}

		private void cmdCueTckUtlPartyItem( ArrayList alsArgs )
		{
			try
			{
				// Same unpack-and-forward pattern, forwarding to cueTckUtlParty.
				PlaylistItem pli = (PlaylistItem)alsArgs[0];

				if ( pli != null )
					cueTckUtlParty( pli );
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "cmdCueTckUtlPartyItem failed. Reason: " + ex.Message );
			}
		}

		private void cmdCueTckRdgResultsItem( ArrayList alsArgs )
		{
			try
			{
				// Same unpack-and-forward pattern, forwarding to cueTckRdgResults.
				PlaylistItem pli = (PlaylistItem)alsArgs[0];

				if ( pli != null )
					cueTckRdgResults( pli );
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "cmdCueTckRdgResultsItem failed. Reason: " + ex.Message );
			}
		}

		private void cmdCueTckBrkNewsItem( ArrayList alsArgs )
		{
			try
			{
				// Same unpack-and-forward pattern, forwarding to cueTckBrkNews.
				PlaylistItem pli = (PlaylistItem)alsArgs[0];

				if ( pli != null )
					cueTckBrkNews( pli );
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "cmdCueTckBrkNewsItem failed. Reason: " + ex.Message );
			}
		}

		private void cmdCueTckNewsItem( ArrayList alsArgs )
		{
			try
			{
				// Same unpack-and-forward pattern, forwarding to cueTckNews.
				PlaylistItem pli = (PlaylistItem)alsArgs[0];

				if ( pli != null )
					cueTckNews( pli );
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "cmdCueTckNewsItem failed. Reason: " + ex.Message );
			}
		}

		private void cmdCuePlsItem( ArrayList alsArgs )
		{
			try
			{
				// Same unpack-and-forward pattern, forwarding to cuePlsItem.
				PlaylistItem pli = (PlaylistItem)alsArgs[0];

				if ( pli != null )
					cuePlsItem( pli );
			}
			catch ( Exception ex )
			{
				ErrorLog.LogError( "cmdCuePlsItem failed. Reason: " + ex.Message );
			}
		}

		#endregion

		#endregion
	}
}
