/*
 * Holds one project's path, its file-derived name and its list of scene objects, and disposes
 * those scenes when it is disposed. Construction always yields an empty, valid project, since
 * loadProject only clears the list and returns true; scenes are added later through the Scenes
 * setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Chameleon.API;

namespace ElectionsPlayer
{
    public class BLWebProject : IDisposable
    {
        public BLWebProject(string project)
        {
            Project = project;
            IsValid = loadProject();
        }

        ~BLWebProject()
        {
				dispose(false);
        }

        public void Close()
        {
            Dispose();
        }

		  public void Dispose()
		  {
				dispose(true);
				GC.SuppressFinalize(this);
			}

			private bool	m_bDisposed = false;
			/// <summary>
			/// The finalizer passes false and only sets the flag, so scenes are disposed solely
			/// through Dispose or Close; the flag makes repeat calls do nothing.
			/// </summary>
			private void dispose(bool disposing)
			{
				if (m_bDisposed == false)
				{
					// Free managed resources
					if (disposing == true)
					{
						if (m_lstScenes.Count > 0)
						{
							foreach (BLWebScene item in m_lstScenes)
								item.Dispose();
							m_lstScenes.Clear();
						}
					}

					m_bDisposed = true;
				}
			}

			public bool IsValid { get; private set; }
        public int SceneCount { get { return m_lstScenes.Count; } }
		  public List<BLWebScene> Scenes
		  {
				get { return m_lstScenes; }
				// Assigning appends the given scenes to the existing list rather than replacing
				// it.
				set { m_lstScenes.AddRange(value); }
			}
        public string Name { get { return m_strName; } }
        public string Project
        {
            get { return m_strProjectPath; }
            // The name is the file name without directory or extension; for example,
            // "shows/Results.cgp" gives "Results".
            private set { m_strProjectPath = value;  m_strName = System.IO.Path.GetFileNameWithoutExtension(m_strProjectPath);  }
        }
        public BLWebScene GetScene(string strSceneName)
        {
            // Matches the scene name case-insensitively and returns the first match or null.
            return m_lstScenes.Where(s => s.Name.Equals(strSceneName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        // Private members
        private string  m_strProjectPath = "";
        private string m_strName = "";
        private List<BLWebScene> m_lstScenes = new List<BLWebScene>();

        // Private methods
        private bool loadProject()
        {
            m_lstScenes.Clear();

            return true;
        }
    }
}
