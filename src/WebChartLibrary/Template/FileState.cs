/*
 * Transfer state of a file; HtmlTextHelper picks a file card's status text and options from it.
 */
namespace WebChartLibrary.Template
{
    /// <summary>
    /// 文件的上传下载状态
    /// </summary>
    public enum FileState
    {
        None,
        Uploading,
        UploadFailed,
        UploadCancel,
        Downloading,
        DownLoadComplate,
        ReDownload,
        DealWith
    }
}
