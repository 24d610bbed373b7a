using BLSoft;

namespace ElectionsPlayer
{
    /// <summary>
    /// Binds boards to their scenes on the Chameleon (BLWeb) engines.
    /// </summary>
    public static class BLWebGlobals
    {
        /// <summary>
        /// Sets up the tags each scene-data class knows, and the engine support that writes their values.
        /// </summary>
        public static void InitAutoDataClasses()
        {
            BLCgSceneCandidate.InitClass();
            BLCgSceneDistrict.InitClass();
            BLCgSceneParty.InitClass();
            BLWebSceneOther.InitClass();
            BLWebSceneTicker.InitClass();
            BLWebSceneTimer.InitClass();

            BLCgSceneAutoData.SupportImpl = new BLWebCgSupport();
        }

        /// <summary>
        /// Gets the board's scene (a new one when bNewScene) from the output's engine for the playout and builds
        /// the scene-data object for the board's type into Board.SceneTag, PvwSceneTag or ThumbSceneTag.
        /// </summary>
        public static void FillBoardSceneTags(WebCG objCGMgr, Board objBoard, PlayoutType ePlayoutType, bool bNewScene, bool bCueing, bool bQuiet)
        {
            BLWebScene objScene = null;
            // Preview scenes come from their own lookup, without cueing. Thumbnail renders differ
            // from normal playout only by passing true as the fourth argument.
            if (ePlayoutType == PlayoutType.Preview)
                objScene = objCGMgr.GetPreviewScene(objBoard, bNewScene, bQuiet);
            else if (ePlayoutType == PlayoutType.ThumbnailRender)
                objScene = objCGMgr.GetScene(objBoard, bNewScene, bCueing, true, bQuiet);
            else
                objScene = objCGMgr.GetScene(objBoard, bNewScene, bCueing, false, bQuiet);
            // With no scene, the board's scene-data properties are left as they were, and nothing
            // is built or replaced.
            if (objScene == null)
            {
                ErrorLog.LogError(objCGMgr.Name + " FillBoardSceneTags: Scene '" + objBoard.name + "' not found");
                return;
            }

            BLCgSceneAutoData objSceneData = null;
            // The first match wins, so a board passing more than one IsType check gets the earlier
            // class. Every other board type gets BLWebSceneOther.
            if (Board.IsTypeChoice(objBoard))
                objSceneData = new BLCgSceneCandidate(objScene);
            else if (Board.IsTypeArea(objBoard))
                objSceneData = new BLCgSceneDistrict(objScene);
            else if (Board.IsTypeParty(objBoard))
                objSceneData = new BLCgSceneParty(objScene);
            else if (Board.IsTypeCrawl(objBoard))
                objSceneData = new BLWebSceneTicker(objScene);
            else if (Board.IsTypeTimer(objBoard))
                objSceneData = new BLWebSceneTimer(objScene);
            else
                objSceneData = new BLWebSceneOther(objScene);

            // This mirrors the lookup above: any playout other than Preview or ThumbnailRender
            // writes SceneTag.
            if (ePlayoutType == PlayoutType.Preview)
                objBoard.PvwSceneTag = objSceneData;
            else if (ePlayoutType == PlayoutType.ThumbnailRender)
                objBoard.ThumbSceneTag = objSceneData;
            else
                objBoard.SceneTag = objSceneData;
        }
    }
}
