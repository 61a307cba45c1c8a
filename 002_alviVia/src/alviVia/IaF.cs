/*
 * Splits an incoming byte stream into length-prefixed packets for an SFTP session, and passes
 * connect and disconnect status on to an optional listener. It also provides a small array-backed
 * FIFO of integer command ids and a per-transfer record. That record holds offsets, byte counters
 * and local streams, opens local files for download or upload, and releases the streams at the
 * end. Packet assembly keeps its progress in fields between calls, so a packet may arrive spread
 * over any number of inputs.
 */
namespace alviVia
{
    #region Imports

    using System;
    using System.IO;

    #endregion

    internal sealed partial class AsyncSftpSession : AsyncSshClient, JCJ
    {

        /// <summary>
        /// When lhf is null the task completes without doing anything, so status is only reported
        /// while a listener is attached.
        /// </summary>
        public override async System.Threading.Tasks.Task A(int statusCode, string description)
        {
            if (lhf != null) lhf.FireConnected(statusCode, description); // tunnel
        }

        /// <summary>
        /// Runs as a two-state machine: in state 0 it gathers the four header bytes into lgs, and
        /// in any other state it gathers the body into lgu. Because r, lgv and lgx are fields, a
        /// call that ends mid-header or mid-body resumes there on the next call. For example, with
        /// a length of 10 and a 6-byte input, 4 bytes fill the header and 2 go to the body (lgv =
        /// 2).
        /// </summary>
        protected internal override async System.Threading.Tasks.Task Q(JCt connection, Kf input)
        {
            int remaining;
            int count;
            Kf packet;

            remaining = input.YD();

            count = 0;

            while (remaining > 0)
            {
                switch (lgx)
                {
                    case 0:
                        // Takes only what the header still lacks: with r = 1 and remaining = 10,
                        // count is 3.
                        count = Math.Min(remaining, 4 - r);
                        input.r(lgs, r, count);
                        r = r + count;
                        remaining = remaining - count;
                        // The header can only be short here if all input was used, so remaining is
                        // 0 and the loop ends, waiting for the next call.
                        if (r < 4) continue;
                        lgt = JqY.Km(lgs, 0);
                        // Resets the header state before throwing, so a later call starts reading
                        // a fresh header instead of reusing the bad bytes.
                        if (lgt < 0)
                        {
                            r = 0;
                            lgt = 0;
                            throw new InvalidDataException("Invalid packet length.");
                        }
                        // The body buffer only ever grows and is reused, so it can be longer than
                        // the current packet; lgt, not lgu.Length, marks the packet's end.
                        if (lgt > lgu.Length) lgu = new byte[lgt];
                        lgv = 0;
                        lgx = 1;
                        break;
                    default: /* wait for packet content */
                        // With lgt = 0 this branch finishes at once, but it is only reached while
                        // unread input remains.
                        count = Math.Min(remaining, lgt - lgv);
                        input.r(lgu, lgv, count);
                        lgv = lgv + count;
                        remaining = remaining - count;
                        if (lgv == lgt)
                        {
                            packet = new Kf(lgu, 0, lgt);
                            packet.F();
                            // The packet is handed to JCB.Y with lgw while lgw's lock is held, so
                            // other code that locks lgw sees the handoff as one step.
                            lock(lgw) {JCB.Y(packet, lgw);}
                            // Returning to state 0 lets any bytes left in this input be read as
                            // the next packet's header.
                            r = 0;
                            lgx = 0;
                            alviVia.Jq.r(biz);
                            packet = null;
                        }
                        break;
                }
            }
        }

        protected internal override async System.Threading.Tasks.Task cA(JCt connection)
        {
            // oo is awaited first, and d(false, false) runs only afterwards, and only when bkj is
            // false.
            await oo(connection);

            if (!bkj)
            {
                await d(false, false);
            }
        }

        public override async System.Threading.Tasks.Task W(int statusCode, string description)
        {
            if (lhf != null) lhf.FireDisconnected(statusCode, description); // tunnel
        }

    }

    /// <summary>
    /// Items are appended at index count and removed only from index 0, so order is strictly first
    /// in, first out.
    /// </summary>
    internal sealed class JSa
    {
        //  note on performance:
        //  while this implementation of a FIFO queue is still
        //  O(size(queue)) for the dequeueing operation, it should
        //  still perform quite fine.
        //  data should never be stored in the queue for a 
        //  particularly long period of time, and the queue size 
        //  tends to be pretty small.

        public JCe a = null;
        /// <summary>
        /// capacity is the limit that n enforces, and it can be smaller than items.Length after M
        /// lowers it.
        /// </summary>
        int capacity = 128;
        int[] items = null;
        int count = 0;
        /// <summary>
        /// maxSize is only stored by g and returned by V; n never checks it.
        /// </summary>
        int maxSize = 0;

        internal JSa()
        {
            items = new int[capacity];
        }
        // add an item to the queue of pipelined commands.
        // it returns 0 on success and 1 if the queue is full.
        public int n(int b)
        {
            if (count < capacity)
            {
	            items[count] = b;
	            count++;
	            return 0;
            }
            else return 1;
        }

        // remove an item from the head of the pipelined commands queue.
        // this is really slow, but the queue shouldn't be very big.
        // it returns 0 on success and 1 if the item wasn't removed
        // (i.e. it wasn't at the head of the queue)
        public int S(int b)
        {
            // Only the head can be removed: with [5, 7], S(7) returns 1 and leaves the queue
            // unchanged.
            if (count > 0 && items[0] == b)
            {
                // Shifts every remaining item one slot left, so [5, 7, 9] becomes [7, 9] after
                // S(5).
                for (int i = 1; i < count; i++) items[i - 1] = items[i];
		        count -= 1;
		        return 0;
            }
            else return 1;
        }

        // inspect the first command stored in the queue
        internal int E()
        {
            // -1 signals an empty queue, so a stored -1 cannot be told apart from emptiness.
            return count > 0 ? items[0] : -1;
        }

        // return whether the queue is filled up
        internal bool X()
        {
            return count == capacity;
        }

        // get the size of the queue
        internal int w()
        {
            return count;
        }

        // get the maximum size of the queue
        internal int V()
        {
            return maxSize;
        }

        // set the maximum size of the queue
        internal int g(int b)
        {
            maxSize = b;
            return 0;
        }

        // set the maximum capacity of this FIFO queue.
        // this method cannot assume the queue is empty and will
        // therefore simply modify the limit.
        internal int M(int b)
        {
            capacity = b;
            // The array only grows. After lowering capacity below count, items beyond the new
            // limit stay queued, and n keeps returning 1 until S brings count under it.
            if (b > items.Length) Array.Resize(ref items, b);
	        return 0;
        }

    }

    /// <summary>
    /// Holds one transfer's settings and progress, together with its own command queue in lrb.
    /// </summary>
    internal sealed class JSv
    {
        public void M(byte[] b)
        {
            data = b;
        }

        public byte[] n()
        {
            return data;
        }

        public long i()
        {
            return startByte;
        }

        public void a(long b)
        {
            startByte = b;
        }

        public long E()
        {
            return position;
        }

        public void S(long b)
        {
            position = b;
        }

        public long S()
        {
            return length;
        }

        public void k(long b)
        {
            length = b;
        }

        public long j()
        {
            return limit;
        }

        public void g(long b)
        {
            limit = b;
        }

        public long a()
        {
            return total;
        }

        public void q(long b)
        {
            total = b;
        }

        public long F()
        {
            return modifiedTime;
        }

        public void E(long b)
        {
            modifiedTime = b;
        }

        public JaJ M()
        {
            return localStream;
        }

        public JaJ z()
        {
            return pickupStream;
        }

        public bool cn()
        {
            return idle;
        }

        public NC ci()
        {
            return context;
        }

        public void B(NC b)
        {
            context = b;
        }

        public long cE()
        {
            return sent;
        }

        public void aM(long b)
        {
            // Adds to the running total instead of replacing it, so repeated calls count bytes
            // across packets.
            sent = sent + b;
        }

        public long cS()
        {
            return received;
        }

        public void aa(long b)
        {
            // Accumulates received bytes the same way aM does for sent.
            received = received + b;
        }

        public void aN(string b)
        {
            name = b;
        }

        public string cj()
        {
            return name;
        }

        public void aW(string b)
        {
            localFile = b;
        }

        public string ca()
        {
            return localFile;
        }

        private byte[] data = null;
        long startByte = 0;
        long position = 0;
        long length = 0;
        long sent = 0;
        long received = 0;
        long modifiedTime = 0;
        long limit = 0;
        long total = 0;
        bool idle = true;
        JaJ localStream = null;
        JaJ pickupStream = null;
        bool closeStream = true;
        NC context = null;
        String name = "";
        String localFile = "";
        public JSa lrb = new JSa();
        public long u = 0;

        internal JSv(string itemName, byte[] itemData)
        {
	        name = itemName;
	        data = itemData;
        }

        public async System.Threading.Tasks.Task cF()
        {
            // Any IOException from t or QN is swallowed, so cleanup always reaches the field
            // resets and idle = true.
            if (localStream != null)
            {
                try
                {
                    await localStream.t();
                }
                catch (System.IO.IOException)
                {
                }

                // When closeStream is false the stream is left open for its supplier, but this
                // object still drops its reference below.
                if (closeStream)
                {
                    try
                    {
                        localStream.QN();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }

                localStream = null;
            }

            // pickupStream gets no t call, only the optional QN before being released.
            if (pickupStream != null)
            {
                if (closeStream)
                {
                    try
                    {
                        pickupStream.QN();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }

                pickupStream = null;
            }

            idle = true;
        }


        /// <summary>
        /// Prepares a download target. An empty fileName skips all file work and leaves localStream
        /// as it was, but still marks the transfer busy.
        /// </summary>
        public void E(string fileName, bool overwrite)
        {
            // set up the target file, if necessary
            if (fileName.Length > 0)
            {
                Jox file = new Jox(fileName);
                string message;
                // Refuses to replace an existing file unless overwrite is set, but a resume
                // (startByte > 0) against an existing file passes even with overwrite false.
                if (!overwrite && file.j() && startByte == 0)
                {
                    message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                    throw new Jqo(1108, message);
                }
                else if (startByte > 0 && !file.j())
                {
                    message = "Cannot download file: LocalFile does not exist and StartByte > 0";
                    throw new Jqo(1107, message);
                }

                try
                {
                    // The flag is true whenever overwrite is off or a resume offset is set:
                    // overwrite true with startByte 0 gives false, and startByte 100 gives true.
                    localStream = new Jad(fileName, (!overwrite || startByte > 0));
                }
                catch (IOException e)
                {
                    string error = "Cannot create file: " + Jqo.B(e);
                    throw new Jqo(306, error);
                }
            }

            localFile = fileName;
            // Resets closeStream because a file opened here is owned by this object and must be
            // closed by cF.
            closeStream = true; // in case the user has set this separately from the filename
            idle = false;
        }

        /// <summary>
        /// Opens a local file for upload and returns its length through fileLength[0], so the
        /// caller must pass an array of at least one element.
        /// </summary>
        public static JaJ a(string fileName, long[] fileLength, long startPosition)
        {
            JaJ stream = null;

            if (fileName.Length == 0)
            {
                string message = "You must set LocalFile or UploadStream before attempting to upload.";
                throw new Jqo(1107, message);
	        }

            Jox file = new Jox(fileName);
	        if (!file.j())
            {
                string message = "Cannot upload file: LocalFile does not exist.";
                throw new Jqo(1107, message);
	        }

	        // report the byte length of the file
	        fileLength[0] = file.S();

	        // open the local file
	        try
            {
                stream = new Jaw(fileName);
	        }
	        catch (IOException  e)
            {
                string message = "Cannot open LocalFile: " + Jqo.B(e);
                throw new Jqo(303, message);
	        }

            // seek to the start position in the file
            if (startPosition > 0)
            {
                try
                {
                    stream.KT(startPosition);
                }
                catch (IOException e)
                {
                    string message = "Cannot seek into LocalFile: " + Jqo.B(e);
                    throw new Jqo(303, message);
                }
	        }

            return stream;
        }

        /// <summary>
        /// Attaches a caller-supplied stream; close decides whether cF will call QN on it.
        /// </summary>
        public void P(JaJ stream, bool close)
        {
            idle = false;
            localStream = stream;
            closeStream = close;
        }

        /// <summary>
        /// Unlike P, this sets pickupStream and rewinds position to 0, leaving localStream
        /// untouched.
        /// </summary>
        public void o(string fileName, JaJ stream, bool close)
        {
            localFile = fileName;
            idle = false;
            pickupStream = stream;
            closeStream = close;
            position = 0;
        }

    }
}
