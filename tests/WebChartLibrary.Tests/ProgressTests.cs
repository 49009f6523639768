/*
 * Checks UpDownloadFileProcessChanged through the stub control, which stores scripts instead of
 * running them: a single script sets the bar width and replaces the download link with a cancel
 * option, and nothing is sent while IsDocumentReady is false.
 */
using Awesomium.Windows.Controls;
using Xunit;

namespace WebChartLibrary.Tests
{
    public class ProgressTests
    {
        [Fact]
        public void ProgressSetsTheBarAndPutsCancelInPlaceOfTheDownloadLink()
        {
            var browser = new WebControl { IsDocumentReady = true };

            new WebChartHelper(browser).UpDownloadFileProcessChanged("f1", "40%");

            string script = Assert.Single(browser.Scripts);
            Assert.Contains("document.getElementById('f1_bar')", script);
            Assert.Contains("processElement.style.width='40%'", script);
            Assert.Contains("document.getElementById('f1_downloadfile')", script);
            // The replacement is the cancel option without an id, escaped for a single-quoted
            // JavaScript string, so each quote and apostrophe carries a backslash.
            Assert.Contains(@"parentDownloadElement.innerHTML='<font class=\""optionname\"" onclick=\""jsobject.notify(\'f1_cancel\')\""", script);
            Assert.Contains("取消</font>';", script);
        }

        [Fact]
        public void ProgressSendsNothingBeforeTheDocumentIsReady()
        {
            // IsDocumentReady defaults to false.
            var browser = new WebControl();

            new WebChartHelper(browser).UpDownloadFileProcessChanged("f1", "40%");

            Assert.Empty(browser.Scripts);
        }
    }
}
