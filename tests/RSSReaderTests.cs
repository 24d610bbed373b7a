using System;
using System.IO;
using ElectionsPlayer;
using Xunit;

namespace ElectionsPlayer.Tests
{
	public class RSSReaderTests
	{
		[Fact]
		public void GetHeadlines_ReadsTitlesAndPlainDescriptionsOfALocalFeed()
		{
			string strFeed = DatabaseFixture.DataFile("news.xml");

			var lstNews = RSSReader.GetHeadlines(strFeed, NewsRssContentType.Story);

			Assert.Equal(2, lstNews.Count);
			Assert.Equal("Polls close across the province", lstNews[0].Title);
			Assert.Equal("Counting has begun\\n\\nin all 5 ridings.", lstNews[0].News);
			Assert.Equal("news-2", lstNews[1].StringID);
		}

		[Fact]
		public void GetHeadlines_ReturnsNoneForAMissingFeed()
		{
			Assert.Empty(RSSReader.GetHeadlines(Path.Combine(Path.GetTempPath(), "no-such-feed.xml")));
		}
	}
}
