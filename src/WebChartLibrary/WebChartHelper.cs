/*
 * Shows a chat transcript inside an Awesomium WebControl by building JavaScript strings and
 * running them in the loaded page. Public methods turn message data (text, links, images, sound,
 * files, notices, times) into HTML through HtmlTextHelper. They then pass it to a few private DOM
 * helpers (InsertElement, InsertOrReviseElement, InsertMoreElement, ReviseElement), which wrap it
 * in script fragments from JSTextHelper. Most scripts are queued with
 * Application.Current.Dispatcher.BeginInvoke onto EvaluateScriptMethod, which drops a script
 * whenever the document is not ready and swallows its errors. Methods whose names start with Get
 * return HTML wrapped in a div instead of changing the page, apart from the GetMore methods, which
 * insert into the page. The page itself holds all state: it must define functions such as
 * getScrollPos, scrollToPos and getClass, and the code relies on marker elements with the ids ok,
 * newOk and moreMessage.
 */
using System;
using System.IO;
using System.Windows;
using WebChartLibrary.Template;
using Awesomium.Windows.Controls;
using Awesomium.Core;
using System.Windows.Controls;
using HtmlAgilityPack;
using System.Windows.Threading;

namespace WebChartLibrary
{
    /// <summary>
    /// Keeps no message state of its own apart from the control reference. Queued scripts run on
    /// the UI dispatcher in the order they were queued, so the order in which callers invoke these
    /// methods is the order in which the page changes.
    /// </summary>
    public class WebChartHelper : IDisposable
    {
        /// <summary>
        /// May be null; every script path that touches it checks for null first and skips the
        /// script instead of throwing.
        /// </summary>
        private WebControl browser;
        /// <summary>
        /// Static, so one value is shared by every WebChartHelper instance; assigning it through
        /// any instance changes it for all of them.
        /// </summary>
        public static double dsize = 14;
        private double _contactHeight;

        public string HtmlTemplatePath { get; set; }

        /// <summary>
        /// Only stores the control; no script runs here, and the page must finish loading before
        /// any script in this class has an effect.
        /// </summary>
        public WebChartHelper(WebControl webbrowser)
        {
            this.browser = webbrowser;
        }

        public void InitData()
        {
            
        }

        /// <summary>
        /// Dispatcher.BeginInvoke and Invoke take a Delegate, and a method group cannot be passed
        /// as Delegate directly, so this concrete delegate type wraps EvaluateScriptMethod for
        /// queuing.
        /// </summary>
        private delegate void EvaluateScriptDelegate(string js);
        /// <summary>
        /// Target of nearly every queued script. A call made before the page reports ready is
        /// discarded, not retried, and nothing tells the caller that it was dropped.
        /// </summary>
        public void EvaluateScriptMethod(string js)
        {
            // Any exception from the script call is caught and ignored, so a broken script leaves
            // the page unchanged without any error reaching the caller.
            try
            {
                if (browser != null && browser.IsDocumentReady)
                {
                    browser.ExecuteJavascript(js);
                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Same reason as EvaluateScriptDelegate, but for the synchronous Dispatcher.Invoke call in
        /// CheckScrool, which needs the script's return value.
        /// </summary>
        private delegate JSValue EvaluateScriptWithRetDelegate(string js);
        /// <summary>
        /// Runs the script and returns its value. Unlike EvaluateScriptMethod it has no try block,
        /// so script errors reach the caller, which is CheckScrool.
        /// </summary>
        public JSValue EvaluateScriptWithRetMethod(string js)
        {
            if (browser != null && browser.IsDocumentReady)
            {
                return browser.ExecuteJavascriptWithResult(js);
            }
            // The string converts implicitly to a JSValue, so a page that is not ready yields a
            // non-boolean value, and CheckScrool then returns false.
            return "";
        }

        public void Dispose()
        {
        }

        #region 网页元素操作
        /// <summary>
        /// 转义节点内容，使其能放进js的双引号字符串
        /// </summary>
        private static string EscapeForScript(string html)
        {
            // Backslashes are doubled first so that the backslashes added for quotes are not
            // doubled again. CRLF pairs are removed, while a lone CR or LF becomes an escape
            // sequence. Example: a"b\c + CRLF + x + LF + y becomes a\"b\\cx\ny.
            return html.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r\n", "").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        //插入节点
        /// <summary>
        /// 插入节点
        /// </summary>
        /// <param name="newElementHtml">要插入的节点内容</param>
        /// <param name="hrefType">默认定位到ok节点</param>
        private void InsertElement(string newElementHtml, DrariBex.Core.Helpers.HrefType hrefType)
        {
            // Null, empty or whitespace-only HTML leaves the page untouched and queues nothing.
            if (string.IsNullOrWhiteSpace(newElementHtml))
            {
                return;
            }
            // Escaping must come before the HTML is put into the script, because
            // JSTextHelper.CreateDiv places it inside a double-quoted JavaScript string.
            newElementHtml = EscapeForScript(newElementHtml);
            // The same temporary name is used by every insert. The scripts run one at a time in
            // queue order, so each one creates, places and finishes with its newDiv before the
            // next one runs.
            string elementUUID = "newDiv";
            string js = "";
            js +=
                JSTextHelper.CreateDiv(elementUUID, newElementHtml);

            js += JSTextHelper.InsertElementToBody(elementUUID);

            // Scroll handling: NewHref adds the fragment for a newOk anchor next to the new
            // element; NormalHref clears the new-message marker, locates ok and removes newOk;
            // NoHref adds nothing.
            switch (hrefType)
            {
                case DrariBex.Core.Helpers.HrefType.NewHref: js += JSTextHelper.CreateAnchorBeforeElement(elementUUID, "newOk"); break;
                case DrariBex.Core.Helpers.HrefType.NormalHref: js += JSTextHelper.setNewMessageEleNull(); js += JSTextHelper.LocationElement("ok"); js += JSTextHelper.RemoveElement("newOk"); break;
                case DrariBex.Core.Helpers.HrefType.NoHref: break;
            }
            // The ok marker is removed after every insert, whatever hrefType was passed, once the
            // switch above has had its chance to locate it.
            js += JSTextHelper.RemoveElement("ok");
            //滚动页面保证新插入节点在显示范围内

            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            // Returns at once; the script runs later on the UI thread, so the page has not changed
            // yet when this method returns.
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        //插入节点
        private void InsertElementBefore(string uid, string newElementHtml, DrariBex.Core.Helpers.HrefType hrefType)
        { 
            // Unlike InsertElement there is no empty check here; a null newElementHtml makes
            // EscapeForScript throw a NullReferenceException before anything is queued.
            newElementHtml = EscapeForScript(newElementHtml);
            string elementUUID = "newDiv";
            string js = "";
            js +=
                JSTextHelper.CreateDiv(elementUUID, newElementHtml);

            // The new element is positioned with uid as the reference node; the scroll cases that
            // follow match InsertElement.
            js += JSTextHelper.InsertToElementForId(uid, elementUUID, true);
            switch (hrefType)
            {
                case DrariBex.Core.Helpers.HrefType.NewHref: js += JSTextHelper.CreateAnchorBeforeElement(elementUUID, "newOk"); break;
                case DrariBex.Core.Helpers.HrefType.NormalHref: js += JSTextHelper.setNewMessageEleNull(); js += JSTextHelper.LocationElement("ok"); js += JSTextHelper.RemoveElement("newOk"); break;
                case DrariBex.Core.Helpers.HrefType.NoHref: break;
            }
            js += JSTextHelper.RemoveElement("ok");
            //滚动页面保证新插入节点在显示范围内

            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
           
        }

        /// <summary>
        /// 插入或修改节点
        /// </summary>
        /// <param name="newElementHtml">要插入的节点内容</param>
        /// <param name="hrefType">是否滚动</param>
        private void InsertOrReviseElement(string uuid, string newElementHtml, DrariBex.Core.Helpers.HrefType hrefType)
        {
            // Null is passed on unescaped to JSTextHelper.ReviseElement; only a non-null value is
            // escaped.
            if (newElementHtml != null)
            {
                newElementHtml = EscapeForScript(newElementHtml);
            }

            string elementUUID = "newDiv";
            bool isNew = false;
            string js = "";
            // isNew is set by the C# call while the script text is being built, before anything
            // runs in the page, and it decides whether the insert fragment is added.
            js += JSTextHelper.ReviseElement(elementUUID, uuid, newElementHtml, true, true, "", out isNew);
            // When the element is not new, only the revise fragment is used, so calling again with
            // the same uuid goes through the revise path and no second insert fragment is added.
            if (isNew)
            {
                //插入新节点
                js += JSTextHelper.InsertElementToBody(elementUUID);
            }
            // Same scroll cases as InsertElement, applied after the revise or insert fragment so
            // that the markers can refer to the element that was just placed.
            switch (hrefType)
            {
                case DrariBex.Core.Helpers.HrefType.NewHref: js += JSTextHelper.CreateAnchorBeforeElement(elementUUID, "newOk"); break;
                case DrariBex.Core.Helpers.HrefType.NormalHref: js += JSTextHelper.setNewMessageEleNull(); js += JSTextHelper.LocationElement("ok"); js += JSTextHelper.RemoveElement("newOk"); break;
                case DrariBex.Core.Helpers.HrefType.NoHref: break;
            }
            js += JSTextHelper.RemoveElement("ok");
            //滚动页面保证新插入节点在显示范围内
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 插入最早加载更多消息的节点
        /// </summary>
        private void InsertMoreElement(string newElementHtml)
        {
            // A null value skips escaping and goes straight to JSTextHelper.CreateDiv.
            if (newElementHtml != null)
            {
                newElementHtml = EscapeForScript(newElementHtml);
            }
            string elementUUID = "newDiv";

            string js = "";
            js +=
                JSTextHelper.CreateDiv(elementUUID, newElementHtml);

            // Used for older history loaded on demand, so the element goes to the start through
            // InsertElementToFirstChild and no scroll case is applied.
            js += JSTextHelper.InsertElementToFirstChild(elementUUID);
            // ok is still removed, so a marker contained in the inserted HTML does not remain in
            // the page.
            js += JSTextHelper.RemoveElement("ok");

            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 清除指定节点之后的所有节点
        /// </summary>
        public void ClearAfterNode(string uuid)
        {
            string js = "";


            // childNodes is a live list: removing a node shifts the later ones down, which is why
            // the loop below advances i only when nothing was removed.
            js += "var elements = document.body.childNodes;";
            js += "var sign = false;";//标志指定节点的后续节点
            // No increment in the for header; each branch decides whether i moves on.
            js += "for (var i = 0; i < elements.length;)";
            js += "{ ";
            // Text nodes and other nodes with no innerHTML are skipped and never removed, even
            // after the match has been found.
            js += " if(elements[i].innerHTML){";
            // The match is a substring test on innerHTML, so any element that contains the uuid
            // counts, including elements found after the first match; those are kept as well.
            js += "       if (elements[i].innerHTML.indexOf('"+uuid+"') != -1)";
            js += "       {";
            // Once set, the flag stays true for the rest of the loop, so every later element node
            // that does not contain the uuid is removed.
            js += "           sign = true;";//对标志位赋值
            js += "           i++;";
            js += "           continue;";
            js += "       }";
            js += "      if (sign)";//遍历后续节点
            js += "       {";
            // i is not increased after the removal, because the next node has moved down into
            // index i.
            js += "           document.body.removeChild(elements[i]);";//删除后续节点
            js += "       }";
            js += "       else";
            js += "       {";
            js += "           i++;";//寻找满足条件的节点
            js += "       }";
            js += "   }";
            js += " else";
            js += " {";
            js += "     i++;";
            js += " }";
            js += "}";
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);

        }

        /// <summary>
        /// 修改尾结点
        /// </summary>
        private void ReviseElement(string uuid, string newElementHtml, DrariBex.Core.Helpers.HrefType hrefType, bool isChangeClass = false, string newClassName = null, bool isWithdrawMessage = false)
        {
            if (newElementHtml != null)
            {
                newElementHtml = EscapeForScript(newElementHtml);
            }
            // ReviseElement uses editDiv, not newDiv, as its temporary name, and calls
            // JSTextHelper.ReviseElement with false as the fourth argument, where
            // InsertOrReviseElement passes true.
            string elementUUID = "editDiv";
            bool isNew = false;
            string js = "";
            // isWithdrawMessage chooses JSTextHelper.ReviseElementForWithDraw, which takes no
            // class-change arguments; isChangeClass and newClassName are used only in the normal
            // branch.
            if (!isWithdrawMessage)
            {
                js += JSTextHelper.ReviseElement(elementUUID, uuid, newElementHtml, false, isChangeClass, newClassName, out isNew);
            }
            else
            {
                js += JSTextHelper.ReviseElementForWithDraw(elementUUID, uuid, newElementHtml, out isNew);
            }

            // Only NormalHref scrolls here; NewHref adds nothing, unlike the insert methods,
            // because revising does not place a new element.
            switch (hrefType)
            {
                case DrariBex.Core.Helpers.HrefType.NormalHref:
                    js += JSTextHelper.setNewMessageEleNull();
                    js += JSTextHelper.LocationElement("ok");
                    js += JSTextHelper.RemoveElement("newOk");
                    break;
                case DrariBex.Core.Helpers.HrefType.NewHref:
                    break;
                case DrariBex.Core.Helpers.HrefType.NoHref: break;
            }
            js += JSTextHelper.RemoveElement("ok");

            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 清除网页中选择的内容
        /// </summary>
        public void ClearSelect()
        {
            // Only the script text comes from JSTextHelper; it is queued like every other page
            // change.
            string js = JSTextHelper.clearSelect();
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 刷新头像
        /// </summary>
        public void RefreshUserHeader(string header, int type)
        {
            string js = "";

            // header and type are passed through unchanged to JSTextHelper.RefreshUserHeader.
            js += JSTextHelper.RefreshUserHeader(header, type);
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 刷新头像
        /// </summary>
        public void RefreshGroupFriendHeader(string header,string oldheader)
        {
            string js = "";
            // oldheader is passed with the new header to JSTextHelper.RefreshGroupFriendHeader.
            js += JSTextHelper.RefreshGroupFriendHeader(header,oldheader);
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 滚动到某一节点
        /// </summary>
        public void ScrollViewToElement(DrariBex.Core.Helpers.HrefType hrefType)
        {
            string js = "";
            switch (hrefType)
            {
                // NewHref locates the newOk anchor and then removes it, so each newOk anchor can
                // be used for scrolling only once.
                case DrariBex.Core.Helpers.HrefType.NewHref: js += JSTextHelper.LocationElement("newOk"); js += JSTextHelper.RemoveElement("newOk"); break;
                // NormalHref locates ok and leaves newOk in place; SetHrefNull below removes it.
                case DrariBex.Core.Helpers.HrefType.NormalHref: js += JSTextHelper.LocationElement("ok"); break;
                case DrariBex.Core.Helpers.HrefType.NoHref: break;
            }
            // ok is removed in every case, including NoHref.
            js += JSTextHelper.RemoveElement("ok");

            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);

            // Queued after the scroll script, so it runs after the scroll has happened; it queues
            // a second script and does not wait for the first one.
            SetHrefNull();
        }

        /// <summary>
        /// Clears the new-message marker and removes newOk. ScrollViewToElement also calls it after
        /// each scroll.
        /// </summary>
        public void SetHrefNull()
        {
            string js = "";
            js += JSTextHelper.setNewMessageEleNull();
            js += JSTextHelper.RemoveElement("newOk");
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 滚动到更多消息栏
        /// </summary>
        public void ScrollViewToMoreMessage()
        {
            string js = "";

            // moreMessage is the id that AddMoreMessage gives its bar, so this scrolls to the bar
            // only while it is in the page.
            js += JSTextHelper.LocationElement("moreMessage");
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 滚动到页面最底端
        /// </summary>
        public void ScrollToEnd()
        {
            string js = "";

            // The second argument is JavaScript text, so the current scroll height is read in the
            // page when the script runs, not in C#.
            js += JSTextHelper.ScrollView("0", "document.body.scrollHeight");
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        public void RemoveElement(string uuid)
        {
            string js = "";

            // The uuid is given to JSTextHelper.RemoveElement unchanged, with no escaping.
            js += JSTextHelper.RemoveElement(uuid);
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 删除读取更多消息栏
        /// </summary>
        public void RemoveMoreMessage()
        {
            // Uses the same moreMessage id that AddMoreMessage sets.
            RemoveElement("moreMessage");
        }


        /// <summary>
        /// 添加加载更多消息节点
        /// </summary>
        public void AddMoreMessage()
        {
            string moreMessageString = HtmlTextHelper.GetContentForMoreMessage();
            // Only double quotes are escaped and CRLF removed here; backslashes and lone line
            // breaks are not handled as EscapeForScript handles them.
            moreMessageString = moreMessageString.Replace("\"", "\\\"").Replace("\r\n", "");
            string js = "";

            // Any earlier bar is removed first, so calling this repeatedly still leaves one
            // moreMessage element.
            js += "var oldElement = document.getElementById('moreMessage');";
            js += "if(oldElement){document.body.removeChild(oldElement);}";
            js += "var div = document.createElement('div');";
            js += "div.setAttribute('id','moreMessage');";
            js += "div.innerHTML=\"" + moreMessageString + "\";";
            js += "var firseElement = document.body.firstChild;";
            // The bar goes before the first child of the body, or is appended when the body is
            // empty, so it always ends up first in the page.
            js += "if(firseElement){document.body.insertBefore(div,firseElement);}else{document.body.appendChild(div);}";
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 修改间隔1分钟以内的时间的位置
        /// </summary>
        /// <param name="dt">将要移动位置的时间</param>
        /// <param name="firstTime">参照时间（一般为之前的时间）</param>
        /// <param name="messageUUID">移动后的目标位置</param>
        public bool MoveTime(string uuid, DateTime dt, DateTime firstTime, String messageUUID)
        {
            // The gap is measured in both directions. Example: 10:00:30 against 10:00:00 is 0.5
            // minutes, so the time is moved and true is returned; 10:01:00 against 10:00:00 is
            // exactly 1.0, which is not below 1, so nothing happens and false is returned.
            if (Math.Abs((dt - firstTime).TotalMinutes) < 1)
            {
                MoveTime(uuid, messageUUID, dt);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a fresh time element from the formatted time and places it relative to the parent
        /// of the element addressed by messageuuid; timeuuid is passed into the time content.
        /// </summary>
        public void MoveTime(string timeuuid, string messageuuid, DateTime time)
        {
            string dateTime = HtmlTextHelper.GetDateTimeFormat(time);
            string timeString = HtmlTextHelper.GetContentForTime(timeuuid, dateTime);
            // Same partial escaping as AddMoreMessage: quotes escaped and CRLF removed.
            timeString = timeString.Replace("\"", "\\\"").Replace("\r\n", "");
            string elementUUID = "newDiv";
            string exParEle = "exParEle";
            string js = "";
            js += JSTextHelper.CreateDiv(elementUUID, timeString);
            // The fragment from GetParentElement stores the parent in the script variable
            // exParEle, and the next fragment refers to it by that name, so the two must stay
            // together and in this order.
            js += JSTextHelper.GetParentElement(messageuuid, exParEle);
            js += JSTextHelper.InsertToElementForVar(exParEle, elementUUID, true);
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 清空页面所有内容
        /// </summary>
        public void ClearDocument()
        {
            string js = "";

            // Queued like the other scripts, so inserts queued before this call still run before
            // the page is cleared.
            js += JSTextHelper.ClearHtmlContent();
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 从webControl获取当前页面的滚动条位置
        /// </summary>
        public void SaveScrollPosition()
        {
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            // getScrollPos must be defined by the page. Its return value is not read here, because
            // EvaluateScriptMethod discards results.
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, "getScrollPos();");
        }

        /// <summary>
        /// 外部设置页面滚动条的位置
        /// </summary>
        /// <param name="pos">滚动条应该的位置</param>
        public void SetScrollPosition(string pos)
        {
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            // pos is put into the call without quotes, so it must be valid JavaScript, for example
            // 120 gives scrollToPos(120);.
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, string.Format("scrollToPos({0});", pos));
        }
        #endregion

        /// <summary>
        /// 文件上传下载进度更新
        /// </summary>
        public void UpDownloadFileProcessChanged(string uuid, string percent)
        {
            // The single quotes around the id are escaped so that the text can sit inside the
            // single-quoted innerHTML assignment built below; the click calls jsobject.notify with
            // uuid plus _cancel.
            string cancelStr = string.Format(@"<font class=""optionname"" onclick=""jsobject.notify(\'{0}_cancel\')"" style=""cursor:pointer"">取消</font>", uuid);
            string js = "";
            js += "var processElement = document.getElementById('" + uuid + "_bar');";
            // percent is used as a CSS width, so it must carry its unit; for example 45% sets the
            // bar to 45% wide.
            js += "if(processElement){ processElement.style.width='" + percent + "';}";
            // The parent of the uuid plus _downloadfile element is stored in the script variable
            // parentDownloadElement and then has its contents replaced with the cancel link.
            js += JSTextHelper.GetParentElement(uuid + "_downloadfile","parentDownloadElement");
            js += "if(parentDownloadElement){ parentDownloadElement.innerHTML='" + cancelStr + "';}";
            // Every double quote in the finished script is escaped and CRLF removed before it
            // runs.
            js = js.Replace("\"", "\\\"").Replace("\r\n", "");
            // Runs at once on the calling thread rather than through the dispatcher, so it is not
            // ordered with the queued scripts and must be called from the thread that owns the
            // control.
            if (browser != null && browser.IsDocumentReady)
                browser.ExecuteJavascript(js);
        }

        /// <summary>
        /// 更改消息区域缩放比例
        /// </summary>
        /// <param name="zoom">比例值</param>
        public void ChangeZoom(string zoom)
        {
            // zoom is inserted unquoted, so it must be a JavaScript number, for example 1.5 gives
            // document.body.style.zoom=1.5;.
            string js = "document.body.style.zoom=" + zoom + ";";
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 检查网页高度是否超出可见区域
        /// </summary>
        public bool CheckScrool()
        {
            string js = "";
            try
            {
                // Wrapped in a function that is called at once, so the comparison becomes the
                // value of the expression that ExecuteJavascriptWithResult returns.
                js += @"(function(){";
                js += "var pageHeight = document.body.scrollHeight;";
                js += "var top = document.body.scrollTop;";
                js += "var height = document.body.clientHeight;";
                // True when the content below the view exceeds the visible height by more than 50.
                // Example: scrollHeight 1000, scrollTop 400, clientHeight 500 gives 600 > 550,
                // true; with scrollTop 500 it gives 500 > 550, false.
                js += "return (pageHeight - top) > (height + 50);";
                js += "})();";
                EvaluateScriptWithRetDelegate evaluateScriptWithRet = EvaluateScriptWithRetMethod;
                // Invoke is synchronous, unlike the other calls: it waits for the UI thread, so
                // this method blocks until the script has run and its result is back.
                JSValue re = (JSValue)Application.Current.Dispatcher.Invoke(evaluateScriptWithRet, js);
                try
                {
                    if (re.IsBoolean)
                    {
                        // Any value that is not boolean, or whose text does not parse, falls
                        // through to false; the inner catch covers a failed parse.
                        return bool.Parse(re.ToString());
                    }
                }
                catch
                { }
            }
            catch
            {
            }
            // False is also the result when the page is not ready or when either step throws.
            return false;

        }

        /// <summary>
        /// Returns the content unchanged; the text paths call it on the content before it is built
        /// into HTML.
        /// </summary>
        public string CreateHtmlFont(string content)
        {
            return content;
        }

        /// <summary>
        /// Maps a numeric state to status HTML. When issend is false the result is always an empty
        /// string, whatever istate and isgroup are.
        /// </summary>
        private string GetLoadStateHtml(string uuid, bool issend, int istate, bool isgroup)
        {
            string loadstates = "";
            if (issend)
            {
                // Group messages show no read state: -1 loading, 0 and 1 both loaded, 2 send
                // failed, 3 upload failed, and any other value returns an empty string.
                if (isgroup)
                {
                    //正在发送
                    if (istate == -1)
                    {
                        loadstates = HtmlTextHelper.Msg_State_Loading;
                    }
                    //已发出，未知
                    else if (istate == 0)
                    {
                        loadstates = HtmlTextHelper.Msg_State_Loaded;
                    }
                    //未知
                    else if (istate == 1)
                    {
                        loadstates = HtmlTextHelper.Msg_State_Loaded;
                    }
                    //发送失败
                    else if (istate == 2)
                    {
                        loadstates = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.SendFailed);
                    }
                    else if (istate == 3)
                    {
                        loadstates = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.UploadFailed);
                    }
                }
                else
                {
                    //正在发送
                    if (istate == -1)
                    {
                        loadstates = HtmlTextHelper.Msg_State_Loading;
                    }
                    //已阅读
                    else if (istate == 0)
                    {
                        loadstates = HtmlTextHelper.Msg_State_Readed;
                    }
                    //未阅读
                    else if (istate == 1)
                    {
                        loadstates = HtmlTextHelper.Msg_State_Sended;
                    }
                    //发送失败
                    else if (istate == 2)
                    {
                        loadstates = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.SendFailed);
                    }
                    else if (istate == 3)
                    {
                        loadstates = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.UploadFailed);
                    }
                    else if (istate == 4)
                    {
                        loadstates = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.UploadFailed);
                    }
                    else
                    {
                        // Example: istate 7 in a one-to-one chat shows the loading state, while
                        // the same value in a group returns an empty string.
                        loadstates = HtmlTextHelper.Msg_State_Loading;
                    }
                }
            }
            return loadstates;
        }

        #region 插入和修改消息
        public void InsertSendText(string header, string content, string uuid, int istate, bool isgroup,bool isCheckBeforeAfter,DrariBex.Core.Helpers.HrefType hrefType)
        {
            //状态
            string loadstates = GetLoadStateHtml(uuid, true, istate, isgroup);
            //转换为HTML字体
            string tmpHtml = "";//拼接之后的HTML
            content = CreateHtmlFont(content);
            // isCheckBeforeAfter selects the GetBeforeAfterSendedDiv layout; both layouts receive
            // the same arguments.
            if (isCheckBeforeAfter)
            {
                tmpHtml =
                    HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, true);
            }
            else
            {
                tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, true);
            }
            // Goes through InsertOrReviseElement, so a second call with the same uuid is built
            // through the revise path rather than as a new insert.
            InsertOrReviseElement(uuid, tmpHtml, hrefType);
        }

        public void InsertRecvText(string userHeader, string content, string uuid, string userName, bool isGroup, bool isCheckBeforeAfter, DrariBex.Core.Helpers.HrefType hrefType)
        {
            string tmpHtml = "";//拼接之后的HTML
            content = CreateHtmlFont(content);
            if (isCheckBeforeAfter)
            {
                // Received text always carries the loaded state; there is no numeric state for
                // incoming messages.
                tmpHtml = HtmlTextHelper.GetBeforeAfterReceivedDiv(userName, userHeader, content, uuid, HtmlTextHelper.Msg_State_Loaded, isGroup, true);
            }
            else
            {
                tmpHtml = HtmlTextHelper.GetReceivedDiv(userName, userHeader, content, uuid, HtmlTextHelper.Msg_State_Loaded, isGroup, true, "");
            }
            InsertOrReviseElement(uuid, tmpHtml, hrefType);
        }

        public void InsertLinkText(string header, string content, string uuid, int istate, bool isgroup, DrariBex.Core.Helpers.HrefType hrefType, bool isSend, bool isAddMore, string title, string icon, string description, string userName, bool isCheckBeforeAfter)
        {
            //状态
            string loadstates = GetLoadStateHtml(uuid, true, istate, isgroup);
            string tmpHtml = "";//拼接之后的HTML

            // Line breaks are removed from title, description and icon before they are built into
            // the link HTML; null values are left as null.
            if (title != null)
            {
                title = title.Replace("\n", "").Replace("\r", "");
            }

            if (description != null)
            {
                description = description.Replace("\n", "").Replace("\r", "");
            }

            if (icon != null)
            {
                icon = icon.Replace("\n", "").Replace("\r", "");
            }
          
            string iconURL = System.Windows.Forms.Application.StartupPath + @"\FileType\link.png";
            iconURL = new Uri(iconURL).ToString();
            // The content parameter is replaced here, so the value passed in by the caller is
            // never used.
            content = HtmlTextHelper.CreateLinkHtml(uuid, title, icon, description, iconURL, false, "");
            if (isSend)
            {
                if (isCheckBeforeAfter)
                {
                    tmpHtml =
                        HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, true);
                }
                else
                {
                    tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, true);
                }
                // isAddMore sends the link to the start of the page as history, and hrefType is
                // ignored; otherwise it goes to InsertOrReviseElement with scrolling.
                if (isAddMore)
                {
                    InsertMoreElement(tmpHtml);
                }
                else
                {
                    InsertOrReviseElement(uuid, tmpHtml, hrefType);
                }
            }
            else
            {
                if (isCheckBeforeAfter)
                {
                    tmpHtml = HtmlTextHelper.GetBeforeAfterReceivedDiv(userName, header, content, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup, false);
                }
                else
                {
                    // This mousedown attribute text is passed only on the received path without
                    // the before/after layout; the other received and sent paths do not receive
                    // it.
                    string aclick = @"onmousedown = ""textRightClick('{2}_mouseclick')""";
                    tmpHtml = HtmlTextHelper.GetReceivedDiv(userName, header, content, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup, false, aclick);
                }
                if (isAddMore)
                {
                    InsertMoreElement(tmpHtml);
                }
                else
                {
                    InsertOrReviseElement(uuid, tmpHtml, hrefType);
                }
            }
        }

        /// <summary>
        /// Returns HTML instead of changing the page; the link icon uses the relative path
        /// ./FileType/link.png, not the absolute file URI used by InsertLinkText.
        /// </summary>
        public string GetLinkText(string header, string uuid, bool isSend, string title, string icon, string description, string userName, bool isgroup, string htmlURL)
        {
            if (title != null)
            {
                title = title.Replace("\n", "").Replace("\r", "");
            }

            if (description != null)
            {
                description = description.Replace("\n", "").Replace("\r", "");
            }

            if (icon != null)
            {
                icon = icon.Replace("\n", "").Replace("\r", "");
            }
           
            string linkPath = "./FileType/link.png";
            if (htmlURL != null)
            {
                htmlURL = htmlURL.Replace("\n", "").Replace("\r", "");
                if (!htmlURL.StartsWith("http"))
                {
                    htmlURL = "http://" + htmlURL;
                }
            }
            else
            {
                // A null URL becomes an empty string before it is passed to CreateLinkHtml.
                htmlURL = "";
            }
            string content = HtmlTextHelper.CreateLinkHtml(uuid, title, icon, description, linkPath, true, htmlURL);
            string tmpHtml = "";//拼接之后的HTML
            if (isSend)
            {
                tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, string.Empty, false);
            }
            else
            {

                tmpHtml = HtmlTextHelper.GetReceivedDiv(userName, header, content, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup, false, "");
            }
            // The ok anchor and CRLF pairs are stripped and the result wrapped in a div, the same
            // wrapping as the other string builders for bulk loading.
            return "<div>" + tmpHtml.Replace(@"<a id=""ok""></a>", "").Replace("\r\n", "") + "</div>";
        }

        //插入自己发送的图片
        public void InsertSendImage(string header, string source, string uuid, string filePath, int istate, bool isgroup, string localPath, DrariBex.Core.Helpers.HrefType href)
        {
            // 48 by 48 is kept only when the loading image is shown; a real image gets its size
            // from GetScaleWidthHeight below.
            string width = "48";
            string height = "48";

            string tmpPicPath = null;//临时图片地址
            string content = null;//图片元素字符串
            string loadstates = null;//状态html

            #region 处理图片路径
            // A null source means the image is not yet on the server, so the loading image is
            // shown without checking any local file.
            if (source == null)
            {
                //服务器图片为空，说明正在加载，显示加载中的图片
                tmpPicPath = HtmlTextHelper.loadingImage;
            }
            else
            {
                // filePath is the expected copy of the image; localPath is the file the user
                // picked.
                tmpPicPath = filePath;
                //src不为空，说明服务器有图片时，检查本地是否有图片，如果本地没有，则显示加载中
                if (!File.Exists(tmpPicPath) && !File.Exists(localPath))
                {
                    // Neither file exists, so the loading image and the default 48 by 48 size are
                    // used.
                    tmpPicPath = HtmlTextHelper.loadingImage;
                }
                else
                {
                    // Only localPath exists, so it is copied to filePath; File.Copy throws if the
                    // copy fails, and nothing in this method catches it.
                    if (!File.Exists(tmpPicPath) && File.Exists(localPath))
                    {
                        File.Copy(localPath, tmpPicPath);
                    }
                    double w = 0;
                    double h = 0;
                    string scalePath = null;

                    // The scaled file path is derived from the source path, so the same source
                    // always maps to the same scaled file.
                    HtmlTextHelper.SourceToScaleUrl(tmpPicPath, out scalePath);
                    // A scaled copy already on disk is reused; otherwise ScaleBitmap is tried with
                    // a 160 by 130 bound, and on failure the full image path is kept.
                    if (!File.Exists(scalePath))
                    {
                        if (HtmlTextHelper.ScaleBitmap(tmpPicPath, scalePath, 160,
                                                       130, out w, out h))
                        {
                            tmpPicPath = scalePath;
                        }
                    }
                    else
                    {
                        tmpPicPath = scalePath;
                    }

                    // The size is computed again from whichever file was chosen, so w and h from
                    // ScaleBitmap are always overwritten.
                    HtmlTextHelper.GetScaleWidthHeight(tmpPicPath, 160,
                                                       130, out w, out h);
                    // The cast truncates, for example 159.7 becomes 159.
                    width = ((int)w).ToString();
                    height = ((int)h).ToString();
                }
            }
            #endregion

            content = HtmlTextHelper.GetContentForImage(tmpPicPath, width, height, uuid);
            // Computed after the image path, so a file exception above stops the method before any
            // state HTML is built.
            loadstates = GetLoadStateHtml(uuid,true, istate, isgroup);

            string tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
            // The sent div is built with false as its last argument, where the text paths pass
            // true.
            InsertOrReviseElement(uuid, tmpHtml, href);
        }

        //插入接受到的图片
        public void InsertRecvImage(string userHeader, string imagePath, string uuid, string userName, DrariBex.Core.Helpers.HrefType hrefType, bool isgroup)
        {
            string content = null;
            string width = "48";
            string height = "48";
            string tmpPicPath = imagePath;
            #region 处理图片路径
            // Only an existing local file is scaled; otherwise the loading image is used with the
            // default size.
            if (File.Exists(imagePath))
            {
                double w = 0;
                double h = 0;
                string scalePath = null;

                // Same cache-or-scale rule as InsertSendImage, bounded to 160 by 130.
                HtmlTextHelper.SourceToScaleUrl(tmpPicPath, out scalePath);
                if (!File.Exists(scalePath))
                {
                    if (HtmlTextHelper.ScaleBitmap(imagePath, scalePath, 160,
                                                   130, out w, out h))
                    {
                        tmpPicPath = scalePath;
                    }
                }
                else
                {
                    tmpPicPath = scalePath;
                }

                HtmlTextHelper.GetScaleWidthHeight(tmpPicPath, 160,
                                                    130, out w, out h);
                width = ((int)w).ToString();
                height = ((int)h).ToString();
            }
            else
            {
                tmpPicPath = HtmlTextHelper.loadingImage;
            }
            #endregion
            content = HtmlTextHelper.GetContentForImage(tmpPicPath, width, height, uuid);

            // 拼接之后的HTML
            string tmpHtml = HtmlTextHelper.GetReceivedDiv(userName,userHeader, content, uuid, "",isgroup,false,"");
            // Received images pass an empty state string rather than Msg_State_Loaded.
            InsertOrReviseElement(uuid,tmpHtml,hrefType);
        }

        //插入接受到的声音
        public void InsertRecvSound(string userHeader, string uuid, string soundLenght, string userName, bool isComplete,DrariBex.Core.Helpers.HrefType hrefType,bool isGroup,bool issend)
        {
            // isComplete chooses finished sound content with no state, or placeholder content with
            // the loading state; issend chooses the sent or received layout.
            string tmpHtml = "";
            if (isComplete)
            {
                // The length is passed as text and shown as it is, so the caller formats it.
                string content = HtmlTextHelper.GetContentForSoundRecved(uuid, soundLenght, issend);
                if (issend)
                {
                    tmpHtml = HtmlTextHelper.GetSendedDiv(userHeader, content, uuid, "", false);
                }
                else
                {
                    tmpHtml = HtmlTextHelper.GetReceivedDiv(userName, userHeader, content, uuid, "",isGroup,false,"");
                }
            }
            else
            {
                // The placeholder takes only the direction; uuid and length are not known to it.
                string content = HtmlTextHelper.GetContentForSound(issend);
                if (issend)
                {
                    tmpHtml = HtmlTextHelper.GetSendedDiv(userHeader, content, uuid, HtmlTextHelper.Msg_State_Loading, false);
                }
                else
                {
                    tmpHtml = HtmlTextHelper.GetReceivedDiv(userName, userHeader, content, uuid, HtmlTextHelper.Msg_State_Loading,isGroup,false,"");
                }
            }
            InsertOrReviseElement(uuid,tmpHtml,hrefType);
        }

        //插入加过更多消息栏的时间节点
        /// <summary>
        /// 插入加过更多消息栏的时间节点
        /// </summary>
        private void InsertMoreTime(string timeStr, string innerStr)
        {
            // Quotes escaped and CRLF removed, as in AddMoreMessage, because the HTML is put into
            // a double-quoted string.
            timeStr = timeStr.Replace("\"", "\\\"").Replace("\r\n", "");
            string js = "";
            // getClass must be defined by the page; it receives the class name timeDiv and the
            // formatted time text.
            js += @"getClass('timeDiv','" + innerStr + @"');";
            js += "var div = document.createElement('div');";
            js += "div.innerHTML=\"" + timeStr + "\";";
            js += "var firseElement = document.body.firstChild;";
            // Nothing is appended when the body is empty, unlike AddMoreMessage, which appends in
            // that case.
            js += "if(firseElement){document.body.insertBefore(div,firseElement);}";
            EvaluateScriptDelegate evaluateScript = EvaluateScriptMethod;
            Application.Current.Dispatcher.BeginInvoke(evaluateScript, js);
        }

        /// <summary>
        /// 插入时间节点
        /// </summary>
        public void InsertTime(string uuid, DateTime time)
        {
            // The time goes through InsertOrReviseElement with NoHref, so a repeated uuid goes
            // through the revise path and the view never scrolls for a time.
            string dateTime = HtmlTextHelper.GetDateTimeFormat(time);
            string timeString = HtmlTextHelper.GetContentForTime(uuid, dateTime);
            // An empty or whitespace result from GetContentForTime means nothing is inserted.
            if (!string.IsNullOrWhiteSpace(timeString))
            {
                InsertOrReviseElement(uuid, timeString, DrariBex.Core.Helpers.HrefType.NoHref);
            }
        }

        //插入通知
        public void InsertNotice(string uuid, string notice, DrariBex.Core.Helpers.HrefType hrefType, bool withdrawAndEdit = false)
        {
            // Windows line breaks become HTML breaks; a lone LF or CR stays and is later escaped
            // by EscapeForScript.
            notice = notice.Replace("\r\n", "<br/>");
            string content = "";
            // withdrawAndEdit chooses the withdraw-and-edit notice content over the plain notice
            // content.
            if (!withdrawAndEdit)
            {
                content = HtmlTextHelper.GetContentForNotice(uuid, notice);
            }
            else
            {
                content = HtmlTextHelper.GetContentForWithdrawAndEditNotice(uuid, notice);
            }

            // An empty result skips the page change completely.
            if (!string.IsNullOrWhiteSpace(content))
            {
                InsertOrReviseElement(uuid, content, hrefType);
            }
        }

        /// <summary>
        /// 插入窗口抖动通知
        /// </summary>
        public void InsertShake(string uuid, string name, DrariBex.Core.Helpers.HrefType hrefType, bool isSend)
        {
            // The text comes from ConvertShakeInfo and is shown as an ordinary notice.
            string notice = ConvertShakeInfo(name, isSend);
            string content = HtmlTextHelper.GetContentForNotice(uuid, notice);
            if (!string.IsNullOrWhiteSpace(content))
            {
                InsertOrReviseElement(uuid, content, hrefType);
            }
        }

        //插入发送未成功的通知
        public void InsertSendFailedNotice(string notice, DrariBex.Core.Helpers.HrefType hrefType)
        {
            // Uses InsertElement, not InsertOrReviseElement, and passes no uuid, so every call
            // adds a new element.
            string content = HtmlTextHelper.GetContentForFailedNotice(notice);
            if (!string.IsNullOrWhiteSpace(content))
            {
                InsertElement(content, hrefType);
            }
        }

        //修改发送消息状态
        public void UpdateSendMsgState(string uuid, int istate, bool isgroup = false)
        {
            //状态
            string loadstates = GetLoadStateHtml(uuid, true, istate, isgroup);

            // Only the part addressed as uuid plus _LoadState is revised; the message body stays
            // as it is.
            ReviseElement(uuid + "_LoadState", loadstates, DrariBex.Core.Helpers.HrefType.NoHref);
        }

        public void UpdateSendFileMsgStateForGroup(string uuid, string filename, string fileLenght)
        {
            //状态
            string loadstates = GetLoadStateHtml(uuid, true, -1, true);

            // The fixed state -1 with group mapping gives the loading state.
            ReviseElement(uuid + "_LoadState", loadstates, DrariBex.Core.Helpers.HrefType.NoHref);

            // The empty third argument is passed through to GetFileTypeURL, and the result becomes
            // a file URI.
            string url = HtmlTextHelper.GetFileTypeURL(filename, true,"");
            url = new Uri(url).ToString();
            string tmpPicPath = HtmlTextHelper.GetContentForFileLoad(uuid, url, fileLenght, filename, false, FileState.Uploading, true, false);
            // The part addressed as uuid plus _panel is replaced with uploading file content.
            ReviseElement(uuid + "_panel", tmpPicPath,DrariBex.Core.Helpers.HrefType.NoHref);
        }

        public void WithDrawElement(string uuid, string msg, bool isText)
        {
            // Revises the whole uuid element, changes its class to noticeDiv and takes the
            // withdraw path when isText is true.
            ReviseElement(uuid, msg, DrariBex.Core.Helpers.HrefType.NoHref, true, "noticeDiv", isText);
        }

        /// <summary>
        /// 图片发送之后重新定位图片路径
        /// </summary>
        public void ImageSendComplete(string uuid, string savePath, string localPath)
        {
            string width = "48";
            string height = "48";

            // Copies only when savePath is missing, with overwrite off, so an existing saved file
            // is never replaced.
            if (!File.Exists(savePath))
            {
                File.Copy(localPath, savePath, false);
            }

            string scalePath = null;
            // From here the steps match InsertSendImage: reuse or create the scaled copy, then
            // measure it.
            HtmlTextHelper.SourceToScaleUrl(savePath, out scalePath);

            double w = 0;
            double h = 0;
            if (!File.Exists(scalePath))
            {
                if (HtmlTextHelper.ScaleBitmap(savePath, scalePath, 160,
                                               130, out w, out h))
                {
                    savePath = scalePath;
                }
            }
            else
            {
                savePath = scalePath;
            }

            // Measured again from the chosen file, overwriting w and h from ScaleBitmap.
            HtmlTextHelper.GetScaleWidthHeight(savePath, 160,
                                               130, out w, out h);
            width = ((int)w).ToString();
            height = ((int)h).ToString();

            string content = HtmlTextHelper.GetContentForImage(savePath, width, height, uuid);
            // Only the content part is revised, and NormalHref scrolls to the ok marker.
            ReviseElement(uuid + "_Content", content, DrariBex.Core.Helpers.HrefType.NormalHref);
            // Queued after the revise, so the jump to the bottom happens once the new image has
            // been placed.
            ScrollToEnd();
        }

        /// <summary>
        /// r is the numeric state for GetLoadStateHtml; when isSend is false the state part is set
        /// to an empty string.
        /// </summary>
        public void SetImageSuccess(string uuid, string savePath, DrariBex.Core.Helpers.HrefType hrefType,bool isSend,int r,bool isGroup)
        {
            string width = "48";
            string height = "48";
            string scalePath = null;
            // Same scaling rule as ImageSendComplete, but there is no copy step, so savePath must
            // already exist.
            HtmlTextHelper.SourceToScaleUrl(savePath, out scalePath);

            double w = 0;
            double h = 0;
            if (!File.Exists(scalePath))
            {
                if (HtmlTextHelper.ScaleBitmap(savePath, scalePath, 160,
                                               130, out w, out h))
                {
                    savePath = scalePath;
                }
            }
            else
            {
                savePath = scalePath;
            }

            HtmlTextHelper.GetScaleWidthHeight(savePath, 160,
                                               130, out w, out h);
            width = ((int)w).ToString();
            height = ((int)h).ToString();

            string content = HtmlTextHelper.GetContentForImage(savePath, width, height, uuid);
            string loadstates = GetLoadStateHtml(uuid, isSend, r,isGroup);

            // Both revisions receive hrefType, so with NormalHref the view is scrolled twice, once
            // after each queued script.
            ReviseElement(uuid + "_Content", content, hrefType);
            ReviseElement(uuid + "_LoadState", loadstates, hrefType);
        }

        public void SetImageFailed(string uuid)
        {
            // A failed image download reuses the timeout state HTML with the DownloadImageFailed
            // kind.
            string loadstates = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.DownloadImageFailed);
            ReviseElement(uuid + "_LoadState", loadstates, DrariBex.Core.Helpers.HrefType.NoHref);
        }

        public void ReceiveSoundComplate(string uuid, string ilenght, bool issend,int r,bool isGroup)
        {
            // Replaces the sound content with the finished form.
            string content = HtmlTextHelper.GetContentForSoundRecved(uuid, ilenght, issend);
            ReviseElement(uuid + "_Content", content, DrariBex.Core.Helpers.HrefType.NoHref);

            // State follows GetLoadStateHtml, so received sound (issend false) ends with an empty
            // state part.
            string loadstates = GetLoadStateHtml(uuid, issend, r,isGroup);
                ReviseElement(uuid + "_LoadState", loadstates, DrariBex.Core.Helpers.HrefType.NoHref);
        }

        public void ReDownSound(string uuid)
        {
            // Sets the loaded state on the state part only; the content part stays as it is.
            ReviseElement(uuid + "_LoadState",HtmlTextHelper.Msg_State_Loaded, DrariBex.Core.Helpers.HrefType.NoHref);
        }

        public void ReceiveSoundFailed(string uuid)
        {

            // A failed sound receive shows the SendFailed kind of timeout state.
            string loadstates = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.SendFailed);
                ReviseElement(uuid + "_LoadState", loadstates, DrariBex.Core.Helpers.HrefType.NoHref);
        }

        public void PalySound(string uuid, string ilenght, bool issend)
        {
            // Only the content part changes to the playing form.
            string content = HtmlTextHelper.GetContentForSoundPlay(uuid, ilenght, issend);
            ReviseElement(uuid + "_Content", content, DrariBex.Core.Helpers.HrefType.NoHref);
        }

        //插入自己发送的文件元素
        public void InsertFileSendElement(string header, string uuid, string filename, string fileLenght
            , int istate, bool isgroup, bool isDirectory, FileState fileUpDownloadState, 
            bool isCheckBeforeAfter, DrariBex.Core.Helpers.HrefType hrefType)
        {
            //状态
            string loadstates = GetLoadStateHtml(uuid, true, istate, isgroup);

            // The second argument is true for files and false for directories.
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            fileURL = new Uri(fileURL).ToString();
            string content = "";
            string tmpHtml = "";

            // true marks the sent side; the last false is the same flag that the string builders
            // GetGroupSendFileString and GetGroupRecvFileString pass as true.
            content = HtmlTextHelper.GetContentForFileLoad(uuid, fileURL, fileLenght, filename, isDirectory, fileUpDownloadState, true, false);
            if (isCheckBeforeAfter)
            {
                tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, false);
            }
            else
            {
                tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
            }
            // Routed through InsertOrReviseElement so that a later call with the same uuid goes
            // through the revise path.
            InsertOrReviseElement(uuid, tmpHtml, hrefType);
        }

        //插入自己收到的文件元素
        public void InsertFileRecvElement(string userHeader, string uuid, string filename,
            string fileLenght, 
            string userName, bool isDirectory, DrariBex.Core.Helpers.HrefType hrefType, bool isgroup, FileState fileUpDownloadState
            , bool isCheckBeforeAfter)
        {
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            fileURL = new Uri(fileURL).ToString();
            string tmpHtml = "";
            string content = "";

            // Same as the send version, with false for the sent side.
            content = HtmlTextHelper.GetContentForFileLoad(uuid, fileURL, fileLenght, filename,isDirectory, fileUpDownloadState, false,false);
            if (isCheckBeforeAfter)
            {
                // Received files pass an empty state string in both layouts.
                tmpHtml = HtmlTextHelper.GetBeforeAfterReceivedDiv(userName, userHeader, content, uuid, "", isgroup, false);
            }
            else
            {
                tmpHtml = HtmlTextHelper.GetReceivedDiv(userName,userHeader, content, uuid, "",isgroup,false,"");
            }

            InsertOrReviseElement(uuid,tmpHtml,hrefType);
        }


        /// <summary>
        /// 离线文件--自己发送
        /// </summary>
        public void InsertOfflineFileSendElement(string header, string uuid, string filename, string fileLenght
            , int istate, bool isDirectory, FileState fileState, bool isCheckBeforeAfter, DrariBex.Core.Helpers.HrefType hrefType, bool isGroup, bool isOffline, bool isSkydriveFile,bool isInsert = true)
        {
            if (isSkydriveFile)
            {
                // A cloud drive file is always given the group state mapping, whatever isGroup the
                // caller passed.
                isGroup = true;
            }
            //状态
            string loadstates = GetLoadStateHtml(uuid, true, istate, isGroup);

            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            fileURL = new Uri(fileURL).ToString();
            // isSkydriveFile is passed through so that the content can differ for cloud drive
            // files.
            string content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename, isDirectory, fileState, true,isOffline,isSkydriveFile);
            
            string tmpHtml = "";
            if (isCheckBeforeAfter)
            {
                tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, false);
            }
            else
            {
                tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
            }

            // isInsert false revises the whole uuid element through ReviseElement without the
            // insert fallback of InsertOrReviseElement.
            if (isInsert)
            {
                InsertOrReviseElement(uuid, tmpHtml, hrefType);
            }
            else
            {
                ReviseElement(uuid, tmpHtml, hrefType);
            }
        }

        /// <summary>
        /// 离线文件--别人发送
        /// </summary>
        public void InsertOfflineFileRecvElement(string userHeader
         , string uuid, string filename, string fileLenght, int istate
         , bool isDirectory, DrariBex.Core.Helpers.HrefType hrefType, FileState fileState
         , bool isCheckBeforeAfter, bool isGroup, bool isOffline, string userName = "")
        {
            //状态
            string loadstates = GetLoadStateHtml(uuid, false, istate, isGroup);

            // issend is false for GetLoadStateHtml above, so loadstates is always an empty string
            // here.
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            fileURL = new Uri(fileURL).ToString();

            // The cloud drive flag is always false on the received side.
            string content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename
                , isDirectory, fileState, false, isOffline, false);
            string tmpHtml = "";
            if (isCheckBeforeAfter)
            {
                // Unlike the other received layouts, this one receives loadstates, which is an
                // empty string here.
                tmpHtml = HtmlTextHelper.GetBeforeAfterReceivedDiv(userName, userHeader, content, uuid, loadstates, isGroup, false);
            }
            else
            {
                tmpHtml = HtmlTextHelper.GetReceivedDiv(userName, userHeader, content, uuid, loadstates, isGroup, false, "");
            }
            InsertOrReviseElement(uuid, tmpHtml, hrefType);
        }

        //修改文件元素显示状态
        public void ReviseFileElement(string uuid, string filename, string fileLenght, bool isDirectory, FileState filestate, bool isSend)
        {
            // Replaces only the content part; the bubble and its state stay as they are.
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            fileURL = new Uri(fileURL).ToString();
            string content = HtmlTextHelper.GetContentForFileLoad(uuid, fileURL, fileLenght, filename, isDirectory, filestate, isSend,false);
            // NoHref, so progress updates never move the view.
            ReviseElement(uuid + "_Content", content, DrariBex.Core.Helpers.HrefType.NoHref);
        }

        //修改离线文件元素显示状态
        public void ReviseOfflineFileElement(string uuid, string filename
                    , string fileLenght, bool isDirectory, FileState fileState, bool isSend, bool isOffline,bool isSkydrive)
        {
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            fileURL = new Uri(fileURL).ToString();
            // Same as ReviseFileElement but uses the offline content and forwards isOffline and
            // isSkydrive.
            string content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename, isDirectory, fileState, isSend, isOffline,isSkydrive);
            ReviseElement(uuid + "_Content", content, DrariBex.Core.Helpers.HrefType.NoHref);
        }

        public void UploadFileFailed(string uuid, int optiontype = 0, string errorMsg = "")//0:发送失败 1:取消发送
        {
            string loadstates = "";
            // The state part always shows upload failed, for every optiontype.
            loadstates = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.UploadFailed);

            ReviseElement(uuid + "_LoadState", loadstates, DrariBex.Core.Helpers.HrefType.NoHref);

            // Value 2 also exists: like 1 it clears the option area, but it shows a failure text;
            // any value other than 1 or 2 shows only the failure text and keeps the options.
            if (optiontype == 1)
            {
                ReviseElement(uuid + "_option", "", DrariBex.Core.Helpers.HrefType.NoHref);
                ReviseElement(uuid + "_stateTip", "发送已取消", DrariBex.Core.Helpers.HrefType.NoHref);
            }
            else if (optiontype == 2)
            {
                ReviseElement(uuid + "_option", "", DrariBex.Core.Helpers.HrefType.NoHref);
                string state = "发送失败";
                // A non-empty message is appended in parentheses, for example timeout gives
                // 发送失败(timeout).
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    state += "(" + errorMsg + ")";
                }
                ReviseElement(uuid + "_stateTip", state, DrariBex.Core.Helpers.HrefType.NoHref);
            }
            else
            {
                ReviseElement(uuid + "_stateTip", @"发送失败", DrariBex.Core.Helpers.HrefType.NoHref);
            }
        }

        public void UploadFileFailedForGroup(string uuid, string filename, string fileLenght)
        {
            // The file is always treated as a file, not a directory, for the icon.
            string url = HtmlTextHelper.GetFileTypeURL(filename, true);
            url = new Uri(url).ToString();

            string loadstates = HtmlTextHelper.Msg_State_TimeOut(uuid, MsgTimeOutType.UploadFailed);
            ReviseElement(uuid + "_LoadState", loadstates, DrariBex.Core.Helpers.HrefType.NoHref);

            // The panel is replaced with failed content; the two revisions run in queue order.
            string tmpPicPath = HtmlTextHelper.GetContentForFileLoad(uuid, url, fileLenght, filename, false, FileState.UploadFailed, true, false);
            ReviseElement(uuid + "_panel", tmpPicPath, DrariBex.Core.Helpers.HrefType.NoHref);
        }
        #endregion

        #region 首次加载消息

        /// <summary>
        /// 返回时间元素的字符串
        /// </summary>
        public string GetReceiveTimeMsgString(string uuid, DateTime time)
        {
            string dateTime = null;
            dateTime = HtmlTextHelper.GetDateTimeFormat(time);
            string timeString = HtmlTextHelper.GetContentForTime(uuid, dateTime);
            // Only CRLF is removed; unlike the other builders there is no ok anchor to strip.
            return "<div>" + timeString.Replace("\r\n", "") + "</div>";
        }

        public string GetReceiveTimeMsgStringForExport(string uuid, DateTime time)
        {
            string dateTime = null;
            // Zero-padded numbers around HtmlTextHelper.GetWeekNow: year to four digits, month,
            // day, hour and minute to two, so month 3 becomes 03.
            dateTime = time.Year.ToString("0000") + "-" + time.Month.ToString("00") + "-" + time.Day.ToString("00")
                + " " + HtmlTextHelper.GetWeekNow(time) + " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
            string timeString = HtmlTextHelper.GetContentForTime(uuid, dateTime);
            return "<div>" + timeString.Replace("\r\n", "") + "</div>";
        }

        /// <summary>
        /// 返回通知元素的字符串
        /// </summary>
        /// <param name="noticeText">通知内容</param>
        public string GetReceiveNoticeString(string uuid, string noticeText)
        {
            // The ok anchor is removed so that loaded history carries no scroll marker.
            string noticeString = HtmlTextHelper.GetContentForNotice(uuid, noticeText).Replace(@"<a id=""ok""></a>", "");
            return "<div>" + noticeString.Replace("\r\n", "") + "</div>"; // 拼接之后的字符串
        }

        /// <summary>
        /// 窗口抖动
        /// </summary>
        public string GetShakeString(string uuid, string name, bool isSend)
        {
            // Same text as InsertShake, but returned as a string for bulk loading.
            string noticeText = ConvertShakeInfo(name, isSend);
            string noticeString = HtmlTextHelper.GetContentForNotice(uuid, noticeText).Replace(@"<a id=""ok""></a>", "");
            return "<div>" + noticeString.Replace("\r\n", "") + "</div>";
        }

        #region 拼接自己发送的消息字符串

        public string ConvertShakeInfo(string name, bool isSend)
        {
            string shakeStr = "";
            if (isSend)
            {
                // string.Format with no arguments returns the text unchanged.
                shakeStr = string.Format("您发送了一个窗口抖动");
            }
            else
            {
                // The name is placed at the start of the sentence; a null name gives an empty
                // string there.
                shakeStr = string.Format("{0}向您发送了一个窗口抖动", name);
            }

            return shakeStr;
        }

        /// <summary>
        /// 发送文本元素字符串
        /// </summary>
        public string GetSendTextString(string header, string content, string uuid, int r, bool isGroup)
        {
            // Always built with an empty state; r and isGroup do not change the result.
            string tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, string.Empty,true);

            // Stripping the ok anchor keeps loaded history from adding scroll markers.
            return "<div>" + tmpHtml.Replace(@"<a id=""ok""></a>", "").Replace("\r\n", "") + "</div>"; // 拼接之后的字符串
        }

        /// <summary>
        /// 发送图片元素字符串
        /// </summary>
        public string GetSendImageString(string header, string source, string uuid)
        {
            // The no-resize content is used, so no scaling or file checks happen for history.
            string content = HtmlTextHelper.GetContentForImageNoResize(source, uuid);

            string tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid,string.Empty,false);
            return "<div>" + tmpHtml.Replace(@"<a id=""ok""></a>", "").Replace("\r\n", "") + "</div>"; // 拼接之后的字符串
        }
        #endregion

        #region 拼接接收到的消息字符串

        /// <summary>
        /// 文本元素字符串
        /// </summary>
        public string GetReceiveTextString(string header, string text, string uuid, string userText,bool isgroup)
        {
            // Received history text always shows the loaded state.
            string tmpHtml = HtmlTextHelper.GetReceivedDiv(userText, header, text, uuid, HtmlTextHelper.Msg_State_Loaded,isgroup,true,"");
            return "<div>" + tmpHtml.Replace(@"<a id=""ok""></a>", "").Replace("\r\n", "") + "</div>"; // 拼接之后的字符串
        }

        /// <summary>
        /// 图片元素字符串
        /// </summary>
        public string GetReceiveImageString(string header, string source, string uuid, string userText, bool isgroup)
        {
            string content = HtmlTextHelper.GetContentForImageNoResize(source, uuid);

            string tmpHtml = HtmlTextHelper.GetReceivedDiv(userText, header, content, uuid, HtmlTextHelper.Msg_State_Loaded,isgroup,false,"");
            return "<div>" + tmpHtml.Replace(@"<a id=""ok""></a>", "").Replace("\r\n", "") + "</div>"; // 拼接之后的字符串
        }

        /// <summary>
        /// 语音元素字符串
        /// </summary>
        public string GetReceiveSoundString(string header, string uuid, string soundLenght, string userText, bool isgroup)
        {

            // No sound controls: the content is plain text showing the length in seconds.
            string tmpHtml = HtmlTextHelper.GetReceivedDiv(userText, header, "[语音文件：" + soundLenght + "秒]", uuid, HtmlTextHelper.Msg_State_Loaded,isgroup,false,"");
            return "<div>" + tmpHtml.Replace(@"<a id=""ok""></a>", "").Replace("\r\n", "") + "</div>"; // 拼接之后的字符串
        }

        /// <summary>
        /// 自己发送文件元素字符串
        /// </summary>
        public string GetGroupSendFileString(string header, string uuid, string filename, string fileLenght, bool isDirect,string pictureDic="")
        {
            // pictureDic is passed through to GetFileTypeURL; its default is an empty string.
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirect, pictureDic);
            fileURL = new Uri(fileURL).ToString();
            // FileState.None and a final true argument are used for history.
            string content = HtmlTextHelper.GetContentForFileLoad(uuid, fileURL, fileLenght, filename, isDirect, FileState.None, true,true);
            string tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, string.Empty, false);
            return "<div>" + tmpHtml.Replace(@"<a id=""ok""></a>", "").Replace("\r\n", "") + "</div>"; // 拼接之后的字符串
        }

        /// <summary>
        /// 接收文件元素字符串
        /// </summary>
        public string GetGroupRecvFileString(string header, string uuid, string filename, string fileLenght, string userText, bool isDirect,bool isgroup,string pictureDic="")
        {
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirect, pictureDic);
            fileURL = new Uri(fileURL).ToString();
            // Same as the send version with false for the sent side.
            string content = HtmlTextHelper.GetContentForFileLoad(uuid, fileURL, fileLenght, filename, isDirect, FileState.None, false,true);

            string tmpHtml = HtmlTextHelper.GetReceivedDiv(userText,header, content, uuid, HtmlTextHelper.Msg_State_Loaded,isgroup,false,"");
            return "<div>" + tmpHtml.Replace(@"<a id=""ok""></a>", "").Replace("\r\n", "") + "</div>"; // 拼接之后的字符串
        }
        #endregion

        #endregion

        #region 加载更多消息

        #region 插入前所需的元素

        /// <summary>
        /// 更多消息中的时间元素
        /// </summary>
        public void GetMoreTimeMsg(string uuid, DateTime time)
        {
            string dateTime = null;
            dateTime = HtmlTextHelper.GetDateTimeFormat(time);
            string timeString = HtmlTextHelper.GetContentForTime(uuid, dateTime);
            // The formatted time is also passed as innerStr to the page function getClass before
            // the element is placed first.
            InsertMoreTime(timeString, dateTime);
        }

        //获得一条通知消息
        public void GetMoreNotice(string uuid, string noticeText, bool withdrawAndEdit = false)
        {
            string noticeString = "";
            // withdrawAndEdit selects the withdraw-and-edit content, as InsertNotice does.
            if (withdrawAndEdit)
            {
                noticeString = HtmlTextHelper.GetContentForWithdrawAndEditNotice(uuid, noticeText);
            }
            else
            {
                noticeString = HtmlTextHelper.GetContentForNotice(uuid, noticeText);
            }
            InsertMoreElement(noticeString);
        }

        public void GetMoreShake(string uuid, string notice)
        {
            string noticeString = HtmlTextHelper.GetContentForNotice(uuid, notice);
            // Inserted at the start like any other history element; no shake text is built here,
            // so the caller passes the final notice.
            InsertMoreElement(noticeString);
        }

        /// <summary>
        /// 自己发送的文本消息
        /// </summary>
        public void GetMoreSendText(string header, string text, string uuid, int istate, bool isgroup,bool isCheckBeforeAfter)
        {
            //状态
            string loadstates = GetLoadStateHtml(uuid, true, istate, isgroup);
            //转换为HTML字体
            string tmpHtml = "";//拼接之后的HTML
            // Then built and inserted at the start; the layout choice matches InsertSendText.
            text = CreateHtmlFont(text);
            if (isCheckBeforeAfter)
            {
                tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, text, uuid, loadstates, true);
            }
            else
            {
                tmpHtml = HtmlTextHelper.GetSendedDiv(header, text, uuid, loadstates, true);
            }
            InsertMoreElement(tmpHtml);
        }

        /// <summary>
        /// 插入别人发送的文本消息
        /// </summary>
        public void GetMoreReceiveText(string header, string text, string uuid, string userText,bool isgroup,bool isCheckBeforeAfter)
        {
            string tmpHtml = "";//拼接之后的HTML
            text = CreateHtmlFont(text);
            if (isCheckBeforeAfter)
            {
                // With before/after the last argument is false; the plain layout below passes
                // true.
                tmpHtml = HtmlTextHelper.GetBeforeAfterReceivedDiv(userText, header, text, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup, false);
            }
            else
            {
                tmpHtml = HtmlTextHelper.GetReceivedDiv(userText, header, text, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup, true, "");
            }
            InsertMoreElement(tmpHtml);
        }

        /// <summary>
        /// 插入自己发送的图片消息
        /// </summary>
        public void GetMoreSendImage(string header, string source, string uuid, string filePath, int istate,bool isgroup = false)
        {
            // The whole body is wrapped, so any failure, including a file or scaling exception,
            // quietly skips this history item.
            try
            {
                //状态
                string loadstates = GetLoadStateHtml(uuid, true, istate,isgroup);
                string width = "48";
                string height = "48";

                string tmpPicPath = "";//临时图片地址


                #region 处理图片路径
                // A null source shows the loading image, as in InsertSendImage.
                if (source == null)
                {
                    tmpPicPath = HtmlTextHelper.loadingImage;
                }
                else
                {
                    tmpPicPath = filePath;
                    // Only filePath is checked here; there is no localPath fallback or copy as in
                    // InsertSendImage.
                    if (!File.Exists(tmpPicPath))
                    {
                        tmpPicPath = HtmlTextHelper.loadingImage;
                    }
                    else
                    {
                        double w = 0;
                        double h = 0;
                        string scalePath = null;

                        HtmlTextHelper.SourceToScaleUrl(tmpPicPath, out scalePath);
                        if (!File.Exists(scalePath))
                        {
                            if (HtmlTextHelper.ScaleBitmap(tmpPicPath, scalePath, 160,
                                                           130, out w, out h))
                            {
                                tmpPicPath = scalePath;
                            }
                        }
                        else
                        {
                            tmpPicPath = scalePath;
                        }

                        HtmlTextHelper.GetScaleWidthHeight(tmpPicPath, 160,
                                                           130, out w, out h);
                        width = ((int)w).ToString();
                        height = ((int)h).ToString();
                    }
                }
                #endregion

                string content = HtmlTextHelper.GetContentForImage(tmpPicPath, width, height, uuid);

                // 拼接之后的HTML
                string tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
                // Inserted at the start of the page as history, with no scrolling.
                InsertMoreElement(tmpHtml);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 插入别人发送的图片消息
        /// </summary>
        public void GetMoreReceiveImage(string header, string image, string uuid, string userText,bool isgroup)
        {
            string width = "48";
            string height = "48";

            string content = null;//图片元素字符串

            #region 处理图片路径
            // Same rule as InsertRecvImage, but the image parameter itself is replaced with the
            // scaled path.
            if (File.Exists(image))
            {
                double w = 0;
                double h = 0;
                string scalePath = null;

                HtmlTextHelper.SourceToScaleUrl(image, out scalePath);
                if (!File.Exists(scalePath))
                {
                    if (HtmlTextHelper.ScaleBitmap(image, scalePath, 160,
                                                   130, out w, out h))
                    {
                        image = scalePath;
                    }
                }
                else
                {
                    image = scalePath;
                }

                HtmlTextHelper.GetScaleWidthHeight(image, 160,
                                                   130, out w, out h);
                width = ((int)w).ToString();
                height = ((int)h).ToString();
            }
            else
            {
                // A missing file shows the loading image at 48 by 48.
                image = HtmlTextHelper.loadingImage;
            }
            #endregion


            content = HtmlTextHelper.GetContentForImage(image, width, height, uuid);

            // 拼接之后的HTML
            string tmpHtml = HtmlTextHelper.GetReceivedDiv(userText, header, content, uuid, HtmlTextHelper.Msg_State_Loaded, isgroup, false, "");
            // Received history images show the loaded state, unlike InsertRecvImage, which passes
            // an empty state.
            InsertMoreElement(tmpHtml);
        }

        /// <summary>
        /// 插入别人发送的声音消息
        /// </summary>
        public void GetMoreReceiveSound(string header, string uuid, string soundLenght, string userText, bool isComplete,bool isgroup,bool issend)
        {
            string tmpHtml = "";
            string content;
            // Finished sound shows its real content with no state; unfinished sound shows a
            // placeholder with the loading state.
            if (isComplete)
            {
                content = HtmlTextHelper.GetContentForSoundRecved(uuid, soundLenght,issend);

                if (issend)
                {
                    tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, "", false);
                }
                else
                {
                    tmpHtml = HtmlTextHelper.GetReceivedDiv(userText, header, content, uuid, "",isgroup,false,"");
                }

                InsertMoreElement(tmpHtml);
            }
            else
            {
                // The placeholder takes only the direction.
                content = HtmlTextHelper.GetContentForSound(issend);

                if (issend)
                {
                    tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, HtmlTextHelper.Msg_State_Loading, false);
                }
                else
                {
                    tmpHtml = HtmlTextHelper.GetReceivedDiv(userText, header, content, uuid, HtmlTextHelper.Msg_State_Loading,isgroup,false,"");
                }

                InsertMoreElement(tmpHtml);
            }
        }

        /// <summary>
        /// 插入自己发送的文件消息
        /// </summary>
        public void GetMoreSendFile(string header, string uuid, string filename, string fileLenght
            , FileState filestate, int istate, bool isgroup, bool isDirectory, bool isCheckBeforeAfter)
        {
            // Regular file history; filestate from the caller is used as it is.
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            fileURL = new Uri(fileURL).ToString();
            //状态
            string loadstates = GetLoadStateHtml(uuid, true, istate, isgroup);

            // The sent side is true and the last argument false, as in InsertFileSendElement.
            string content = HtmlTextHelper.GetContentForFileLoad(uuid, fileURL, fileLenght, filename, isDirectory, filestate, true,false);
            string tmpHtml = "";
            if (isCheckBeforeAfter)
            {
                tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, false);
            }
            else
            {
                tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
            }
            // Every history item goes through InsertMoreElement and so lands at the start of the
            // page.
            InsertMoreElement(tmpHtml);
        }


        /// <summary>
        /// 离线文件--自己发送
        /// </summary>
        public void GetMoreSendOfflineFile(string header, string uuid, string filename, string fileLenght, bool isComplete
            , FileState filestate, int istate, bool isDirectory, bool isCheckBeforeAfter, bool isGroup, bool isOffline,bool isSkydrive)
        {

            // Chooses the file state from isComplete, filestate and istate rather than using
            // filestate directly.
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            fileURL = new Uri(fileURL).ToString();
            //状态
            string loadstates = GetLoadStateHtml(uuid, true, istate, isGroup);

            string content = "";
            string tmpHtml = "";
            // A completed file always shows DownLoadComplate; only this branch forwards
            // isSkydrive, the others pass false.
            if (isComplete)
            {
                content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename
                    , isDirectory, FileState.DownLoadComplate, true, isOffline,isSkydrive);
                if (isCheckBeforeAfter)
                {
                    tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, false);
                }
                else
                {
                    tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
                }
                InsertMoreElement(tmpHtml);
            }
            else
            {
                // ReDownload from the caller wins over istate when the file is not complete.
                if (filestate == FileState.ReDownload)
                {
                    content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename
                    , isDirectory, FileState.ReDownload, true, isOffline, false);
                    if (isCheckBeforeAfter)
                    {
                        tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, false);
                    }
                    else
                    {
                        tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
                    }
                    InsertMoreElement(tmpHtml);
                }
                else
                {
                    // -1 shows uploading, 3 upload failed, 4 cancelled, 5 DealWith, and any other
                    // value None; these values match the state mapping in GetLoadStateHtml.
                    if (istate == -1)
                    {
                        content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename
                        , isDirectory, FileState.Uploading, true, isOffline, false);
                        if (isCheckBeforeAfter)
                        {
                            tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, false);
                        }
                        else
                        {
                            tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
                        }
                        InsertMoreElement(tmpHtml);
                    }
                    else if (istate == 3)
                    {
                        content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename
                        , isDirectory, FileState.UploadFailed, true, isOffline, false);
                        if (isCheckBeforeAfter)
                        {
                            tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, false);
                        }
                        else
                        {
                            tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
                        }
                        InsertMoreElement(tmpHtml);
                    }
                    else if (istate == 4)
                    {
                        content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename
                        , isDirectory, FileState.UploadCancel, true, isOffline, false);
                        if (isCheckBeforeAfter)
                        {
                            tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, false);
                        }
                        else
                        {
                            tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
                        }
                        InsertMoreElement(tmpHtml);
                    }
                    else if (istate == 5)
                    {

                        content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename
                        , isDirectory, FileState.DealWith, true, isOffline, false);
                        if (isCheckBeforeAfter)
                        {
                            tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, false);
                        }
                        else
                        {
                            tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
                        }
                        InsertMoreElement(tmpHtml);
                    }
                    else
                    {

                        // Fallback for any other istate, such as 0, 1 or 2.
                        content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename, isDirectory, FileState.None, true, isOffline, false);
                        if (isCheckBeforeAfter)
                        {
                            tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid, loadstates, false);
                        }
                        else
                        {
                            tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid, loadstates, false);
                        }
                        InsertMoreElement(tmpHtml);
                    }
                }

            }

        }

        /// <summary>
        /// 插入别人发送的文件消息
        /// </summary>
        public void GetMoreRecvFile(string header, string uuid, string filename
            , string fileLenght, string userText, FileState filestate, bool isDirectory
            , bool isgroup, bool issend, bool isCheckBeforeAfter)
        {
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            fileURL = new Uri(fileURL).ToString();
            string content = "";

            string tmpHtml = "";
            // Content is built once with false for the sent side, whichever branch is taken below.
            content = HtmlTextHelper.GetContentForFileLoad(uuid, fileURL, fileLenght, filename
                , isDirectory, filestate, false, false);
            // issend chooses the sent or received layout; both show the loaded state.
            if (issend)
            {
                if (isCheckBeforeAfter)
                {
                    tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid,
                                                                     HtmlTextHelper.Msg_State_Loaded, false);
                }
                else
                {
                    tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid,
                                                          HtmlTextHelper.Msg_State_Loaded, false);
                }
            }
            else
            {
                if (isCheckBeforeAfter)
                {
                    tmpHtml = HtmlTextHelper.GetBeforeAfterReceivedDiv(userText, header, content, uuid,
                                                                       HtmlTextHelper.Msg_State_Loaded, isgroup, false);
                }
                else
                {
                    tmpHtml = HtmlTextHelper.GetReceivedDiv(userText, header, content, uuid,
                                                            HtmlTextHelper.Msg_State_Loaded, isgroup, false, "");
                }
            }
            InsertMoreElement(tmpHtml);
        }

        /// <summary>
        /// The filestate argument is used only when it equals ReDownload; otherwise it is derived
        /// below.
        /// </summary>
        public void GetMoreRecvOfflineFile(string header, string uuid, string filename, string fileLenght,
                                           bool isComplete, int istate, bool isDirectory,bool isGroup, bool issend, bool isCheckBeforeAfter, bool isoffline, FileState filestate, string userName=null)
        {
            string fileURL = HtmlTextHelper.GetFileTypeURL(filename, !isDirectory);
            fileURL = new Uri(fileURL).ToString();
            //状态
            string loadstates = GetLoadStateHtml(uuid, issend, istate, isGroup);

            string content = "";
            string tmpHtml = "";
            
            // Derivation: a completed file gives DownLoadComplate; otherwise -1 gives Downloading,
            // 5 gives DealWith and anything else gives None.
            if (filestate != FileState.ReDownload)
            {
                if (!isComplete)
                {
                    if (istate == -1)
                    {
                        filestate = FileState.Downloading;
                    }
                    else if (istate == 5)
                    {
                        filestate = FileState.DealWith;
                    }
                    else
                    {
                        filestate = FileState.None;
                    }
                }
                else
                {
                    filestate = FileState.DownLoadComplate;
                }
            }

            // The cloud drive flag is always false for this history path.
            content = HtmlTextHelper.GetContentForOfflineFileLoad(uuid, fileURL, fileLenght, filename
                , isDirectory, filestate, issend, isoffline, false);
            // State follows GetLoadStateHtml, so the received layout gets an empty state string.
            if (issend)
            {
                if (isCheckBeforeAfter)
                {
                    tmpHtml = HtmlTextHelper.GetBeforeAfterSendedDiv(header, content, uuid,
                                                                     loadstates, false);
                }
                else
                {
                    tmpHtml = HtmlTextHelper.GetSendedDiv(header, content, uuid,
                                                          loadstates, false);
                }
            }
            else
            {
                if (isCheckBeforeAfter)
                {
                    tmpHtml = HtmlTextHelper.GetBeforeAfterReceivedDiv(userName, header, content, uuid,
                                                                       loadstates, isGroup, false);
                }
                else
                {
                    tmpHtml = HtmlTextHelper.GetReceivedDiv(userName, header, content, uuid,
                                                            loadstates, isGroup, false, "");
                }
            }
            // Goes to the start of the page, like every other GetMore method.
            InsertMoreElement(tmpHtml);
        }
        #endregion





        #endregion
    }
}
