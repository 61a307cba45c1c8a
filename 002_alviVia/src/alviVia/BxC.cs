using alviVia;
using System;
using System.IO;
using System.Collections.Specialized;

namespace alviVia
{
    // Wrapper for an HTTP request in the context of the current server.

    internal sealed class BxC
    {
        /// <summary>
        /// A null context is ignored and the current context is kept.
        /// </summary>
        public void S(Bhg httpContext) { if (httpContext != null) context = httpContext; }

        /// <summary>
        /// Loads a fresh request from the context. The steps run in order: clear the state, fetch
        /// the request, read headers, then read the body. hasRequest is set only if all of them
        /// succeed.
        /// </summary>
        public void C(bool rawInput) { //initalize new request
            clearRequest();

            raw = rawInput;

            request = getRequest(); //grab initial request

            requestType = request.py(); //get request type POST/GET
            readHeaders();        //fill headers
            readBody();        //get body of request
            hasRequest = true; //got request
        }

        private BhM getRequest() {
            Bhg c = context;
            if (c == null) {
                // Thrown when no context was set and Bhg.S() gave none.
                throw new ewr(4002, "Cannot obtain HTTP request context");
            }
            return c.pU();
        }

        // Clears all the data and invalidates the request state.
        private void clearRequest() {
            request = null; //look at request clear
            body = null; //clear msg buffer
            headers.k();  //clear headers
            hasRequest = false; //didn't get request yet;
            requestType = "";  //set request type
        }

        public bool E() { return hasRequest; }

        // Init and return input stream (request message, i.e. EDI body)
        public BSi S() {
            try {
                if (raw) {
                    // In raw mode the input is wrapped in Btu. This cast requires pK() to return a
                    // BSi.
                    return new Btu((BSi)request.pK());
                }

                return new BSi(request.pK());
            } catch (IOException) {
                throw new ewr(4001, "Cannot obtain HTTP request input stream;");
            }
        }

        // Get all headers from HttpRequest
        private void readHeaders() {
            // Clears again here so that headers from an earlier request never mix with this one. A
            // header name with several values is added once per value.
            headers.k();

            NameValueCollection requestHeaders = request.pe();

            string[] allKeys = requestHeaders.AllKeys;
            foreach (string key in allKeys) { //iterate over all header names
                string[] values = requestHeaders.GetValues(key);
                foreach(string value in values) { //iterate over all header values
                    headers.E(key, value);
                }
            }
        }

        // Reads the message body (request body, i.e. EDI message).
        private void readBody() {
            try {
                // Reads in 4 KB chunks until Af returns 0 or less.
                edB collected = new edB();
                BSi istream = S();
                byte[] buf = new byte[4096];
                int nRead = 0;

                while ((nRead = istream.Af(buf, 0, buf.Length)) > 0) //read all doc into collected
                    collected.Ap(buf, 0, nRead);

                body = collected.V();
            } catch (System.IO.IOException) {
                throw new ewr(305, "Cannot read data from HTTP request.");
            }
        }

        // accessors
        public string F() { return requestType; }

        /// <summary>
        /// Reads the body lazily. Without a live request it returns ewY.h instead of null.
        /// </summary>
        public byte[] M() {
            if (body == null) {
                if (request == null) return ewY.h;
                readBody();
            }
            return body;
        }

        /// <summary>
        /// Unlike M(), this never triggers a read and may return null.
        /// </summary>
        public byte[] z() { return body; }
        public BtC cn() { return headers; }

        /// <summary>
        /// Setting the body manually drops any live request. An empty array is stored as null.
        /// hasRequest is true only if both the body and the headers are non-empty.
        /// </summary>
        public void Y(byte[] data) {
            if (request != null) clearRequest();
            if (data == null || data.Length == 0) {
                body = null;
            } else
                body = data;
            hasRequest = (body != null) && body.Length != 0 && headers.P().Count > 0;

        }

        /// <summary>
        /// Replaces all headers. A null list leaves no headers, and hasRequest follows the same
        /// rule as Y().
        /// </summary>
        public void w(Bha pairs) {
            if (request != null) clearRequest();
            headers.k();
            if (pairs != null) {
                for (int i = 0; i < pairs.Count; i++) {
                    etz kvp = (etz)pairs[i];
                    headers.E(kvp.j(), kvp.Y());
                }
            }
            hasRequest = body != null && body.Length != 0 && headers.P().Count > 0;

        }

        public Bha ci() {
            Bha pairs = new Bha();
            Bha keys = headers.P();
            for (int i = 0; i < keys.Count; i++) {
                String key = (string)keys[i];
                pairs.Add(new etz(key, headers.n(key)));
            }
            return pairs;
        }

        // Http context
        private Bhg context = Bhg.S();

        // Http request
        private BhM request = null;

        // Request headers
        private BtC headers = new BtC();

        // Request message body
        private byte[] body = null;

        // HTTP request type (GET/POST)
        private string requestType = "";

        // Has request been set
        private bool hasRequest = false;

        // raw input
        private bool raw = false;
    }

}
