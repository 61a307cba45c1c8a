/*
 * Represents a file attachment built on the exv part type, adding a label, a note and an optional
 * directory the file is moved to when its path is read. The byte-array constructor sets the part's
 * data, file name, part value, label and note, then calls u(2) and R("attachment"). The other
 * constructors pass ewo.j as the data and empty strings for anything they omit. UO resolves the
 * file path lazily; when i has set a directory, it hands the file to ewz.i for the target location
 * before returning the base path.
 */
namespace alviVia {
    using System.IO;
    internal sealed class Btf : exv {
        private string label = "";
        private string note = "";
        private string targetDirectory = "";

        public Btf(bool flag,
                 exY owner) : base(flag, owner) {}
        public Btf() :
        this(ewo.j, "", "", "", "") {}
        public Btf(string fileName) :
        this(ewo.j, fileName, "", "", "") {}
        public Btf(string fileName,
                                string noteText) :
        this(ewo.j, fileName, noteText, "", "") {}
        public Btf(string fileName,
                                 string noteText,
                                 string labelText) :
        this(ewo.j, fileName, noteText, labelText, "") {}
        public Btf(string fileName,
                                 string noteText,
                                 string labelText,
                                 string partValue) :
        this(ewo.j, fileName, noteText, labelText, partValue) {}

        public Btf(byte[] data,
                                 string fileName,
                                 string noteText,
                                 string labelText,
                                 string partValue) {
            this.M(data);
            vQ(fileName);
            k(partValue);
            this.w(labelText);
            B(noteText);
            this.u(2);
            R("attachment");
            // The file name is applied a second time after u(2) and R have run, so it is the last
            // property set; vQ also passes it to OI.
            vQ(fileName);
        }

        public void M(byte[] data) {
            this.gg(data);
        }
        public void g(byte[] data,
                          int offset,
                          int length) {
            Y(data,
                  offset,
                  length
                  );
        }
        public byte[] w(){
            return ca();
        }
        public void w(string value) {
            this.label = value;
        }
        public string g() {
            return this.label;
        }
        public override void vQ(string fileName) {
            base.vQ(fileName);
            OI(fileName);
        }
        /// <summary>
        /// Returns the base path directly, skipping the directory handling in UO.
        /// </summary>
        public string P() {
            return base.UO();
        }
        /// <summary>
        /// Runs only while vul is false. vuh keeps its first non-empty value, taken from cj, and
        /// the pJ name part of that value is joined to targetDirectory. After ewz.i is called, vuh
        /// points at the target, so later reads return the new location.
        /// </summary>
        public override string UO() {
            if (!vul) {
                string currentPath = cj();
                if (vuh.Length == 0) {
                    vuh = currentPath;
                }
                if (this.targetDirectory.Length > 0) {
                    Bhq sourceFile = new Bhq(currentPath);
                    Bhq targetFile = new Bhq(Path.Combine(this.targetDirectory,
                                                    new Bhq(vuh).pJ()
                                                    )
                                                    );
                    ewz.i(sourceFile,
                                  targetFile
                                  );
                    vuh = targetFile.he();
                }
            }
            return base.UO();
        }
        public void B(string value) {
            this.note = value;
        }
        public string j() {
            return this.note;
        }
        public void D(BSi stream) {
            gb(stream);
        }
        public BSi M() {
            return this.hh();
        }
        public void k(string value) {
            ((exv)this).i(value);
        }
        public string R() {
            return F();
        }
        public void i(string directory) {
            this.targetDirectory = directory;
        }
        public void n(BSi stream) {
            this.gd(stream);
        }
        public BSi n() {
            return hn();
        }
    }
}
