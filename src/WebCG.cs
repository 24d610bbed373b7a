/*
 * Wraps one BLWebEngine connection and maps election boards onto engine scenes that are
 * registered, shown, hidden, cued and rendered as thumbnails. Each scene is filed in the engine's
 * dictionary under a tag string. The tag is built from the board's output type, an optional "_PVW"
 * preview marker, the board id added by addBoardIDTagToTagString, and a suffix such as "[Cued]",
 * "[Thumb]", "=ON" or "=PVW_ON". Callers first obtain scenes with GetScene or GetPreviewScene.
 * ShowBoard then finds them by tag, re-files them under an on-air tag and pushes them online, and
 * HideBoard looks them up by that on-air tag to take them offline. Most public methods catch and
 * log exceptions and return false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BLSoft;
using Newtonsoft.Json.Linq;
using Telerik.WinControls.UI;
using Chameleon.API;

namespace ElectionsPlayer
{
	public class WebCG
	{
		/// <summary>
		/// Stays null when the engine constructor throws; isWebEngineValid treats that as unusable.
		/// </summary>
		private BLWebEngine	m_webEngine = null;
		private List<TemplateFile> m_lstTemplatesLoaded = new List<TemplateFile>();
		/// <summary>
		/// Maps each base scene tag to the instance number last handed out, so repeated new scenes
		/// for the same board get numbered suffixes that wrap around.
		/// </summary>
		private Dictionary<string, int> m_dctSceneInstTags = new Dictionary<string, int>();

		public WebCG(string strServer, int nPort, string strCGName)
		{
			// Name is set before the engine is created so that the failure log below can include
			// it.
			Name = strCGName;
			try
			{
				// If this throws, m_webEngine stays null and the exception is only logged, so the
				// object still exists but its guarded methods return early.
				m_webEngine = new BLWebEngine(strServer, nPort);
				m_lstTemplatesLoaded.Clear();
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " Construction failed. Reason: " + exc.Message);
			}
		}

		public string Name { get; private set; }
		public BLWebProject GetLoadedProject(string strProject)
		{
			return m_webEngine.GetLoadedProject(strProject);
		}
		public void AddProjects(List<string> lstProjects)
		{
			// Returns silently, with no log, when the engine is null or reports IsValid false.
			if (isWebEngineValid() == false)
				return;
			try
			{
				// A false result and an exception are logged separately, so both failure modes
				// leave a trace.
				if (m_webEngine.AddProjects(lstProjects) == false)
					BLSoft.ErrorLog.LogError(Name + " AddProjects failed");
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " AddProjects failed. Reason: " + exc.Message);
			}
		}
		public void AddProject(string strProjectPath)
		{
			try
			{
				if (isWebEngineValid() == false)
					return;
				if (m_webEngine.AddProject(strProjectPath) == false)
					BLSoft.ErrorLog.LogError(Name + " AddProject '" + strProjectPath + "' failed");
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " AddProject '" + strProjectPath + "' failed. Reason: " + exc.Message);
			}
		}
		public void RemoveProject(string strProjectPath)
		{
			try
			{
				if (isWebEngineValid() == false)
					return;
				m_webEngine.RemoveProject(strProjectPath);
				// Clear all scenes here because RefreshProject will not properly clear existing scenes if the project is refreshed
				m_webEngine.ClearAllScenesForProject(strProjectPath);
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " RemoveProject '" + strProjectPath + "' failed. Reason: " + exc.Message);
			}
		}
		public void Close()
		{
			try
			{
				if (isWebEngineValid() == false)
					return;
				if (m_webEngine.Projects.Count > 0)
				{
					// Names are collected inside the loop and removed in one call afterwards, so
					// the engine's project collection is not changed while it is being enumerated.
					List<string> lstProjs = new List<string>();
					foreach (BLWebProject objProject in m_webEngine.Projects)
					{
						lstProjs.Add(objProject.Name);
						// Clear all scenes here because RemoveProjects will not properly clear existing scenes
						m_webEngine.ClearAllScenesForProject(objProject.Name);
					}
					m_webEngine.RemoveProjects(lstProjs);
				}
				// Pauses 1.2 seconds after the projects are removed, before the template list is
				// emptied and all scenes are freed.
				System.Threading.Thread.Sleep(1200);
            m_lstTemplatesLoaded.Clear();
				m_webEngine.FreeAllScenes();
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " Close failed. Reason: " + exc.Message);
			}
		}

		public void ClearAll()
		{
			try
			{
				if (isWebEngineValid() == false)
					return;
				m_webEngine.ClearAllScenes();
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " ClearAll failed. Reason: " + exc.Message);
			}
		}

		/// <summary>
		/// Exposes the raw engine, which is null if construction failed.
		/// </summary>
		public BLWebEngine Engine { get { return m_webEngine; } }

		private bool isWebEngineValid()
		{
			return (m_webEngine != null && m_webEngine.IsValid);
		}

      /// <summary>
      /// Returns a preview scene for the board. With bNewScene it asks the engine for a fresh scene
      /// and registers it; otherwise it looks up the existing one by tag. The result is null when
      /// nothing is found or an exception is logged.
      /// </summary>
      public BLWebScene GetPreviewScene(Board objBoard, bool bNewScene = false, bool bQuiet = false)
      {
         BLWebScene objScene = null;
			bool bIsOnTake = false;
			Globals.GetOnTakeVars(objBoard.outputType, ref bIsOnTake);
			try
         {
            // Set scene tag using board type and id
            string strTreeIdTag = objBoard.outputType.ToString() + "_PVW";
				// If the output type prints as T and the board's Tag holds uint 7, the base tag
				// becomes "T_PVW:7".
				addBoardIDTagToTagString(objBoard, ref strTreeIdTag);
				if (bNewScene == true)
				{
					// Create new scene and add to dict
					objScene = m_webEngine.GetSceneLocal(objBoard, "BLWebEngine");
					if (objScene != null)
					{
						int instance = 0;
						// Preview instance numbers cycle 0, 1, … 20 and then back to 0, so each
						// tag has at most 21 distinct suffixes; the first scene for a tag gets 0.
						if (m_dctSceneInstTags.TryGetValue(strTreeIdTag, out instance))
						{
							instance++;
							if (instance > 20)	// Max sceneTag instances
								instance = 0;
							m_dctSceneInstTags[strTreeIdTag] = instance;
						}
						else
							m_dctSceneInstTags.Add(strTreeIdTag, instance);
						SceneInfo sceneTag = new SceneInfo();
						// The per-instance tag, e.g. "T_PVW:7-3", is stored on the scene object
						// itself, while the dictionary entry below uses the base tag without the
						// instance number.
						sceneTag.SceneTag = strTreeIdTag + "-" + instance.ToString();
						sceneTag.SceneType = objBoard.outputType;
						objScene.Tag = sceneTag;
						m_webEngine.AddSceneToDict(objScene, strTreeIdTag);
						if (Globals.DebugLog == true && bQuiet == false)
                  {
                     BLSoft.ErrorLog.LogDebug("GetPreviewScene: Scene='" + objBoard.name + "' SceneTag='" + sceneTag.SceneTag + "'");
                  }
					}
				}
				else
				{
	            // Without bNewScene nothing is created, and a missing match yields null.
	            objScene = m_webEngine.FindSceneWithTag(objBoard.name, strTreeIdTag, "WebCG GetPreviewScene(Board)");
            }
         }
         catch (Exception exc)
         {
            BLSoft.ErrorLog.LogError(Name + " GetPreviewScene(Board): " + exc.Message);
         }

         return objScene;
      }
      /// <summary>
      /// Follows the same flow as GetPreviewScene for program output. Here the base tag has no
      /// "_PVW", may carry a "[Thumb]" or "[Cued]" suffix, and instance numbers wrap after 2
      /// instead of 20.
      /// </summary>
      public BLWebScene GetScene(Board objBoard, bool bNewScene = false, bool bCueing = false, bool bLiveThumbnail = false, bool bQuiet = false)
      {
         BLWebScene objScene = null;
			bool bIsOnTake = false;
			Globals.GetOnTakeVars(objBoard.outputType, ref bIsOnTake);
			try
         {
            // Set scene tag using board type and id
            string strTreeIdTag = objBoard.outputType.ToString();
            // "[Thumb]" takes priority: a live-thumbnail request is never tagged as cued, even
            // while cueing on take. For example, with type T, id 7, on take and cueing, the tag is
            // "T:7[Cued]".
            addBoardIDTagToTagString(objBoard, ref strTreeIdTag);
            // If cueing and on-take then use "Cued" tag, else "Live" tag
            if (bLiveThumbnail == true)
               strTreeIdTag += "[Thumb]";
            else if (bIsOnTake && bCueing)
               strTreeIdTag += "[Cued]";
            if (bNewScene == true)
            {
               // Create new scene and add to dict
               objScene = m_webEngine.GetSceneLocal(objBoard, "BLWebEngine");
               if (objScene != null)
               {
						int instance = 0;
						// Program instance numbers cycle 0, 1, 2, 0, so a fourth new scene for the
						// same tag reuses the suffix "-0".
						if (m_dctSceneInstTags.TryGetValue(strTreeIdTag, out instance))
						{
							instance++;
							if (instance > 2)	// Max sceneTag instances
								instance = 0;
							m_dctSceneInstTags[strTreeIdTag] = instance;
						}
						else
							m_dctSceneInstTags.Add(strTreeIdTag, instance);
                  SceneInfo sceneTag = new SceneInfo();
						sceneTag.SceneTag = strTreeIdTag + "-" + instance.ToString();
						sceneTag.SceneType = objBoard.outputType;
						objScene.Tag = sceneTag;
						m_webEngine.AddSceneToDict(objScene, strTreeIdTag);
						if (Globals.DebugLog == true && bQuiet == false)
                  {
                     BLSoft.ErrorLog.LogDebug("GetScene: Scene='" + objBoard.name + "' SceneTag='" + sceneTag.SceneTag + "'");
                  }
					}
				}
				else
				{
	            objScene = m_webEngine.FindSceneWithTag(objBoard.name, strTreeIdTag, "WebCG GetScene(Board)");
            }
         }
         catch (Exception exc)
         {
            BLSoft.ErrorLog.LogError(Name + " GetScene(Board): " + exc.Message);
         }

         return objScene;
      }
		/// <summary>
		/// Puts a background board online. Program scenes come from GetScene and preview scenes
		/// from GetSceneWithTag with "PVW". A scene that is already online returns true with no
		/// further change.
		/// </summary>
		public bool ShowBackground(OutputSceneType eScnType, Board objBoard, bool bMainBkg, bool bPreview)
		{
			if (objBoard == null)
				return false;
			try
			{
				string strBoardName = objBoard.name;
				BLWebScene objScene = (!bPreview) ? m_webEngine.GetScene(objBoard, "BLWebEngine") : m_webEngine.GetSceneWithTag(objBoard, "PVW", "BLWebEngine");
				if (objScene == null)
				{
					BLSoft.ErrorLog.LogError(Name + " ShowBackground: Scene '" + strBoardName + "' not found");
					return false;
				}

				bool bResult = true;
				// Only an offline scene is re-filed. Its old entry is freed and it is added under
				// "Bkg-<type>=ON" (or "=PVW_ON"), which is the tag HideBackground later searches
				// for.
				if (objScene.IsOnline == false)
				{
					if (!bPreview)
						m_webEngine.FreeScene(strBoardName);
					else
						m_webEngine.FreeSceneWithTag(strBoardName, "PVW");
					string strBoardSceneTag = "Bkg-" + eScnType.ToString() + ((!bPreview) ? "=ON" : "=PVW_ON");
					m_webEngine.AddSceneToDict(objScene, strBoardSceneTag);

					bResult = setSceneOnline(objScene, "ShowBackground");
				}
				return bResult;
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " ShowBackground: Show Board '" + objBoard.name + "' failed. Reason: " + exc.Message);
			}
			return false;
		}
		/// <summary>
		/// Finds the background by the same "Bkg-" tag that ShowBackground registered; if it was
		/// never shown, this logs an error and returns false.
		/// </summary>
		public bool HideBackground(OutputSceneType eScnType, Board objBoard, bool bPreview, bool bNoClear = false)
		{
			if (objBoard == null)
				return false;
			try
			{
				string strBoardName = objBoard.name;
				string strBoardSceneTag = "Bkg-" + eScnType.ToString() + ((!bPreview) ? "=ON" : "=PVW_ON");
				BLWebScene objScene = m_webEngine.FindSceneWithTag(strBoardName, strBoardSceneTag, "BLWebEngine");
				if (objScene == null)
				{
					BLSoft.ErrorLog.LogError(Name + " HideBackground: Scene '" + strBoardName + "' not found");
					return false;
				}

				m_webEngine.FreeSceneWithTag(strBoardName, ((!bPreview) ? "=ON" : "=PVW_ON"));
				bool bResult = true;
				// With bNoClear the dictionary entry is dropped but the scene keeps running. An
				// already-offline scene is also left untouched and reported as success.
				if (bNoClear == false && objScene.IsOnline == true)
					bResult = setSceneOffline(objScene, "HideBackground");

				return bResult;
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " HideBackground: Hide Board '" + objBoard.name + "' failed. Reason: " + exc.Message);
			}
			return false;
		}
		/// <summary>
		/// Files a new, offline placeholder scene for the board under its dictionary tag without
		/// pushing anything to output. With bIsOnline the on-air suffix is appended, so HideBoard's
		/// on-air lookup will find it. Example: preview, type T, id 7 and online gives
		/// "T_PVW:7=PVW_ON".
		/// </summary>
		public bool AddBoardToDict(OutputSceneType eScnType, Board objBoard, bool bPreview, bool bIsOnline = false, bool bQuiet = false)
		{
			if (objBoard == null)
				return false;
			if (Globals.DebugLog == true && bQuiet == false)
				BLSoft.ErrorLog.LogDebug(Name + " AddBoardToDict: " + objBoard.name);
			try
			{
				string strBoardName = objBoard.name;
				// The third constructor argument is empty here, and the scene is explicitly set
				// offline before it is filed.
				BLWebScene objBoardScene = new BLWebScene(objBoard.project, objBoard.name, "");
				objBoardScene.SetOnline(false);
				string strBoardDictTag = eScnType.ToString();
				if (bPreview)
					strBoardDictTag += "_PVW";
				addBoardIDTagToTagString(objBoard, ref strBoardDictTag);
				if (bIsOnline)
               strBoardDictTag += ((!bPreview) ? "=ON" : "=PVW_ON");
				m_webEngine.AddSceneToDict(objBoardScene, strBoardDictTag);
				return true;
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " AddBoardToDict: Add Board '" + objBoard.name + "' failed. Reason: " + exc.Message);
			}
			return false;
		}
		/// <summary>
		/// Locates the board's scene and refreshes its data if the board's stored scene tag
		/// differs. It then re-files the scene under the on-air tag and either pushes it online or
		/// refreshes it. Returns false if no scene was found or an exception was logged.
		/// </summary>
		public bool ShowBoard(OutputSceneType eScnType, Board objBoard, bool bPreview, bool bUpdateOnly = false, bool bQuiet = false)
		{
			if (objBoard == null)
				return false;
			if (Globals.DebugLog == true && bQuiet == false)
				BLSoft.ErrorLog.LogDebug(Name + " ShowBoard: " + objBoard.name);
			try
			{
				string strBoardName = objBoard.name;
				BLWebScene objScene = null;
				bool bIsOnTake = false;
				bool bCueing = false;
				Globals.GetOnTakeVars(objBoard.outputType, ref bIsOnTake);
				string strCuedTag = string.Empty;
				string strLiveTag = objBoard.outputType.ToString();
				if (bPreview)
					strLiveTag += "_PVW";
				addBoardIDTagToTagString(objBoard, ref strLiveTag);
				// On program output while on take, a scene prepared by GetScene with cueing is
				// preferred over the plain live scene. bCueing records which one was found, so the
				// matching entry is freed below.
				if (bIsOnTake && !bPreview)
				{
					strCuedTag = strLiveTag + "[Cued]";
					objScene = m_webEngine.FindSceneWithTag(strBoardName, strCuedTag, "ShowBoard");
					if (objScene != null)
						bCueing = true;
				}
				if (objScene == null)
					objScene = m_webEngine.FindSceneWithTag(strBoardName, strLiveTag, "ShowBoard");
				if (objScene == null)
				{
					if (bPreview)
						BLSoft.ErrorLog.LogError(Name + " ShowBoard: Preview Scene '" + strBoardName + "' not found");
					else
						BLSoft.ErrorLog.LogError(Name + " ShowBoard: Scene '" + strBoardName + "' not found");
					return false;
				}

				// Refresh the scene on the board if it has changed
				if (bPreview)
				{
					// A board with no stored preview tag gets its tags filled. Otherwise the
					// scene's Tag is compared with the stored one, and a mismatch triggers a data
					// refresh.
					if (objBoard.PvwSceneTag == null)
						BLWebGlobals.FillBoardSceneTags(this, objBoard, PlayoutType.Preview, false, false, false);
					else if (objScene.Tag != objBoard.PvwSceneTag.Scene.Tag)
						Globals.formMain.RefreshBoardSceneData(objBoard, eScnType, PlayoutType.Preview);
				}
				else
				{
					if (objBoard.SceneTag == null)
						BLWebGlobals.FillBoardSceneTags(this, objBoard, PlayoutType.Program, false, false, false);
					else if (objScene.Tag != objBoard.SceneTag.Scene.Tag)
						Globals.formMain.RefreshBoardSceneData(objBoard, eScnType, PlayoutType.Program);
				}

				string strOnTag = (!bPreview) ? "=ON" : "=PVW_ON";
				// Re-filing happens only when the scene is offline. Entries under the on-air tag
				// and under the live or cued tag are freed, then the scene is added under the live
				// tag plus "=ON" or "=PVW_ON". An already-online scene keeps its existing entry.
				if (objScene.IsOnline == false)
				{
					m_webEngine.FreeSceneWithTag(strBoardName, strLiveTag + strOnTag);
					if (!bPreview)
						m_webEngine.FreeSceneWithTag(strBoardName, (!bCueing) ? strLiveTag : strCuedTag);
					else
						m_webEngine.FreeSceneWithTag(strBoardName, strLiveTag);
					m_webEngine.AddSceneToDict(objScene, strLiveTag + strOnTag);
				}

				bool bResult = true;

				// First time showing board - oneshot plugin will be automatically triggered by Chameleon
				// ** DON'T trigger 2nd time or template will stutter
				if (bUpdateOnly)
				{
					bResult = updateScene(objScene, "ShowBoard", bQuiet);
				}
				else
				{
					bResult = setSceneOnline(objScene, "ShowBoard", bQuiet);
				}

				m_webEngine.FreeAllScenesWithTag(objBoard.outputType.ToString(), strOnTag, strLiveTag + strOnTag);

				if (Globals.DebugLog == true && bQuiet == false)
					BLSoft.ErrorLog.LogDebug(Name + " ShowBoard: '" + objBoard.name +  "' " + ((bResult == true) ? "succeeded" : "failed"));
				return bResult;
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " ShowBoard: Show Board '" + objBoard.name + "' failed. Reason: " + exc.Message);
			}
			return false;
		}
		/// <summary>
		/// Takes the board's on-air scene offline. The lookup uses the same tag that ShowBoard and
		/// AddBoardToDict create, e.g. "T:7=ON"; a missing scene is only a warning and returns
		/// false.
		/// </summary>
		public bool HideBoard(Board objBoard, bool bPreview, bool bNoClear = false, bool bQuiet = false)
		{
			if (objBoard == null)
				return false;
			try
			{
				string strBoardName = objBoard.name;
				BLWebScene objScene = null;
				bool bIsOnTake = false;
				Globals.GetOnTakeVars(objBoard.outputType, ref bIsOnTake);
				string strBoardDictTag = objBoard.outputType.ToString();
				if (bPreview)
					strBoardDictTag += "_PVW";
				addBoardIDTagToTagString(objBoard, ref strBoardDictTag);
				objScene = (!bPreview) ? m_webEngine.FindSceneWithTag(strBoardName, strBoardDictTag + "=ON", "BLWebEngine") : m_webEngine.FindSceneWithTag(strBoardName, strBoardDictTag + "=PVW_ON", "BLWebEngine");
				if (objScene == null)
				{
					BLSoft.ErrorLog.LogWarning(Name + " HideBoard: Scene '" + strBoardName + "' not found");
					return false;
				}

				// The dictionary entry is freed before going offline, so even if SetSceneOffline
				// fails the board no longer appears under its on-air tag.
				m_webEngine.FreeSceneWithTag(strBoardName, strBoardDictTag + ((!bPreview) ? "=ON" : "=PVW_ON"));

				bool bResult = true;
				if (bNoClear == false && objScene.IsOnline == true)
					bResult = setSceneOffline(objScene, "HideBoard", bQuiet);
				return bResult;
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " HideBoard: Hide Board '" + objBoard.name + "' failed. Reason: " + exc.Message);
			}
			return false;
		}
		/// <summary>
		/// Returns true only when at least one scene of this output type carries the on-air suffix
		/// and every such scene is offline. Example: three matches, all offline, give true; any
		/// online match, or no matches at all, give false.
		/// </summary>
		public bool HasSceneNowOffline(OutputSceneType eScnType, bool bPreview)
		{
			string strSceneType = eScnType.ToString();
			List<BLWebScene> lstScns = null;
			lstScns = m_webEngine.FindScenesUsingTag(strSceneType, (!bPreview) ? "=ON" : "=PVW_ON");
			if (lstScns != null && lstScns.Count > 0)
			{
				int nOff = 0;
				foreach (BLWebScene objScn in lstScns)
				{
					if (objScn.IsOnline)
						return false;
					nOff++;
				}
				if (nOff == lstScns.Count)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Renders one frame of the board's "[Thumb]" scene to strThumbFile. The scene must already
		/// exist under that tag, e.g. one created by GetScene with bLiveThumbnail; otherwise an
		/// error is logged and false is returned.
		/// </summary>
		public bool RenderBoardThumbail(OutputSceneType eScnType, Board objBoard, int nWidth, int nHeight, string strThumbFile)
		{
			if (objBoard == null)
				return false;
			if (Globals.DebugLog == true)
				BLSoft.ErrorLog.LogDebug(string.Format("{0} RenderBoardThumbail: Scene='{1}' SceneType={2} Size={3}x{4} File='{5}'", Name, objBoard.name, eScnType, nWidth, nHeight, strThumbFile));
			try
			{
				string strBoardName = objBoard.name;
				BLWebScene objScene = null;
				string strBoardDictTag = objBoard.outputType.ToString();
				addBoardIDTagToTagString(objBoard, ref strBoardDictTag);
				strBoardDictTag += "[Thumb]";

				if (objScene == null)
					objScene = m_webEngine.FindSceneWithTag(strBoardName, strBoardDictTag, "RenderBoardThumbail");

				if (objScene == null)
				{
					BLSoft.ErrorLog.LogError(Name + " RenderBoardThumbail: Scene '" + strBoardName + "' not found");
					return false;
				}

				// Refresh the scene on the board if it has changed
				if (objBoard.ThumbSceneTag == null)
					BLWebGlobals.FillBoardSceneTags(this, objBoard, PlayoutType.ThumbnailRender, false, false, false);
				else if (objScene.Tag != objBoard.ThumbSceneTag.Scene.Tag)
					Globals.formMain.RefreshBoardSceneData(objBoard, eScnType, PlayoutType.ThumbnailRender);

				// Make sure thumbnail scene is not online
				m_webEngine.FreeSceneWithTag(strBoardName, strBoardDictTag);

				// Returns true only when the engine reports success; a false result falls through
				// to the final return without a log entry.
				if (m_webEngine.GetSceneThumbnail(objScene, strThumbFile, nHeight, nWidth))
					return true;
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " RenderBoardThumbail: Render frame for Scene '" + objBoard.name + "' failed. Reason: " + exc.Message);
			}
			return false;
		}
		/// <summary>
		/// Asks the engine to drop a pending thumbnail request for this board and file, returning
		/// true only when the engine reports that one was cleared.
		/// </summary>
		public bool ClearRenderBoardThumbnail(Board objBoard, string strThumbFile)
		{
			if (objBoard == null)
				return false;
			if (Globals.DebugLog == true)
				BLSoft.ErrorLog.LogDebug(Name + " ClearRenderBoardThumbnail: Scene='" + objBoard.name + "' File='" + strThumbFile + "'");
			try
			{
				if (m_webEngine.ClearSceneThumbnailRequest(objBoard.name, strThumbFile))
					return true;
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " RenderBoardThumbail: Render frame for Scene '" + objBoard.name + "' failed. Reason: " + exc.Message);
			}
			return false;
		}
		public void ClearAllRenderRequests()
		{
			if (Globals.DebugLog == true)
				BLSoft.ErrorLog.LogDebug(Name + " ClearAllRenderRequests");
			try
			{
				m_webEngine.ClearAllSceneThumbnailRequests();
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " ClearAllRenderRequests failed. Reason: " + exc.Message);
			}
		}
		/// <summary>
		/// Frees the board's cued or live dictionary entry. The tag comes from the board's own
		/// isPreview and cueOnly flags; for example, a cue-only program board with type T and id 7
		/// frees "T:7[Cued]". Returns true only when an entry was freed.
		/// </summary>
		public bool CancelCuedBoard(OutputSceneType eScnType, Board objBoard, bool bLogMsgIfMissing = true, bool bQuiet = false)
		{
			if (objBoard == null)
				return false;
			string strBoardName = objBoard.name;
			try
			{
				string strBoardDictTag = objBoard.outputType.ToString();
				if (objBoard.isPreview)
					strBoardDictTag += "_PVW";
				addBoardIDTagToTagString(objBoard, ref strBoardDictTag);
				if (objBoard.cueOnly)
					strBoardDictTag += "[Cued]";
				if (m_webEngine.FreeSceneWithTag(strBoardName, strBoardDictTag))
				{
					if (Globals.DebugLog == true && bQuiet == false)
						BLSoft.ErrorLog.LogDebug(Name + " CancelCuedBoard: Board '" + strBoardName + "' with Tag '" + strBoardDictTag + "' freed");
					return true;
				}
				else if (bLogMsgIfMissing == true)
					BLSoft.ErrorLog.LogWarning(Name + " CancelCuedBoard: Board '" + strBoardName + "' with Tag '" + strBoardDictTag + "' not found");
			}
			catch (Exception exc)
			{
				BLSoft.ErrorLog.LogError(Name + " CancelCuedBoard: Board '" + strBoardName + "' failed. Reason: " + exc.Message);
			}
			return false;
		}
		/// <summary>
		/// Appends ":&lt;id&gt;" only when the board's Tag holds exactly a boxed uint. A null Tag
		/// or any other type, including a boxed int, leaves the string unchanged. Example: Tag 42u
		/// turns "T_PVW" into "T_PVW:42".
		/// </summary>
		private void addBoardIDTagToTagString(Board objBoard, ref string strBaseTag)
		{
			if (objBoard.Tag != null && objBoard.Tag.GetType() == typeof(uint))
			{
				uint nOnAirBoardId = (uint)objBoard.Tag;
				strBaseTag += ":" + nOnAirBoardId;
			}
		}

		/// <summary>
		/// When the engine is invalid and Reconnect succeeds, the global project list is loaded
		/// again through AddProjects. The method returns true in every path, so callers go on to
		/// their engine call whether or not reconnecting worked.
		/// </summary>
		private bool reconnectEngineIfInvalid()
		{
			if (m_webEngine.IsValid == false && m_webEngine.Reconnect() == true)
				AddProjects(Globals.LstProjects);
			return true;
		}
		/// <summary>
		/// Refreshes the data of a scene that is already live instead of bringing it online again.
		/// It logs only on success, and only when debug logging is on and bQuiet is false.
		/// </summary>
		private bool updateScene(BLWebScene objScene, string strActionName, bool bQuiet = false)
		{
			if (reconnectEngineIfInvalid() == false)
				return false;
			bool bResult = m_webEngine.RefreshScene(objScene);
			if (bResult && Globals.DebugLog == true && bQuiet == false)
				BLSoft.ErrorLog.LogDebug(strActionName + ": Scene ['" + objScene.Name + "'] UPDATED");
			return bResult;
		}
		/// <summary>
		/// Brings a scene online through the engine; ShowBoard uses this for a first show and
		/// updateScene when bUpdateOnly is set.
		/// </summary>
		private bool setSceneOnline(BLWebScene objScene, string strActionName, bool bQuiet = false)
		{
			if (reconnectEngineIfInvalid() == false)
				return false;
			bool bResult = m_webEngine.SetSceneOnline(objScene);
			if (bResult && Globals.DebugLog == true && bQuiet == false)
				BLSoft.ErrorLog.LogDebug(strActionName + ": Scene ['" + objScene.Name + "'] ONLINE");
			return bResult;
		}
		/// <summary>
		/// Counterpart of setSceneOnline, used by HideBoard and HideBackground once the dictionary
		/// entry has been freed.
		/// </summary>
		private bool setSceneOffline(BLWebScene objScene, string strActionName, bool bQuiet = false)
		{
			if (reconnectEngineIfInvalid() == false)
				return false;
			bool bResult = m_webEngine.SetSceneOffline(objScene);
			if (bResult && Globals.DebugLog == true && bQuiet == false)
				BLSoft.ErrorLog.LogDebug(strActionName + ": Scene ['" + objScene.Name + "'] OFFLINE");
			return bResult;
		}
	}
}
