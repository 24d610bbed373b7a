/*
 * Checks RSSReader.GetHeadlines on a feed file from the test data: Story content gives each item's
 * title and plain description, while Title content gives titles with empty news. A path to a file
 * that does not exist gives an empty list.
 */
using System;
using System.IO;
using System.Linq;
using ElectionsPlayer;
using Xunit;

namespace ElectionsPlayer.Tests
{
	public class RSSReaderTests
	{
		[Fact]
		public void GetHeadlines_ReadsTitlesWithPlainDescriptionsOrTitlesOnlyOfALocalFeed()
		{
			string strFeed = DatabaseFixture.DataFile("news.xml");

			var lstNews = RSSReader.GetHeadlines(strFeed, NewsRssContentType.Story);

			Assert.Equal(2, lstNews.Count);
			Assert.Equal("Polls close across the province", lstNews[0].Title);
			// The doubled backslashes mean the expected text holds the two characters backslash
			// and n, not line breaks.
			Assert.Equal("Counting has begun\\n\\nin all 5 ridings.", lstNews[0].News);
			Assert.Equal("news-2", lstNews[1].StringID);

			var lstTitles = RSSReader.GetHeadlines(strFeed, NewsRssContentType.Title);
			Assert.Equal(new[] { "Polls close across the province", "Turnout tops 60 percent" }, lstTitles.Select(n => n.Title));
			Assert.All(lstTitles, n => Assert.Empty(n.News));
		}

		[Fact]
		public void GetHeadlines_ReturnsNoneForAMissingFeed()
		{
			Assert.Empty(RSSReader.GetHeadlines(Path.Combine(Path.GetTempPath(), "no-such-feed.xml")));
		}
	}
}
