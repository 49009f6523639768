/*
 * Checks the page-to-host path: after BindObj, each page.Invoke("notify", key) reaches JsNotify in
 * call order, and the call still returns when nothing is subscribed.
 */
using System.Collections.Generic;
using Awesomium.Core;
using DrariBex.Core.Helpers;
using Xunit;

namespace WebChartLibrary.Tests
{
    public class PageToHostTests
    {
        [Fact]
        public void NotifyFromThePageReachesJsNotify()
        {
            var page = new JSObject();
            var host = new UserJSObject();
            var received = new List<string>();
            host.JsNotify += received.Add;
            host.BindObj(page);

            page.Invoke("notify", "u1_cancel");
            page.Invoke("notify", "moreMessage");

            Assert.Equal(new[] { "u1_cancel", "moreMessage" }, received);
        }

        [Fact]
        public void NotifyWithoutSubscriberStillReturns()
        {
            var page = new JSObject();
            new UserJSObject().BindObj(page);

            // The returned JSValue prints as 0 in that case.
            Assert.Equal("0", page.Invoke("notify", "u1_open").ToString());
        }
    }
}
