/*
 * Checks the file card HTML: the ids and the receive and save-as options of a received group file,
 * the tip and options each FileState picks, icon lookup by extension, and the notify key of the
 * failure mark. The assertions match exact fragments of the built strings, so changing the
 * attribute order or spacing in HtmlTextHelper breaks them.
 */
using System;
using System.IO;
using WebChartLibrary.Template;
using Xunit;

namespace WebChartLibrary.Tests
{
    public class FileCardTests
    {
        private static string Option(string uuid, string action, string text)
        {
            // Matches an option from its onclick onward, leaving out the opening font tag and any
            // id, so one helper fits options both with and without an id.
            return string.Format("onclick=\"jsobject.notify('{0}_{1}')\" style=\"cursor:pointer\">{2}</font>", uuid, action, text);
        }

        [Fact]
        public void ReceivedFileOffersReceiveAndSaveAs()
        {
            // The helper is built with a null control; only the returned string is checked.
            string html = new WebChartHelper(null).GetGroupRecvFileString("li.png", "f1", "报告.docx", "12KB", "李四", false, true);

            foreach (string id in new[] { "f1", "f1_Content", "f1_panel", "f1_stateTip", "f1_option" })
            {
                Assert.Contains("id=\"" + id + "\"", html);
            }
            Assert.Contains("报告.docx", html);
            Assert.Contains("12KB", html);
            // Only the receive option carries the _downloadfile id, and the expected text fixes
            // the attribute order as id, class, onclick.
            Assert.Contains("<font id=\"f1_downloadfile\" class=\"optionname\" " + Option("f1", "download", "接收"), html);
            Assert.Contains(Option("f1", "saveAs", "另存为"), html);
            // This card must come without a progress bar.
            Assert.DoesNotContain("f1_bar", html);
        }

        [Fact]
        public void StateTextsAndOptionsFollowTheFileState()
        {
            // isHistory is false here, so the card has a bar.
            string uploading = HtmlTextHelper.GetContentForFileLoad("f2", "file:///a.png", "1MB", "a.zip", false, FileState.Uploading, true, false);
            Assert.Contains("id=\"f2_bar\"", uploading);
            Assert.Contains(">正在发送</span>", uploading);
            Assert.Contains(Option("f2", "cancel", "取消"), uploading);

            string complete = HtmlTextHelper.GetContentForFileLoad("f3", "file:///a.png", "1MB", "a.zip", false, FileState.DownLoadComplate, false, false);
            Assert.Contains(">已完成</span>", complete);
            // Fixes the order as open, then openFolder, with no space between the two font tags.
            Assert.Contains(Option("f3", "open", "打开") + "<font class=\"optionname\" " + Option("f3", "openFolder", "打开文件夹"), complete);

            // None with isSend true takes the default branch, giving open and openFolder and no
            // receive link; isOffline true adds the 离线文件 label.
            string offline = HtmlTextHelper.GetContentForOfflineFileLoad("f4", "file:///a.png", "1MB", "a.zip", false, FileState.None, true, true, false);
            Assert.Contains("离线文件", offline);
            Assert.Contains(Option("f4", "openFolder", "打开文件夹"), offline);
            Assert.DoesNotContain("downloadfile", offline);
        }

        [Fact]
        public void FileIconsComeFromTheFolderByExtension()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // An empty file is enough, since GetFileTypeURL only checks that the icon exists.
            File.WriteAllBytes(Path.Combine(folder, "docx.png"), new byte[0]);

            // Upper-case DOCX still finds docx.png because the extension is lower-cased.
            Assert.Equal(Path.Combine(folder, "docx.png"), HtmlTextHelper.GetFileTypeURL("报告.DOCX", true, folder));
            Assert.Equal(Path.Combine(folder, "file.png"), HtmlTextHelper.GetFileTypeURL("a.xyz", true, folder));
            // A name without an extension falls back to file.png.
            Assert.Equal(Path.Combine(folder, "file.png"), HtmlTextHelper.GetFileTypeURL("README", true, folder));
            Assert.Equal(Path.Combine(folder, "folder.png"), HtmlTextHelper.GetFileTypeURL("资料", false, folder));

            string defaultIcon = HtmlTextHelper.GetFileTypeURL("a.xyz", true);
            Assert.True(Path.IsPathRooted(defaultIcon));
            // The last 17 characters are FileType, a separator and file.png (8 + 1 + 8), so this
            // checks the default folder without fixing the startup path.
            Assert.Equal(Path.Combine("FileType", "file.png"), defaultIcon.Substring(defaultIcon.Length - 17));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FailureMarkNotifiesItsType()
        {
            // Each member name goes into the notify key unchanged.
            Assert.Contains("jsobject.notify('m1_SendFailed')", HtmlTextHelper.Msg_State_TimeOut("m1", MsgTimeOutType.SendFailed));
            Assert.Contains("jsobject.notify('m1_UploadFailed')", HtmlTextHelper.Msg_State_TimeOut("m1", MsgTimeOutType.UploadFailed));
            Assert.Contains("jsobject.notify('m1_DownloadImageFailed')", HtmlTextHelper.Msg_State_TimeOut("m1", MsgTimeOutType.DownloadImageFailed));
        }
    }
}
