using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BLCg;
using BLSoft;

namespace ElectionsPlayer
{
	/// <summary>
	/// Handles the BL Country Graphics Scene.
	/// </summary>
	public class BLCgSceneParty : BLCgSceneAutoData
	{
		//Member variables...
		protected PartyInfo m_objPartyInfo		   = new PartyInfo();
		/// <summary>
		/// This stays -1 until the constructor reads it from the scene.
		/// </summary>
		protected int       m_nMaxPartyTag         = -1;

    //List of currently supported custom Caption:... tags.
    protected static List<CgRefTag> ms_lstRefTags = new List<CgRefTag>();
    /// <summary>
    /// Returns the list of currently allowed tags.
    /// </summary>
    /// <returns></returns>
    public static List<CgRefTag> GetAllowedTagsList()
    {
      // This returns the shared static list itself, not a copy, so any change a caller makes
      // affects every scene of this class.
      return ms_lstRefTags;
    }
    /// <summary>
    /// Does the one-time class initialization.
    /// </summary>
    public static void InitClass()
    {
      // Clearing first means a repeated call rebuilds the list instead of adding duplicate
      // entries.
      ms_lstRefTags.Clear();

      // The caption entry uses the overload with no subclass and fills through the base class
      // FillCaption.
      ms_lstRefTags.Add(new CgRefTag("^caption" , BLCGObjectType.Text, new DlgtFillAutoData(BLCgSceneAutoData.FillCaption), true, false, false, false));

      // Wherever one name starts with another, the longer name is listed first, for example
      // "party.total%" before "party.total" and "party.votes%" before "party.votes". The bare
      // "party", "polls", "office" and "area" come last in their groups. New entries should keep
      // this order.
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "event.date"          , BLCGObjectType.Text, new DlgtFillAutoData(FillEventDate         ), false, true, false, false));
		  ms_lstRefTags.Add(new CgRefTag("^choice"  , "event.year"          , BLCGObjectType.Text, new DlgtFillAutoData(FillEventYear         ), false, true, false, false));
		  ms_lstRefTags.Add(new CgRefTag("^choice"  , "event.shortname"     , BLCGObjectType.Text, new DlgtFillAutoData(FillEventShortName    ), true, false, false, false));
		  ms_lstRefTags.Add(new CgRefTag("^choice"  , "event.details"       , BLCGObjectType.Text, new DlgtFillAutoData(FillEventNotes        ), true, false, false, false));
		  ms_lstRefTags.Add(new CgRefTag("^choice"  , "event.name"          , BLCGObjectType.Text, new DlgtFillAutoData(FillEventName         ), true, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "event"               , BLCGObjectType.Text, new DlgtFillAutoData(FillEventName         ), true, false, false, false));

      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.total%"        , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyTotalPct     ), true, true, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.elected"       , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyElected      ), true, true, false, false));
		  ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.leading"       , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyLeading      ), true, true, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.total"         , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyTotal        ), true, true, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.percentagetext", BLCGObjectType.Text, new DlgtFillAutoData(FillPartyVotePct      ), true, true, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.percentage"    , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyVotePct      ), true, true, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.vote%"         , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyVotePct      ), true, true, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.votes%"        , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyVotePct      ), true, true, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.votes"         , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyVote         ), true, true, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.colourvalue"   , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyColourValue   ), true, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.colorvalue"    , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyColourValue   ), true, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.colour"        , BLCGObjectType.Material, new DlgtFillAutoData(FillPartyColour   ), true, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.color"         , BLCGObjectType.Material, new DlgtFillAutoData(FillPartyColour   ), true, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.altname"       , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyAltName      ), true, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.name"          , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyName         ), true, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.media"         , BLCGObjectType.Graphics, new DlgtFillAutoData(FillPartyLogo    ), true, false, true , true ));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party.code"          , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyCode         ), true, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "party"               , BLCGObjectType.Text, new DlgtFillAutoData(FillPartyCode         ), true, false, false, false));

		  ms_lstRefTags.Add(new CgRefTag("^choice"  , "polls.percentagetext", BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReportedPct  ), false, false, false, false));
		  ms_lstRefTags.Add(new CgRefTag("^choice"  , "polls.percentage"    , BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReportedPct  ), false, false, false, false));
		  ms_lstRefTags.Add(new CgRefTag("^choice"  , "polls.%"             , BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReportedPct  ), false, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "polls.reported"      , BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReported     ), false, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "polls.total"         , BLCGObjectType.Text, new DlgtFillAutoData(FillTotalPolls        ), false, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "polls.custom"        , BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReported     ), false, false, false, true));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "polls"               , BLCGObjectType.Text, new DlgtFillAutoData(FillPollsReported     ), false, false, false, false));

      ms_lstRefTags.Add(new CgRefTag("^choice"  , "office.positions"    , BLCGObjectType.Text, new DlgtFillAutoData(FillOfficePositions   ), false, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "office.shortname"    , BLCGObjectType.Text, new DlgtFillAutoData(FillOfficeShortName   ), false, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "office.code"         , BLCGObjectType.Text, new DlgtFillAutoData(FillOfficeShortName   ), false, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "office.details"      , BLCGObjectType.Text, new DlgtFillAutoData(FillOfficeNotes       ), false, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "office.name"         , BLCGObjectType.Text, new DlgtFillAutoData(FillOffice            ), false, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "office.type"         , BLCGObjectType.Text, new DlgtFillAutoData(FillOffice            ), false, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "office"              , BLCGObjectType.Text, new DlgtFillAutoData(FillOffice            ), false, false, false, false));
      
		  ms_lstRefTags.Add(new CgRefTag("^choice"  , "area.name"           , BLCGObjectType.Text, new DlgtFillAutoData(FillRegion            ), false, false, false, false));
      ms_lstRefTags.Add(new CgRefTag("^choice"  , "area"                , BLCGObjectType.Text, new DlgtFillAutoData(FillRegion            ), false, false, false, false));
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="lstInfos">An optional list of data objects.</param>
    public BLCgSceneParty(BLCgScene objScene, List<object> lstInfos = null) : base(objScene, lstInfos)
    {
      // The scene's tags are scanned once here; tags added to the scene later are not reflected in
      // this value.
      m_nMaxPartyTag = GetMaxPartyTagIndex(objScene);
    }

    /// <summary>
    /// Returns the party data used to fill the scene.
    /// </summary>
    public PartyInfo PartyInfo
    {
      get { return m_objPartyInfo; }
    }
    /// <summary>
    /// Returns the maximum party tag index.
    /// </summary>
    public int MaxPartyTagIndex
    {
      // This is the value found in the scene at construction. The fill callbacks bound their slots
      // by PartyInfo.MaxPartyTagNdx, which comes from the playout.
      get { return m_nMaxPartyTag; }
    }

    /// <summary>
    /// Returns the list of currently allowed tags.
    /// </summary>
    /// <returns></returns>
    protected override List<CgRefTag> getAllowedTagsList()
    {
      // This returns the same shared static list as GetAllowedTagsList.
      return ms_lstRefTags;
    }
    /// <summary>
    /// Returns the data object passed to the fill methods.
    /// </summary>
    /// <returns></returns>
    protected override object getDataListObject()
    {
      // Every fill callback receives this object as objDataList, so it must be set before
      // FillSceneTags runs.
      return m_objPartyInfo;
    }

    /// <summary>
    /// Loads the party data required by the scene's tags and fills the scene.
    /// </summary>
    /// <param name="objPlayInfo">The playout information.</param>
    /// <param name="lstCaptions">The list of captions to use.</param>
    public void UpdateSceneData(PlayoutInfo objPlayInfo, List<Caption> lstCaptions)
    {
      // A new PartyInfo on each update means callbacks never see lists from the previous update.
      // The captions are cleared so repeated updates do not pile up.
      m_objPartyInfo = new PartyInfo();
      m_lstCaptions.Clear();

      Board objBoard = objPlayInfo.Board;

      m_objPartyInfo.LstContests = objPlayInfo.Contests;
      // The region name comes from the contest playlist when there is one, otherwise from the
      // global current region.
      if (objPlayInfo.ContestPlaylist != null)
        m_objPartyInfo.Region = new Region(objPlayInfo.ContestPlaylist.name);
      else
        m_objPartyInfo.Region = new Region(Globals.CurrentRegion);
      // These two values come straight from the playout; PartyIndex is the offset every party
      // callback adds to its tag index.
      m_objPartyInfo.MaxPartyCount = objPlayInfo.MaxChoiceCount;
      m_objPartyInfo.PartyIndex    = objPlayInfo.ChoiceIndex;

      //Find out which data the scene's tags need...
      bool bUseLeading = false, bUseElected = false, bUseTotal = false;
      bool bUseVotes = false, bUseVotesPct = false, bUsePolls = false;
      // Only the tags actually present in the scene are scanned, so data no tag uses is never
      // queried.
      List<CgTag> lstTags = TagsList;
      for (int i=0; i<lstTags.Count; ++i)
      {
        // This check comes before any database access, so there is nothing to release on return.
        if (objBoard.cancel)
          return;

        string sSubClass = lstTags[i].RefTag.SubClass;
        if (sSubClass.StartsWith("party."))
        {
          // Substring(6) drops the six characters of "party.", so the flags below test the field
          // name alone. A bare "party" subclass does not start with "party." and sets nothing.
          string sField = sSubClass.Substring(6);
          // "vote" also matches "votes", "vote%" and "votes%", so the percentage tags set
          // bUseVotes too. "percentage" and "percentagetext" set only bUseVotesPct.
          if (!bUseVotes && sField.StartsWith("vote"))
            bUseVotes = true;
          // "percentagetext" starts with "percentage", so one test covers both names.
          if (!bUseVotesPct && (sField.StartsWith("vote%") || sField.StartsWith("votes%") || sField.StartsWith("percentage")))
            bUseVotesPct = true;
          if (!bUseElected && (sField.StartsWith("elected") || sField.StartsWith("gain") || sField.StartsWith("loss")))
            bUseElected = true;
          if (!bUseLeading && sField.StartsWith("leading"))
            bUseLeading = true;
          if (!bUseTotal && sField.StartsWith("total"))
            bUseTotal = true;
        }
        else if (!bUsePolls && sSubClass.StartsWith("polls"))
          bUsePolls = true;

        // The scan stops early once every kind of data is known to be needed, since no later tag
        // can add anything.
        if (bUseTotal && bUseElected && bUseLeading && bUseVotes && bUseVotesPct && bUsePolls)
          break;
      }
      // A cancel during the tag scan also exits here, before a database instance is taken.
      if (objBoard.cancel)
        return;

      // When neither seat totals nor votes are requested, seat totals are loaded anyway. For
      // example, a scene with only party.name and party.colour tags still gets a party list to
      // index into, taken from partiesLeading.
      if (!bUseTotal && !bUseVotes)
        bUseTotal = true;

      // Totals are leading plus elected, so a totals tag needs both counts. These two flags also
      // decide which list the name, code, logo and colour callbacks read: partiesLeading if either
      // is set, otherwise partiesVotes.
      m_objPartyInfo.UsePartyElected     = bUseTotal || bUseElected;
      m_objPartyInfo.UsePartyLeading     = bUseTotal || bUseLeading;
      m_objPartyInfo.UsePartyVotes       = bUseVotes;
      m_objPartyInfo.UsePartyBarPrevData = false;

      ResultsSortTypeInfo objSortType = objPlayInfo.ResSortType;

      // Every return after a successful check below passes the instance back through FreeDbInst. A
      // new early return added between here and the final FreeDbInst has to do the same.
      DbPoolInst objDbInst = Globals.DbInstMgr.GetDbInst(true, "BLCgSceneParty::UpdateSceneData");
      if (objDbInst == null || !objDbInst.Db.Inited)
      {
        ErrorLog.LogError("BLCgSceneParty::UpdateSceneData: Db Instance not available.");
        return;
      }

      // partiesLeading is queried only when seat data is needed. Otherwise it stays as the fresh
      // PartyInfo created it.
      if (bUseTotal || bUseElected || bUseLeading)
      {
        m_objPartyInfo.partiesLeading = objDbInst.Db.GetPartyTotals(m_objPartyInfo.LstContests, objSortType);
        // Cancellation is checked after each query, so a cancelled board skips the remaining
        // queries.
        if (objBoard.cancel)
        {
          Globals.DbInstMgr.FreeDbInst(objDbInst);
          return;
        }
      }
      if (bUseVotes || bUseVotesPct)
      {
        m_objPartyInfo.partiesVotes = objDbInst.Db.GetPartyVotes(m_objPartyInfo.LstContests, objSortType);
        if (objBoard.cancel)
        {
          Globals.DbInstMgr.FreeDbInst(objDbInst);
          return;
        }
      }
      // The district count is the denominator for the seat-percentage callbacks. "party.total%"
      // starts with "total", so it sets bUseTotal and gets this count.
      if (bUseTotal)
      {
        if (objBoard.cancel)
        {
          Globals.DbInstMgr.FreeDbInst(objDbInst);
          return;
        }
        if (objDbInst != null && objDbInst.Db.Inited)
          m_objPartyInfo.MaxDistricts = objDbInst.Db.GetDistrictsCount(m_objPartyInfo.LstContests);
      }
      // The instance is released before the in-memory grouping and sorting, which need no
      // database.
      Globals.DbInstMgr.FreeDbInst(objDbInst);

      if (objBoard.cancel)
        return;

      // Percentages are computed over the full, ungrouped vote list. groupOtherVotes then
      // recomputes the grouped entry's own percentage, because after summing, the entry would
      // otherwise keep only the first non-main party's share.
      if (bUseVotesPct)
        fillPartyVotesPct(m_objPartyInfo.partiesVotes);

      // Grouping runs before the seat and vote sharing below, so the sharing and final sort see
      // the merged entries.
      if (Globals.GroupNonMainPartiesAsOther)
      {
        groupOtherTotals(m_objPartyInfo, objSortType);
        groupOtherVotes(m_objPartyInfo, objSortType);
      }

      //Share the seats and votes between both lists and sort them the same way...
      if ((bUseTotal || bUseElected) && (bUseVotes || bUseVotesPct) &&
          m_objPartyInfo.partiesLeading.Count > 0 && m_objPartyInfo.partiesVotes.Count > 0)
      {
        // Seats are copied into the vote list and votes into the seat list, so each list carries
        // the full sort key. After this, the same sort puts a party at the same position in both
        // lists. Tag index N then names the same party whichever list a fill callback reads.
        // Parties are matched by ID; a party with no match keeps only its own figures.
        foreach (Party objPartyLead in m_objPartyInfo.partiesLeading)
        {
          // This is a linear search for each party. If an ID appears twice in the vote list, only
          // its first copy is linked.
          Party objPartyVote = m_objPartyInfo.partiesVotes.FirstOrDefault(pv => pv.ID == objPartyLead.ID);
          if (objPartyVote != null)
          {
            objPartyLead.votes   = objPartyVote.votes;
            objPartyVote.leading = objPartyLead.leading;
            objPartyVote.elected = objPartyLead.elected;
          }
        }

        // Both lists get the same ordering: seats (leading plus elected) descending, then votes
        // descending, then partyMain descending, then partyOrder ascending. For example, A with 10
        // seats and 5000 votes and B with 10 seats and 7000 votes sort as B, A. This replaces
        // whatever order the database sort type or the grouping methods produced, and it runs only
        // when both seat and vote data were loaded.
        m_objPartyInfo.partiesLeading = m_objPartyInfo.partiesLeading.OrderByDescending(p => p.leading + p.elected)
                                                                     .ThenByDescending(p => p.votes)
                                                                     .ThenByDescending(p => p.partyMain)
                                                                     .ThenBy(p => p.partyOrder).ToList();
        m_objPartyInfo.partiesVotes   = m_objPartyInfo.partiesVotes.OrderByDescending(p => p.leading + p.elected)
                                                                   .ThenByDescending(p => p.votes)
                                                                   .ThenByDescending(p => p.partyMain)
                                                                   .ThenBy(p => p.partyOrder).ToList();
      }

      // This limit comes from the playout's choice limit, not from the scene. For example, a limit
      // of 8 allows slots 0 to 7. Any tag whose index plus PartyIndex is above 7 is written empty.
      m_objPartyInfo.MaxPartyTagNdx = objPlayInfo.MaxChoiceLimit - 1;

      // Captions are added only after the data is in place, and only when a non-empty list is
      // given.
      if (lstCaptions != null && lstCaptions.Count > 0)
        m_lstCaptions.AddRange(lstCaptions);

      if (Globals.DebugLog)
        ErrorLog.LogDebug("UpdateSceneData: FillSceneTags()");
      // The callbacks receive m_objPartyInfo through getDataListObject, so everything above must
      // be set before this call.
      FillSceneTags();
    }
    /// <summary>
    /// Computes the vote percentage of each party.  The last party gets the remainder.
    /// </summary>
    /// <param name="lstParties">The list of parties.</param>
    protected void fillPartyVotesPct(List<Party> lstParties)
    {
      if (lstParties == null || lstParties.Count < 1)
        return;

      // Enumerable.Sum over int is checked. A total above int.MaxValue throws OverflowException
      // and leaves UpdateSceneData before FillSceneTags runs.
      int nTotalVotes = lstParties.Sum(x => x.votes);
      // With a zero total, no division is done and every votePercentage stays as loaded.
      if (nTotalVotes > 0)
      {
        // Values are fractions from 0 to 1, not percentages; FillPartyVotePct multiplies them by
        // 100.
        double dbSum = 0, dbTotal = nTotalVotes;
        for (int i=0; i<lstParties.Count - 1; ++i)
        {
          lstParties[i].votePercentage = lstParties[i].votes / dbTotal;
          dbSum += lstParties[i].votePercentage;
        }
        // The last party takes whatever is left, so the fractions add up to exactly 1. For votes 2
        // and 1, the first gets 0.6667 and the last gets 1 - 0.6667 = 0.3333. A single-party list
        // skips the loop and gets 1.0. If rounding pushes the running sum to 1 or more, the last
        // party gets 0.
        lstParties[lstParties.Count - 1].votePercentage = dbSum < 1.0 ? 1.0 - dbSum : 0.0;
      }
    }
    /// <summary>
    /// Groups the seat totals of all non-main parties into a single "other" party.
    /// </summary>
    /// <param name="objInfo">The party data.</param>
    /// <param name="objResSortType">The sort type to apply afterwards.</param>
    protected void groupOtherTotals(PartyInfo objInfo, ResultsSortTypeInfo objResSortType = null)
    {
      if (objInfo.partiesLeading == null || objInfo.partiesLeading.Count < 1)
        return;

      //Find the first non-main party, which will hold the grouped totals...
      int nOtherIndex = -1;
      // The first party with partyMain below 1 becomes the holder of the grouped totals. It keeps
      // its ID, partyMain, partyOrder and colour; only the counts and names change.
      for (int i=0; i<objInfo.partiesLeading.Count; ++i)
      {
        if (objInfo.partiesLeading[i].partyMain < 1)
        {
          nOtherIndex = i;
          break;
        }
      }
      // With no non-main party, the method returns before sorting, so the list keeps the order it
      // came in.
      if (nOtherIndex < 0)
        return;

      int nLeading = 0, nElected = 0;
      List<int> lstElectedPrev = new List<int>();
      for (int i=0; i<objInfo.partiesLeading.Count; ++i)
      {
        Party objParty = objInfo.partiesLeading[i];
        // The sums include the holder's own counts, since it is non-main too.
        if (objParty.partyMain < 1)
        {
          nLeading += objParty.leading;
          nElected += objParty.elected;
          // Previous-election lists can differ in length; shorter ones are padded with zeros. For
          // example, [2,1] and [3] sum to [5,1].
          for (int j=0; j<objParty.electedPrev.Count; ++j)
          {
            while (lstElectedPrev.Count <= j)
              lstElectedPrev.Add(0);
            lstElectedPrev[j] += objParty.electedPrev[j];
          }
        }
      }

      Party objOther = objInfo.partiesLeading[nOtherIndex];
      objOther.leading     = nLeading;
      objOther.elected     = nElected;
      objOther.party       = Globals.OtherPartyCode;
      objOther.partyLong   = Globals.OtherPartyName;
      objOther.partyAlt    = Globals.OtherPartyCode;
      objOther.electedPrev = lstElectedPrev;

      //Remove the other non-main parties...
      for (int i=objInfo.partiesLeading.Count - 1; i>0; --i)
      {
        // The loop walks backward so RemoveAt does not shift entries not yet visited. Index 0 is
        // never reached, and the holder is never removed.
        if (objInfo.partiesLeading[i].partyMain < 1)
        {
          // Every party before the holder is main by the way the holder was chosen, so nothing
          // further down can need removal.
          if (i == nOtherIndex)
            break;
          objInfo.partiesLeading.RemoveAt(i);
        }
      }

      // A missing sort type falls back to ResultsDesc, which uses the final else: seats
      // descending, then partyOrder, then partyMain descending.
      if (objResSortType == null)
        objResSortType = ResultsSortTypeInfo.ResultsDesc;

      // Each name-based branch accepts two type names, so either spelling of the sort type gives
      // the same order.
      if (objResSortType.IsType("PartyOrderAsc"))
        objInfo.partiesLeading = objInfo.partiesLeading.OrderBy(party => party.partyOrder)
                                                       .ThenByDescending(party => party.partyMain).ToList();
      else if (objResSortType.IsType("PartyShortAsc") || objResSortType.IsType("LastnameAsc"))
        objInfo.partiesLeading = objInfo.partiesLeading.OrderBy(party => party.party)
                                                       .ThenBy(party => party.partyOrder)
                                                       .ThenByDescending(party => party.partyMain).ToList();
      else if (objResSortType.IsType("PartyNameAsc") || objResSortType.IsType("NameAsc"))
        objInfo.partiesLeading = objInfo.partiesLeading.OrderBy(party => party.partyLong)
                                                       .ThenBy(party => party.partyOrder)
                                                       .ThenByDescending(party => party.partyMain).ToList();
      else
        objInfo.partiesLeading = objInfo.partiesLeading.OrderByDescending(party => party.elected + party.leading)
                                                       .ThenBy(party => party.partyOrder)
                                                       .ThenByDescending(party => party.partyMain).ToList();
    }
    /// <summary>
    /// Groups the votes of all non-main parties into a single "other" party.
    /// </summary>
    /// <param name="objInfo">The party data.</param>
    /// <param name="objResSortType">The sort type to apply afterwards.</param>
    protected void groupOtherVotes(PartyInfo objInfo, ResultsSortTypeInfo objResSortType = null)
    {
      if (objInfo.partiesVotes == null || objInfo.partiesVotes.Count < 1)
        return;

      //Find the first non-main party, which will hold the grouped votes...
      int nOtherIndex = -1;
      // The first non-main party becomes the holder of the grouped votes, as in groupOtherTotals.
      // It keeps its ID, partyMain, partyOrder and colour.
      for (int i=0; i<objInfo.partiesVotes.Count; ++i)
      {
        if (objInfo.partiesVotes[i].partyMain < 1)
        {
          nOtherIndex = i;
          break;
        }
      }
      // With no non-main party, the list is returned unsorted and every percentage is left as it
      // was.
      if (nOtherIndex < 0)
        return;

      int nTotalVotes = 0, nOtherVotes = 0;
      List<int> lstOtherPrev = new List<int>();
      List<int> lstTotalPrev = new List<int>();
      for (int i=0; i<objInfo.partiesVotes.Count; ++i)
      {
        Party objParty = objInfo.partiesVotes[i];
        // The total covers every party, main or not, so the holder's percentage is its share of
        // the whole field.
        nTotalVotes += objParty.votes;
        for (int j=0; j<objParty.votesPrev.Count; ++j)
        {
          while (lstTotalPrev.Count <= j)
            lstTotalPrev.Add(0);
          lstTotalPrev[j] += objParty.votesPrev[j];
        }

        // The holder's own votes are included in the sums.
        if (objParty.partyMain < 1)
        {
          nOtherVotes += objParty.votes;
          for (int j=0; j<objParty.votesPrev.Count; ++j)
          {
            while (lstOtherPrev.Count <= j)
              lstOtherPrev.Add(0);
            lstOtherPrev[j] += objParty.votesPrev[j];
          }
        }
      }

      Party objOther = objInfo.partiesVotes[nOtherIndex];
      objOther.votes     = nOtherVotes;
      objOther.party     = Globals.OtherPartyCode;
      objOther.partyLong = Globals.OtherPartyName;
      objOther.partyAlt  = Globals.OtherPartyName;
      objOther.votesPrev = lstOtherPrev;

      double dbPct = 0;
      // The result is capped at 1.0. For example, 250 other votes out of 1000 gives 0.25; a zero
      // total gives 0.
      if (nTotalVotes > 0)
        dbPct = nOtherVotes >= nTotalVotes ? 1.0 : (double) nOtherVotes / (double) nTotalVotes;
      objOther.votePercentage = dbPct;

      // votePercentagePrev is replaced only when some party had previous vote data. With none, the
      // holder keeps the list it was loaded with.
      if (lstTotalPrev.Count > 0)
      {
        List<double> lstPctPrev = new List<double>();
        for (int i=0; i<lstTotalPrev.Count; ++i)
        {
          double dbPrevPct = 0;
          // The holder's previous list can be shorter than the totals list; missing years count as
          // 0 votes. For example, totals [800, 0] with other [200] give [0.25, 0].
          int nOtherPrev = i < objOther.votesPrev.Count ? objOther.votesPrev[i] : 0;
          if (lstTotalPrev[i] > 0)
            dbPrevPct = nOtherPrev >= lstTotalPrev[i] ? 1.0 : (double) nOtherPrev / (double) lstTotalPrev[i];
          lstPctPrev.Add(dbPrevPct);
        }
        objOther.votePercentagePrev = lstPctPrev;
      }

      //Remove the other non-main parties...
      for (int i=objInfo.partiesVotes.Count - 1; i>0; --i)
      {
        // The removal walks backward and stops at the holder, for the same reasons as in
        // groupOtherTotals.
        if (objInfo.partiesVotes[i].partyMain < 1)
        {
          if (i == nOtherIndex)
            break;
          objInfo.partiesVotes.RemoveAt(i);
        }
      }

      if (objResSortType == null)
        objResSortType = ResultsSortTypeInfo.ResultsDesc;

      // The default ordering here is by votes, not seats.
      if (objResSortType.IsType("PartyOrderAsc"))
        objInfo.partiesVotes = objInfo.partiesVotes.OrderBy(party => party.partyOrder)
                                                   .ThenByDescending(party => party.partyMain).ToList();
      else if (objResSortType.IsType("LastnameAsc") || objResSortType.IsType("PartyShortAsc"))
        objInfo.partiesVotes = objInfo.partiesVotes.OrderBy(party => party.party)
                                                   .ThenBy(party => party.partyOrder)
                                                   .ThenByDescending(party => party.partyMain).ToList();
      else if (objResSortType.IsType("NameAsc") || objResSortType.IsType("PartyNameAsc"))
        objInfo.partiesVotes = objInfo.partiesVotes.OrderBy(party => party.partyLong)
                                                   .ThenBy(party => party.partyOrder)
                                                   .ThenByDescending(party => party.partyMain).ToList();
      else
        objInfo.partiesVotes = objInfo.partiesVotes.OrderByDescending(party => party.votes)
                                                   .ThenBy(party => party.partyOrder)
                                                   .ThenByDescending(party => party.partyMain).ToList();
    }

    //===================================================================================
    // CUSTOM TAG FILLING METHODS...
    //===================================================================================
    /// <summary>
    /// Callback Fill method used to update the event year.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillEventYear(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      // The cast comes before the try. An object that is neither null nor a PartyInfo throws
      // InvalidCastException out of the callback instead of being logged. The same holds for every
      // fill method below.
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        // Event.date needs at least four characters. A shorter date throws inside the try, the
        // error is logged, and the tag is not written.
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null && objPartyInfo.Contest != null && objPartyInfo.Contest.Event != null)
          sValue = objPartyInfo.Contest.Event.date.Substring(0, 4);
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillEventYear: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the event date.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillEventDate(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null && objPartyInfo.Contest != null && objPartyInfo.Contest.Event != null)
          sValue = objPartyInfo.Contest.Event.date;
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillEventDate: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the event short name.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillEventShortName(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null && objPartyInfo.Contest != null && objPartyInfo.Contest.Event != null)
          sValue = objPartyInfo.Contest.Event.nameShort;
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillEventShortName: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the event name.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillEventName(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null && objPartyInfo.Contest != null && objPartyInfo.Contest.Event != null)
          sValue = objPartyInfo.Contest.Event.name;
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillEventName: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the event details.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillEventNotes(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null && objPartyInfo.Contest != null && objPartyInfo.Contest.Event != null)
          sValue = objPartyInfo.Contest.Event.notes;
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillEventNotes: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the polls' total count.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillTotalPolls(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
      	string sValue = "";

      	if (objPartyInfo != null && objPartyInfo.LstContests != null)
      	{
      		// Counts are added in a long. An empty contest list gives "0" in PollsFmt, while a
      		// null list gives an empty tag.
      		long lnPollsTotal = 0;
      		for (int i=0; i<objPartyInfo.LstContests.Count; ++i)
      	  	lnPollsTotal += objPartyInfo.LstContests[i].pollsTotal;
					sValue = lnPollsTotal.ToString(Globals.PollsFmt);
	      }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillTotalPolls: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the polls' reported count.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPollsReported(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
      	string sValue = ""; 
        long lnPollsTotal = 0, lnPollsReported = 0;

      	if (objPartyInfo != null && objPartyInfo.LstContests != null)
      	{
      	  for (int i=0; i<objPartyInfo.LstContests.Count; ++i)
      	  {
        	  lnPollsTotal  += objPartyInfo.LstContests[i].pollsTotal;
        	  lnPollsReported += objPartyInfo.LstContests[i].pollsReported;
      	  }

          // When the custom setter reports success, it has already written the tag, so the plain
          // text below must not overwrite it.
          if (objTag.UseCustom && SetPollsReportedCustomTag(objTag, objScene, lnPollsReported, lnPollsTotal))
            return;

      		// The custom branch above sits inside the null check, so a null contest list writes an
      		// empty tag without trying the custom setter.
      		sValue = lnPollsReported.ToString(Globals.PollsFmt);
		    }

        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPollsReported: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the polls' reported percentage.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPollsReportedPct(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = ""; 
        long lnPollsTotal = 0, lnPollsReported = 0;

        if (objPartyInfo != null && objPartyInfo.LstContests != null)
        {
          for (int i=0; i<objPartyInfo.LstContests.Count; ++i)
          {
            lnPollsTotal    += objPartyInfo.LstContests[i].pollsTotal;
            lnPollsReported += objPartyInfo.LstContests[i].pollsReported;
          }

          // A zero total or zero reported count gives a bare "0" with no decimal formatting. This
          // also avoids dividing by zero.
          if (lnPollsTotal == 0 || lnPollsReported == 0)
            sValue = "0";
          else
          {
            // For example, 150 of 600 polls reported gives 25.0. A reported count above the total
            // is capped at 100.
            double dbValue = (double) lnPollsReported / (double) lnPollsTotal * 100.0;
            if (dbValue > 100.0)
              dbValue = 100.0;
            sValue = GetPctStringWithDecimalPlaces(dbValue, objScene, objTag);
          }
          // The suffix is added to "0" as well. It is never added when there is no contest list.
          if (ShowPctForTag(objScene, objTag))
        	  sValue += "%";
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPollsReportedPct: " + ex.Message);
      }
    }

    /// <summary>
    /// RESERVED
    /// </summary>
    public static void FillPartyMap(BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
    }
    public static void FillPartyPieChart(BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
    }

    //==========================================================================================
    // PARTY DATA METHODS...
    //==========================================================================================
    /// <summary>
    /// Callback Fill method used to update the region name.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillRegion(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          if (objPartyInfo.Region != null)
            sValue = objPartyInfo.Region.name;

          // An empty or missing region name falls back to the global current region.
          if (sValue.Length < 1)
            sValue = Globals.CurrentRegion;
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillRegion: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the office(s) positions count.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillOfficePositions(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = ""; 
        int nPositions = 0;
        if (objPartyInfo != null && objPartyInfo.LstContests != null)
        {
          // Positions are summed over every contest in the playout.
          for (int i=0; i<objPartyInfo.LstContests.Count; ++i)
            nPositions += objPartyInfo.LstContests[i].positions;

          sValue = nPositions.ToString();
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillOfficePositions: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the office short name.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillOfficeShortName(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        // Office fields come from the first contest only, even when several contests are shown.
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null && objPartyInfo.LstContests != null && objPartyInfo.LstContests.Count > 0)
          sValue = objPartyInfo.LstContests[0].Office.nameShort;
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillOfficeShortName: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the office name.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillOffice(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null && objPartyInfo.LstContests != null && objPartyInfo.LstContests.Count > 0)
          sValue = objPartyInfo.LstContests[0].Office.name;
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillOffice: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the office details.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillOfficeNotes(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null && objPartyInfo.LstContests != null && objPartyInfo.LstContests.Count > 0)
          sValue = objPartyInfo.LstContests[0].Office.notes;
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillOfficeNotes: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the party code to display.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyCode(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      // A negative tag index counts as slot 0. PartyIndex then offsets it. For example, tag index
      // 2 with PartyIndex 4 reads party 6. The same arithmetic is used by every party callback
      // below.
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            // This is the list rule set in UpdateSceneData: partiesLeading whenever seat data was
            // flagged, otherwise partiesVotes. The name, alt-name, logo and colour callbacks use
            // the same rule, so all of a slot's text refers to one party.
            if (objPartyInfo.UsePartyElected || objPartyInfo.UsePartyLeading)
            {
              //Output the value to the scene for the Elected/Leading Party...
              if (nTagIndex < objPartyInfo.partiesLeading.Count)
                sValue = objPartyInfo.partiesLeading[nTagIndex].party;
            }
            else
            {
              //Output the value to the scene for the Votes/Votes%...
              if (nTagIndex < objPartyInfo.partiesVotes.Count)
                sValue = objPartyInfo.partiesVotes[nTagIndex].party;
            }
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyCode: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the party name to display.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyName(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            // This is the same list choice as in FillPartyCode.
            if (objPartyInfo.UsePartyElected || objPartyInfo.UsePartyLeading)
            {
              //Output the value to the scene for the Elected/Leading Party...
              if (nTagIndex < objPartyInfo.partiesLeading.Count)
                sValue = objPartyInfo.partiesLeading[nTagIndex].partyLong;
            }
            else
            {
              //Output the value to the scene for the Votes/Votes%...
              if (nTagIndex < objPartyInfo.partiesVotes.Count)
                sValue = objPartyInfo.partiesVotes[nTagIndex].partyLong;
            }
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyName: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the alternate party name to display.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyAltName(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            // This is the same list choice as in FillPartyCode.
            if (objPartyInfo.UsePartyElected || objPartyInfo.UsePartyLeading)
            {
              //Output the value to the scene for the Elected/Leading Party...
              if (nTagIndex < objPartyInfo.partiesLeading.Count)
                sValue = objPartyInfo.partiesLeading[nTagIndex].partyAlt;
            }
            else
            {
              //Output the value to the scene for the Votes/Votes%...
              if (nTagIndex < objPartyInfo.partiesVotes.Count)
                sValue = objPartyInfo.partiesVotes[nTagIndex].partyAlt;
            }
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyAltName: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the number of Parties Leading.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyLeading(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            //If we are asking for previous election year data, try to find this index...
            int  nPrevIndex  = GetPrevYearFromTag(objTag.Date);
            // A previous year is used only when the tag's date maps to an index that this party's
            // electedPrev actually holds. Otherwise the current count is shown.
            bool bUsePrevious = nPrevIndex >= 0 && nTagIndex < objPartyInfo.partiesLeading.Count && nPrevIndex < objPartyInfo.partiesLeading[nTagIndex].electedPrev.Count;

            //Output the value to the scene...
            int nValue = 0;
            if (nTagIndex < objPartyInfo.partiesLeading.Count)
            {
              // For a previous year, this shows the electedPrev count, not a leading count.
              if (bUsePrevious)
                nValue = objPartyInfo.partiesLeading[nTagIndex].electedPrev[nPrevIndex];
              else  
                nValue = objPartyInfo.partiesLeading[nTagIndex].leading;
            }
            else
              nValue = -1;

            // -1 marks a slot with no party and becomes an empty tag. A real count of 0 still
            // shows as "0".
            sValue = nValue >= 0 ? nValue.ToString(Globals.SeatsFmt) : "";
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyLeading: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the number of Parties Elected.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyElected(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            //If we are asking for previous election year data, try to find this index...
            int  nPrevIndex  = GetPrevYearFromTag(objTag.Date);
            // This uses the same previous-year rule as FillPartyLeading.
            bool bUsePrevious = nPrevIndex >= 0 && nTagIndex < objPartyInfo.partiesLeading.Count && nPrevIndex < objPartyInfo.partiesLeading[nTagIndex].electedPrev.Count;

            //Output the value to the scene...
            int nValue = 0;
            if (nTagIndex < objPartyInfo.partiesLeading.Count)
            {
              if (bUsePrevious)
                nValue = objPartyInfo.partiesLeading[nTagIndex].electedPrev[nPrevIndex];
              else  
                nValue = objPartyInfo.partiesLeading[nTagIndex].elected;
            }
            else
              nValue = -1;

            // -1 gives an empty tag; 0 shows in SeatsFmt.
            sValue = nValue >= 0 ? nValue.ToString(Globals.SeatsFmt) : "";
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyElected: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) total percentage of ridings.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyTotalPct(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            //If we are asking for previous election year data, try to find this index...
            int  nPrevIndex  = GetPrevYearFromTag(objTag.Date);
            // This uses the same previous-year rule as FillPartyLeading.
            bool bUsePrevious = (nPrevIndex >= 0 && nTagIndex < objPartyInfo.partiesLeading.Count && nPrevIndex < objPartyInfo.partiesLeading[nTagIndex].electedPrev.Count);

            //Output the value to the scene...
            int nValue = 0, nMaxDistricts = objPartyInfo.MaxDistricts;
            if (nTagIndex < objPartyInfo.partiesLeading.Count)
            {
              if (bUsePrevious)
                nValue = objPartyInfo.partiesLeading[nTagIndex].electedPrev[nPrevIndex];
              else 
                nValue = objPartyInfo.partiesLeading[nTagIndex].leading + objPartyInfo.partiesLeading[nTagIndex].elected;
            }
            else
            {
              // An empty slot is written without the percent suffix.
              SetTagText(objScene, objTag, "");
              return;
            }

              // The result is seats as a share of all districts. For example, 45 of 120 districts
              // gives 37.5. Values above 100 are capped.
              double dbValue = (double) nValue / (double) nMaxDistricts * 100.0;
              if (dbValue > 100.0)
                dbValue = 100.0;
              sValue = GetPctStringWithDecimalPlaces(dbValue, objScene, objTag);

            // The suffix follows the scene's setting for this tag.
            if (ShowPctForTag(objScene, objTag))
          	  sValue += "%";
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyTotalPct: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) total number of ridings (elected and leading).
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyTotal(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            //If we are asking for previous election year data, try to find this index...
            int  nPrevIndex  = GetPrevYearFromTag(objTag.Date);
            // This uses the same previous-year rule as FillPartyLeading.
            bool bUsePrevious = (nPrevIndex >= 0 && nTagIndex < objPartyInfo.partiesLeading.Count && nPrevIndex < objPartyInfo.partiesLeading[nTagIndex].electedPrev.Count);

            //Output the value to the scene...
            int nValue = 0;
            if (nTagIndex < objPartyInfo.partiesLeading.Count)
            {
              // The previous value is electedPrev alone, while the current value is leading plus
              // elected.
              if (bUsePrevious)
                nValue = objPartyInfo.partiesLeading[nTagIndex].electedPrev[nPrevIndex];
              else  
                nValue = objPartyInfo.partiesLeading[nTagIndex].leading + objPartyInfo.partiesLeading[nTagIndex].elected;
            }
            else
              nValue = -1;

            sValue = nValue >= 0 ? nValue.ToString(Globals.SeatsFmt) : "";
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyTotal: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the election year.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillElectionYear(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = "";
        if (objPartyInfo != null)
        {
          //Output the value to the scene for the previous year...
          int nPrev = GetPrevYearFromTag(objTag.Date);
          // A previous index selects an entry of Globals.LstPrvDates. An index past its end throws
          // inside the try, and the tag is not written. The current year comes from the first four
          // characters of Globals.CurrentDate.
          if (nPrev >= 0)
            sValue = Globals.LstPrvDates[nPrev].Substring(0, 4);
          else
            sValue = Globals.CurrentDate.Substring(0, 4);
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillElectionYear: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the election date.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillElectionDate(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;

      try
      {
        string sValue = "";
        if (objPartyInfo != null)
        {
          //Output the value to the scene for the previous date...
          int nPrev = GetPrevYearFromTag(objTag.Date);
          // This uses the same date source as FillElectionYear, without cutting the string.
          if (nPrev >= 0)
            sValue = Globals.LstPrvDates[nPrev];
          else
            sValue = Globals.CurrentDate;
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillElectionDate: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) total percentage of ridings compared to prior election.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to list object.</param>
    public static void FillPartyTotalDiffPct(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            //We don't need to worry about "UsePreviousData" here as the use of this tag already
            //implies that it will.  So, we just use prev and current data...
            int nPrevIndex = GetPrevYearFromTag(objTag.Date);
            // When there is no previous data for this party, nPrevVal stays 0, so the difference
            // equals the current total.
            bool bUsePrevious = nPrevIndex >= 0 && nTagIndex < objPartyInfo.partiesLeading.Count && nPrevIndex < objPartyInfo.partiesLeading[nTagIndex].electedPrev.Count;

            // We need to get both the previous and current values.  We will then
            //compute the difference and output it...
            int nVal = 0, nPrevVal = 0;
            if (nTagIndex < objPartyInfo.partiesLeading.Count)
            {
              if (bUsePrevious)
                nPrevVal = objPartyInfo.partiesLeading[nTagIndex].electedPrev[nPrevIndex];
              // The current value is leading plus elected.
              nVal = objPartyInfo.partiesLeading[nTagIndex].leading + objPartyInfo.partiesLeading[nTagIndex].elected;
            }
            else
            {
              SetTagText(objScene, objTag, "");
              return;
            }

            //Calculate diff...
            double dbValue = (double) (nVal - nPrevVal) / (double) objPartyInfo.MaxDistricts * 100.0;
            // For example, 50 seats now and 40 before, out of 100 districts, gives 10. Only the
            // upper end is capped; a drop stays negative and gets no "+" sign.
            if (dbValue > 100.0)
              dbValue = 100.0;
            sValue = GetPctStringWithDecimalPlaces(dbValue, objScene, objTag);
            if (ShowPctForTag(objScene, objTag))
          	  sValue += "%";
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyTotalDiffPct: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) total number of ridings (elected and leading)
    /// compared to prior election.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to list object.</param>
    public static void FillPartyTotalDiff(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            //We don't need to worry about "UsePreviousData" here as the use of this tag already
            //implies that it will.  So, we just use prev and current data...
            int nPrevIndex = GetPrevYearFromTag(objTag.Date);
            // When there is no previous data, nPrevVal stays 0, so the difference equals the
            // current total.
            bool bUsePrevious = nPrevIndex >= 0 && nTagIndex < objPartyInfo.partiesLeading.Count && nPrevIndex < objPartyInfo.partiesLeading[nTagIndex].electedPrev.Count;

            // We need to get both the previous and current values.  We will then
            //compute the difference and output it...
            int nVal = 0, nPrevVal = 0;
            if (nTagIndex < objPartyInfo.partiesLeading.Count)
            {
              if (bUsePrevious)
                nPrevVal = objPartyInfo.partiesLeading[nTagIndex].electedPrev[nPrevIndex];
              nVal = objPartyInfo.partiesLeading[nTagIndex].leading + objPartyInfo.partiesLeading[nTagIndex].elected;
            }
            else
            {
              SetTagText(objScene, objTag, "");
              return;
            }

            //Calculate diff...
            int nDiff = nVal - nPrevVal;
            // A gain gets a "+". A loss keeps the minus sign from formatting, and zero shows with
            // no sign. For example, 42 against 38 shows "+4".
            sValue = nDiff.ToString(Globals.SeatsFmt);
            if (nDiff > 0)
              sValue = "+" + sValue;
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyTotalDiff: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) vote total.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyVote(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            //If we are asking for previous election year data, try to find this index...
            int  nValue      = 0;
            int  nPrevIndex  = GetPrevYearFromTag(objTag.Date);
            // This uses the same previous-year rule as FillPartyLeading, checked against
            // votesPrev.
            bool bUsePrevious = nPrevIndex >= 0 && nTagIndex < objPartyInfo.partiesVotes.Count && nPrevIndex < objPartyInfo.partiesVotes[nTagIndex].votesPrev.Count;

            //Output the value to the scene...
            if (nTagIndex < objPartyInfo.partiesVotes.Count)
            {
              if (bUsePrevious)
                nValue = objPartyInfo.partiesVotes[nTagIndex].votesPrev[nPrevIndex];
              else
                nValue = objPartyInfo.partiesVotes[nTagIndex].votes;
            }
            else
              nValue = -1;

            // A slot with no party keeps the empty string; a real count of 0 shows in VotesFmt.
            if (nValue >= 0)
              sValue = nValue.ToString(Globals.VotesFmt);
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyVote: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) vote percentage.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyVotePct(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            //If we are asking for previous election year data, try to find this index...
            int  nPrevIndex  = GetPrevYearFromTag(objTag.Date);
            // Previous percentages come from votePercentagePrev, which groupOtherVotes recomputes
            // only for the grouped entry.
            bool bUsePrevious = nPrevIndex >= 0 && nTagIndex < objPartyInfo.partiesVotes.Count && nPrevIndex < objPartyInfo.partiesVotes[nTagIndex].votePercentagePrev.Count;

            //Output the value to the scene...
            double dbValue = 0, dbVal = 0;
            if (nTagIndex < objPartyInfo.partiesVotes.Count)
            {
              if (bUsePrevious)
                dbVal = objPartyInfo.partiesVotes[nTagIndex].votePercentagePrev[nPrevIndex];
              else
                dbVal = objPartyInfo.partiesVotes[nTagIndex].votePercentage;
            }
            else
            {
              // An empty slot is written without the percent suffix.
              SetTagText(objScene, objTag, "");
              return;
            }

            // The stored value is a fraction, so 0.375 shows as 37.5. Current values exist only if
            // a percentage tag caused fillPartyVotesPct to run.
            dbValue = dbVal * 100.0;

            sValue = GetPctStringWithDecimalPlaces(dbValue, objScene, objTag);
            if (ShowPctForTag(objScene, objTag))
          	  sValue += "%";
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyVotePct: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) vote difference.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyVoteDiff(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            //Output the value to the scene...
            int nValue = 0, nPrevIndex  = GetPrevYearFromTag(objTag.Date);
            // This uses the same previous-year rule as FillPartyVote.
            bool bUsePrevious           = nPrevIndex >= 0 && nTagIndex < objPartyInfo.partiesVotes.Count && nPrevIndex < objPartyInfo.partiesVotes[nTagIndex].votesPrev.Count;

            //Output the value to the scene...
            int nVal = 0, nPrevVal = 0;
            if (nTagIndex < objPartyInfo.partiesVotes.Count)
            {
              if (bUsePrevious)
                nPrevVal = objPartyInfo.partiesVotes[nTagIndex].votesPrev[nPrevIndex];
              // Without previous data, nPrevVal stays 0, so the difference equals the current vote
              // count.
              nVal = objPartyInfo.partiesVotes[nTagIndex].votes;
            }
            else
            {
              SetTagText(objScene, objTag, "");
              return;
            }

            //Calculate diff...
            int nDiff = nVal - nPrevVal;
            // A gain gets a "+"; a loss keeps the minus from VotesFmt; zero has no sign.
            sValue = nDiff.ToString(Globals.VotesFmt);
            if (nDiff > 0)
              sValue = "+" + sValue;
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyVoteDiff: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) vote percentage difference.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyVoteDiffPct(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            //We don't need to worry about "UsePreviousData" here as the use of this tag already
            //implies that it will.  So, we just use prev and current data...
            int nPrevIndex  = GetPrevYearFromTag(objTag.Date);
            // This uses the same previous-year rule as FillPartyVotePct.
            bool bUsePrevious = nPrevIndex >= 0 && nTagIndex < objPartyInfo.partiesVotes.Count && nPrevIndex < objPartyInfo.partiesVotes[nTagIndex].votePercentagePrev.Count;

            // We need to get both the previous and current values.  We will then
            //compute the difference and output it...
            double dbVal = 0, dbPrevVal = 0;
            if (nTagIndex < objPartyInfo.partiesVotes.Count)
            {
              if (bUsePrevious)
                dbPrevVal = objPartyInfo.partiesVotes[nTagIndex].votePercentagePrev[nPrevIndex];
              dbVal = objPartyInfo.partiesVotes[nTagIndex].votePercentage;
            }
            else
            {
              SetTagText(objScene, objTag, "");
              return;
            }

            //Calculate diff...
            double dbVal1 = dbVal * 100.0;
            double dbVal2 = dbPrevVal * 100.0;
            // Both fractions are scaled to percentages first. For example, 0.42 against 0.38 gives
            // a difference of 4.
            double dbDiff =dbVal1-dbVal2;
            // An exact zero shows as a bare "0" with no decimal formatting and no sign.
            if (dbDiff == 0)
              sValue = "0";
            else
            {
              // Only gains are capped at 100; losses are not limited.
              if (dbDiff > 100)
                dbDiff = 100;
              sValue = GetPctStringWithDecimalPlaces(dbDiff, objScene, objTag);
              if (dbDiff > 0)
                sValue = "+" + sValue;
            }
            // The suffix is added in both cases, including after "0".
            if (ShowPctForTag(objScene, objTag))
          	  sValue += "%";
          }
        }
        SetTagText(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyVoteDiffPct: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) logo.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyLogo(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sValue = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            if (objPartyInfo.UsePartyElected || objPartyInfo.UsePartyLeading)
            {
              //Output the value to the scene for the Elected/Leading Party...
              if (nTagIndex < objPartyInfo.partiesLeading.Count)
                sValue = objPartyInfo.partiesLeading[nTagIndex].party;
            }
            else
            {
              //Output the value to the scene for the Votes/Votes%...
              if (nTagIndex < objPartyInfo.partiesVotes.Count)
                sValue = objPartyInfo.partiesVotes[nTagIndex].party;
            }
          }
        }
        // The logo is looked up from the party code. An empty slot passes an empty code.
        SetTagPartyLogo(objScene, objTag, sValue);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyLogo: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) colour.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyColour(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sColour = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          Party objParty = null;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            if (objPartyInfo.UsePartyElected || objPartyInfo.UsePartyLeading)
            {
              //Output the value to the scene for the Elected/Leading Party...
              if (nTagIndex < objPartyInfo.partiesLeading.Count)
                objParty = objPartyInfo.partiesLeading[nTagIndex];
            }
            else
            {
              //Output the value to the scene for the Votes/Votes%...
              if (nTagIndex < objPartyInfo.partiesVotes.Count)
                objParty = objPartyInfo.partiesVotes[nTagIndex];
            }
          }

          if (objParty != null)
          {
            string sCode = objParty.party;
            // When non-main parties are shown as "other", any code that IsPartyMain rejects uses
            // the shared other colour instead of the party's own.
            if (Globals.SetNonMainPartyCandAsOther && !string.IsNullOrEmpty(sCode) && 
                !BLCgSceneAutoData.IsPartyMain(sCode))
            {
              sColour = Globals.OtherPartyColour;
            }
            else
              sColour = objParty.colour;
          }                  
        }
        // An empty slot passes an empty colour.
        SetTagPartyColour(objScene, objTag, sColour);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyColour: " + ex.Message);
      }
    }
    /// <summary>
    /// Callback Fill method used to update the Party(s) colour value.
    /// </summary>
    /// <param name="objTag">A reference to the scene tag.</param>
    /// <param name="objScene">A reference to the scene object.</param>
    /// <param name="objDataList">A reference to a list of data objects.</param>
    public static void FillPartyColourValue(CgTag objTag, BLCgScene objScene, object objDataList)
    {
      PartyInfo objPartyInfo = (PartyInfo) objDataList;
      int       nTagIndex    = objTag.Index < 0 ? 0 : objTag.Index;

      try
      {
        string sColour = "";

        //Output the value to the scene...
        if (objPartyInfo != null)
        {
          nTagIndex += objPartyInfo.PartyIndex;

          Party objParty = null;

          //--------------------------------------------------------------------------------------------
          // IMPORTANT NOTE:
          // We need to go past the tag/party count.  This is because without it, when we have fewer
          // Parties to display than the scene's max tag/party count, we want to clear them.  Otherwise,
          // we will just display the previous party records, which is not what we want.
          //--------------------------------------------------------------------------------------------
          if (nTagIndex <= objPartyInfo.MaxPartyTagNdx)
          {
            if (objPartyInfo.UsePartyElected || objPartyInfo.UsePartyLeading)
            {
              //Output the value to the scene for the Elected/Leading Party...
              if (nTagIndex < objPartyInfo.partiesLeading.Count)
                objParty = objPartyInfo.partiesLeading[nTagIndex];
            }
            else
            {
              //Output the value to the scene for the Votes/Votes%...
              if (nTagIndex < objPartyInfo.partiesVotes.Count)
                objParty = objPartyInfo.partiesVotes[nTagIndex];
            }
          }

          if (objParty != null)
          {
            string sCode = objParty.party;
            // This uses the same substitution as FillPartyColour.
            if (Globals.SetNonMainPartyCandAsOther && !string.IsNullOrEmpty(sCode) && 
                !BLCgSceneAutoData.IsPartyMain(sCode))
            {
              sColour = Globals.OtherPartyColour;
            }
            else
              sColour = objParty.colour;
          }                  
        }
        // The colour string is written as text; FillPartyColour applies it as a material instead.
        SetTagText(objScene, objTag, sColour);
      }
      catch (Exception ex)
      {
        ErrorLog.LogError("BLCgSceneParty::FillPartyColourValue: " + ex.Message);
      }
    }

	}
}
