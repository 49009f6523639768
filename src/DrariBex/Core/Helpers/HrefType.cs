namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// 插入消息后的滚动方式
    /// </summary>
    public enum HrefType
    {
        /// <summary>
        /// These anchors match the id="ok" anchor that bubbles and notices end with.
        /// </summary>
        NewHref,    //在第一条新消息前留下newOk锚点
        NormalHref, //滚动到ok锚点
        NoHref      //不滚动
    }
}
