/*
 * Holds one EDI payload together with its content type, disposition, file name, charset and a list
 * of Bdg headers. Nearly every setter calls EO(true) to raise the modified flag, which starts out
 * true and can be read through lj(). The exceptions are j(string), H(BSi), B(int) and Ey(bool),
 * which leave the flag alone. P(string) also parses the content type's parameters to pick up the
 * charset. t(string) also derives the file name from the disposition. The header accessors M, X, R
 * and L act on the header chosen by headerIndex, so B(int) must select a position before they are
 * called.
 */
namespace alviVia
{
    internal sealed class BdM : ede
    {
        /// <summary>
        /// Nothing here range-checks this index against the header list a. Keep it below u() before
        /// calling M, X, R or L.
        /// </summary>
        private int headerIndex;
        private string firstValue;
        private string secondValue;
        private string thirdValue;
        /// <summary>
        /// Starts as ewo.j and is replaced only by the two E overloads.
        /// </summary>
        private byte[] data = ewo.j;
        private string contentType = "application/edi-x12";
        private string contentDisposition = "";
        private string fileName = "rfc1767.edi";
        private string otherValue = "";
        private string charset = null;
        private string idValue = null;
        private string extraValue = "";
        private bool modified = true;
        private string tagValue = "";
        private BSi primaryItem = null;
        private BSi secondaryItem = null;
        private bool flag = false;
        protected internal Bha a = new Bha();
        public BdM()
        {
        }
        public BdM(byte[] content, string type)
        {
            E(content);
            P(type);
        }
        public BdM(string disposition, string type)
        {
            this.t(disposition);
            P(type);
        }
        public byte[] n()
        {
            return data;
        }
        public void E(byte[] value)
        {
            EO(true);
            data = value;
        }
        /// <summary>
        /// Stores whatever ewa.B returns for the given buffer range.
        /// </summary>
        public void E(byte[] buffer, int offset, int length)
        {
            EO(true);
            data = ewa.B(buffer, offset, length);
        }
        public string j()
        {
            return contentType;
        }
        public void P(string value)
        {
            EO(true);
            contentType = value;
            // Each parameter named charset overwrites the field, so the last one wins. If the new
            // type has no charset parameter, the previous charset is kept.
            Bha parameters = exP.B(value);
            for (int index = 0; index < parameters.Count; index++)
            {
                exP parameter = (exP)parameters[index];
                if (parameter.P("charset"))
                {
                    charset = parameter.S();
                }
            }
        }
        public string g()
        {
            return tagValue;
        }
        public void j(string value)
        {
            tagValue = value;
        }
        public string F()
        {
            return extraValue;
        }
        public void D(string value)
        {
            EO(true);
            extraValue = value;
        }
        public string E()
        {
            return contentDisposition;
        }
        public void t(string value)
        {
            EO(true);
            contentDisposition = value;
            // Unlike S(string), this also feeds Bhq's pJ() result into k, which updates the file
            // name.
            k(new Bhq(value).pJ());
        }
        public void S(string value)
        {
            EO(true);
            contentDisposition = value;
        }
        public void M(string value)
        {
            EO(true);
            this.otherValue = value;
        }
        public BSi w()
        {
            return primaryItem;
        }
        public void V(BSi value)
        {
            EO(true);
            primaryItem = value;
        }
        public BSi t()
        {
            return secondaryItem;
        }
        public void H(BSi value)
        {
            secondaryItem = value;
        }
        public string o()
        {
            return fileName;
        }
        /// <summary>
        /// Null or empty input leaves fileName unchanged but still marks the part modified.
        /// </summary>
        public void k(string value)
        {
            EO(true);
            if (value != null && !value.Equals(""))
            {
                int start = 0;

                int end = value.Length;
                // Skips leading quote marks and then trailing ones. For "x.edi" with quotes,
                // length 7, start becomes 1 and end 6. A value made only of quotes, such as two
                // quote marks, gives start 2 and end 2.
                while (start < value.Length && value[start] == '"')
                {
                    start++;
                }

                while (end > start && value[end - 1] == '"')
                {
                    end--;
                }

                fileName = ewa.Bl(value, start, end);
            }
        }
        public override string Od()
        {
            return charset;
        }
        public string S()
        {
            return idValue;
        }
        public void i(string value)
        {
            EO(true);
            idValue = value;
        }
        public int u()
        {
            return a.Count;
        }
        public void g(int count)
        {
            EO(true);
            // Grows by appending fresh Bdg headers up to count and shrinks through a.j(count). An
            // equal count changes nothing except the modified flag.
            if (count > a.Count)
            {
                for (int index = a.Count; index < count; index++)
                {
                    Bdg header = new Bdg();
                    a.Add(header);
                }
            }
            else
            if (count < a.Count)
            {
                a.j(count);
            }
        }
        public int P()
        {
            return headerIndex;
        }
        public void B(int value)
        {
            headerIndex = value;
        }
        public string M()
        {
            return ((Bdg)a[headerIndex]).B();
        }
        public void X(string value)
        {
            EO(true);
            ((Bdg)a[headerIndex]).S(value);
        }
        public string R()
        {
            return ((Bdg)a[headerIndex]).V();
        }
        public void L(string value)
        {
            EO(true);
            ((Bdg)a[headerIndex]).Y(value);
        }
        public string B()
        {
            return firstValue;
        }
        public void n(string value)
        {
            EO(true);
            firstValue = value;
        }
        public string i()
        {
            return secondValue;
        }
        public void q(string value)
        {
            EO(true);
            secondValue = value;
        }
        public string z()
        {
            return thirdValue;
        }
        public void EW(string value)
        {
            EO(true);
            thirdValue = value;
        }
        public void EE(Bdg header)
        {
            EO(true);
            a.Add(header);
        }
        public Bha ln()
        {
            return a;
        }
        public void EO(bool value)
        {
            modified = value;
        }
        public bool lj()
        {
            return modified;
        }
        public bool lg()
        {
            return flag;
        }
        public void Ey(bool value)
        {
            flag = value;
        }
    }
}
