using System;
using System.IO;
using System.Reflection;

namespace alviVia
{
    /// <summary>
    /// Wraps an ASP.NET Core HttpResponse through reflection: status code, body stream and
    /// headers (the response counterpart of BhK).
    /// </summary>
    internal class BhS
    {
        private readonly object response;

        public BhS(object response)
        {
            this.response = response;
        }

        /// <summary>The wrapped response object.</summary>
        public object n()
        {
            return response;
        }

        private PropertyInfo Property(string name)
        {
            return response.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>The response body stream.</summary>
        public Stream g()
        {
            return (Stream)Property("Body").GetValue(response, null);
        }

        /// <summary>Sets the HTTP status code.</summary>
        public void P(int statusCode)
        {
            Property("StatusCode").SetValue(response, statusCode, null);
        }

        /// <summary>The HTTP status code.</summary>
        public int q()
        {
            return (int)Property("StatusCode").GetValue(response, null);
        }

        /// <summary>The response's header writer.</summary>
        public Bhh S()
        {
            return new Bhh(this);
        }
    }
}
