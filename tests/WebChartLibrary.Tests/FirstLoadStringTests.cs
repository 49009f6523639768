/*
 * Checks the helper's strings for first-loaded messages, link cards and time rows: each keeps its
 * content and its uuid id on one line, with no ok anchor. The helper is built with a null control,
 * and only its returned strings are checked.
 */
using System;
using Xunit;

namespace WebChartLibrary.Tests
{
    public class FirstLoadStringTests
    {
        private readonly WebChartHelper helper = new WebChartHelper(null);

        /// <summary>
        /// Shared rules: content and id present, no ok anchor, no line feed.
        /// </summary>
        private static void AssertFirstLoad(string html, string uuid, string content)
        {
            Assert.Contains(content, html);
            Assert.Contains("id=\"" + uuid + "\"", html);
            Assert.DoesNotContain("<a id=\"ok\">", html);
            Assert.DoesNotContain("\n", html);
        }

        [Fact]
        public void MessagesCarryTheirContentOnOneLine()
        {
            string sent = helper.GetSendTextString("me.png", "你好", "m1", 0, false);
            AssertFirstLoad(sent, "m1", "你好");
            Assert.Contains("id=\"m1_Content\"", sent);
            Assert.Contains("id=\"m1_LoadState\"", sent);
            Assert.Contains("class=\"chat_content_avatar_self\" src=\"me.png\"", sent);
            Assert.Contains("textRightClick('m1_mouseclick')", sent);

            // With the last argument true, the sender's name appears in the HTML.
            string inGroup = helper.GetReceiveTextString("li.png", "在吗", "m2", "李四", true);
            AssertFirstLoad(inGroup, "m2", "在吗");
            Assert.Contains("李四", inGroup);
            Assert.Contains("class=\"chat_content_avatar\" src=\"li.png\"", inGroup);
            // The same message with the last argument false must not contain the name anywhere.
            Assert.DoesNotContain("李四", helper.GetReceiveTextString("li.png", "在吗", "m2", "李四", false));

            AssertFirstLoad(helper.GetReceiveNoticeString("n1", "对方已下线"), "n1", "对方已下线");
        }

        [Fact]
        public void LinkCardPointsAtTheAddress()
        {
            string link = helper.GetLinkText("me.png", "l1", true, "标题", "", "描述", "", false, "example.org/a");
            AssertFirstLoad(link, "l1", "标题");
            Assert.Contains("href=\"http://example.org/a\"", link);
            Assert.Contains("src=\"./FileType/link.png\"", link);
            Assert.Contains("href=\"https://example.org\"", helper.GetLinkText("me.png", "l1", true, "标题", "i.png", "描述", "", false, "https://example.org"));

            // A null address gives an empty href; the given icon i.png is used, and the
            // description must appear.
            string noAddress = helper.GetLinkText("li.png", "l2", false, "标题", "i.png", "描述", "李四", true, null);
            AssertFirstLoad(noAddress, "l2", "描述");
            Assert.Contains("href=\"\"", noAddress);
            Assert.Contains("src=\"i.png\"", noAddress);
        }

        [Fact]
        public void TimesShowDateWeekdayAndTime()
        {
            // Export times show date, weekday and time: 2024-03-04 is a Monday, and 2024-03-10 is
            // a Sunday, index 0 of the weekday table.
            Assert.Contains(">2024-03-04 星期一 09:05<", helper.GetReceiveTimeMsgStringForExport("t1", new DateTime(2024, 3, 4, 9, 5, 0)));
            Assert.Contains(">2024-03-10 星期日 23:59<", helper.GetReceiveTimeMsgStringForExport("t1", new DateTime(2024, 3, 10, 23, 59, 0)));

            // Not today, so the full date is shown, with no weekday.
            string time = helper.GetReceiveTimeMsgString("t2", new DateTime(2024, 3, 4, 9, 5, 0));
            Assert.Contains("id=\"t2\" class=\"timeDiv\">2024-03-04 09:05<", time);
            // DateTime.Today keeps this check true whatever day the test runs: today's 08:30 shows
            // only the time.
            Assert.Contains(">08:30<", helper.GetReceiveTimeMsgString("t3", DateTime.Today.AddHours(8.5)));
        }
    }
}
