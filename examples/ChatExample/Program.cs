/*
 * Builds a sample chat page from the helper's message strings, writes it to disk, then drives two
 * host paths: a file progress update, whose script the stub control only records, and a page click
 * sent through the bound notify method. The page is the chat.html template from the program
 * directory, with a base tag and the joined messages spliced in.
 */
using System;
using System.IO;
using Awesomium.Core;
using Awesomium.Windows.Controls;
using DrariBex.Core.Helpers;
using WebChartLibrary;

namespace ChatExample
{
    /// <summary>
    /// 宿主的示例：用库拼出一段聊天记录写入页面，更新文件进度，并充当页面点击“取消”
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The first argument, if given, names the output file; a relative name resolves
            // against the current directory, so the printed path is always absolute.
            string outputPath = Path.GetFullPath(args.Length > 0 ? args[0] : "chat.html");
            string startupPath = AppDomain.CurrentDomain.BaseDirectory;

            // 宿主的网页控件，页面已加载完成
            var browser = new WebControl { IsDocumentReady = true };
            // The template is read from the program directory, not from wherever the output goes.
            var chart = new WebChartHelper(browser) { HtmlTemplatePath = Path.Combine(startupPath, "chat.html") };

            // 页面通过 jsobject.notify 把点击交给宿主
            var page = new JSObject();
            var userJSObject = new UserJSObject();
            userJSObject.JsNotify += message => Console.WriteLine("notify: " + message);
            // After BindObj, page.Invoke("notify", ...) reaches JsNotify, so the click at the end
            // prints notify: f2_cancel.
            userJSObject.BindObj(page);

            string myHeader = "FileType/file.png";
            string friendHeader = "FileType/folder.png";
            // The uuids t1, m1, f2 and so on become element ids; the f2 file card carries
            // f2_downloadfile, the element the progress script below replaces.
            string body = chart.GetReceiveTimeMsgString("t1", DateTime.Now.AddMinutes(-5))
                + chart.GetSendTextString(myHeader, "大家好，周报已经写好了。", "m1", 0, true)
                + chart.GetReceiveTextString(friendHeader, "收到，发过来看看。", "m2", "李四", true)
                + chart.GetReceiveNoticeString("n1", "王五加入了群聊")
                + chart.GetShakeString("s1", "李四", false)
                + chart.GetLinkText(friendHeader, "l1", false, "项目主页", "", "项目的介绍和下载", "李四", true, "example.org")
                + chart.GetGroupSendFileString(myHeader, "f1", "周报.docx", "24KB", false)
                + chart.GetGroupRecvFileString(friendHeader, "f2", "资料.zip", "3.2MB", "李四", false, true)
                + chart.GetReceiveSoundString(friendHeader, "v1", "8", "李四", true);

            // 相对路径以程序目录为准，页面写到别处也能找到 FileType 中的图片
            string html = File.ReadAllText(chart.HtmlTemplatePath)
                .Replace("<head>", "<head><base href=\"" + new Uri(startupPath) + "\" />")
                .Replace("<body></body>", "<body>" + body + "</body>");
            // If the template lacks a literal <head> or an empty <body></body>, Replace leaves the
            // text as is and the file is written without the base tag or the messages.
            File.WriteAllText(outputPath, html);
            Console.WriteLine("page: " + outputPath);

            // IsDocumentReady is true, so the helper hands one script to the control, which the
            // stub stores unrun and Scripts[0] prints.
            chart.UpDownloadFileProcessChanged("f2", "30%");
            Console.WriteLine("script: " + browser.Scripts[0]);

            // 页面上点击“取消”
            page.Invoke("notify", "f2_cancel");
        }
    }
}
