using System;
using System.IO;
using System.Reflection;

namespace alviVia
{
    /// <summary>
    /// The response of an ASP.NET Core HttpContext as the InSitu web context (InSitu.cs) writes it, reached through
    /// reflection so no web stack is loaded by this library: the body a(), the status code (j sets, D gets) and
    /// the headers P() (t adds one).
    /// </summary>
    internal sealed class ev
    {
        private readonly object response;

        public ev(object response)
        {
            this.response = response;
        }

        private PropertyInfo Property(string name)
        {
            return response.GetType().GetProperty(name);
        }

        public Stream a()
        {
            return (Stream)Property("Body").GetValue(response, null);
        }

        public void j(int statusCode)
        {
            Property("StatusCode").SetValue(response, statusCode, null);
        }

        public int D()
        {
            return (int)Property("StatusCode").GetValue(response, null);
        }

        public Headers P()
        {
            return new Headers(Property("Headers").GetValue(response, null));
        }

        internal sealed class Headers
        {
            private readonly object headers;

            public Headers(object headers)
            {
                this.headers = headers;
            }

            /// <summary>Sets a header (the dictionary's indexer takes a StringValues made from the text).</summary>
            public void t(string name, string value)
            {
                PropertyInfo item = headers.GetType().GetProperty("Item", new[] { typeof(string) });
                object text = Activator.CreateInstance(item.PropertyType, value);
                item.SetValue(headers, text, new object[] { name });
            }
        }
    }
}
