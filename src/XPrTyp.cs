/*
 * Lists the command kinds as one enum with no logic of its own, laid out in groups of show, hide,
 * cue, cancel-cue, manager and timer commands.
 */
namespace ElectionsPlayer
{
	/// <summary>
	/// Command types
	/// </summary>
	public enum XPrCmdType
	{
		/// <summary>
		/// None takes the value 0, so any unassigned XPrCmdType field or default(XPrCmdType) holds
		/// it.
		/// </summary>
		None,
		/// <summary>
		/// No member has an explicit value, so each takes the next integer, and inserting a member
		/// renumbers every member after it.
		/// </summary>
		SleepUntil,

		ShowBackground,
		ShowForeground,
		ShowBoard,

		HideBackground,
		HideForeground,
		HideBoard,
		
		ShowOutputItem,
		HideOutputItem,

		ShowPlsItemCont,
		ShowTckTtlPartyCont,
		ShowTckUtlPartyCont,
		ShowTckRdgResultsCont,
		ShowSceneCont,
		ShowScenePvwCont,
		ShowTckBrkNewsCont,
		ShowTckNewsCont,

		CuePlsItem,
		CueScnItem,
		CueTckTtlPartyItem,
		CueTckUtlPartyItem,
		CueTckRdgResultsItem,
		CueTckBrkNewsItem,
		CueTckNewsItem,

		CancelCuePlsItem,
		CancelCueScnItem,
		CancelCueTckTtlPartyItem,
		CancelCueTckUtlPartyItem,
		CancelCueTckRdgResultsItem,
		CancelCueTckBrkNewsItem,
		CancelCueTckNewsItem,

		InitCGManager,
		GetPlsLiveThumbnail,
		UpdatePlsLiveThumbnail,
		SetOfflinePlsLiveThumbnail,
		CheckForUpdates,

		TckTimerStart,		
		TckTimerStop,
		TckTimerShow
	}
}
