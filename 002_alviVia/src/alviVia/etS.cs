/*
 * Turns HTML input into the body of an outgoing MIME message, along with the inline images and
 * linked files the body refers to. defineTextParts reads the HTML from a string, a stream and/or a
 * file. When tag processing is on, it feeds the text to mSEProcessor, whose callbacks (AU, Ad, Oe,
 * QG and the others) rebuild the HTML, rewrite local IMG, LINK and BODY references into "cid:"
 * links and build a plain-text version. When a send starts, i() composes the parts as plain text
 * only, multipart/alternative, or multipart/related or mixed, writing to a temp file or to memory.
 * send serialises sends through state, guarded by a lock on vdz.
 */
using System;
using System.IO;
using System.Globalization;

namespace alviVia
{
    
    /// <summary>
    /// Every field below is set back to its start value by resetState, so a new field must be added
    /// there as well.
    /// </summary>
    internal sealed class etS : eLY, eNx
    {
	    /// <summary>
	    /// 0 while idle, 1 while a send(1) is running; send refuses to start unless this is 0.
	    /// </summary>
	    int state = 0;

	    bool useTempFile = true;

	    bool overrideFilename = false;

	    /// <summary>
	    /// When false, defineTextParts copies the input unchanged into HTMLTextBuff without calling
	    /// the parser, so no cid rewriting happens and no plain text is built.
	    /// </summary>
	    private bool mDetectKnownHTML = false;

	    private bool preMode = false;

	    private bool styleMode = false;

	    /// <summary>
	    /// Set by i() once the parts are composed; send skips composing again while it is true and
	    /// clears it when it ends.
	    /// </summary>
	    private bool mContentModified = false;

	    private bool mSkipEmptyPlaintextPart = false;

	    /// <summary>
	    /// The last BASE HREF value seen; later relative paths are merged onto it and it decides
	    /// whether they count as absolute.
	    /// </summary>
	    private string currentHrefName = "";

	    private bool convertImgData2CID = false;

	    private bool removeStyleContent = false;

	    private String[] excludeTags = new String[0];
    	
	    /// <summary>
	    /// The excludeTags entry that is currently open; while it is non-empty, Oe drops all text.
	    /// </summary>
	    private String excludeTag = "";

	    /// <summary>
	    /// Images are sent as inline parts, documents are files linked through LINK HREF or BODY
	    /// BACKGROUND, and attachments are added by the caller; i() numbers their parts in that
	    /// order.
	    /// </summary>
	    private Bha mImages = new Bha();
	    private Bha mDocuments = new Bha();
	    private Bha mAttachments = new Bha();

	    protected internal Bhq mOutputFile = null;

	    private BSL plainTextBuff = null;
	    private BSL HTMLTextBuff = null;

	    /// <summary>
	    /// The multipart boundary of the last composed message; vG appends it to the base value.
	    /// </summary>
	    private String sendBoundary = "";
	    private String currentDirectory = "";
	    private String mHTMLFile = "";
	    private String mHTML = "";
	    private String mTmpPath = "";
	    private int mEncoding = 1;

	    private bool mSourceDefined = false;
	    private bool mTextDefined = false;

	    private String mOuterMimeType = "";
	    private BSi mHTMLStream = null;
	    private eix mSEProcessor = null;
	    private eio parentComponent = null;

        /// <summary>
        /// An owner that is an eio becomes parentComponent, which receives all the forwarded
        /// events.
        /// </summary>
        public etS(Object id, Object lk)
            : base(id, lk)
        {
            if (id is eio)
            {
			    parentComponent = (eio) id;
		    }

		    this.resetState();
	    }

	    /// <summary>
	    /// Builds a new mSEProcessor bound to this object and vdz, and sets it up so that comments
	    /// are reported and entities reach QG.
	    /// </summary>
	    private void resetState() {
		    state = 0;
		    useTempFile = true;
		    overrideFilename = false;
		    mDetectKnownHTML = false;
		    preMode = false;
		    styleMode = false;
		    mContentModified = false;
		    mSkipEmptyPlaintextPart = false;
		    this.currentHrefName = "";
		    mImages = new Bha();
		    mDocuments = new Bha();
		    mAttachments = new Bha();
		    mOutputFile = null;
		    plainTextBuff = null;
		    HTMLTextBuff = null;
		    sendBoundary = "";
		    currentDirectory = "";
		    mHTMLFile = "";
		    mHTML = "";
		    mTmpPath = "";
		    mEncoding = 1;
		    removeStyleContent = false;
		    excludeTags = new String[0];
		    excludeTag = "";
		    mOuterMimeType = "";
		    mHTMLStream = null;
		    mSEProcessor = null;
		    mSourceDefined = false;
		    mTextDefined = false;

		    plainTextBuff = new BSL();
		    HTMLTextBuff = new BSL();

		    // Each reset makes a new processor, so settings made on the old one through the
		    // HTMLComments key do not carry over.
		    mSEProcessor = new eix(this, vdz);
		    mSEProcessor.TO("HTMLComments=true");
		    mSEProcessor.TO("ValidateLessThanSign=false");
		    mSEProcessor.GV(false); // QG marks the entities it replaces by control characters
	    } /* resetState */

        public override void vm() {
		    resetState();
	    } /* reset */

        /// <summary>
        /// Disposes the parser before the base cleanup runs.
        /// </summary>
        public override void Te(bool compileTime) {
		    if (mSEProcessor != null)
		    {
			    mSEProcessor.Dispose();
		    }

		    base.Te(compileTime);
	    } /* free */

	    public override void TZ(Object parent)
	    {
            if (parent is eio)
            {
			    parentComponent = (eio) parent;
		    }
		    base.TZ(parent);
	    } /* setParent */

	    /// <summary>
	    /// vU performs a full send (type 1), while OZ only calls vs() through send(0).
	    /// </summary>
	    public override void vU() {
		    send(1);
	    } /* definitelySendData */

	    public override void OZ() {
		    send(0);
	    } /* send */

	    public override int vd() {
		    return state;
	    } /* checkState */

	    /// <summary>
	    /// The base value with the boundary of the last composed message appended.
	    /// </summary>
	    public override String vG() {
		    return base.vG() + sendBoundary;
	    }

	    public String w() {
		    return mTmpPath;
	    } /* getTempFilePath */

	    public void k(String newValue) {
            mTmpPath = ewa.o(newValue);

	    } /* setTempFilePath */

	    public String B() {
		    return mOuterMimeType;
	    } /* getOuterMimeContentType */

	    public void g(String newValue)
	    {
		    mOuterMimeType = newValue;
	    } /* setOuterMimeContentType */

	    public bool D() {
		    return useTempFile;
	    } /* getUseTempFile */

	    public void R(bool newValue)
	    {
		    useTempFile = newValue;
	    } /* setUseTempFile */

	    /// <summary>
	    /// i() reads this to choose between a temp file and an in-memory stream, and to decide
	    /// whether the file path is handed on.
	    /// </summary>
	    protected internal bool k() {
		    return useTempFile;
	    }

	    /// <summary>
	    /// Builds the message body from HTMLTextBuff, plainTextBuff and the three resource lists.
	    /// It uses base.Oy and base.vx, not this class's overrides, so the base message text
	    /// changes while plainTextBuff stays as it is. The finally block calls vQ on the output
	    /// stream even when composing throws.
	    /// </summary>
	    protected internal void i() {
		    BSi outStream = null;

		    try{
			    if (k()) {
                    // A temp file is created in mTmpPath; send deletes it when the send ends.
                    this.mOutputFile = Bhq.w(mTmpPath);
				    try {
                        outStream = new BSM(new BSC(this.mOutputFile));
				    } catch (System.IO.IOException e) {
                        throw new ewr(306, "Error creating temporary file.");
				    }
			    } else {
                    outStream = new BSN();
			    }

                // mailWriter is created even when a single-part case below does not use it.
                exY mailWriter = new exY(null, vdz);

			    // For example, 2 images, 1 attachment and no documents give 4 parts: part 0 is the
			    // body, parts 1 and 2 are the images and part 3 is the attachment.
			    int coutParts = 1 + this.mImages.Count + this.mAttachments.Count + this.mDocuments.Count; // body + image(s) + file(s)
			    // Nothing but plain text, so the message is not MIME at all: the plain text
			    // becomes the message text directly.
			    if ( coutParts == 1 && this.HTMLTextBuff.X() == 0) {
				    base.Oy(plainTextBuff.n());
				    UF(vG());
			    } else if (mSkipEmptyPlaintextPart && coutParts == 1 && this.HTMLTextBuff.X() > 0 && this.plainTextBuff.X() == 0) {
				    // Only HTML with no plain text and no resources, so when empty plain parts are
				    // to be skipped, the HTML itself becomes the message text.
				    base.Oy(HTMLTextBuff.n());
				    UF(vG());
			    } else {
				    mailWriter.TO("MaxParts=" + coutParts + 3);
				    // Starts from an empty list and fills in coutParts empty exv slots, which the
				    // loops below fill by index.
				    mailWriter.fd().Clear();
				    for (int i = 0; i < coutParts ; i++) {
                        mailWriter.fd().Add(new exv());
				    }

				    // HTML is present, so a nested writer builds the alternative pair: plain text
				    // in slot 0 and HTML in slot 1.
				    if (this.HTMLTextBuff.X() > 0) {
					    exY alternativeWriter = null;

					    // multipart/alternative : Type + Text + HTML
					    alternativeWriter = new exY(null, vdz);
					    alternativeWriter.fd().Add(new exv());
					    alternativeWriter.fd().Add(new exv());

					    alternativeWriter.Tm(((ewY)this).V());
					    alternativeWriter.C("multipart/alternative");

					    alternativeWriter.E(0, vdu.L(plainTextBuff.n()));
					    alternativeWriter.w(0, "text/plain");
                        alternativeWriter.k(0, mEncoding);
					    alternativeWriter.E(1, vdu.L(HTMLTextBuff.n()));
                        alternativeWriter.k(1, mEncoding);
					    alternativeWriter.w(1, "text/html");

                        // The charset parameter is added only when vdu.o() returns a non-empty
                        // name.
                        string cs = vdu.o();

					    if (cs.Length > 0) {
						    alternativeWriter.L(0, "charset=\"" + cs + "\"");
						    alternativeWriter.L(1, "charset=\"" + cs + "\"");
					    }

					    // There are resources, so the body must become part 0 of the outer writer
					    // and cannot be written directly.
					    if (coutParts > 1) {
						    if (mSkipEmptyPlaintextPart && this.plainTextBuff.X() == 0 && this.HTMLTextBuff.X() > 0) {
                                if (vdu.o().Length != 0)
                                {
							        mailWriter.L(0, "charset=\"" + vdu.o() + "\"");
						        }

							    mailWriter.E(0, HTMLTextBuff == null ? ewY.h : vdu.L(HTMLTextBuff.n()));
							    mailWriter.w(0, "text/html");
							    mailWriter.k(0, mEncoding);
						    } else {
							    // The alternative writer is serialised, and its output becomes the
							    // content of outer part 0. Its boundary is passed with it, so the
							    // outer part carries the nested multipart header.
							    alternativeWriter.g();

							    mailWriter.E(0, alternativeWriter.fO());
							    mailWriter.k(0, 4);
							    mailWriter.q(0, alternativeWriter.fh());
						    }
					    } else {
							// HTML with no resources: the alternative writer itself is the whole
							// message and is written straight to outStream.
							alternativeWriter.L(outStream);

							sendBoundary = alternativeWriter.fh();

							// The base message text becomes the MIME preamble. In memory, the
							// written parts are appended to it at the end of i().
							base.Oy("\r\nThis is a message encoded in MIME format.\r\n\r\n");

							if (k()) {
								((exM)this).C(mOutputFile.he());
							}
					    }
				    } else {
					    // No HTML but there are resources: the plain text becomes part 0, or the
					    // whole message when nothing else is sent.
					    if (coutParts > 1) {
                            if (vdu.o().Length != 0)
                            {
							    mailWriter.L(0, "charset=\"" + vdu.o() + "\"");
						    }

						    mailWriter.E(0, plainTextBuff==null ? ewY.h : vdu.L(plainTextBuff.n()));
						    mailWriter.w( 0, "text/plain");
						    mailWriter.k(0, mEncoding);
					    } else {
						    base.Oy(plainTextBuff.n());
					    }
				    }

				    if (coutParts > 1) {
					    // A configured OuterMimeContentType wins. Otherwise, having any image
					    // makes the message multipart/related, and mixed is used in every other
					    // case.
					    if (0 < this.mOuterMimeType.Length)
						    mailWriter.C(mOuterMimeType);
					    else if (mImages.Count > 0)
						    mailWriter.C("multipart/related");
					    else
						    mailWriter.C("multipart/mixed");

					    // Setting Image
					    int currentPart = 1;
					    // currentPart starts at 1 because part 0 is the body, and it keeps
					    // counting through the attachment and document loops.
					    for (int j = 0; j < mImages.Count; currentPart++, j++) {
						    Object content;

						    String path;
						    String id;

						    path = w(j).S();
						    path = getCompletePath(path);

						    // Images made from data: URIs hold their bytes, which are used
						    // directly. Images referenced by file path must exist, or checkImage
						    // throws error 303.
						    content = w(j).q();

						    if (content != null && ((byte[])content).Length > 0 ) {
							    mailWriter.E(currentPart, ((eth)this.mImages[j]).q());
							    mailWriter.w(currentPart, w(j).i());
						    } else {
							    checkImage(path);
							    mailWriter.M(currentPart, path);
						    }

						    id = w(j).w();

						    // The angle-bracketed content id matches the "cid:" reference written
						    // into the HTML by AU.
						    mailWriter.j(currentPart,  "<" + id + ">");

						    mailWriter.n(currentPart, "inline");
					    }

					    // Setting Attachments
					    for (int i = 0; i < V(); currentPart++,i++) {
						    // Caller-added etN attachments are placed into the part list as whole
						    // objects, instead of being built from a path.
						    Bha parts = mailWriter.fd();

                            etN attachmentPart = (etN)mAttachments[i];
						    // With OverrideFilename on, each attachment's vQ is set from its own
						    // ci() before it is placed.
						    if (overrideFilename) {
							    attachmentPart.vQ(attachmentPart.ci());
						    }

						    parts.o(attachmentPart, currentPart);
					    }

					    // Setting Attachment File
					    for (int j = 0; j < mDocuments.Count; currentPart++, j++) {
						    String path = getDocument(j);
						    // j is already a valid index, so CreateAttachmentFromFile returns the
						    // stored content id without searching. It only creates one if the
						    // stored id is null.
						    String uniqueContentId = getDocumentUniqueContentId(j, path);

						    path = getCompletePath(path);
						    checkImage(path);
						    mailWriter.M(currentPart, path);
						    mailWriter.j(currentPart,  "<" + uniqueContentId + ">");
                            mailWriter.k(currentPart, 2);

						    // The extension is taken from the full path, starting at the last '.'.
						    // When the path has no '.', fExt stays empty and the stored MIME type
						    // is used.
						    String fExt = "";
						    if (path.LastIndexOf(".", System.StringComparison.Ordinal) >= 0) {
							    fExt = ewa.UM(path, path.LastIndexOf(".", System.StringComparison.Ordinal));
						    }

						    // Stylesheets get k(...,1) and text/css; every other document gets
						    // k(...,2) and its recorded MIME type.
						    if (fExt.Equals(".css")) {
                                mailWriter.k(currentPart, 1);
							    mailWriter.w(currentPart, "text/css");
						    } else {
                                mailWriter.k(currentPart, 2);
							    mailWriter.w(currentPart, getDocumentMimeType(j));
						    }
					    }

						// The whole multipart message is written to outStream, and its boundary is
						// kept for vG.
						mailWriter.L(outStream);
						sendBoundary = mailWriter.fh();

						base.Oy("\r\nThis is a message encoded in MIME format.\r\n\r\n");

						if (k()) {
							((exM)this).C(mOutputFile.he());
						}
				    }
			    }

			    // In-memory mode: the bytes collected by the BSN stream are converted with ewa.Br
			    // and appended after the preamble.
			    if (!k()) {
				    base.Oy(base.vx() + ewa.Br( ((BSN)outStream).B()));
			    }

			    // This tells send that composing is done, so a later send call skips i() until
			    // send clears the flag.
			    mContentModified = true;
		    } finally {
			    if(outStream != null){
				    try {outStream.vQ();} catch (System.IO.IOException e) {}
			    }
		    }
	    } /* setUseTempFileInternal */

	    /// <summary>
	    /// Re-parses the source when mSourceDefined is set, keeping the current resource lists.
	    /// Plain text set through Oy (mTextDefined) survives the re-parse, because it is saved
	    /// first and put back afterwards.
	    /// </summary>
	    protected internal void n() {
            if (mSourceDefined)
            {
                string plainTextBody = "";

                bool was_plainTextBodyDefined = mTextDefined;
                if (was_plainTextBodyDefined)
                {
                    plainTextBody = plainTextBuff.n();
                }

                // false keeps the images and documents already collected; only the buffers and the
                // parser state are cleared.
                defineTextParts(false);

                if (was_plainTextBodyDefined)
                {
                    plainTextBuff.j(0);
                    plainTextBuff.fx(plainTextBody);
                }
            }
	    } /* _Reparse */

	    /// <summary>
	    /// send(0) only calls vs(). send(1) re-parses and claims state under the vdz lock, composes
	    /// and hands over through UY(3). The finally block then clears the compose flag, deletes
	    /// the temp file and returns state to 0, even when a step fails.
	    /// </summary>
	    private void send(int sendType) {
		    if(sendType == 0){
			    vs();
			    return;
		    } else if(sendType == 1){
			    n();
			    lock(vdz){
				    // A second send while one is running fails at once with error 166; it does not
				    // wait.
				    if(state != 0)
                        throw (new ewr(166, "Busy performing current action."));
				    Oh();
				    state = sendType;
			    }
			    try {
                // i() is skipped when it has already run since the last send, for example when a
                // caller invoked it directly.
                if (!mContentModified)
                    i();

                UY(3);
			    } finally {
				    mContentModified = false;
				    // If deleting the temp file fails, the error is reported through Tv as error
				    // 304 with the file name, not thrown. mOutputFile is still cleared afterwards.
				    if (mOutputFile != null) {
					    try {
						    mOutputFile.ph();
					    } catch (Exception) {
						    Tv(new ewr(304, "Could not delete temporary file \"" + mOutputFile.pJ() + "\"."));
					    }
					    mOutputFile = null;
				    }
				    // state is reset under the same lock that claimed it, so another send can
				    // start only after cleanup is done.
				    lock(vdz){
					    state = 0;
					    Op();
					    ((ewY)this).i();
				    }
			    }
		    }
	    }

        /// <summary>
        /// Attachments are cleared here, but images and documents are not. Those are cleared by
        /// defineTextParts(true) and resetState.
        /// </summary>
        protected internal override void vr()
        {
		    if (this.mAttachments != null)
			    this.mAttachments.Clear();

		    base.vr();
		    sendBoundary = "";
	    } /* resetInternal */

        /// <summary>
        /// In each branch, configStr.Or() selects reading the current value. Otherwise the value
        /// from configStr is applied and "" is returned. Keys not handled here go to base.TO.
        /// </summary>
        protected internal override string TO(ewq configStr)
        {
		    if (configStr.S("CurrentDirectory")) {
			    if(configStr.Or())
				    return GB();
			    else
				    this.gg(configStr.Of());
		    }
		    else if (configStr.S("TempFilePath")) {
			    if(configStr.Or())
				    return w();
			    else
				    k(configStr.Of());
		    }
		    else if (configStr.S("OuterMimeContentType")) {
			    if(configStr.Or())
				    return B();
			    else
				    g(configStr.Of());
		    }
		    // ----------------------------------------------------------
		    else if (configStr.S("OverrideFilename")) {
			    if(configStr.Or())
				    return this.u().ToString() ?? "";
			    else
				    this.u(configStr.Op());
		    }

		    else if (configStr.S("AttachmentType")) {
                // The index comes from configStr.Od() and goes straight to mAttachments, without
                // the slot filling that S() does.
                int pIdx = configStr.Od();
			    if(configStr.Or())
                    return ((etN)this.mAttachments[pIdx]).F();
			    else
                    ((etN)this.mAttachments[pIdx]).i(configStr.Of());
		    }
		    else if (configStr.S("MessageTextEncoding")) {
			    if(configStr.Or())
                    return mEncoding + "";
			    else
                    mEncoding = configStr.Oh();
		    }
		    else if(configStr.S("HTMLComments")) {
			    // HTMLComments is passed on to the parser's own configuration.
			    return mSEProcessor.TO(configStr);
		    }
		    else if (configStr.S("UseTempFile")) {
			    if(configStr.Or())
				    return D().ToString() ?? "";
			    else
				    R(configStr.Op());
		    } else if (configStr.S("AttachmentEncoding")) {
			    int attahmentId = configStr.Od();
			    if (configStr.Or()) {
				    return ((etN) this.mAttachments[attahmentId])
						    .z() + "";
			    } else {
				    ((etN) this.mAttachments[attahmentId]).u(configStr
						    .Oh());
			    }
		    } else if (configStr.S("ConvertImgData2CID")) {
			    if(configStr.Or())
				    return convertImgData2CID.ToString() ?? "";
			    else
				    convertImgData2CID = configStr.Op();
		    }
		    else if (configStr.S("RemoveStyleContent")) {
			    if(configStr.Or())
				    return removeStyleContent.ToString() ?? "";
			    else
				    removeStyleContent = configStr.Op();
		    }
		    else if (configStr.S("ExcludeTags")) {
			    // ExcludeTags is read back joined with "," and set by splitting on ",". AU
			    // compares each opening tag with these names.
			    if(configStr.Or())
				    return ewa.bS(excludeTags, ",");
			    else
				    excludeTags = ewa.M(configStr.Of(), ",", true, false);
		    }
		    else if (configStr.S("SkipEmptyPlaintextPart")) {
			    if(configStr.Or())
				    return mSkipEmptyPlaintextPart.ToString() ?? "";
			    else
				    mSkipEmptyPlaintextPart = configStr.Op();
		    }
		    else
			    return base.TO(configStr);

		    // Every setter branch ends here.
		    return "";
	    } /* processConfig */

	    /// <summary>
	    /// mTextDefined is cleared first, so the parse that follows replaces any plain text set
	    /// through Oy. The stream is used only while mHTML is empty.
	    /// </summary>
	    public void C(BSi doc) {
		    mHTMLStream = doc;
		    mTextDefined = false;

		    defineTextParts(true);
	    }

	    /// <summary>
	    /// Throws error 303, naming the path, when new Bhq(path).pp() is false.
	    /// </summary>
	    private void checkImage(string path) {
            if (!new Bhq(path).pp())
                throw new ewr(303, "File '" + path + "' does not exist.");
        }

	    public Bha R() {
		    return this.mAttachments;
	    }

        /// <summary>
        /// Validates the index and fills an empty slot with a new etN, so the returned attachment
        /// is never null.
        /// </summary>
        public etN S(int index) {
		    i(index);
            return (etN)this.mAttachments[index];
	    }

        /// <summary>
        /// Allowed indexes run from 0 to Count - 1; anything else throws error 202.
        /// </summary>
        internal void i(int index)
        {
            if(index < 0 || index >= this.mAttachments.Count)
                throw (new ewr(202, "Invalid AttachmentIndex."));
            if(this.mAttachments[index] == null){
            	this.mAttachments.o(new etN(), index);
            }
        }

	    public int V() {
		    return this.mAttachments.Count;
	    }

        /// <summary>
        /// Negative counts are ignored; other values go to mAttachments.j.
        /// </summary>
        private void setAttachmentCount(int count)
        {
            if (count >= 0)
            {
                this.mAttachments.j(count);
			}
        }

	    public bool u() {
		    return overrideFilename;
	    } /* getOverrideFilename */

	    public void u(bool newValue)
	    {
		    overrideFilename = newValue;
	    } /* setOverrideFilename */

	    public void z() {
		    defineTextParts(true);
	    }

        /// <summary>
        /// Grows the list by one, then sets the value through S, which creates the new etN in the
        /// last slot.
        /// </summary>
        public void n(string value)
        {
		    setAttachmentCount(this.V() + 1);
		    this.S(this.V() - 1).Y(value);
	    }

        private void clearResources()
        {
		    this.mImages.Clear();
		    mDocuments.Clear();
        }

	    /// <summary>
	    /// Rebuilds both buffers from all HTML sources. Input is read in blocks of 4096 chars. An
	    /// in-memory source (mHTML first, else mHTMLStream) is read first, and then the HTML file
	    /// is read after it, so both can add to the same output. Any IOException becomes error 305.
	    /// At the end, both definition flags are cleared, so n() does nothing until a setter sets
	    /// mSourceDefined again.
	    /// </summary>
	    private void defineTextParts(bool clearAll)
        {
            if (clearAll)
            {
                clearResources();
            }

            /* Clear previous inputs and contents */
		    plainTextBuff.j(0);
		    HTMLTextBuff.j(0);
		    preMode = false;
		    styleMode = false;
		    currentHrefName = "";
		    excludeTag = "";
		    // The parser is reset before input is fed, so no partial tag from an earlier parse
		    // leaks into this one.
		    mSEProcessor.dc();
		    mSEProcessor.B(((ewY)this).H());
		    try {
			    // case 2 - Addhtml with string
			    int ret;
                char[] buffer = new char[4096];

			    if (mHTML.Length > 0 || mHTMLStream != null) {
				    // A non-empty mHTML string takes priority over mHTMLStream; the stream is
				    // decoded with the charset returned by vdu.o().
				    TextReader instream;

				    if (mHTML.Length > 0)
					    instream = new StringReader(mHTML);
				    else 
					    instream = ewz.k(mHTMLStream, vdu.o());

				    while((ret = instream.Read( buffer, 0, buffer.Length)) > 0)
				    {
					    if (this.mDetectKnownHTML) {
						    mSEProcessor.M(buffer, 0, ret);
					    } else {
						    this.HTMLTextBuff.QI(buffer, 0, ret);
					    }
				    }
			    }
			    // case 1 - setTextToHTMLFile
                if (mHTMLFile.Length > 0)
                {
				    BSi fileStream = null;
				    try {
                        // The file stream is closed in finally, even when reading throws. Errors
                        // from closing it are ignored.
                        fileStream = new BSB(new BSS(mHTMLFile));


					    // read source HTML file
					    TextReader fileReader = ewz.k(fileStream, vdu.o());
					    while((ret = fileReader.Read(buffer, 0, buffer.Length)) > 0)
					    {
						    if (this.mDetectKnownHTML) {
							    mSEProcessor.M(buffer, 0, ret);
						    } else {
							    this.HTMLTextBuff.QI(buffer, 0, ret);
						    }
					    }
				    } finally {
					    try {
                            if(fileStream != null)
                        		fileStream.vQ();
                        } catch(Exception e) {}
				    }
                }
		    } catch (IOException) {
                throw (new ewr(305, "Cannot read file."));
		    }

            // Called after all sources are fed, so the parser can finish any input it is still
            // holding.
            mSEProcessor.GA(false);

		    mSourceDefined = false;
            mTextDefined = false;
	    } /* defineTextParts */

        /// <summary>
        /// Same contract as S(int), but for images: error 202 outside 0 to Count - 1, and an empty
        /// slot is filled with a new eth.
        /// </summary>
        public eth w(int index)
        {
		    L(index);
            return (eth)this.mImages[index];
        }

        internal void L(int index)
        {
            if(index < 0 || index >= this.mImages.Count)
                throw (new ewr(202, "Inavlid ImageIndex."));
            if(this.mImages[index] == null){
            	this.mImages.o(new eth(), index);
            }
        }

	    public Bha GG() {
		    return this.mImages;
	    }

	    public string Gw() {
		    return HTMLTextBuff.n();
	    }

	    /// <summary>
	    /// Sets the HTML from a string and re-parses it at once, dropping earlier resources and any
	    /// plain text set through Oy.
	    /// </summary>
	    public void gk(string pageText) {
		    mHTML = pageText;
		    mSourceDefined = true;
            mTextDefined = false;

		    defineTextParts(true);
	    } /* setPageData */

	    public string GB() {
		    return currentDirectory;
	    }

	    /// <summary>
	    /// An empty directory is stored as ".".
	    /// </summary>
	    public void gg(string dir) {
		    if(dir.Equals("")){
			    dir = ".";
		    }
		    currentDirectory = dir;
	    }

	    /// <summary>
	    /// Used at compose time to resolve image and document paths. A rooted path is kept as
	    /// given. Any other path is combined with currentDirectory, so a later change of that
	    /// directory alters where files are looked for.
	    /// </summary>
	    private string getCompletePath(string imgpath)
        {
		    imgpath = imgpath.Trim();
		    if (Path.IsPathRooted(imgpath))
			    return imgpath; /* absolute path */

		    return new Bhq(currentDirectory, imgpath).he();
	    } /* getCompletePath */

	    public String GD() {
		    return mHTMLFile;
	    } /* getSourceFile */

        /// <summary>
        /// Parses the file at once. Only afterwards is currentDirectory set to everything up to and
        /// including the last Bhq.hQ() separator, so relative resources resolve against the HTML
        /// file's folder at compose time. With no separator, LastIndexOf gives -1, so the end index
        /// passed is 0.
        /// </summary>
        public void gb(string directory)
        {
            mHTMLFile = ewa.o(directory);
		    mSourceDefined = true;
		    mTextDefined = false;

		    defineTextParts(true);
		    if (directory.Length > 0) {
			    gg(ewa.Bl(
				    directory, 
				    0, 
				    directory.LastIndexOf( Bhq.hQ(), System.StringComparison.Ordinal) + 1));
		    }
	    } /* setSourceFile */

        /// <summary>
        /// Keeps letters and digits as they are, and passes the numeric code of every other char to
        /// fx instead. The result serves as a content id and as part of data-image names.
        /// </summary>
        private string makeTextQuoted(string url)
        {
		    BSL result = new BSL();

		    for (int i = 0; i < url.Length; i++) {
			    char chr = url[i];
			    if (char.IsLetterOrDigit(chr)) {
				    result.fx(chr);
			    } else {
				    result.fx((int) chr);
			    }
		    }

		    return result.n();
	    } /* makeTextQuoted */

        /// <summary>
        /// Compares value with each item's j(), which in etC returns the s field, and returns the
        /// first match or -1.
        /// </summary>
        private int getAttachmentIndex(String value, Bha collection)
        {
		    for (int i = 0; i < collection.Count; i++) {
                if (((etC)collection[i]).j().Equals(value))
				    return i;
		    }

            return -1;
        } /* getAttachmentIndex */

        /// <summary>
        /// Finds or creates the resource entry for fname and returns its content id. An index of -1
        /// or past the end means "look it up by name", so a file referenced twice shares one entry
        /// and one part.
        /// </summary>
        private String CreateAttachmentFromFile(int index, Bha collection, String fname)
        {
            fname = ewa.Y(3, fname);

		    if (index == -1 || index >= collection.Count) {
			    // item is new
                index = getAttachmentIndex(fname, collection);
		    }

            String contentId;

            if (index == -1)
            {
                // The extension is everything from the last '.'. It is matched with ewa.UT against
                // .GIF, .JPG/.JPEG, .PNG and .BMP; anything else is recorded as
                // application/binary.
                String fExt = fname.LastIndexOf(".", System.StringComparison.Ordinal) >= 0 ? ewa.UM(fname, fname.LastIndexOf(".", System.StringComparison.Ordinal)) : "";

                if (ewa.UT(fExt, ".GIF"))
                {
                    collection.Add(new eth(fname, makeTextQuoted(fname), "image/gif"));
                }
                else if (ewa.UT(fExt, ".JPG") || ewa.UT(fExt, ".JPEG"))
                {
                    collection.Add(new eth(fname, makeTextQuoted(fname), "image/jpeg"));
                }
                else if (ewa.UT(fExt, ".PNG"))
                {
                    collection.Add(new eth(fname, makeTextQuoted(fname), "image/png"));
                }
                else if (ewa.UT(fExt, ".BMP"))
                {
                    collection.Add(new eth(fname, makeTextQuoted(fname), "image/bmp"));
                }
                else
                {
                    collection.Add(new eth(fname, makeTextQuoted(fname), "application/binary"));
                }

                index = collection.Count - 1;
            }

            // An entry whose content id is null gets one made from fname, which is then stored on
            // the entry.
            contentId = ((eth)collection[index]).w();
            if (contentId == null)
                ((eth)collection[index]).H(contentId = makeTextQuoted(fname));

            return contentId;
        } /* CreateAttachmentFromFile */

        /// <summary>
        /// Handles "data:&lt;mime&gt;;&lt;encoding&gt;,&lt;payload&gt;" values. It returns "" when
        /// the "data:" prefix, the ';' or the ',' is missing, or when the encoding is not base64;
        /// AU reports that "" as a conversion error.
        /// </summary>
        private String CreateAttachmentFromData(string src)
        {
		    if(!src.StartsWith( "data:", System.StringComparison.Ordinal))
			    return "";
		
		    src = ewa.UM(src, "data:".Length);
		    int i = src.IndexOf( ";",System.StringComparison.Ordinal);
		    if(i < 0)
			    return "";
		
		    String mime = ewa.Bl(src, 0, i);
		    src = ewa.UM(src, i + 1).Trim();
		    i = src.IndexOf( ",", System.StringComparison.Ordinal);
		    if(i < 0)
			    return "";
		
		    String encoding = ewa.Bl(src, 0, i).Trim();
		    src = ewa.UM(src, i + 1).Trim();
		
		    if(!ewa.UT( encoding, "base64"))
			    return "";
		    byte[] data = ewa.t( src);
		    // The name is built from the MIME type and eiC.Y of the decoded bytes, so the same
		    // data with the same type maps to one existing image entry.
		    String name = "data-" + this.makeTextQuoted( mime) + "-sha1-" + ewa.Bt( eiC.Y(data));
		
		    i = getAttachmentIndex(name, mImages);
		    if( i < 0){
			    mImages.Add(new eth( data, name, mime));
			    return name;
		    } else {
			    return ((eth)mImages[i]).w();
		    }
	    } /* CreateAttachmentFromData */

        private String getImgCID(int index, String value)
        {
            return this.CreateAttachmentFromFile(index, mImages, value);
        } /* getImgCID */

        private String getDocumentUniqueContentId(int index, String value)
        {
            return this.CreateAttachmentFromFile(index, mDocuments, value);
        } /* getDocumentUniqueContentId */

        private String getDocument(int index)
        {
            return ((etC)mDocuments[index]).j();
	    }

	    private String getDocumentMimeType(int index)
        {
            return ((etC)mDocuments[index]).L();
	    }

        public override string vx()
        {
            return plainTextBuff.n();
        } /* getMessageText */

        /// <summary>
        /// Replaces the plain text; null leaves it empty. mTextDefined tells n() to keep this text
        /// across a re-parse.
        /// </summary>
        public override void Oy(string value)
        {
            plainTextBuff.j(0);
            if (value != null)
                plainTextBuff.fx(value);
            mTextDefined = true;
        } /* setMessageText */

        public bool Gk() {
		    return mDetectKnownHTML;
	    } /* getProcessTaggedText */

        public void gC(bool newValue)
        {
		    mDetectKnownHTML = newValue;
	    } /* setProcessTaggedText */

        private static string mergePaths(string url1,string url2)
        {
            if (ewa.lP(url1))
                return url2;
            else if (ewa.lP(url2))
                return url1;

            /* check whether url2 is a drive name (ex: c:) */
            if (url2.Length > 1 && url2[1] == ':')
            {
                return url2;
            }

            int offset;
            // For a second path that starts with a slash, the first path is cut after its first
            // '/' or '\', and the leading slash of the second path is dropped.
            if (url2.StartsWith("/", System.StringComparison.Ordinal) || url2.StartsWith("\\", System.StringComparison.Ordinal))
            {
                offset = url1.IndexOf("/",System.StringComparison.Ordinal);
                if (offset < 0) offset = url1.IndexOf("\\", System.StringComparison.Ordinal);
                if (offset >= 0) url1 = ewa.Bl(url1, 0, offset + 1);
                url2 = ewa.UM(url2, 1);
            }

            // A '/' is added only when the first path does not already end in a separator.
            if(!url1.EndsWith("/", System.StringComparison.Ordinal) && !url1.EndsWith("\\", System.StringComparison.Ordinal))
			    url1 += "/";

            return url1 + url2;
        } /* mergePaths */

        /// <summary>
        /// Forwards to parentComponent when one is set. retVal is not passed on.
        /// </summary>
        public override void Av(string connEvent, int statusCode, string description, string retVal)
        {
		    if(parentComponent != null)
			    parentComponent.FireConnectionStatus(connEvent,statusCode,description);
	    } // fireConnectionStatus

	    public override void FirePITrail(int pType, string pTrail)
        {
		    if(parentComponent != null)
			    parentComponent.FirePITrail(pType, pTrail);
	    } // firePITrail

        public override void FireStartTransfer(int pDirection)
        {
		    if(parentComponent != null)
			    parentComponent.FireStartTransfer(pDirection);
	    } // fireStartTransfer

	    /// <summary>
	    /// The bytes are kept in base.B before forwarding, and the byte count is passed to
	    /// vol[pDirection].E.
	    /// </summary>
	    public override void Ah(int pDirection, long pBytesTransferred, byte[] pText)
        {
		    base.B = pText;

		    if(parentComponent != null)
			    parentComponent.FireTransfer(pDirection, pBytesTransferred, vol[pDirection].E(pBytesTransferred), pText);

	    } // fireTransfer

	    public override void FireEndTransfer(int pDirection)
        {
		    if(parentComponent != null)
			    parentComponent.FireEndTransfer(pDirection);
	    } // fireEndTransfer

	    public override void FireError(int errorCode, string description)
        {
		    if(parentComponent != null)
			    parentComponent.FireError(errorCode, description);
	    } // fireError

	    /// <summary>
	    /// Text between tags. Whitespace goes into the HTML unchanged. Outside PRE, each run of
	    /// whitespace becomes one space in the plain text, and a space or newline already at the
	    /// end of the plain text counts as part of the run. Example: "a  \n b" adds "a b" to the
	    /// plain text. The control chars from QG become a literal char in the plain text and the
	    /// entity in the HTML.
	    /// </summary>
	    public void Oe(string s)
        {
		    bool ignoreSpace = false;

            if (plainTextBuff.X() > 0)
            {
                char previousChar = ewa.Ud(plainTextBuff, plainTextBuff.X() - 1); /* charAt */
                if (previousChar == ' ' || previousChar == '\n')
                {
				    ignoreSpace = true;
			    }
		    }

            // The early returns skip both buffers, so style text (when RemoveStyleContent is on)
            // and excluded text are missing from the HTML too, not only from the plain text.
            if (removeStyleContent && styleMode) return;

            if (excludeTag.Length > 0) return;

		    String text = s;
		    for (int i = 0; i < text.Length; i++) {
                char currentChar = text[i];

			    switch (currentChar) {
			    case '\t':
			    case '\n':
			    case '\r':
			    case ' ':
				    HTMLTextBuff.fx(currentChar);

				    if (preMode) {
					    plainTextBuff.fx(currentChar);
				    } else if (ignoreSpace) {
					    break;
				    } else {
                        plainTextBuff.fx(' ');
				    }
				    ignoreSpace = true;
				    break;

			    case '\u0001':
				    // <lt>
                    plainTextBuff.fx('<');
				    ignoreSpace = false;
				    HTMLTextBuff.fx("&lt;");
				    break;

			    case '\u0002':
				    // <gt>
                    plainTextBuff.fx('>');
				    ignoreSpace = false;
				    HTMLTextBuff.fx("&gt;");
				    break;

			    case '\u0003':
				    // <amp>
                    plainTextBuff.fx('&');
				    ignoreSpace = false;
				    HTMLTextBuff.fx("&amp;");
				    break;

			    case '\u0004':
				    // <nbsp>
                    plainTextBuff.fx(' ');
				    // A non-breaking space also starts a run, so whitespace right after it adds
				    // nothing to the plain text.
				    ignoreSpace = true;
				    HTMLTextBuff.fx("&nbsp;");
				    break;

			    case '\u0005':
				    // <quot>
                    plainTextBuff.fx('"');
				    ignoreSpace = false;
				    HTMLTextBuff.fx("&quot;");
				    break;

			    default:
                    plainTextBuff.fx(currentChar);
				    ignoreSpace = false;
                    HTMLTextBuff.fx(currentChar);
				    break;
			    }
		    }
	    }

	    public void Qd(String charref, string c)
        {
	    } // handleCharref

        public void Ol(string name)
        {
	    }

        /// <summary>
        /// The text goes into the HTML unchanged. A space is added to the plain text first, unless
        /// it already ends in a space or newline, so words on either side do not run together.
        /// </summary>
        public void ON(string text)
        {
            if (plainTextBuff.X() > 0)
            {
                char previousChar = ewa.Ud(plainTextBuff, plainTextBuff.X() - 1);
                if (previousChar != ' ' && previousChar != '\n')
                    plainTextBuff.fx(' ');
            }
            HTMLTextBuff.fx(text);
        }

        public void QG(string name, string[] c)
        {
		    if (ewa.UT(name, "lt")) {
                c[0] = "\u0001"; //'<'
		    } else if (ewa.UT(name, "gt")) {
                c[0] = "\u0002"; //'>'
		    } else if (ewa.UT(name, "amp")) {
                c[0] = "\u0003"; //'&'
		    } else if (ewa.UT(name, "nbsp")) {
                c[0] = "\u0004";
		    } else if (ewa.UT(name, "quot")) {
                c[0] = "\u0005"; // '"'
		    }
	    } // handleEntityRef

        /// <summary>
        /// Rebuilds an opening tag in HTMLTextBuff, and adds line breaks or indents to the plain
        /// text for block tags. Attributes are read from mSEProcessor.m, not from the attrs
        /// argument, and are rewritten one by one.
        /// </summary>
        public void AU(string tagText, string attrs, string name, bool isEmptyElement)
        {
            HTMLTextBuff.fx("<").fx(name);

            bool mIMG = ewa.UT(name, "IMG");
		    bool mLINK = ewa.UT(name, "LINK");
		    bool mBODY = ewa.UT(name, "BODY");
		    bool mBASE = ewa.UT(name, "BASE");

            if (ewa.UT(name, "PRE"))
                preMode = true;

            if (ewa.UT(name, "Style"))
                styleMode = true;

		    /* for exclude tags */
		    if(excludeTags.Length > 0 ) {
			    // Only the first excluded tag is tracked. While it is open, other excluded names
			    // are not checked, and the first matching end tag clears it.
			    if(excludeTag.Length == 0) {
				    for(int I = 0; I < excludeTags.Length; I++) {
					    if( ewa.UT(name, excludeTags[I]) ) {
						    excludeTag = excludeTags[I];
						    break;
					    }
				    }
			    }
		    }

            for (int I = 0; I < mSEProcessor.m.Count; I++)
            {
                eiB attrib = (eiB)mSEProcessor.m[I];

                String attributeName = attrib.X();
                String attributeValue = attrib.u();

                if (attributeValue.ToLower(
                    CultureInfo.InvariantCulture).StartsWith("file:///", System.StringComparison.Ordinal))
                {
                    attributeValue = ewa.UM(attributeValue, 8);
                }

                // Attributes without a value are written as the bare name.
                HTMLTextBuff.fx(" " + attributeName);
                if (attributeValue.Length > 0)
                {
                    // A value counts as absolute when it contains "://". A relative value that is
                    // not a data: URI also counts as absolute when the cached BASE href contains
                    // "://". Absolute values are never turned into cid links.
                    bool Absolute = attributeValue.IndexOf("://",System.StringComparison.Ordinal) >= 0;
                    if (!Absolute && !ewa.lP(this.currentHrefName) && !attributeValue.StartsWith("data:", System.StringComparison.Ordinal))
                        Absolute = this.currentHrefName.IndexOf("://", System.StringComparison.Ordinal) >= 0;
                    // Single quotes are used when the value has a double quote at index 1 or
                    // later; otherwise double quotes are used.
                    char quote = attributeValue.IndexOf("\"", System.StringComparison.Ordinal) > 0 /* indexOf */? '\'' : '"';

				    HTMLTextBuff.fx("=" + quote);

                    if (mIMG && !Absolute && ewa.UT(attributeName, "SRC"))
                    {
                        // replace path with CID link
                        if (attributeValue.StartsWith("data:", System.StringComparison.Ordinal))
                        {
                            if (convertImgData2CID)
                            {
                                String img_cid = CreateAttachmentFromData(attributeValue);
                                // When conversion fails, FireError is raised and nothing is
                                // written between the quotes.
                                if (ewa.lP(img_cid))
                                    FireError(0, "Failed to convert IMG data to CID: " + attributeValue);
                                else
                                    HTMLTextBuff.fx("cid:" + img_cid);
                            }
                            else
                            {
                                HTMLTextBuff.fx(attributeValue);
                            }
                        }
                        else
                        {
                            // A local image path is merged with the BASE href and registered as an
                            // image; the tag then points at its content id.
                            HTMLTextBuff.fx("cid:" + this.getImgCID(-1, mergePaths(this.currentHrefName, attributeValue)));
                        }
                    }
                    else if (mLINK && !Absolute && ewa.UT(attributeName, "HREF") && !(attributeValue[0] == '/'))
                    {
                        // replace path with CID link
                        HTMLTextBuff.fx("cid:" + this.
                            getDocumentUniqueContentId(-1, mergePaths(this.currentHrefName, attributeValue)));
                    }
                    else if (mBODY && !Absolute && ewa.UT(attributeName, "BACKGROUND"))
                    {
                        // A background ending in a known image extension becomes an inline image;
                        // anything else becomes a document part.
                        if (this.isImg(attributeValue))
                        {
                            HTMLTextBuff.fx("cid:" + this.getImgCID(-1, mergePaths(this.currentHrefName, attributeValue)));
                        }
                        else
                        {
                            HTMLTextBuff.fx("cid:" + this.getDocumentUniqueContentId(-1, mergePaths(this.currentHrefName, attributeValue)));
                        }
                    }
                    else if (mBASE && ewa.UT(attributeName, "HREF"))
                    {
                        // cache the BASE href
                        this.currentHrefName = attributeValue;
                        // Only attributes that come after this BASE tag see the new base.
                        HTMLTextBuff.fx(attributeValue);
                    }
                    else
                    {
                        // needs EscapeChar
                        char[] ca = attributeValue.ToCharArray();

                        // In the other attributes, the QG markers are turned back into entities.
                        // The cid branches above write their values without this step.
                        for (int j = 0; j < ca.Length; j++)
                        {
                            switch (ca[j])
                            {
                                case '\u0001':
                                    // <lt>
                                    HTMLTextBuff.fx("&lt;");
                                    break;
                                case '\u0002':
                                    // <gt>
                                    HTMLTextBuff.fx("&gt;");
                                    break;
                                case '\u0003':
                                    // <amp>
                                    HTMLTextBuff.fx("&amp;");
                                    break;

                                case '\u0004':
                                    // <nbsp>
                                    HTMLTextBuff.fx("&nbsp;");
                                    break;

                                case '\u0005':
                                    // <quot>
                                    HTMLTextBuff.fx("&quot;");
                                    break;

                                default:
                                    HTMLTextBuff.fx(ca[j]);
                                    break;
                            }
                        }
                    }

                    HTMLTextBuff.fx(quote);
                }
		    }
		
		    HTMLTextBuff.fx(">");

            // P adds a blank line to the plain text, and the listed block tags add one line break.
            // LI, DT and DD also get the two-space indent below.
            if (ewa.UT(name, "P"))
            {
                plainTextBuff.fx("\r\n\r\n");
            }
            else if (ewa.UT(name, "BR") || ewa.UT(name, "LI") || ewa.UT(name, "DT") || ewa.UT(name, "DD") || ewa.UT(name, "UL") ||
                    ewa.UT(name, "H1") || ewa.UT(name, "H2") || ewa.UT(name, "H3") || ewa.UT(name, "H4") || ewa.UT(name, "H5") ||
                    ewa.UT(name, "H6") || ewa.UT(name, "H7") || ewa.UT(name, "H8") || ewa.UT(name, "H9") ||
                    ewa.UT(name, "DIV") || ewa.UT(name, "OL") || ewa.UT(name, "TR"))
            {
                plainTextBuff.fx("\r\n");
            }

            if (ewa.UT(name, "TD") || ewa.UT(name, "TH") || ewa.UT(name, "LI") || ewa.UT(name, "DT") || ewa.UT(name, "DD"))
            {
                plainTextBuff.fx("  ");
            }
	    }

        /// <summary>
        /// Ends PRE and Style mode, and closes an excluded tag whose name matches. The closing tag
        /// is written only when the element is not empty, so self-closing tags produce no end tag.
        /// </summary>
        public void Ad(string tagText, string attrs, string name, bool isEmptyElement)
        {
            if (ewa.UT(name, "PRE"))
            {
		        preMode = false;
		    }

		    if (ewa.UT(name, "Style")) {
                styleMode = false;
		    }

		    if (ewa.UT(name, excludeTag)) {
			    excludeTag = "";
		    }

		    if (!isEmptyElement) {
			    HTMLTextBuff.fx("</" + name + ">");
		    }
	    }

        public void Om(string data)
        {
		    HTMLTextBuff.fx("<?" + data + ">");
	    } // handlePI

        public void OT(string text)
        {
		    HTMLTextBuff.fx("<!--" + text + "-->");
	    }

        public void Qr(string cond, string text)
        {
            // A condition starting with "if" or equal to "endif" is written as "<![cond]>". Other
            // sections are written as "<![ cond [text]]>", so cond "CDATA" with text "x" gives
            // "<![ CDATA [x]]>".
            if (cond.ToLower(CultureInfo.InvariantCulture).StartsWith("if", System.StringComparison.Ordinal) ||
				    ewa.UT(cond, "endif")) {
			    HTMLTextBuff.fx("<![" + cond + "]>");
		    } else {
			    HTMLTextBuff.fx("<![ " + cond + " [" + text + "]]>");
		    }
	    }

        public void OO(string data)
        {
		    HTMLTextBuff.fx("<!" + data + ">");
	    } // handleDeclaration

        /// <summary>
        /// The name is lowercased and trimmed first, so "A.JPG " counts as an image. Only .jpg,
        /// .jpeg, .bmp, .png and .gif are checked.
        /// </summary>
        private bool isImg(string filename)
        {
            filename = filename.ToLower(CultureInfo.InvariantCulture).Trim();

            if (filename.EndsWith(".jpg", System.StringComparison.Ordinal) || filename.EndsWith(".bmp", System.StringComparison.Ordinal)
                    || filename.EndsWith(".png", System.StringComparison.Ordinal) || filename.EndsWith(".gif", System.StringComparison.Ordinal)
                    || filename.EndsWith(".jpeg", System.StringComparison.Ordinal))
            {
                return true;

            }
            else
            {
                return false;
            }
	    } // isImg
    } /* etS */

    /// <summary>
    /// Holds three strings: j() returns s, the name that getAttachmentIndex searches for; w()
    /// returns c, the content id; L() returns b, the MIME type used for document parts.
    /// </summary>
    internal class etC : ede {
	    protected internal string s;
	    protected internal string c;
	    protected internal string b;

        public etC()
            : this("", "", "")
        {
	    }

        public etC(String a, String f, String g)
        {
            this.s = a;
            this.c = f;
            this.b = g;
        }

	    public string j() {
		    return s;
	    }

	    public string w() {
		    return c;
	    }

	    public string L() {
		    return b;
	    }

	    public void Y(string a) {
		    s = a;
	    }

	    public void H(string a) {
		    c = a;
	    }

	    public void M(string a){
		    b = a;
	    }

        /// <summary>
        /// A shallow copy: the three strings are shared, not copied.
        /// </summary>
        public override Object Clone(){
		    return MemberwiseClone();
	    }
    } /* ETSAttachment */

    internal sealed class etu : eYr {
	    private etf I = null;

        public etu(Object ab, Object ac, etf ak)
            : base(ab, ac)
        {
		    I = ak;
	    }

        public override void AZ(int ab, string ac, string ak)
        {
            if (I != null)
            {
			    I.H(ab, "[Kerberos] " + ac, "Kerberos");
		    }
	    }

        public override void Qx(int ab, string ac)
        {
            if (I != null)
            {
			    // The direction number and description are combined into one message, sent with
			    // the fixed first argument 3.
			    I.H(3, "[Kerberos] Direction: " + ab.ToString() + ", Description: " + ac, "Kerberos");
		    }
	    }

	    public void n() {
		    I = null;
	    }
    } /* etu */

} /* alviVia */
