namespace DrariBex.Core.Helpers
{
    /// <summary>
    /// Every field defaults to an empty string, so unset fields never hold null.
    /// </summary>
    public class SerializableClass
    {
        public string ClassType = "";   //类型 HtmlText HtmlImage HtmlGroupFriend HtmlFriend HtmlPublic
        public string ClassContent = "";    //其他内容
        public string Id = "";  //Id
        public string Source = "";  //图片专用
        public string Name = "";     //群组、公众号专用
        public string Thumb = "";   //群组、公众号专用
    }
}
