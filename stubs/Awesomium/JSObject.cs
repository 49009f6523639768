// Stand-in for Awesomium's JSObject: methods bound by the host, and the page's side of it (Invoke), which a page's jsobject.notify('x') does.
using System;
using System.Collections.Generic;

namespace Awesomium.Core
{
    public delegate JSValue JavascriptMethodHandler(object sender, JavascriptMethodEventArgs e);

    public class JavascriptMethodEventArgs : EventArgs
    {
        public JavascriptMethodEventArgs(string methodName, JSValue[] arguments)
        {
            MethodName = methodName;
            Arguments = arguments;
        }

        public string MethodName { get; private set; }

        public JSValue[] Arguments { get; private set; }
    }

    public class JSObject
    {
        private readonly Dictionary<string, JavascriptMethodHandler> methods = new Dictionary<string, JavascriptMethodHandler>();

        public void Bind(string name, JavascriptMethodHandler handler)
        {
            methods[name] = handler;
        }

        /// <summary>
        /// 页面调用已绑定的方法，如 jsobject.notify('x')
        /// </summary>
        public JSValue Invoke(string name, params JSValue[] arguments)
        {
            JavascriptMethodHandler handler;
            if (!methods.TryGetValue(name, out handler))
            {
                throw new MissingMethodException("jsobject", name);
            }
            return handler(this, new JavascriptMethodEventArgs(name, arguments));
        }
    }
}
