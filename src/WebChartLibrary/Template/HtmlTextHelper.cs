/*
 * Builds chat page HTML as strings: message bubbles, time and notice rows, link cards, images,
 * voice entries and file cards, and also scales images on disk. Clickable parts call
 * jsobject.notify with '{uuid}_{action}', so the uuid handed to a builder is both the element id
 * prefix and the key the host gets back on a click. Text, paths and URLs are inserted exactly as
 * given. Paths under FileType are recomputed from the Windows Forms startup path on every read.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
namespace WebChartLibrary.Template
{
    /// <summary>
    /// 用于拼接聊天消息的html字符串，返回的html都在同一行内
    /// </summary>
    public static class HtmlTextHelper
    {
        private static readonly string[] WeekNames = { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };

        /// <summary>
        /// 程序目录下FileType文件夹，存放文件图标和加载中的图片
        /// </summary>
        private static string FileTypeFolder
        {
            // Built from the executable's folder, not the current directory, so the result is
            // absolute.
            get { return Path.Combine(System.Windows.Forms.Application.StartupPath, "FileType"); }
        }

        /// <summary>
        /// 加载中的图片路径
        /// </summary>
        public static string loadingImage
        {
            get { return Path.Combine(FileTypeFolder, "loading.png"); }
        }

        #region 发送状态
        //正在发送
        public static string Msg_State_Loading
        {
            get { return string.Format("<img class=\"chat_loading\" src=\"{0}\" title=\"正在发送\"/>", new Uri(loadingImage).ToString()); }
        }

        //已发出，无需显示
        public const string Msg_State_Loaded = "";

        //已阅读
        public const string Msg_State_Readed = "<span class=\"chat_readed\">已读</span>";

        //未阅读
        public const string Msg_State_Sended = "<span class=\"chat_sended\">未读</span>";

        /// <summary>
        /// 失败标记，点击时通知 {uuid}_{类型名}
        /// </summary>
        public static string Msg_State_TimeOut(string uuid, MsgTimeOutType type)
        {
            // {1} takes the enum member's name, so uuid m1 with SendFailed notifies
            // 'm1_SendFailed'.
            return string.Format("<span class=\"chat_failed\" title=\"点击重试\" onclick=\"jsobject.notify('{0}_{1}')\" style=\"cursor:pointer\">!</span>", uuid, type);
        }
        #endregion

        #region 消息气泡
        /// <summary>
        /// Own messages get no name line; only text messages get the right-click handler on their
        /// content element.
        /// </summary>
        public static string GetSendedDiv(string header, string content, string uuid, string loadstates, bool isText)
        {
            return GetDiv(true, null, header, content, uuid, loadstates, isText ? TextRightClick(uuid) : "");
        }

        /// <summary>
        /// 别人发送的消息
        /// </summary>
        /// <param name="aclick">内容元素的附加属性，其中的{2}代表uuid</param>
        public static string GetReceivedDiv(string userName, string header, string content, string uuid, string loadstate, bool isGroup, bool isText, string aclick)
        {
            // aclick must not be null; each {2} in it becomes the uuid, so data-id="{2}" with uuid
            // m2 adds data-id="m2" after any right-click handler.
            string attributes = (isText ? TextRightClick(uuid) : "") + " " + aclick.Replace("{2}", uuid);
            // The sender's name is shown only in group chats.
            return GetDiv(false, isGroup ? userName : null, header, content, uuid, loadstate, attributes);
        }

        /// <summary>
        /// 查看消息前后时自己发送的消息，没有右键菜单
        /// </summary>
        public static string GetBeforeAfterSendedDiv(string header, string content, string uuid, string loadstates, bool isText)
        {
            // The ids uuid, uuid_Content and uuid_LoadState are still written, so lookups by uuid
            // find these copies as well.
            return GetDiv(true, null, header, content, uuid, loadstates, "");
        }

        /// <summary>
        /// 查看消息前后时别人发送的消息，没有右键菜单
        /// </summary>
        public static string GetBeforeAfterReceivedDiv(string userName, string header, string content, string uuid, string loadstate, bool isGroup, bool isText)
        {
            return GetDiv(false, isGroup ? userName : null, header, content, uuid, loadstate, "");
        }

        private static string TextRightClick(string uuid)
        {
            // The page's textRightClick function gets '{uuid}_mouseclick', e.g. 'm1_mouseclick'
            // for uuid m1.
            return string.Format("onmousedown=\"textRightClick('{0}_mouseclick')\"", uuid);
        }

        /// <summary>
        /// Layout: an outer div with id uuid and class chat_self or chat_other, the avatar img,
        /// then chat_body holding the optional name, the content div with id uuid_Content and the
        /// state span with id uuid_LoadState; the tests look for these id suffixes.
        /// </summary>
        private static string GetDiv(bool isSend, string userName, string header, string content, string uuid, string loadstate, string contentAttributes)
        {
            var builder = new StringBuilder();
            builder.AppendFormat("<div id=\"{0}\" class=\"{1}\">", uuid, isSend ? "chat_self" : "chat_other");
            builder.AppendFormat("<img class=\"{0}\" src=\"{1}\"/>", isSend ? "chat_content_avatar_self" : "chat_content_avatar", header);
            builder.Append("<div class=\"chat_body\">");
            // Only null leaves the name out; an empty string still writes an empty chat_name div.
            if (userName != null)
            {
                builder.AppendFormat("<div class=\"chat_name\">{0}</div>", userName);
            }
            builder.AppendFormat("<div id=\"{0}_Content\" class=\"chat_content\" {1}>{2}</div>", uuid, contentAttributes, content);
            builder.AppendFormat("<span id=\"{0}_LoadState\" class=\"chat_state\">{1}</span>", uuid, loadstate);
            // Every bubble ends with an empty anchor with id ok, placed after both closing divs.
            builder.Append("</div></div><a id=\"ok\"></a>");
            return builder.ToString();
        }
        #endregion

        #region 时间和通知
        public static string GetContentForTime(string uuid, string dateTime)
        {
            return string.Format("<div id=\"{0}\" class=\"timeDiv\">{1}</div>", uuid, dateTime);
        }

        /// <summary>
        /// 今天的时间只显示时分
        /// </summary>
        public static string GetDateTimeFormat(DateTime dateTime)
        {
            // Compares local calendar dates: today at 08:30 gives 08:30, while 9:05 on 2024-03-04
            // gives 2024-03-04 09:05 on any other day; the invariant culture keeps digits and
            // separators the same on every machine.
            string format = dateTime.Date == DateTime.Today ? "HH:mm" : "yyyy-MM-dd HH:mm";
            return dateTime.ToString(format, CultureInfo.InvariantCulture);
        }

        public static string GetWeekNow(DateTime dateTime)
        {
            // DayOfWeek runs from 0 for Sunday to 6 for Saturday, matching the array order;
            // 2024-03-04, a Monday, gives 星期一.
            return WeekNames[(int)dateTime.DayOfWeek];
        }

        public static string GetContentForNotice(string uuid, string notice)
        {
            // Notice rows end with the same ok anchor as bubbles.
            return string.Format("<div id=\"{0}\" class=\"noticeDiv\">{1}</div><a id=\"ok\"></a>", uuid, notice);
        }

        /// <summary>
        /// 撤回的消息，可重新编辑
        /// </summary>
        public static string GetContentForWithdrawAndEditNotice(string uuid, string notice)
        {
            // The notice text sits next to a 重新编辑 link that notifies '{uuid}_withDrawAndEdit'; the
            // same uuid is the row's id.
            string content = string.Format("<span>{1}</span><span>&nbsp</span><span class=\"moreMessageDiv\" onclick=\"jsobject.notify('{0}_withDrawAndEdit')\" style=\"cursor:pointer\">重新编辑</span>", uuid, notice);
            return GetContentForNotice(uuid, content);
        }

        public static string GetContentForFailedNotice(string notice)
        {
            // Takes no uuid, so this row has no id to be found by later.
            return string.Format("<div class=\"noticeDiv noticeFailed\">{0}</div><a id=\"ok\"></a>", notice);
        }

        public static string GetContentForMoreMessage()
        {
            // Notifies the fixed key moreMessage, with no uuid prefix, unlike the other
            // notifications.
            return "<div class=\"moreMessageDiv\" onclick=\"jsobject.notify('moreMessage')\" style=\"cursor:pointer\">查看更多消息</div>";
        }
        #endregion

        #region 链接
        /// <summary>
        /// 链接卡片
        /// </summary>
        /// <param name="icon">网页图标，为空时显示iconURL</param>
        /// <param name="isHref">是否为指向htmlURL的链接，否则点击时通知 {uuid}_openLink</param>
        public static string CreateLinkHtml(string uuid, string title, string icon, string description, string iconURL, bool isHref, string htmlURL)
        {
            // The icon falls back to iconURL when icon is null or empty.
            string card = string.Format("<div class=\"linkCard\"><img class=\"linkIcon\" src=\"{0}\"/><div class=\"linkTitle\">{1}</div><div class=\"linkDescription\">{2}</div></div>",
                string.IsNullOrEmpty(icon) ? iconURL : icon, title, description);
            // true wraps the card in a link to htmlURL with target _blank; false makes the whole
            // card a clickable div notifying '{uuid}_openLink', and htmlURL goes unused.
            if (isHref)
            {
                return string.Format("<a href=\"{0}\" target=\"_blank\">{1}</a>", htmlURL, card);
            }
            return string.Format("<div onclick=\"jsobject.notify('{0}_openLink')\" style=\"cursor:pointer\">{1}</div>", uuid, card);
        }
        #endregion

        #region 图片
        public static string GetContentForImage(string path, string width, string height, string uuid)
        {
            return GetImage(new Uri(path).ToString(), string.Format("width=\"{0}\" height=\"{1}\"", width, height), uuid);
        }

        public static string GetContentForImageNoResize(string source, string uuid)
        {
            // source goes into src unchanged, with no size attributes, so the image keeps its
            // natural size unless page CSS limits it.
            return GetImage(source, "", uuid);
        }

        private static string GetImage(string source, string size, string uuid)
        {
            // Clicking any chat image notifies '{uuid}_openImage'.
            return string.Format("<img class=\"chat_image\" src=\"{0}\" {1} onclick=\"jsobject.notify('{2}_openImage')\" style=\"cursor:pointer\"/>", source, size, uuid);
        }

        /// <summary>
        /// 缩略图的路径：原图旁的 name_scale.ext
        /// </summary>
        public static void SourceToScaleUrl(string source, out string scalePath)
        {
            // C:\a\photo.png gives C:\a\photo_scale.png, and README gives README_scale; a bare
            // file name has an empty directory, so the result is bare too.
            scalePath = Path.Combine(Path.GetDirectoryName(source),
                Path.GetFileNameWithoutExtension(source) + "_scale" + Path.GetExtension(source));
        }

        /// <summary>
        /// 按比例缩小图片到指定范围内（不放大）并保存
        /// </summary>
        /// <returns>源文件不是可读的图片时返回false</returns>
        public static bool ScaleBitmap(string source, string dest, int maxWidth, int maxHeight, out double width, out double height)
        {
            // Gives false with both sizes 0 when the source can't be loaded as an image, and then
            // nothing is saved.
            return FitImage(source, dest, maxWidth, maxHeight, out width, out height);
        }

        /// <summary>
        /// 图片按比例放入指定范围后的大小
        /// </summary>
        public static bool GetScaleWidthHeight(string path, int maxWidth, int maxHeight, out double width, out double height)
        {
            // Same fit as ScaleBitmap, but a null dest only measures and saves nothing.
            return FitImage(path, null, maxWidth, maxHeight, out width, out height);
        }

        /// <param name="dest">不为空时把缩小后的图片保存到这里</param>
        private static bool FitImage(string path, string dest, int maxWidth, int maxHeight, out double width, out double height)
        {
            // The outs start at 0, so callers see 0 by 0 whenever loading or saving fails.
            width = 0;
            height = 0;
            try
            {
                // Disposing releases the file lock Image.FromFile holds, so dest may later be
                // loaded or overwritten.
                using (var image = Image.FromFile(path))
                {
                    FitSize(image.Size, maxWidth, maxHeight, out width, out height);
                    if (dest != null)
                    {
                        // Bitmap(image, w, h) redraws the image at the fitted size; the int casts
                        // lose nothing, since FitSize returns whole numbers of at least 1.
                        using (var bitmap = new Bitmap(image, (int)width, (int)height))
                        {
                            // Saved in the source's format, so a PNG stays PNG whatever extension
                            // dest has.
                            bitmap.Save(dest, image.RawFormat);
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, from loading through saving, turns into false; the exception
                // itself is dropped.
                return false;
            }
        }

        private static void FitSize(Size size, int maxWidth, int maxHeight, out double width, out double height)
        {
            // The cap at 1 means images are never enlarged, and the tighter ratio wins: 640×260
            // into 160×130 gives min(0.25, 0.5) = 0.25, so 160×65; 100×520 gives 0.25, so 25×130;
            // 40×30 gives min(4, 4.33, 1) = 1.
            double scale = Math.Min(1, Math.Min((double)maxWidth / size.Width, (double)maxHeight / size.Height));
            // Math.Round rounds an exact .5 to the even number, and Max(1, …) stops a very thin
            // image from reaching a zero size, which the Bitmap constructor rejects.
            width = Math.Max(1, Math.Round(size.Width * scale));
            height = Math.Max(1, Math.Round(size.Height * scale));
        }
        #endregion

        #region 语音
        //语音加载中
        public static string GetContentForSound(bool issend)
        {
            // Placeholder with no click handler and no id.
            return string.Format("<div class=\"chat_sound {0}\">正在加载语音</div>", issend ? "chat_sound_self" : "chat_sound_other");
        }

        public static string GetContentForSoundRecved(string uuid, string length, bool issend)
        {
            return GetSound(uuid, length, issend, "");
        }

        public static string GetContentForSoundPlay(string uuid, string length, bool issend)
        {
            // The leading space in " chat_sound_play" separates it from the side class already in
            // the attribute.
            return GetSound(uuid, length, issend, " chat_sound_play");
        }

        private static string GetSound(string uuid, string length, bool issend, string playClass)
        {
            // Shows the length followed by 秒, so length 8 gives 8秒; a click notifies
            // '{uuid}_playSound'.
            return string.Format("<div class=\"chat_sound {0}{1}\" onclick=\"jsobject.notify('{2}_playSound')\" style=\"cursor:pointer\">{3}秒</div>",
                issend ? "chat_sound_self" : "chat_sound_other", playClass, uuid, length);
        }
        #endregion

        #region 文件
        /// <summary>
        /// 文件图标的绝对路径
        /// </summary>
        /// <param name="isFile">false时为文件夹图标</param>
        /// <param name="pictureDic">图标所在文件夹，为空时为FileType文件夹</param>
        public static string GetFileTypeURL(string filename, bool isFile, string pictureDic = "")
        {
            // GetFullPath makes the result absolute; a relative pictureDic resolves against the
            // current directory, not the program folder.
            string folder = Path.GetFullPath(string.IsNullOrEmpty(pictureDic) ? FileTypeFolder : pictureDic);
            if (!isFile)
            {
                return Path.Combine(folder, "folder.png");
            }
            // The extension is matched without its dot and in lower case: 报告.DOCX looks for
            // docx.png.
            string extension = Path.GetExtension(filename).TrimStart('.').ToLowerInvariant();
            string icon = Path.Combine(folder, extension + ".png");
            // Falls back to file.png when there is no extension, as with README, or no matching
            // icon, as with a.xyz; whether file.png exists is not checked.
            return extension.Length > 0 && File.Exists(icon) ? icon : Path.Combine(folder, "file.png");
        }

        /// <param name="isHistory">首次加载的历史记录，不显示进度条</param>
        public static string GetContentForFileLoad(string uuid, string fileURL, string fileLength, string filename, bool isDirectory, FileState state, bool isSend, bool isHistory)
        {
            // The progress bar is drawn unless isHistory is set.
            return GetFileCard(uuid, fileURL, fileLength, filename, state, isSend, !isHistory, "");
        }

        public static string GetContentForOfflineFileLoad(string uuid, string fileURL, string fileLength, string filename, bool isDirectory, FileState state, bool isSend, bool isOffline, bool isSkydrive)
        {
            // isSkydrive wins over isOffline when both are set; with neither, the label is empty
            // and no label row is written. These cards always get a progress bar.
            string label = isSkydrive ? "网盘文件" : isOffline ? "离线文件" : "";
            return GetFileCard(uuid, fileURL, fileLength, filename, state, isSend, true, label);
        }

        private static string GetFileCard(string uuid, string fileURL, string fileLength, string filename, FileState state, bool isSend, bool hasBar, string label)
        {
            string tip = "";
            string options = "";
            // Each state sets the tip and the option links: Uploading and Downloading offer
            // cancel, DownLoadComplate offers open and openFolder, ReDownload shows no tip. None,
            // and any value not listed, goes to the default branch.
            switch (state)
            {
                case FileState.Uploading: tip = "正在发送"; options = GetOption(uuid, "cancel", "取消"); break;
                case FileState.UploadFailed: tip = "发送失败"; break;
                case FileState.UploadCancel: tip = "发送已取消"; break;
                case FileState.Downloading: tip = "正在接收"; options = GetOption(uuid, "cancel", "取消"); break;
                case FileState.DownLoadComplate: tip = "已完成"; options = GetOption(uuid, "open", "打开") + GetOption(uuid, "openFolder", "打开文件夹"); break;
                case FileState.ReDownload: options = GetOption(uuid, "reDownload", "重新下载"); break;
                case FileState.DealWith: tip = "正在处理"; break;
                default:
                    // Only the receive option gets an id, '{uuid}_downloadfile', which the
                    // progress script looks up to put a cancel option in its place.
                    options = isSend ? GetOption(uuid, "open", "打开") + GetOption(uuid, "openFolder", "打开文件夹")
                        : GetOption(uuid, "download", "接收", uuid + "_downloadfile") + GetOption(uuid, "saveAs", "另存为");
                    break;
            }

            var builder = new StringBuilder();
            // The ids {uuid}_panel, {uuid}_stateTip and {uuid}_option are always written;
            // {uuid}_bar exists only when hasBar is true.
            builder.AppendFormat("<div id=\"{0}_panel\" class=\"fileCard\"><img class=\"fileIcon\" src=\"{1}\"/><div class=\"fileInfo\">", uuid, fileURL);
            // label must not be null; both callers pass an empty string when there is no label.
            if (label.Length > 0)
            {
                builder.AppendFormat("<div class=\"fileLabel\">{0}</div>", label);
            }
            builder.AppendFormat("<div class=\"fileName\">{0}</div><div class=\"fileSize\">{1}</div>", filename, fileLength);
            if (hasBar)
            {
                builder.AppendFormat("<div class=\"fileBar\"><div id=\"{0}_bar\" class=\"fileBarValue\"></div></div>", uuid);
            }
            builder.AppendFormat("<div class=\"fileState\"><span id=\"{0}_stateTip\">{1}</span><span id=\"{0}_option\">{2}</span></div>", uuid, tip, options);
            builder.Append("</div></div>");
            return builder.ToString();
        }

        private static string GetOption(string uuid, string action, string text, string id = "")
        {
            // An empty id writes no id attribute: GetOption("f1", "download", "接收",
            // "f1_downloadfile") gives a font tag with id f1_downloadfile that notifies
            // 'f1_download' and shows 接收.
            string idAttribute = id.Length > 0 ? " id=\"" + id + "\"" : "";
            return string.Format("<font{0} class=\"optionname\" onclick=\"jsobject.notify('{1}_{2}')\" style=\"cursor:pointer\">{3}</font>", idAttribute, uuid, action, text);
        }
        #endregion
    }
}
