// Stand-in for Awesomium's WebControl (a browser engine, not rebuilt here): it keeps the scripts it is handed, in order, and runs none.
using System.Collections.Generic;
using Awesomium.Core;

namespace Awesomium.Windows.Controls
{
    public class WebControl
    {
        /// <summary>
        /// 宿主在页面加载完成后设置
        /// </summary>
        public bool IsDocumentReady { get; set; }

        /// <summary>
        /// 交给控件的脚本，按顺序保存
        /// </summary>
        public List<string> Scripts { get; } = new List<string>();

        public void ExecuteJavascript(string javascript)
        {
            Scripts.Add(javascript);
        }

        public JSValue ExecuteJavascriptWithResult(string javascript)
        {
            Scripts.Add(javascript);
            return new JSValue();
        }
    }
}
