// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the page view (a TabControl) and its pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
	public class RadPageViewPage : TabPage
	{
		private Image m_img;

		/// <summary>The image shown on the page's tab.</summary>
		public Image Image
		{
			get { return m_img; }
			set
			{
				m_img = value;
				RadPageView pvOwner = Parent as RadPageView;
				if (pvOwner != null)
					pvOwner.showPageImage(this);
			}
		}
	}

	public class RadPageViewPageCollection : IEnumerable<RadPageViewPage>
	{
		private readonly RadPageView m_pvOwner;

		internal RadPageViewPageCollection(RadPageView pvOwner)
		{
			m_pvOwner = pvOwner;
		}

		public int Count => m_pvOwner.TabPages.Count;

		public RadPageViewPage this[int nIndex] => (RadPageViewPage)m_pvOwner.TabPages[nIndex];

		public void Add(RadPageViewPage page)
		{
			m_pvOwner.TabPages.Add(page);
		}

		public void Remove(RadPageViewPage page)
		{
			m_pvOwner.TabPages.Remove(page);
		}

		public void Clear()
		{
			m_pvOwner.TabPages.Clear();
		}

		public IEnumerator<RadPageViewPage> GetEnumerator()
		{
			foreach (TabPage page in m_pvOwner.TabPages)
				yield return (RadPageViewPage)page;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class RadPageView : TabControl
	{
		private readonly Dictionary<Image, string> m_dctImageKeys = new Dictionary<Image, string>();

		public RadPageView()
		{
			ShowToolTips = true;
			Pages = new RadPageViewPageCollection(this);
		}

		public RadPageViewPageCollection Pages { get; }

		public RadPageViewPage SelectedPage
		{
			get { return SelectedTab as RadPageViewPage; }
			set { SelectedTab = value; }
		}

		public event EventHandler SelectedPageChanged;

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			SelectedPageChanged?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			RadPageViewPage page = e.Control as RadPageViewPage;
			if (page != null && page.Image != null)
				showPageImage(page);
		}

		/// <summary>Puts the page's image into this view's image list and shows it on the page's tab.</summary>
		internal void showPageImage(RadPageViewPage page)
		{
			if (page.Image == null)
			{
				page.ImageKey = "";
				return;
			}

			if (ImageList == null)
				ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };

			string strKey;
			if (!m_dctImageKeys.TryGetValue(page.Image, out strKey))
			{
				strKey = "img" + m_dctImageKeys.Count;
				m_dctImageKeys.Add(page.Image, strKey);
				ImageList.Images.Add(strKey, page.Image);
			}
			page.ImageKey = strKey;
		}
	}
}
