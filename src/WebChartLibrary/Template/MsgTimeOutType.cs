/*
 * Kinds of message failure; renaming a member changes the key the page sends on a click.
 */
namespace WebChartLibrary.Template
{
    /// <summary>
    /// 消息失败的类型，点击失败标记时通知 {uuid}_{类型名}
    /// </summary>
    public enum MsgTimeOutType
    {
        SendFailed,
        UploadFailed,
        DownloadImageFailed
    }
}
