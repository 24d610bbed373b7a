/*
 * Loads the items of dynamic playlists through a new DbBlade on each call, which fills
 * objPls.items. When debug logging is on, it then logs the item count and playlist ID.
 */
using System;
using BLSoft;

namespace ElectionsPlayer
{
    /// <summary>
    /// Dynamic playlists: their items are made by Flow (BLCore), so they are read through DbBlade
    /// </summary>
    public partial class DbSupport
    {
        public void GetPlaylistItemsBlade(Playlist objPls, bool bDoConnect = true)
        {
            DbBlade objBlade = new DbBlade();
            objBlade.GetPlaylistItems(objPls);
            // The count is read after the load, so it reflects the items DbBlade just added.
            if (Globals.DebugLog)
                ErrorLog.LogDebug(String.Format("DbSupport::GetPlaylistItemsBlade - {0} items for Playlist {1}", objPls.items.Count, objPls.ID));
        }

        public void GetContestPlaylistItemsBlade(ContestPlaylist objPls, bool bDoConnect = true)
        {
            DbBlade objBlade = new DbBlade();
            objBlade.GetContestPlaylistItems(objPls);
            if (Globals.DebugLog)
                ErrorLog.LogDebug(String.Format("DbSupport::GetContestPlaylistItemsBlade - {0} items for Contest Playlist {1}", objPls.items.Count, objPls.ID));
        }
    }
}
