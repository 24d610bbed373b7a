// Stand-in for the Chameleon render engine (BLCg, the CG layer): a scene and its tags with their values,
// as the scene-data classes read and write them. Plain and in process.
using System.Collections.Generic;
using ElectionsPlayer;

namespace BLCg
{
	public class BLCgScene
	{
		/// <summary>A scene of a project; the name may be given as "Project/Scene"</summary>
		public BLCgScene(string strProject, string strName)
		{
			string[] astrNames = Globals.GetProjectAndSceneNames(strName);
			Project = (astrNames[0].Length > 0) ? astrNames[0] : strProject;
			Name = astrNames[1];
		}

		public string Project { get; private set; }
		public string Name { get; private set; }
		public object Tag { get; set; }
		public List<BLWebTag> Tags { get { return m_lstTags; } }
		public int TagCount { get { return m_lstTags.Count; } }

		public void AddTag(BLWebTag objTag)
		{
			m_lstTags.Add(objTag);
			m_lstTagObjects.Add(new BLCgTag(objTag.Name, objTag));
		}
		public BLCgTag GetTagObject(string strTag)
		{
			return m_lstTagObjects.Find(t => t.Name == strTag);
		}
		public string GetTagText(string strTag)
		{
			BLWebTag objTag = m_lstTags.Find(t => t.Name == strTag);
			return (objTag != null) ? objTag.Value : "";
		}
		public void SetTagText(string strTag, string strText)
		{
			foreach (BLWebTag objTag in m_lstTags.FindAll(t => t.Name == strTag))
				objTag.Value = strText;
		}
		public void SetTagVisible(string strTag, bool bVisible)
		{
			foreach (BLWebTag objTag in m_lstTags.FindAll(t => t.Name == strTag))
				objTag.Enabled = bVisible;
		}

		/// <summary>The scene stays loaded on the engine: nothing is held here to free</summary>
		public virtual void Dispose()
		{
		}

		private List<BLWebTag> m_lstTags = new List<BLWebTag>();
		private List<BLCgTag> m_lstTagObjects = new List<BLCgTag>();
	}

	/// <summary>A scene tag with its text as the graphics were designed</summary>
	public class BLCgTag
	{
		public BLCgTag(string strName, BLWebTag objTag)
		{
			Name = strName;
			OrgText = objTag.Value;
		}

		public string Name { get; private set; }
		public string OrgText { get; private set; }
	}
}
