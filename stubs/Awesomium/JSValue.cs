// Stand-in for Awesomium's JSValue: a JavaScript value handed between the page and the host.
using System;

namespace Awesomium.Core
{
    public class JSValue
    {
        private readonly object value;

        /// <summary>
        /// undefined
        /// </summary>
        public JSValue()
        {
        }

        public JSValue(int value)
        {
            this.value = value;
        }

        public JSValue(string value)
        {
            this.value = value;
        }

        public bool IsBoolean
        {
            // IsBoolean is always false in this stub, which lacks Awesomium's bool constructor.
            get { return value is bool; }
        }

        public static implicit operator JSValue(string value)
        {
            return new JSValue(value);
        }

        public static explicit operator string(JSValue value)
        {
            return value.ToString();
        }

        public override string ToString()
        {
            return value == null ? "undefined" : Convert.ToString(value);
        }
    }
}
