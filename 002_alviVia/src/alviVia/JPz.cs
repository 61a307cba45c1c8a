/*
 * Captures the current HTTP request's headers and body. The constructor starts R and hands its
 * task to Jor.B; g and V then return the header text and body that R fills in. R reads the request
 * stream in 4096-byte chunks into a Jqz accumulator, then flattens the headers into text. Until R
 * finishes, g returns an empty string and V an empty array.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
namespace alviVia
{
    internal sealed class JPz
    {
        public JPz(eS context)
        {
            this.httpContext = context;
            Jor.B(R());
        }
        public string g()
        {
            return headerText;
        }
        public byte[] V()
        {
            return body;
        }
        private void BuildHeaderText()
        {
            headerText = "";
            string[] array = headers.AllKeys;
            foreach (string text in array)
            {
                // Each key becomes "Name: value\r\n", so keys Host=x and Accept=y give "Host:
                // x\r\nAccept: y\r\n"; NameValueCollection.Get joins repeated values with commas.
                headerText = string.Concat(new string[]
                {
                    headerText,
                    text,
                    ": ",
                    headers.Get(text),
                    "\r\n"
                });
            }
        }
        public async Task R()
        {
            eS cVar = httpContext;
            if (cVar == null)
            {
                throw new Jqo(704, "There is not a current HTTP Context.");
            }
            try
            {
                eN http_CONTEXT = cVar.ce();
                headers = http_CONTEXT.cb();
                Stream stream = http_CONTEXT.Z();
                Jqz query = new Jqz();
                byte[] array = new byte[4096];
                int num;
                // ReadAsync returns 0 at end of stream, ending the loop.
                while ((num = await stream.ReadAsync(array, 0, array.Length)) > 0)
                {
                    query.k(array, 0, num);
                }
                body = query.H();
                BuildHeaderText();
            }
            catch (Exception ex)
            {
                // Jqo errors pass through unchanged; any other error becomes a Jqo with code 703.
                if (ex is Jqo)
                {
                    throw;
                }
                throw new Jqo(703, "System error: " + Jqo.B(ex));
            }
            // Reached only on success, because the catch always throws.
            headers = null;
        }
        private string headerText = "";
        private byte[] body = new byte[0];
        private eS httpContext = eS.j();
        private NameValueCollection headers = null;
    }
}
