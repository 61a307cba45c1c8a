/*
 * Represents a binary attachment that carries a data buffer, a name, a mode, a label and a comment
 * on top of base type ue. Every convenience constructor chains into the full constructor. That
 * constructor sets the data and each text property, then marks the content type as Binary and
 * applies "attachment". The KJ override can copy the underlying file into an output directory set
 * by S before returning the base result.
 */
using nsoftware.IPWorksEDI;
using System;
using System.IO;
using System.Threading.Tasks;
namespace alviVia
{
    internal sealed class JMh : ue
    {
        // constructors
        public JMh(bool flag, Cr context) : base(flag, context) { }
        /// <summary>
        /// These constructors pass Jqf.k as the data when no buffer is given.
        /// </summary>
        public JMh() : this(Jqf.k, "", "", "", "") { }
        public JMh(string name) : this(Jqf.k, name, "", "", "") { }
        public JMh(string name, string comment) : this(Jqf.k, name, comment, "", "") { }
        public JMh(string name, string comment, string label) : this(Jqf.k, name, comment, label, "") { }
        public JMh(string name, string comment, string label, string mode) : this(Jqf.k, name, comment, label, mode) { }
        public JMh(byte[] data, string name, string comment, string label, string mode)
        {
            this.E(data);
            this.KO(name);
            this.t(mode);
            this.P(label);
            this.j(comment);
            this.D(JaJ.Binary);
            this.H("attachment");
            // The name goes through KO both first and last, so its KO/QT effect is applied again
            // after the other setters.
            this.KO(name);
        }
        public void E(byte[] data)
        {
            this.z(data);
        }
        public void M(byte[] buffer, int offset, int count)
        {
            this.w(buffer, offset, count);
        }
        public byte[] a()
        {
            return E();
        }
        public void P(string value)
        {
            this.label = value;
        }
        public string o()
        {
            return this.label;
        }
        public override void KO(string name)
        {
            base.KO(name);
            // Each name change is also forwarded to QT.
            this.QT(name);
        }
        public string w()
        {
            // Returns the base KJ result directly and skips the copy step in the override.
            return base.KJ();
        }
        public override string KJ()
        {
            // The copy step runs only while few is false.
            if (!this.few)
            {
                string currentPath = this.g();
                if (this.fes.Length == 0)
                {
                    this.fes = currentPath;
                }
                // An empty output directory skips the copy, leaving fes as the current path. If
                // outputDirectory is "out" and C of fes yields "a.bin", the file is copied by Jq.h
                // to Path.Combine("out", "a.bin"), and fes becomes that target's fX.
                if (this.outputDirectory.Length > 0)
                {
                    Jox source = new Jox(currentPath);
                    Jox target = new Jox(Path.Combine(this.outputDirectory, (new Jox(this.fes)).C()));
                    Jq.h(source, target);
                    this.fes = target.fX();
                }
            }
            return base.KJ();
        }
        public void j(string value)
        {
            this.comment = value;
        }
        public string n()
        {
            return this.comment;
        }
        public void D(JaJ value)
        {
            this.Ft(value);
        }
        public JaJ S()
        {
            return this.HD();
        }
        public void t(string value)
        {
            this.w(value);
        }
        public string B()
        {
            return base.B();
        }
        public void S(string directory)
        {
            // This directory is used by KJ as the copy destination; "" disables copying.
            this.outputDirectory = directory;
        }
        public async Task M(JaJ value)
        {
            await FH(value);
        }
        public JaJ Y()
        {
            return this.Hp();
        }
        // fields
        private string label = "";
        private string comment = "";
        private string outputDirectory = "";
    }
}
