// Stand-in for Telerik UI for WinForms (commercial, not available here), built on System.Windows.Forms:
// the page view (a TabControl) and its pages.
using System;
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

		/// <summary>The key of this page's image in its view's image list.</summary>
		internal string ImageSlotKey { get; } = Guid.NewGuid().ToString("N");
	}

	public class RadPageViewPageCollection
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
			// Mono's TabControl throws when its pages go while one of their controls is the active one
			IContainerControl ctnrOwner = m_pvOwner.GetContainerControl();
			if (ctnrOwner != null && m_pvOwner.Contains(ctnrOwner.ActiveControl))
				ctnrOwner.ActiveControl = m_pvOwner;
			m_pvOwner.TabPages.Clear();
		}
	}

	public class RadPageView : TabControl
	{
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

		/// <summary>Puts the page's image into this view's image list (one slot per page) and shows it on its tab.</summary>
		internal void showPageImage(RadPageViewPage page)
		{
			if (ImageList == null)
			{
				if (page.Image == null)
					return;
				ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
			}

			page.ImageKey = "";
			if (ImageList.Images.ContainsKey(page.ImageSlotKey))
				ImageList.Images.RemoveByKey(page.ImageSlotKey);
			if (page.Image == null)
				return;
			ImageList.Images.Add(page.ImageSlotKey, page.Image);
			page.ImageKey = page.ImageSlotKey;
		}
	}
}
