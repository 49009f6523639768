/*
 * Checks that JSTextHelper's insert helpers, called with false, emit insertBefore on the target's
 * nextSibling and never an insertAfter call.
 */
using WebChartLibrary.Template;
using Xunit;

namespace WebChartLibrary.Tests
{
    public class ScriptTests
    {
        [Fact]
        public void InsertingAfterAnElementPutsTheNewOneBeforeItsNextSibling()
        {
            string byId = JSTextHelper.InsertToElementForId("m1", "newDiv", false);
            string byVar = JSTextHelper.InsertToElementForVar("exParEle", "newDiv", false);

            // The id form is expected to reference messageElement, not the id "m1" passed in.
            Assert.Contains("document.body.insertBefore(newDiv,messageElement.nextSibling);", byId);
            Assert.Contains("document.body.insertBefore(newDiv,exParEle.nextSibling);", byVar);
            Assert.DoesNotContain("insertAfter", byId + byVar);
        }
    }
}
