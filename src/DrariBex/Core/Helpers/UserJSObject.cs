/*
 * Bridges page script to .NET: BindObj exposes a "notify" method on the given JSObject, and each
 * script call to it raises JsNotify with the first argument cast to string, then returns 0 to the
 * script.
 */
using Awesomium.Core;
using System;

namespace DrariBex.Core.Helpers
{
    public class UserJSObject
    {
        public JSObject jsobject;
        public event Action<string> JsNotify;
        public void BindObj(JSObject obj)
        {
            this.jsobject = obj;
            this.jsobject.Bind("notify", new JavascriptMethodHandler(this.JSHandler));
        }

        private JSValue JSHandler(object sender, JavascriptMethodEventArgs args)
        {
            if (args.MethodName == "notify" && this.JsNotify != null)
            {
                this.JsNotify((string)args.Arguments[0]);
            }
            return new JSValue(0);
        }
    }
}
