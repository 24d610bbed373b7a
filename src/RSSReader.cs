using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Net;
using System.IO;

namespace ElectionsPlayer
{
	public class RSSReader
	{
		/// <summary>
		/// Never throws. Any failure is logged and the posts gathered so far are returned, possibly
		/// none. In Title mode every description is dropped.
		/// </summary>
		public static List<NewsInfo> GetHeadlines(string strURL, NewsRssContentType eType = NewsRssContentType.Title)
		{
			var posts = new List<NewsInfo>();

			//if URL is empty return blank post collection.
			if (string.IsNullOrEmpty(strURL))
				return posts;

			try
			{
				XDocument doc;
				if (RSSReader.getCredentials(strURL, out string userid, out string password))
				{
					XmlUrlResolver res = new XmlUrlResolver();
					res.Credentials = new NetworkCredential(userid, password);
					XmlReaderSettings settings = new XmlReaderSettings();
					settings.XmlResolver = res;
					using (XmlReader reader = XmlReader.Create(strURL, settings))
						doc = XDocument.Load(reader);
				}
				else
					doc = XDocument.Load(strURL);

				// The root name is compared case-insensitively. A feed whose root is not rss
				// yields an empty list.
				if (doc.Root.Name.ToString().ToLower().Equals("rss"))
				{
					foreach (var item in from item in doc.Descendants("item") select new { item })
					{
						string strTitle = "";
						string strDescription = "";
						string strURLKey = "";
						bool bPostError = false;

						// A missing title element throws here. That one post is then logged and
						// skipped, while the rest of the feed goes on.
						try
						{
							//get title value
							strTitle = item.item.Element("title").Value.Replace("\"", "");
							strTitle = strTitle.Trim();

							//get description value - this changes depending on the service provider!!!
							if(item.item.Element("description") != null)
							{ 
								strDescription = (string)item.item.Element("description"); 
							}
							else if (item.item.Element("abstract") != null)
							{ 
								strDescription = (string)item.item.Element("abstract");
							}
							else
							{
								//if still no description found, there is a last option in AP RSS feed
								XNamespace content = "http://purl.org/rss/1.0/modules/content/";
								if (item.item.Element(content + "encoded") != null)
								{
									strDescription = (string)item.item.Element(content + "encoded");
								}
							}
								
						}
						catch (Exception ex)
						{
							//set error flag to 'true' so this post can be skipped
							bPostError = true;

							//log error for detail
							BLSoft.ErrorLog.LogError(string.Format("RSS:GetHeadlines({0}) - Exception encountered while processing post '{1}'. Reason: ", stripCredentials(strURL), item.item.Name) + ex.Message);
						}

						if (eType == NewsRssContentType.Title)
							strDescription = "";	//titles only

						if (!bPostError)
						{
							// An item with neither a title nor a description is not added.
							if (strTitle.Length > 0 || strDescription.Length > 0)
							{
								//use reader utilities code to replace p with two line breaks.
								if (strDescription.Length > 0)
								{
									strDescription = strDescription.Replace("\"", "");
									// In C# "\\n" is a backslash followed by n, so the text keeps
									// those two characters rather than a newline.
									strDescription = strDescription.Replace("</p><p>", "\\n\\n");		//do this before stripping HTML code
									strDescription = strDescription.Replace("''", "'");
									strDescription = System.Text.RegularExpressions.Regex.Replace(strDescription, "<(.*?)>", "");
									// Decoding comes after the tag strip, so an encoded &lt;b&gt;
									// survives as literal text instead of being removed.
									strDescription = WebUtility.HtmlDecode(strDescription.Trim());

								}
								
								//get URL key out if possible - may fail due to missing value in feed.
								try
								{
									// A missing guid leaves the key empty, and the post is still
									// added.
									strURLKey = item.item.Element("guid").Value.Replace("\"", "");
									strURLKey = strURLKey.Trim();
								}
								catch
								{ }

								posts.Add(new NewsInfo(strURLKey, strTitle, strDescription, strURL));
							}
						}
					}
				}
			}
			catch (Exception ex) 
			{
				// The URL is logged without credentials so the password never reaches the log.
				BLSoft.ErrorLog.LogError("RSS:GetHeadlines(" + stripCredentials(strURL) + ") failed. Reason: " + ex.Message);
			}

			return posts;
		}


		private static bool getCredentials(string url, out string userid, out string password)
		{
			userid = "";
			password = "";

			if(url.Contains('@'))
			{
				int iPos = url.IndexOf("://");
				userid = url.Substring(iPos + 3, url.IndexOf('@') - iPos - 3);
				string[] strPieces = userid.Split(':');
				if (strPieces.Length == 2)
				{
					userid = strPieces[0];
					password = strPieces[1];
					return true;
				}
			}

			return false;
		}

		private static string stripCredentials(string url)
		{
			int iPos = url.IndexOf("://");
			int iAt = url.IndexOf('@');
			if (iPos >= 0 && iAt > iPos)
				return url.Substring(0, iPos + 3) + url.Substring(iAt + 1);

			return url;
		}

	}
}
