/*
 * Holds the scene data for boards without election data: captions only, a crawl that also shows
 * one news item, and a timer. Each class keeps its own static list of reference tags, which
 * InitClass fills and getAllowedTagsList hands to the base class so it can bind the scene's tags.
 * UpdateSceneData stores the new data and then calls FillSceneTags. The news and timer fill
 * methods expect in dataList the object that getDataListObject returns, and cast it back
 * themselves.
 */
using System.Collections.Generic;
using BLCg;

namespace ElectionsPlayer
{
    /// <summary>
    /// Scene data of a board without election data (titles, bugs, sponsors, backgrounds): its captions.
    /// </summary>
    public class BLWebSceneOther : BLCgSceneAutoData
    {
        static public List<CgRefTag> GetAllowedTagsList() { return ms_lstRefTags; }
        static public void InitClass()
        {
            // The list is cleared first, so calling InitClass again does not add each tag twice.
            ms_lstRefTags.Clear();
            ms_lstRefTags.Add(new CgRefTag("^caption", BLCGObjectType.Text, FillCaption));
        }

        public BLWebSceneOther(BLCgScene scene, List<object> lstInfos = null) : base(scene, lstInfos) { }
        public void UpdateSceneData(List<Caption> lstCaptions)
        {
            m_lstCaptions.Clear();
            // A null or empty list leaves the scene with no captions, because the old ones were
            // cleared just above.
            if (lstCaptions != null && lstCaptions.Count > 0)
                m_lstCaptions.AddRange(lstCaptions);

            FillSceneTags();
        }
        protected override List<CgRefTag> getAllowedTagsList() { return ms_lstRefTags; }
        protected static List<CgRefTag> ms_lstRefTags = new List<CgRefTag>();
    }

    /// <summary>
    /// Scene data of a crawl (news ticker) board: its captions and the news item shown (^news.title, ^news.text).
    /// </summary>
    public class BLWebSceneTicker : BLWebSceneOther
    {
        static public new List<CgRefTag> GetAllowedTagsList() { return ms_lstRefTags; }
        /// <summary>
        /// This hides the base class's InitClass and fills the ticker's own list. The caption tag
        /// is added here again because the base class's list is a separate list.
        /// </summary>
        static public new void InitClass()
        {
            ms_lstRefTags.Clear();
            ms_lstRefTags.Add(new CgRefTag("^caption", BLCGObjectType.Text, FillCaption));
            // The tag is registered as class ^news with sub-class title, so a scene tag named
            // ^news.title binds to FillNewsTitle.
            ms_lstRefTags.Add(new CgRefTag("^news", "title", BLCGObjectType.Text, FillNewsTitle, false));
            ms_lstRefTags.Add(new CgRefTag("^news", "text", BLCGObjectType.Text, FillNewsText, false));
        }

        // dataList should be type: NewsInfo
        static public void FillNewsTitle(CgTag tag, BLCgScene scene, object dataList)
        {
            NewsInfo objNews = dataList as NewsInfo;
            // With no news item the tag is set to empty text, which blanks the headline.
            SetTagText(scene, tag, (objNews != null) ? objNews.Title : "");
        }
        static public void FillNewsText(CgTag tag, BLCgScene scene, object dataList)
        {
            NewsInfo objNews = dataList as NewsInfo;
            SetTagText(scene, tag, (objNews != null) ? objNews.News : "");
        }

        protected NewsInfo m_objNewsInfo = null;

        public BLWebSceneTicker(BLCgScene scene, List<object> lstInfos = null) : base(scene, lstInfos) { }
        public void UpdateSceneData(List<Caption> lstCaptions, NewsInfo objNewsInfo)
        {
            // The news item is stored before the base class's UpdateSceneData runs, because that
            // call fills the tags and reads the item through getDataListObject.
            m_objNewsInfo = objNewsInfo;
            UpdateSceneData(lstCaptions);
        }
        protected override List<CgRefTag> getAllowedTagsList() { return ms_lstRefTags; }
        protected override object getDataListObject() { return m_objNewsInfo; }
        /// <summary>
        /// This hides the base class's list, so ticker tags and caption-only tags stay apart.
        /// </summary>
        protected static new List<CgRefTag> ms_lstRefTags = new List<CgRefTag>();
    }

    /// <summary>
    /// Scene data of the tickers' timer board: the clock time or the time left or gone (^timer.time).
    /// </summary>
    public class BLWebSceneTimer : BLCgSceneAutoData
    {
        static public List<CgRefTag> GetAllowedTagsList() { return ms_lstRefTags; }
        static public void InitClass()
        {
            ms_lstRefTags.Clear();
            ms_lstRefTags.Add(new CgRefTag("^timer", "time", BLCGObjectType.Text, FillTime, false));
        }

        // dataList should be type: TimerOutput
        static public void FillTime(CgTag tag, BLCgScene scene, object dataList)
        {
            TimerOutput objOut = dataList as TimerOutput;
            string strTime = "";
            // ClockTime shows the time of day. Any other defined type shows the span, so 90
            // seconds reads "00:01:30". A null output or Undefined gives empty text.
            if (objOut != null && objOut.TimerType == TimerType.ClockTime)
                strTime = objOut.OutputDateTime.ToString("HH:mm:ss");
            else if (objOut != null && objOut.TimerType != TimerType.Undefined)
                strTime = objOut.OutputTimeSpan.ToString(@"hh\:mm\:ss");
            SetTagText(scene, tag, strTime);
        }

        protected TimerOutput m_objTimerOutput = null;

        public BLWebSceneTimer(BLCgScene scene, List<object> lstInfos = null) : base(scene, lstInfos) { }
        public void UpdateSceneData(TimerOutput objTimerOutput)
        {
            // The output is stored before FillSceneTags so the fill sees the new values.
            m_objTimerOutput = objTimerOutput;
            FillSceneTags();
        }
        protected override List<CgRefTag> getAllowedTagsList() { return ms_lstRefTags; }
        protected override object getDataListObject() { return m_objTimerOutput; }
        protected static List<CgRefTag> ms_lstRefTags = new List<CgRefTag>();
    }
}
