/*
 * Builds JavaScript snippets as strings for a host to run in a page: creating, editing, inserting,
 * removing and locating elements under document.body, scrolling, zooming and swapping image
 * sources. Each method returns one fragment, and callers chain them, because several fragments
 * rely on variables declared by earlier ones, such as a CreateDiv variable later passed as
 * insertVarName. Arguments are spliced in verbatim through AppendFormat, so text placed inside
 * double quotes, or ids inside single quotes, must already be escaped for those quotes. Some
 * fragments call page functions (setNewMessageEle, setNewMessageEleNull, clearSelect) that must
 * exist in the loaded page.
 */
using System.Linq;
using System.Text;
namespace WebChartLibrary.Template
{
    /// <summary>
    /// 用于替换执行js的字符串
    /// </summary>
    public static class JSTextHelper
    {
        /// <summary>
        /// 创建一个div元素
        /// </summary>
        /// <param name="varName">div对应的js变量名</param>
        /// <param name="elementContent">div要显示的内容</param>
        /// <returns></returns>
        public static string CreateDiv(string varName, string elementContent)
        {
            // CreateDiv("d","hi") yields var d = document.createElement('div');d.innerHTML="hi";
            // and the div is not attached, so an insert fragment must follow for it to show.
            var builder = new StringBuilder();
            builder.AppendFormat("var {0} = document.createElement('div');", varName);
            builder.AppendFormat("{0}.innerHTML=\"{1}\";", varName, elementContent);
            return builder.ToString();
        }

        public static string CreateAnchorBeforeElement(string objName, string anchorId)
        {
            // The anchor is created only when no element with anchorId exists, so repeated runs
            // add one anchor; objName must name a JS variable holding a direct child of body,
            // since insertBefore is called on document.body.
            var builder = new StringBuilder();
            builder.AppendFormat("var newOkElement = document.getElementById('{0}');", anchorId);
            builder.Append("if(newOkElement){}else{var okToInsert = document.createElement('a');");
            builder.AppendFormat("okToInsert.id='{1}';document.body.insertBefore(okToInsert,{0});setNewMessageEle(okToInsert);", objName, anchorId);
            builder.Append("}");
            return builder.ToString();
        }

        public static string RemoveElement(string id)
        {
            // Removal goes through the parent node, and a missing id or a detached element leaves
            // the page unchanged.
            var builder = new StringBuilder();
            builder.AppendFormat("var removeElement = document.getElementById('{0}');", id);
            builder.Append("if(removeElement){");
            builder.Append("     var parentElement = removeElement.parentNode;");
            builder.Append("     if(parentElement){parentElement.removeChild(removeElement);}");
            builder.Append("}");
            return builder.ToString();
        }
        public static string LocationElement(string id)
        {
            // Jumps via the hash fragment to the element with that id; it emits the same text as
            // ScrollView(elementId).
            var builder = new StringBuilder();
            builder.AppendFormat("location.href='#{0}';", id);
            return builder.ToString();
        }


        /// <summary>
        /// 如果不存在元素，且参数bCreate=true,会重新返回js语句
        /// 如果不存在元素，且参数bCreate=false,返回的js语句对变量无操作
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="elementId"></param>
        /// <param name="elementContent"></param>
        /// <param name="bCreate"></param>
        /// <returns></returns>
        public static string ReviseElement(string varName, string elementId, string elementContent, bool bCreate, bool isChangeClass, string newClass, out bool isCreate)
        {
            // isCreate only reports whether the else branch was emitted, not whether the element
            // was missing at runtime; with bCreate true the output is if(v){...}else{var v =
            // createElement('div');...}, and that new div is not inserted.
            isCreate = false;
            var builder = new StringBuilder();
            builder.AppendFormat("var {1} = document.getElementById('{0}');", elementId, varName);
            builder.AppendFormat("if({0})", varName).Append("{");
            builder.AppendFormat("{0}.innerHTML=\"{1}\";", varName, elementContent);
            // Only the existing element gets the new class; the created div in the else branch
            // keeps none.
            if (isChangeClass)
            {
                builder.AppendFormat("{0}.className=\"{1}\";", varName, newClass);
            }
            builder.Append("}");

            if (bCreate)
            {
                isCreate = true;
                builder.Append("else{");
                builder.AppendFormat("var {0} = document.createElement('div');", varName);
                builder.AppendFormat("{0}.innerHTML=\"{1}\";", varName, elementContent);
                builder.Append("}");
            }
            return builder.ToString();
        }
        public static string ReviseElementForWithDraw(string varName, string elementId, string elementContent, out bool isCreate)
        {
            isCreate = false;
            var builder = new StringBuilder();
            builder.AppendFormat("var {1} = document.getElementById('{0}');", elementId, varName);
            builder.AppendFormat("if({0})", varName).Append("{");
            // The C# \\\" becomes \" in JS, so the inner quotes survive inside the double-quoted
            // innerHTML; clicking the edit span calls
            // jsobject.notify('<elementId>_withDrawAndEdit'), which reaches the host through a
            // bound notify handler such as UserJSObject.
            builder.AppendFormat("{0}.innerHTML=\"<span>{1}</span><span>&nbsp</span><span class=\\\"moreMessageDiv\\\" onclick=\\\"jsobject.notify('{2}_withDrawAndEdit')\\\" style=\\\"cursor:pointer\\\">重新编辑</span>\";editDiv.className=\"noticeDiv\";", varName, elementContent, elementId);
            builder.Append("}");
            return builder.ToString();
        }

        /// <summary>
        /// 将指定的元素插入到内部元素中指定元素的前面或后面
        /// </summary>
        /// <param name="elementId">指定的元素</param>
        /// <param name="insertVarName">要插入的元素变量名</param>
        /// <param name="bInsertBefore">插入到到前面或后面</param>
        /// <returns></returns>
        public static string InsertToElementForId(string elementId, string insertVarName, bool bInsertBefore = true)
        {
            var builder = new StringBuilder();
            // Inserting after uses nextSibling, which is null for the last child, and insertBefore
            // with null appends to the end; both branches expect the found element to be a direct
            // child of body.
            builder.AppendFormat("var messageElement = document.getElementById('{0}');", elementId);
            builder.Append("if(messageElement){");
            if (bInsertBefore)
            {
                builder.AppendFormat("document.body.insertBefore({0},messageElement);", insertVarName);
            }
            else
            {
                builder.AppendFormat("document.body.insertBefore({0},messageElement.nextSibling);", insertVarName);
            }
            builder.Append("}");
            return builder.ToString();
        }

        public static string InsertToElementForVar(string varName, string insertVarName, bool bInsertBefore = true)
        {
            var builder = new StringBuilder();
            // Works like InsertToElementForId, but the reference element comes from an existing JS
            // variable instead of a lookup, and nothing happens if that variable is null or
            // undefined.
            builder.AppendFormat("if({0})", varName).Append("{");
            if (bInsertBefore)
            {
                builder.AppendFormat("document.body.insertBefore({0},{1});", insertVarName, varName);
            }
            else
            {
                builder.AppendFormat("document.body.insertBefore({0},{1}.nextSibling);", insertVarName, varName);
            }
            builder.Append("} ");
            return builder.ToString();
        }

        /// <summary>
        /// 将插入的元素插入到第一个子元素
        /// </summary>
        /// <param name="insertVarName">要插入的元素变量名</param>
        /// <returns></returns>
        public static string InsertElementToFirstChild(string insertVarName)
        {
            var builder = new StringBuilder();
            // firstChild may be a text node; if body is empty nothing is inserted, unlike
            // InsertElementToBody.
            builder.Append("var firseElement = document.body.firstChild;");
            builder.Append("if(firseElement){");
            builder.AppendFormat("document.body.insertBefore({0},firseElement);", insertVarName);
            builder.Append("}");
            return builder.ToString();
        }

        /// <summary>
        /// 得到指定内部元素的父元素
        /// </summary>
        /// <param name="elementId"></param>
        /// <param name="varParName"></param>
        /// <returns></returns>
        public static string GetParentElement(string elementId, string varParName)
        {
            var builder = new StringBuilder();
            builder.AppendFormat("var messageElement = document.getElementById('{0}');", elementId);
            builder.Append("if(messageElement){");
            // Because JS var is function-scoped, varParName stays readable after the if block; it
            // is undefined when the id is not found.
            builder.AppendFormat(" var {0} = messageElement.parentNode;", varParName);
            builder.Append("}");
            return builder.ToString();
        }

        /// <summary>
        /// 将js变量插入到body里面
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        public static string InsertElementToBody(string varName)
        {
            var builder = new StringBuilder();
            // Always appends as the last child of body, with no existence check on the variable.
            builder.AppendFormat("document.body.appendChild({0});", varName);
            return builder.ToString();

        }
        /// <summary>
        /// 滚动界面
        /// </summary>
        /// <param name="x">水平滚动的位置</param>
        /// <param name="y">垂直滚动的位置</param>
        /// <returns></returns>
        public static string ScrollView(string x, string y)
        {
            var builder = new StringBuilder();
            // x and y are raw expressions, e.g. ScrollView("0","document.body.scrollHeight")
            // scrolls to the bottom.
            builder.AppendFormat("window.scrollTo({0},{1})", x, y);
            return builder.ToString();
        }
        /// <summary>
        /// 滚动界面
        /// </summary>
        /// <param name="elementId"></param>
        /// <returns></returns>
        public static string ScrollView(string elementId)
        {
            var builder = new StringBuilder();
            builder.AppendFormat("location.href='#{0}';", elementId);
            return builder.ToString();
        }

        public static string ClearHtmlContent()
        {
            var builder = new StringBuilder();
            // Wipes every node in body, including any anchor created earlier, so a later
            // CreateAnchorBeforeElement creates it again.
            builder.Append("document.body.innerHTML=\"\";");
            return builder.ToString();
        }
        public static string ChangeZoom(string zoom)
        {
            var builder = new StringBuilder();
            // The zoom text is unquoted, so "1.5" yields document.body.style.zoom=1.5; and a
            // non-numeric string is read as a JS expression.
            builder.AppendFormat("document.body.style.zoom={0};", zoom);
            return builder.ToString();
        }

        public static string setNewMessageEleNull()
        {
            var builder = new StringBuilder();
            // Only emits a call to a function the page must define; nothing is passed.
            builder.Append("setNewMessageEleNull();");
            return builder.ToString();
        }

        public static string clearSelect()
        {
            var builder = new StringBuilder();
            // Same as setNewMessageEleNull: a bare call to a function defined by the page.
            builder.Append("clearSelect();");
            return builder.ToString();
        }
        public static string RefreshUserHeader(string newheader, int type)
        {
            // type 0 targets the self avatar class and any other value the other class; the match
            // is exact className equality, so elements with extra classes are skipped.
            string headerName = "chat_content_avatar_self";
            if(type != 0)
            {
                headerName = "chat_content_avatar";
            }
            var builder = new StringBuilder();
            builder.Append("var element = document.getElementsByTagName('*');");
            builder.Append("for (var i = 0; i < element.length; i++){");
            builder.AppendFormat("if (element[i].className == '{0}')",headerName);
            builder.AppendFormat("element[i].src = '{0}';", newheader);
            builder.Append("}");
            return builder.ToString();
        }
        public static string RefreshGroupFriendHeader(string newheader, string oldheader)
        {
            var builder = new StringBuilder();
            builder.Append("var element = document.getElementsByTagName('*');");
            builder.Append("for (var i = 0; i < element.length; i++){");
            // The src property returns the resolved absolute URL, so oldheader must be in that
            // form to match; every element with that src, avatar or not, gets newheader.
            builder.AppendFormat("if (element[i].src == '{0}')", oldheader);
            builder.AppendFormat("element[i].src = '{0}';", newheader);
            builder.Append("}");
            return builder.ToString();
        }

    }
}
