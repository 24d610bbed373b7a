// Stand-in for the Chameleon render engine (BLWeb): one output, named by its server and port, in process.
// It keeps the output's projects and scene instances (each with its tags, their values and its online state)
// and the player's named entries for them; it writes every scene it puts online, refreshes or takes offline,
// with the output and the tag values, to the render log (Logs/ChameleonRender.log beside the program), and
// renders a scene's thumbnail as an image file with the tag texts drawn on it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using BLSoft;
using Chameleon.API;

namespace ElectionsPlayer
{
	public class BLWebScene : BLCg.BLCgScene
	{
		public BLWebScene(string strProject, string strName, string strID) : base(strProject, strName)
		{
			ID = strID;
		}

		public string ID { get; private set; }
		public bool IsOnline { get; private set; }
		public void SetOnline(bool bOnline) { IsOnline = bOnline; }
	}

	public class BLWebEngine
	{
		public static string RenderLogFile
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "ChameleonRender.log"); }
		}

		/// <summary>The output at strServer:nPort; an empty server or port 0 is no engine</summary>
		public BLWebEngine(string strServer, int nPort)
		{
			m_strOutput = strServer + ":" + nPort;
			IsValid = !string.IsNullOrEmpty(strServer) && nPort > 0;
		}

		public bool IsValid { get; private set; }
		public List<BLWebProject> Projects { get { return m_lstProjects; } }

		public bool Reconnect()
		{
			return IsValid;
		}

		#region Projects
		public bool AddProjects(List<string> lstProjects)
		{
			bool bResult = true;
			foreach (string strProject in lstProjects)
				bResult = AddProject(strProject) && bResult;
			return bResult;
		}
		public bool AddProject(string strProject)
		{
			lock (m_objLock)
			{
				if (GetLoadedProject(strProject) != null)
					return true;
				BLWebProject objProject = new BLWebProject(strProject);
				if (objProject.IsValid)
					m_lstProjects.Add(objProject);
				return objProject.IsValid;
			}
		}
		public void RemoveProject(string strProject)
		{
			lock (m_objLock)
			{
				BLWebProject objProject = GetLoadedProject(strProject);
				if (objProject != null)
				{
					m_lstProjects.Remove(objProject);
					objProject.Dispose();
				}
			}
		}
		public void RemoveProjects(List<string> lstProjects)
		{
			foreach (string strProject in lstProjects)
				RemoveProject(strProject);
		}
		public BLWebProject GetLoadedProject(string strProject)
		{
			string strName = Path.GetFileNameWithoutExtension(strProject);
			lock (m_objLock)
				return m_lstProjects.FirstOrDefault(p => p.Name.Equals(strName, StringComparison.OrdinalIgnoreCase));
		}
		#endregion

		#region Scenes and their entries
		/// <summary>A new instance of the board's scene with the tags its database row lists</summary>
		public BLWebScene GetSceneLocal(Board objBoard, string strCaller)
		{
			if (GetLoadedProject(objBoard.project) == null)
			{
				ErrorLog.LogError(strCaller + ": Project '" + objBoard.project + "' of Scene '" + objBoard.name + "' is not loaded on " + m_strOutput);
				return null;
			}
			lock (m_objLock)
			{
				BLWebScene objScene = new BLWebScene(objBoard.project, objBoard.name, (++m_nLastSceneID).ToString());
				foreach (BLWebTag objTag in objBoard.LstSceneTags)
					objScene.AddTag(new BLWebTag(objTag));
				m_lstScenes.Add(objScene);
				return objScene;
			}
		}
		public BLWebScene GetScene(Board objBoard, string strCaller)
		{
			return GetSceneWithTag(objBoard, "", strCaller);
		}
		/// <summary>The board's scene entered with the tag, or a new one entered so</summary>
		public BLWebScene GetSceneWithTag(Board objBoard, string strTag, string strCaller)
		{
			BLWebScene objScene = FindSceneWithTag(objBoard.name, strTag, strCaller);
			if (objScene == null)
			{
				objScene = GetSceneLocal(objBoard, strCaller);
				if (objScene != null)
					AddSceneToDict(objScene, strTag);
			}
			return objScene;
		}
		public BLWebScene FindSceneWithTag(string strName, string strTag, string strCaller)
		{
			lock (m_objLock)
				return m_lstEntries.Where(e => e.Key == strTag && isScene(e.Value, strName)).Select(e => e.Value).FirstOrDefault();
		}
		public List<BLWebScene> FindScenesUsingTag(string strTagStart, string strTagEnd)
		{
			lock (m_objLock)
				return m_lstEntries.Where(e => e.Key.StartsWith(strTagStart) && e.Key.EndsWith(strTagEnd)).Select(e => e.Value).Distinct().ToList();
		}
		/// <summary>Enters the scene with the tag, in place of the scene of that name entered so before</summary>
		public void AddSceneToDict(BLWebScene objScene, string strTag)
		{
			lock (m_objLock)
			{
				if (!m_lstEntries.Any(e => e.Key == strTag && e.Value == objScene))
					m_lstEntries.Add(new KeyValuePair<string, BLWebScene>(strTag, objScene));
				freeEntries(e => e.Key == strTag && e.Value != objScene && isScene(e.Value, objScene.Project + "/" + objScene.Name));
				if (!m_lstScenes.Contains(objScene))
					m_lstScenes.Add(objScene);
			}
		}
		public void FreeScene(string strName)
		{
			FreeSceneWithTag(strName, "");
		}
		/// <summary>Frees the scene's entry; a scene left without entries is unloaded, but stays on air until taken offline</summary>
		public bool FreeSceneWithTag(string strName, string strTag)
		{
			lock (m_objLock)
				return freeEntries(e => e.Key == strTag && isScene(e.Value, strName));
		}
		public void FreeAllScenesWithTag(string strTagStart, string strTagEnd, string strKeepTag)
		{
			lock (m_objLock)
				freeEntries(e => e.Key.StartsWith(strTagStart) && e.Key.EndsWith(strTagEnd) && e.Key != strKeepTag);
		}
		public void FreeAllScenes()
		{
			lock (m_objLock)
			{
				m_lstEntries.Clear();
				foreach (BLWebScene objScene in m_lstScenes.ToList())
					unloadScene(objScene);
			}
		}
		public void ClearAllScenesForProject(string strProject)
		{
			string strName = Path.GetFileNameWithoutExtension(strProject);
			lock (m_objLock)
			{
				m_lstEntries.RemoveAll(e => e.Value.Project.Equals(strName, StringComparison.OrdinalIgnoreCase));
				foreach (BLWebScene objScene in m_lstScenes.Where(s => s.Project.Equals(strName, StringComparison.OrdinalIgnoreCase)).ToList())
					unloadScene(objScene);
			}
		}
		/// <summary>Takes every scene off air</summary>
		public void ClearAllScenes()
		{
			lock (m_objLock)
			{
				foreach (BLWebScene objScene in m_lstScenes.Where(s => s.IsOnline))
					SetSceneOffline(objScene);
			}
		}
		#endregion

		#region On air
		public bool SetSceneOnline(BLWebScene objScene)
		{
			return setOnline(objScene, true, "ONLINE");
		}
		public bool SetSceneOffline(BLWebScene objScene)
		{
			return setOnline(objScene, false, "OFFLINE");
		}
		/// <summary>Refreshes the scene's values; an instance entered in place of an on-air one updates that scene on air</summary>
		public bool RefreshScene(BLWebScene objScene)
		{
			lock (m_objLock)
				return setOnline(objScene, objScene.IsOnline || replacedScenes(objScene).Any(), "REFRESH");
		}
		#endregion

		#region Thumbnails
		/// <summary>Renders the scene as an image file (PNG) of the size given, its tag texts drawn on it</summary>
		public bool GetSceneThumbnail(BLWebScene objScene, string strFile, int nHeight, int nWidth)
		{
			if (!IsValid)
				return false;
			try
			{
				using (Bitmap bmpThumb = new Bitmap(nWidth, nHeight))
				using (Graphics gfxThumb = Graphics.FromImage(bmpThumb))
				using (Font fntTag = new Font(FontFamily.GenericSansSerif, 8f))
				{
					gfxThumb.Clear(Color.Black);
					float rTop = 0;
					foreach (BLWebTag objTag in objScene.Tags.Where(t => t.DataType == TagType.Text && t.Enabled))
					{
						gfxThumb.DrawString(objTag.Value, fntTag, Brushes.White, 2, rTop);
						rTop += fntTag.GetHeight(gfxThumb);
					}
					Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(strFile)));
					bmpThumb.Save(strFile, ImageFormat.Png);
				}
				lock (m_objLock)
					m_lstThumbRequests.Add(new KeyValuePair<string, BLWebScene>(strFile, objScene));
				return true;
			}
			catch (Exception exc)
			{
				ErrorLog.LogError(m_strOutput + " GetSceneThumbnail: Scene '" + objScene.Name + "' to '" + strFile + "' failed. Reason: " + exc.Message);
			}
			return false;
		}
		public bool ClearSceneThumbnailRequest(string strName, string strFile)
		{
			lock (m_objLock)
				return m_lstThumbRequests.RemoveAll(r => r.Key == strFile && isScene(r.Value, strName)) > 0;
		}
		public void ClearAllSceneThumbnailRequests()
		{
			lock (m_objLock)
				m_lstThumbRequests.Clear();
		}
		#endregion

		#region Private members
		private string m_strOutput;
		private int m_nLastSceneID = 0;
		private List<BLWebProject> m_lstProjects = new List<BLWebProject>();
		private List<BLWebScene> m_lstScenes = new List<BLWebScene>();
		private List<KeyValuePair<string, BLWebScene>> m_lstEntries = new List<KeyValuePair<string, BLWebScene>>();
		private List<KeyValuePair<string, BLWebScene>> m_lstThumbRequests = new List<KeyValuePair<string, BLWebScene>>();
		private object m_objLock = new object();
		private static object ms_objLogLock = new object();

		/// <summary>Whether the scene is the one named "Project/Scene" (or just "Scene")</summary>
		private static bool isScene(BLWebScene objScene, string strName)
		{
			string[] astrNames = Globals.GetProjectAndSceneNames(strName);
			return objScene.Name.Equals(astrNames[1], StringComparison.OrdinalIgnoreCase) &&
				(astrNames[0].Length == 0 || objScene.Project.Equals(astrNames[0], StringComparison.OrdinalIgnoreCase));
		}

		private bool freeEntries(Predicate<KeyValuePair<string, BLWebScene>> prdEntry)
		{
			List<KeyValuePair<string, BLWebScene>> lstFreed = m_lstEntries.FindAll(prdEntry);
			m_lstEntries.RemoveAll(prdEntry);
			foreach (BLWebScene objScene in lstFreed.Select(e => e.Value).Distinct())
			{
				if (!m_lstEntries.Any(e => e.Value == objScene) && !objScene.IsOnline)
					m_lstScenes.Remove(objScene);
			}
			return lstFreed.Count > 0;
		}

		private void unloadScene(BLWebScene objScene)
		{
			if (objScene.IsOnline)
				SetSceneOffline(objScene);
			m_lstScenes.Remove(objScene);
		}

		/// <summary>The other instances of the scene on air that no entry holds any more: the scene's instance put on air takes their place</summary>
		private List<BLWebScene> replacedScenes(BLWebScene objScene)
		{
			return m_lstScenes.Where(s => s != objScene && s.IsOnline && isScene(s, objScene.Project + "/" + objScene.Name) && !m_lstEntries.Any(e => e.Value == s)).ToList();
		}

		private bool setOnline(BLWebScene objScene, bool bOnline, string strAction)
		{
			if (!IsValid)
				return false;
			lock (m_objLock)
			{
				if (bOnline)
				{
					foreach (BLWebScene objReplaced in replacedScenes(objScene))
					{
						objReplaced.SetOnline(false);
						m_lstScenes.Remove(objReplaced);
					}
				}
			}
			objScene.SetOnline(bOnline);

			StringBuilder sbLine = new StringBuilder();
			sbLine.AppendFormat("{0} {1} {2} {3}/{4} #{5}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), m_strOutput, strAction,
				objScene.Project, objScene.Name, objScene.ID);
			foreach (BLWebTag objTag in objScene.Tags)
				sbLine.AppendFormat(" | {0}={1}{2}", objTag.Name, objTag.Value, objTag.Enabled ? "" : " (hidden)");
			lock (ms_objLogLock)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(RenderLogFile));
				File.AppendAllText(RenderLogFile, sbLine.ToString().Replace("\r", "").Replace("\n", " ") + Environment.NewLine);
			}
			return true;
		}
		#endregion
	}
}
