using System;
using System.Security.Cryptography;

namespace alviVia
{
    internal sealed class JBr
    {
        
        /// <summary>Constructor.</summary>
        /// <param name="jFnclientpacket">True to start the packet with a four byte header.</param>
        internal JBr(bool jFnclientpacket)
        {
            // Outgoing packets reserve 4 zero bytes at the front; B() later fills them in with the
            // header. Without this flag the buffer starts as the shared JY.bil.
            if (jFnclientpacket)
            {
                this.w(new byte[4]);
            }
            else
            {
                I = JY.bil;
            }
        }


        /// <summary>
        /// Returns the byte array that is getting processed. Do not use this unless you know what you're doing.
        /// </summary>

        public byte[] Y()
        {
            return I;
        }

        /// <summary>
        /// Gets the length of the data (packet) being used, as stated in the header. Do not use this unless you know what you're doing.
        /// </summary>
        public int R()
        {
            // This is the used length minus the 4 header bytes.
            return l - 4;
        }

        /// <summary>
        /// Returns the current packet as a byte array.
        /// </summary>

        public byte[] X()
        {
            // The backing array is returned directly when it is exactly full, to avoid a copy;
            // otherwise a trimmed copy is returned.
            if (l == I.Length)
                return I;

            return JqY.S(I, 0, l);
        }

        /// <summary> 
        /// Sets the first four bytes of the packet to compose a correct header.
        /// </summary>
        public void B()
        {
            // compose the header
            byte[] header = new byte[] { 16, (byte)((I.Length & 0xff0000) >> 16),
                (byte)((I.Length & 0xff00) >> 8), (byte)(I.Length & 0xff)};

            Array.Copy(header, 0, I, 0, 4);
        }

        /// <summary>Resizes the packet to fit more data.</summary>
        /// <param name="JPacket_sz">number of bytes of extra data that needs to fit inside packet is passed here. </param>
        protected internal void j(int JPacket_sz)
        {
            // The buffer grows only to the exact size needed, with no extra slack. For example,
            // with l=10, I.Length=12 and 5 more bytes, the new array holds 15 bytes.
            int JPacket_NeededCapacity = l + JPacket_sz - I.Length;
            if (JPacket_NeededCapacity > 0)
            {
                byte[] grown = new byte[l + JPacket_NeededCapacity];
                Array.Copy(I, 0, grown, 0, l);
                I = grown;
            }
        }

        /// <summary>Appends the specified array of bytes to the end of the packet.</summary>
        /// @param fHelperdata array of bytes to append 
        public void w(byte[] fHelperdata)
        {
            B(fHelperdata, 0, fHelperdata.Length);
        }

        /// <summary>Appends the specified array of bytes to the end of the packet.
        /// </summary>
        /// @param fHelperdata array to append to the end of the packet
        /// @param i starting index
        /// @param j Number of bytes to add to the end of the packet, from i
        public void B(byte[] fHelperdata, int JUnit_i, int JUnit_j)
        {
            j(JUnit_j);

            // Appending writes at O, the read/write cursor, and also advances l. This assumes O
            // equals l while a packet is being built.
            Array.Copy(fHelperdata, JUnit_i, I, O, JUnit_j);
            O += JUnit_j;
            l += JUnit_j;
        }

        /// <summary>Appends the string representation of the specified
        /// string to the end of the packet.
        /// </summary>
        /// @param fHelperdata The value from which a string representation is obtained.
        public void L(string fHelperdata)
        {
            byte[] bytes = JqY.Ux(fHelperdata);
            j(bytes.Length);
            w(bytes);
        }

        /// <summary>Appends the string representation of the specified
        /// string to the end of the packet, padded with spaces to the necessary length.
        /// </summary>
        /// @param fHelperdata The value from which a string representation is obtained.
        /// @param i Length of the string in the packet
        /// @param s Name of the datum for error reporting
        public void Y(string fHelperdata, int JUnit_i, string JUnit_s)
        {
            if (fHelperdata.Length > JUnit_i)
            {
                throw new Jqo(202, JUnit_s + " is too long.  Must be no larger than " +
                        JUnit_i + " characters.");

            }
            while (fHelperdata.Length < JUnit_i)
            {
                fHelperdata += " ";
            }
            this.L(fHelperdata);
        }

        /// <summary>Appends the string representation of the specified
        /// integer to the end of the packet. If the length of the string is less
        /// than i, it will be left-padded with zeros to the proper length.
        /// If the string is longer than i, an Exception will be thrown.
        /// </summary>
        /// @param fHelperdata The value from which a string representation is obtained.
        /// @param i Length of the string in the packet
        /// @param s Name of the datum for error reporting
        public void D(long fHelperdata, int JUnit_i, string JUnit_s)
        {
            // The number is zero-padded to a fixed width. For example, 42 at width 5 becomes
            // "00042". A negative value keeps its "-" inside the digit count, so the zeros are
            // placed in front of the sign.
            string digits = fHelperdata.ToString() ?? "";

            if (digits.Length > JUnit_i)
            {
                throw new Jqo(202, JUnit_s + " value is too large.");
            }
            while (digits.Length < JUnit_i)
            {
                digits = "0" + digits;
            }
            this.L(digits);
        }

        /// <summary>Appends a single byte, taken from an integer, to the end of the packet.
        /// </summary>
        /// @param i The value to add 
        public void n(int JUnit_i)
        {
            k((byte)JUnit_i);
        }

        /// <summary>Appends a byte to the end of the packet.
        /// </summary>
        /// @param i The byte to add 
        public void k(byte JUnit_i)
        {
            j(1);

            I[O++] = JUnit_i;
            l += 1;
        }

        /// <summary>Appends a four byte integer to the end of the packet.
        /// </summary>
        /// @param i The integer to add
        public void X(int JUnit_i)
        {
            bl(JUnit_i, 4);
        }
        private void bl(long JUnit_l, int JUnit_i)
        {
            j(JUnit_i);
            cr(JUnit_l, I, O, JUnit_i);
            O += JUnit_i;
            l += JUnit_i;
        }

        public static void cr(long JUnit_l, byte[] JUnit_m, int JUnit_i, int JUnit_j)
        {
            // Writes the low len bytes big-endian, filling from the last index backwards. For
            // example, 258 in 4 bytes becomes 0, 0, 1, 2.
            for (int JUnit_k = JUnit_i + JUnit_j - 1; JUnit_k >= JUnit_i; JUnit_k--, JUnit_l >>= 8)
            {
                JUnit_m[JUnit_k] = (byte)(JUnit_l & 0xff);
            }
        }

        public void M(byte[] fHelperdata)
        {
            o(fHelperdata, 0, fHelperdata.Length);
        }

        /// <summary>Appends the specified array of bytes to the packet, preceded by its length.
        /// </summary>
        /// @param fHelperdata Array to copy into the packet
        /// @param i Index to begin reading into the array
        /// @param j Number of bytes to append
        public void o(byte[] fHelperdata, int JUnit_i, int JUnit_j)
        {
            // The data is written as a 4-byte big-endian length followed by the bytes themselves;
            // a() and w() read back the same layout.
            j(JUnit_j + 4);
            X(JUnit_j);
            B(fHelperdata, JUnit_i, JUnit_j);
        }



        
        /// <summary>Asserts that the Packet has len bytes left.</summary>
        /// 
        /// @param i Bytes to check the packet for
        protected internal void E(int JUnit_i)
        {
            // Reads must stay within the used length l, not within the capacity of I.
            if (O + JUnit_i > l)
            {
                throw new Jqo(0, "Packet too short.");
            }
        }

        /// <summary>Gets the next many bytes as a byte array.
        /// </summary>
        /// @param i The number of bytes to return
        /// @return An array of bytes
        /// @exception Jqo If the end of the packet is reached or
        /// exeeded before the specified length has been read.
        public byte[] q(int JUnit_i)
        {
            E(JUnit_i);

            byte[] b = new byte[JUnit_i];
            k(b, 0, JUnit_i);
            return b;
        }

        /// <summary>Copies up to j bytes from the packet into the array and returns the amount of data read in.
        /// </summary>
        /// @param fHelperdata
        /// @param i
        /// @param j
        /// @return The amount of data actually read from the packet (j or less).
        public int k(byte[] fHelperdata, int JUnit_i, int JUnit_j)
        {
            // This read is clamped to the bytes remaining and does not throw. q() checks the
            // length first so that it never returns a partly filled array.
            JUnit_j = Math.Min(l - O, JUnit_j);
            Array.Copy(I, O, fHelperdata, JUnit_i, JUnit_j);
            O += JUnit_j;
            return JUnit_j;
        }

        private long S(int i)
        {
            E(i);

            long c = JqY.L(I, O, i);
            O += i;
            return c;
        }

        /// <summary>Returns a four byte integer.
        /// </summary>
        /// @return A four byte integer
        /// @exception Jqo If the packet does not have the specified
        /// number of bytes.
        public int a()
        {
            return (int)S(4);
        }

        /// <summary>Reads an array of bytes from the packet.
        /// </summary>
        /// @return An array of bytes read from the packet
        /// @exception Jqo If the packet does not have the specified
        /// number of bytes.
        public byte[] w()
        {
            return q(a());
        }


        protected internal static System.Security.Cryptography.RandomNumberGenerator e;
        /// <summary>
        /// If creating the random number generator fails, e stays null, so users of e must handle
        /// null.
        /// </summary>
        static JBr(){

            e = null;
            try
            {
                e = dL.j();
            }
            catch (System.Exception)
            {
                /* ignore */
            }
        }

        
        protected internal byte[] I = JY.bil; ////// data packet

        protected internal int l = 0;   // current end postion in this packet
        protected internal int O = 0;  // current postion in packet to get data

        /// <summary>
        /// Populates an int out of the two passed in bytes.
        /// </summary>
        public static int be(byte fHelperi, byte fHelperi0)
        {
            // Combines two bytes big-endian into an unsigned value. For example, 1 and 44 give
            // 300.
            return ((fHelperi & 0xff) << 8) | (fHelperi0 & 0xff);
        }
    }
}
