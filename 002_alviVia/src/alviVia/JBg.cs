/*
 * Builds delimited EDI-style output as a four-level state machine: idle, interchange, group and
 * transaction. The start methods (vl, wg, vO) close any deeper open level, open the output on the
 * first start, and emit a header segment. Element, component and repeat calls fill the pending
 * currentSegment through a cursor of element, component and sub-component indexes. FlushSegment
 * serializes that segment, writes it to the stream and reports the bytes to the owner. The end
 * methods emit trailers using the running counters, and closing the interchange closes the output.
 * Most operations have an async and a sync twin that must stay in step.
 */
namespace alviVia {
using System;
using System.IO;
using System.Text;

internal class JBg : Jed
{

	/// <summary>
	/// The numeric order of these levels matters: CloseToLevel loops while state is greater than
	/// the target, so each level must be numerically above the one that encloses it.
	/// </summary>
	private const int StateIdle = 0;
	private const int StateInterchange = 1;
	private const int StateGroup = 2;
	private const int StateTransaction = 3;

	/// <summary>
	/// 0 means no suffix, 1 means "\r", 2 means "\n", and any other value means "\r\n" (see
	/// WriteSuffix). D only changes it while idle.
	/// </summary>
	private int segmentSuffix;
	/// <summary>
	/// Clamped to 0..2 by g(int). With 0, OpenOutput refuses an existing file. With 2, true is
	/// passed to the Jad constructor.
	/// </summary>
	private int fileWriteMode;
	/// <summary>
	/// Ensures the text from writer.eK() is written once per output target. It is cleared when the
	/// output file or stream is replaced and by ResetWriter.
	/// </summary>
	private bool unaWritten = false;

	private int state; 
	/// <summary>
	/// The level a transaction returns to when it ends, either group or interchange, so
	/// transactions can also sit directly inside an interchange.
	/// </summary>
	private int stateBeforeTransaction;

	/// <summary>
	/// Taken from the Jwa writer when base.P() is 6, and passed to loopWriter when a loop opens.
	/// </summary>
	private string loopContext = "";
	private string outputFile = "";
	private JaJ outputStream = null;
	/// <summary>
	/// Receives the bytes of an in-memory Jae stream when that stream is closed or when k() is
	/// called.
	/// </summary>
	private JoP outputData = new JoP();
	/// <summary>
	/// Decides whether CloseOutput disposes and drops the stream. It is true when OpenOutput
	/// created the stream itself; otherwise it follows closeStreamAfterInterchange.
	/// </summary>
	private bool closeStream = false;

	/// <summary>
	/// Target of the error, warning and output callbacks. When it is null, those callbacks go
	/// nowhere.
	/// </summary>
	private Jdz owner = null;
	private bool includeUna; 
	
	private JxS transactionSchema;

	/// <summary>
	/// Running number stamped onto each segment by BeginSegment; only ResetCounters sets it back to
	/// zero.
	/// </summary>
	private int segmentIndex;
	/// <summary>
	/// Cursor into the pending segment: the position of the element being written. It advances when
	/// an element ends.
	/// </summary>
	private int elementIndex;
	/// <summary>
	/// Set to -1 when nothing has been written yet. The write methods pre-increment it, so the
	/// first component lands at 0.
	/// </summary>
	private int componentIndex;
	private int subComponentIndex;
	/// <summary>
	/// True between starting an element (wV/wI) and ending it (wC/wa). It decides whether the index
	/// advances and whether a repeat steps back.
	/// </summary>
	private bool elementStarted;

	/// <summary>
	/// Headers are kept so the closers can pass them to the trailer builders, and so PrepareSegment
	/// can recognise them by reference.
	/// </summary>
	private JBe currentSegment, interchangeHeader, groupHeader, transactionHeader;

	private bool transactionOnly;

	/// <summary>
	/// groupCount counts groups in the interchange. transactionCount counts transactions in the
	/// current group, or in the interchange when no group was opened; wg resets it. Both feed the
	/// trailers.
	/// </summary>
	private int groupCount, transactionCount;
	/// <summary>
	/// Segments in the current transaction, including its header and trailer; cr receives it.
	/// </summary>
	private int segmentCount;

	private bool includeEmptyElements; // Whether to include empty elements
	private bool expandQualifierValues; // Whether to expand qualifier values
	private string unh2ControllingAgency; // UNH2 Controlling Agency

	private bool crossFieldValidation; // Whether to enable cross-field validation
	private bool fieldDatatypeValidation; // Whether to enable field datatype validation

	/// <summary>
	/// Names of the open loops. A fresh list is created for each transaction.
	/// </summary>
	private Joi loopStack;

	/// <summary>
	/// Recreated on every reset. When base.P() is 6, loop boundaries and segments are written
	/// through it.
	/// </summary>
	private CM loopWriter = null;
	private string encoding;
	
	private bool closeStreamAfterInterchange = false;
	/// <summary>
	/// When set and no file or stream is supplied, OpenOutput creates no stream, so bytes reach the
	/// owner only through vz.
	/// </summary>
	private bool noOutputBuffer;
	
	/// <summary>
	/// The owner is kept only when component is a Jdz. ResetWriter runs before the option defaults
	/// are assigned.
	/// </summary>
	public JBg(object component, object config) : base(config){

		if (component != null && component is Jdz) {
			owner = (Jdz)component;
		}

		this.ResetWriter();
		encoding = "ascii";
		includeUna = true;
		transactionOnly = false;
		includeEmptyElements = true;
		this.expandQualifierValues = false;
		unh2ControllingAgency = "UN";
		crossFieldValidation = false;
		fieldDatatypeValidation = false;
		closeStreamAfterInterchange = false;
		noOutputBuffer = false;
	}

	/// <summary>
	/// Closes any open levels and the output on dispose. Any exception raised while closing is
	/// discarded.
	/// </summary>
	public override void m(bool disposing) {		

		try {
			if (disposing) {

				this.CloseOutput();
			}
		} catch (Exception) {
		}

	}

	public bool w() {

		return crossFieldValidation;
	}

	public void n(bool value) {
		
		crossFieldValidation = value;
	}

	public bool g() {
		
		return fieldDatatypeValidation;
	}

	public void S(bool value) {
		
		fieldDatatypeValidation = value; 
	}

	public int P() {
		return fileWriteMode;
	}
	
	/// <summary>
	/// Values outside 0..2 fall back to 0; for example, 5 becomes 0.
	/// </summary>
	public void g(int value) { 
		fileWriteMode = value;
		if (fileWriteMode < 0 || fileWriteMode > 2) fileWriteMode = 0;
	}
	
	public bool j() { 
        	return transactionOnly;
	}
	
	public void q(bool value) { 
		transactionOnly = value;
	}
	
	public bool M() {
		return includeEmptyElements;
	}
	
	public void a(bool value){
		 
		includeEmptyElements = value;
	}

	public bool R(){
		return this.expandQualifierValues;
	}

	public void E(bool value){
		this.expandQualifierValues = value;
		 
	}
	
	public string n() { 
		return unh2ControllingAgency;
	}

	public void X(string value) {
		unh2ControllingAgency = value;
	}

	public string V() {
		return encoding;
	}

	public void t(string value) {
		encoding = value;
	}	
	public string C() {
		
		return outputFile;
	}
	
	/// <summary>
	/// A new file name clears unaWritten, so the new target receives its own UNA text.
	/// </summary>
	public void H(string value){
		
		outputFile = value;
		unaWritten = false;
	}
	
	public int a() {
 	
		return  segmentSuffix;
	}
		
	/// <summary>
	/// Ignored unless idle, so the suffix cannot change in the middle of an interchange.
	/// </summary>
	public void D(int value) {
	
		if (state == StateIdle) {
			segmentSuffix = value;
		}
	}
	
	public bool B() {
        	return includeUna;
	}
	
	public void M(bool value) {
 	
		includeUna = value;
	}
	
	public void P(bool value) {
		
	   	unaWritten = value;
	}
	/// <summary>
	/// Forwards the flag to the object returned by X() only when base.P() is 2 or 6; otherwise the
	/// call does nothing.
	/// </summary>
	public void z(bool value) {
		if (2 == base.P() && null != X()) {
			((JdJ)X()).g(value);
		}

		if (6 == base.P() && null != X()) {
			((Jwa)X()).S(value);
		}
	}

	/// <summary>
	/// When the stream is an in-memory Jae, its bytes are handed to outputData first, so output
	/// shows up before the stream is closed.
	/// </summary>
	public byte[] k() {
		
		if (outputStream != null && outputStream is Jae) {
			outputData.E(((Jae)outputStream).i());
		}
		return outputData.t();
	}

	public bool S() {
		return closeStreamAfterInterchange; 
	}

	public void vb(bool value) {
		closeStreamAfterInterchange = value;
	}

    public void vv(bool value)
    {
        noOutputBuffer = value;
    }

    public async System.Threading.Tasks.Task z() {
		
		ResetWriter();
	}
	
	public void wd() {
	
		this.ResetWriter();
	}

	/// <summary>
	/// Flushes the pending segment, then flushes the stream through t(). An IOException is wrapped
	/// by Jwq.dt.
	/// </summary>
	public async System.Threading.Tasks.Task ww() {

		if (currentSegment != null) {

			FlushSegment();
		}

		if (outputStream != null) {
			try {
				await outputStream.t();
			} catch (System.IO.IOException ex) {

				throw Jwq.dt(ex);
			}
		}
	}

	/// <summary>
	/// Starts an interchange. Errors from the inner block are reported to the owner through
	/// FireError and then rethrown.
	/// </summary>
	public async System.Threading.Tasks.Task vl(string version) {

		Jwz writer = null;
		Jqo error = null;

		try {

			writer = X();
			error = null;

			// Open levels are closed before OpenOutput runs, so the previous interchange's trailer
			// and stream close come first. OpenOutput only acts once state is idle.
			await CloseToLevelAsync(StateIdle);

			if (6 == base.P()) {
				loopContext = ((Jwa)writer).X;
			}

			try {

				OpenOutput();

				if (2 != base.P()) {

					// This check is skipped when base.P() is 2. It rejects the case where
					// base.B().L() returns '\0', segmentSuffix is 0 and writer.ev() is at most 0.
					if (base.B().L() == 0 && segmentSuffix == 0 && writer.ev() <= 0) {
						throw new Jqo(1010, "Suffix is required when segment delimiter is empty.");
					}
				}

				writer.ec(version);

				// The eK() text is written at most once per output target, even across several
				// interchanges.
				if (includeUna && !unaWritten) {
					unaWritten = true;
					await WriteTextAsync(writer.eK());
				}

				// State must be Interchange before the header is flushed, because FlushSegment's
				// FHS check (when base.P() is 5) compares against state.
				state = StateInterchange;

				if (writer.eN()) {

					interchangeHeader = new JBe();
					writer.yJ(interchangeHeader);
					BeginSegment(interchangeHeader);
				}

				groupCount = 0;

			} catch (Jqo ex) {
				error = ex;
			} finally {
				// Runs in finally so the owner is notified before the rethrow below, even if the
				// caller catches the exception.
				if(error != null) {
					this.FireError(error.n(), error.S()); 
				}
			}

			if(error != null) throw error;

		} finally {
			writer = null;
			error = null;
		}
	}

	/// <summary>
	/// Starts a functional group. It closes any open transaction or group down to the interchange,
	/// builds the header with writer.yp, and restarts the transaction count.
	/// </summary>
	public async System.Threading.Tasks.Task wg() {

		Jqo error = null;
		Jwz writer = null;

		try {

			error = null;
			writer = X();

			await CloseToLevelAsync(StateInterchange);

			try {
				OpenOutput();

				// The pending segment is flushed unless state is Interchange, base.P() is 5 and
				// the segment has no elements (a() returns 0). In that case BeginSegment replaces
				// it unwritten.
				if (currentSegment != null && (!(state == StateInterchange && base.P() == 5) || currentSegment.a() > 0)) {
					FlushSegment();

				}

				state = StateGroup;
				
				groupHeader = new JBe();
				writer.yp(groupHeader);
				BeginSegment(groupHeader);
				
				transactionCount = 0;
				groupCount++;		

			} catch (Jqo ex) {
				error = ex;
			} finally {
				if (error != null) {
					this.FireError(error.n(), error.S());
				}
			}

			if (error != null) throw error;

		} finally {
			error = null;
			writer = null;

		}
	}
	
	/// <summary>
	/// Starts a transaction. A schema missing from S(transactionType) raises error 1005 but does
	/// not stop the start; transactionSchema stays null and segments later take the schema-free
	/// path in j/Y.
	/// </summary>
	public async System.Threading.Tasks.Task vO(string transactionType) {

		Jqo error = null;		
		Jwz writer = null;
		string message = "";

		try {
			error = null;
			writer = X();

			// This only closes an open transaction. When state is Interchange it does nothing,
			// which lets a transaction sit without a group.
			await CloseToLevelAsync(StateGroup);

			try {
				OpenOutput();

				if (currentSegment != null && (!(state == StateInterchange && base.P() == 5) || currentSegment.a() > 0)) {
					FlushSegment();

				}
				transactionSchema = S(transactionType);

				if (transactionSchema == null) {
					message = "Could not find schema for transaction set " + transactionType;
					this.FireError(1005, message);
					message = null;
				}

				// Recorded before the switch so that wj/wM can return here. Because of the close
				// above, it is at most StateGroup.
				stateBeforeTransaction = state;
				state = StateTransaction;
				

				if (writer.eT()) {
					transactionHeader = new JBe();
					// For these writer kinds, the n() value is handed to the writer before the
					// header is built.
					if (writer.eA() == Jwy.DS) {
						((Jwo)writer).C(n());
					} else if (writer.eA() == Jwy.TAG) {
						((JdJ)writer).u(n());
					}
					writer.cZ(transactionSchema, transactionType, transactionHeader);
					BeginSegment(transactionHeader);
					// The header counts as the first segment; 0 is used when no header is written.
					segmentCount = 1;
				}
				else {
					segmentCount = 0;
				}
				
				transactionCount++;
				loopStack = new Joi();
			} catch (Jqo ex) {
				error = ex;
			} finally {
				if (error != null) {
					this.FireError(error.n(), error.S());
				}
			}

			if (error != null) throw error;

		} finally {
			error = null;
			writer = null;

		}
	}


	/// <summary>
	/// Shorthand for j with no tag or reference. It requires an open transaction.
	/// </summary>
	public async System.Threading.Tasks.Task vn(string segmentId) {
	
		await this.j(segmentId, null, null, false);
	}

	/// <summary>
	/// Starts a segment. TA1 is allowed only at interchange level; other ids need an open
	/// transaction unless outsideTransaction is true. The previous segment is flushed first.
	/// </summary>
	public async System.Threading.Tasks.Task j(string segmentId, string segmentTag, string segmentRef, bool outsideTransaction) {

		if (segmentId.Equals("TA1")) {

			if (state != StateInterchange) {

				throw Jwq.dd("Cannot create a new TA1 segment before creating a interchange first.");
			}
		}
		else
			if (state != StateTransaction && ! outsideTransaction) {

				throw Jwq.dd("Cannot create a new segment before creating a transaction first.");
			}

		if (currentSegment != null) {
			this.FlushSegment();
		}
	
		if(transactionSchema != null) {
			JxN segmentSchema = transactionSchema.t(segmentId);

			if (segmentSchema == null) {
				// Falls back to the definition from X().yf when the transaction schema lacks the
				// id. If neither has it, Jwq.dj throws.
				segmentSchema = X().yf(segmentId);

			}

			if (segmentSchema == null) {
				throw Jwq.dj(segmentId);
			}

			JBe schemaSegment = new JBe();

			schemaSegment.E(segmentSchema);

			if (!Jwq.j(segmentTag)) {
				schemaSegment.i(segmentTag);
			}

			if (!Jwq.j(segmentRef)) {
				schemaSegment.C(segmentRef);
			}

			this.BeginSegment(schemaSegment);
		} else {

			JBe plainSegment = new JBe();

			// Without a schema, segmentTag names the segment when it is not empty (as tested by
			// Jwq.j); otherwise segmentId does.
			plainSegment.i(Jwq.j(segmentTag) ? segmentId : segmentTag);
	
			if (!Jwq.j(segmentRef)) {
				plainSegment.C(segmentRef);
			}

			this.BeginSegment(plainSegment);
		}
	
		// Counted even for segments written outside a transaction.
		segmentCount++;
	}

	/// <summary>
	/// Synchronous twin of j. The checks and steps are identical, so a change to one must be made
	/// to both.
	/// </summary>
	public void Y(string segmentId, string segmentTag, string segmentRef, bool outsideTransaction) {

		if (segmentId.Equals("TA1")) {

			if (state != StateInterchange) {

				throw Jwq.dd("Cannot create a new TA1 segment before creating a interchange first.");
			}
		}
		else
			if (state != StateTransaction && ! outsideTransaction) {

				throw Jwq.dd("Cannot create a new segment before creating a transaction first.");
			}

		if (currentSegment != null) {
			this.FlushSegment();
		}
	
		if(transactionSchema != null) {
			JxN segmentSchema = transactionSchema.t(segmentId);

			if (segmentSchema == null) {
				segmentSchema = X().yf(segmentId);

			}

			if (segmentSchema == null) {
				throw Jwq.dj(segmentId);
			}

			JBe schemaSegment = new JBe();

			schemaSegment.E(segmentSchema);

			if (!Jwq.j(segmentTag)) {
				schemaSegment.i(segmentTag);
			}

			if (!Jwq.j(segmentRef)) {
				schemaSegment.C(segmentRef);
			}

			this.BeginSegment(schemaSegment);
		} else {

			JBe plainSegment = new JBe();

			plainSegment.i(Jwq.j(segmentTag) ? segmentId : segmentTag);
	
			if (!Jwq.j(segmentRef)) {
				plainSegment.C(segmentRef);
			}

			this.BeginSegment(plainSegment);
		}
	
		segmentCount++;
	}

	public async System.Threading.Tasks.Task wO() {

		this.FlushSegment();
	}

	public void wP() {

		this.FlushSegment();
	}

	/// <summary>
	/// Ends a transaction: it flushes, writes a trailer when writer.eO() is true, and clears the
	/// schema and header.
	/// </summary>
	public async System.Threading.Tasks.Task wj() {

		FlushSegment();

		Jwz writer = X();

		if (state == StateTransaction && writer.eO()) {
			// Incremented before cr so the trailer counts itself. For example, a header, 3
			// segments and a trailer give 5.
			segmentCount++;
			this.currentSegment = new JBe();
			writer.cr(transactionSchema, transactionHeader, currentSegment, segmentCount);
			FlushSegment();
		}

		transactionSchema = null;
		transactionHeader = null;

		// j() is the transactionOnly flag. In that mode each transaction ends the output;
		// otherwise state returns to the level saved in vO.
		if (j()) {
			state = StateIdle;
			await CloseOutputAsync();
		} else {
			state = stateBeforeTransaction;
		}

	}

	/// <summary>
	/// Synchronous twin of wj.
	/// </summary>
	public void wM() {

		FlushSegment();

		Jwz writer = X();

		if (state == StateTransaction && writer.eO()) {
			segmentCount++;
			this.currentSegment = new JBe();
			writer.cr(transactionSchema, transactionHeader, currentSegment, segmentCount);
			FlushSegment();
		}

		transactionSchema = null;
		transactionHeader = null;

		if (j()) {
			state = StateIdle;
			CloseOutput();
		} else {
			state = stateBeforeTransaction;
		}

	}

	/// <summary>
	/// Ends a group, closing an open transaction first. It throws when no group is open. No trailer
	/// is written when writer.eA() is Jwy.ELEMENT.
	/// </summary>
	public async System.Threading.Tasks.Task wU() {

		this.FlushSegment();

		if (state == StateTransaction) {
			await wj();
		}

		if (state != StateGroup) {

			throw Jwq.dd("There is no open functional group");
		}

		Jwz writer = X();

		if (writer.eA() != Jwy.ELEMENT) {
			currentSegment = new JBe();
			// transactionCount here counts the transactions written in this group.
			writer.bs(groupHeader, currentSegment, transactionCount);
			this.FlushSegment();
		}
		state = StateInterchange;
		groupHeader = null;
	}

	/// <summary>
	/// Synchronous twin of wU.
	/// </summary>
	public void we() {

		this.FlushSegment();

		if (state == StateTransaction) {
			this.wM();
		}

		if (state != StateGroup) {

			throw Jwq.dd("There is no open functional group");
		}

		Jwz writer = X();

		if (writer.eA() != Jwy.ELEMENT) {
			currentSegment = new JBe();
			writer.bs(groupHeader, currentSegment, transactionCount);
			this.FlushSegment();
		}
		state = StateInterchange;
		groupHeader = null;
	}

	/// <summary>
	/// Ends an interchange: it closes the inner levels, writes a trailer when writer.em() is true,
	/// returns to idle and closes the output.
	/// </summary>
	public async System.Threading.Tasks.Task wx() {

		this.FlushSegment();

		if (state == StateGroup) {

			await wU();
		} else if (state == StateTransaction) {
			// A transaction opened inside a group is closed by wU, which ends both the transaction
			// and the group.
			if (stateBeforeTransaction == StateGroup) {
				await wU();
			} else {
				await wj();
			}
		}

		Jwz writer = X();

		if (state == StateInterchange && writer.em()) {
			currentSegment = new JBe();
			// With no groups, the transaction count is used instead. For example, 0 groups and 3
			// transactions give 3.
			writer.ch(interchangeHeader, currentSegment, groupCount == 0 ? transactionCount : groupCount);
			this.FlushSegment();
		}

		state = StateIdle;
		interchangeHeader = null;

		// State is already idle here, so only the stream flush and close in CloseOutputAsync take
		// effect.
		await CloseOutputAsync();
	}

	public void wT() {

		this.FlushSegment();

		if (state == StateGroup) {

			this.we();
		} else if (state == StateTransaction) {
			if (stateBeforeTransaction == StateGroup) {
				this.we();
			} else {
				this.wM();
			}
		}

		Jwz writer = X();

		if (state == StateInterchange && writer.em()) {
			currentSegment = new JBe();
			writer.ch(interchangeHeader, currentSegment, groupCount == 0 ? transactionCount : groupCount);
			this.FlushSegment();
		}

		state = StateIdle;
		interchangeHeader = null;

		this.CloseOutput();
	}

	/// <summary>
	/// Sets the value of the current element, or of the previous one when previousElement is true
	/// (useful after the index has advanced). A missing element is created with JU first.
	/// </summary>
	public async System.Threading.Tasks.Task P(string value, bool previousElement) {

		int index = previousElement ? elementIndex - 1 : elementIndex;

		JeL element = null;

		if (index < currentSegment.a()) {

			element = currentSegment.Y(index);

		}

		if (element == null) {

			currentSegment.JU(index);

			element = currentSegment.Y(index);

		}

		element.j(value);
	}

	/// <summary>
	/// Synchronous twin of P(string, bool). M uses it to attach a value to the element it just
	/// wrote.
	/// </summary>
	public void B(string value, bool previousElement) {

		int index = previousElement ? elementIndex - 1 : elementIndex;

		JeL element = null;

		if (index < currentSegment.a()) {

			element = currentSegment.Y(index);

		}

		if (element == null) {

			currentSegment.JU(index);

			element = currentSegment.Y(index);

		}

		element.j(value);
	}

	/// <summary>
	/// Opens a loop. It requires a transaction, flushes the pending segment and pushes the name. A
	/// name for which f(loopName, "*") returns 0 is pushed but produces no output.
	/// </summary>
	public async System.Threading.Tasks.Task vS(string loopName) {

		if (state != StateTransaction) {

			throw Jwq.dd("Cannot start a loop before creating a transaction first.");
		}

		if (currentSegment != null) {
			this.FlushSegment();
		}

		String tag = "";

		loopStack.Add(loopName);

		if (base.P() == 2 && f(loopName, "*") != 0) {

			// For example, loopName N1 produces <N1 type="Loop">.
			tag = "<" + loopName + " type=" + '\u0022' + "Loop" + '\u0022' + ">";
			await WriteTextAsync(tag);

			tag = null;
		}

		if (base.P() == 6 && f(loopName, "*") != 0) {
			await loopWriter.aM();
			await loopWriter.P(loopContext, "Loop", 2);
			await loopWriter.u(loopName);
			await loopWriter.aT();
		}
	}

	/// <summary>
	/// Closes the most recently opened loop. Its name is read through Joq.M and the last list entry
	/// is removed, so loops close in reverse order.
	/// </summary>
	public async System.Threading.Tasks.Task wf() {

		string loopName = "";

		if (loopStack.Count == 0) {

			throw Jwq.dd("No loop need to end.");
		}

		if (currentSegment != null) {
			this.FlushSegment();
		}

		loopName = (string)Joq.M(loopStack);
		loopStack.RemoveAt(loopStack.Count - 1);

		if (base.P() == 2 && f(loopName, "*") != 0) {
			await WriteTextAsync("</" + loopName + ">");
		}

		if (base.P() == 6 && f(loopName, "*") != 0) {
			await loopWriter.aS();
			await loopWriter.aN();
		}
	}

	/// <summary>
	/// Writes a simple element. After writing A and then B, elementIndex is 2.
	/// </summary>
	public async System.Threading.Tasks.Task vI(string value) {

		EnsureSegment();

		await wV();

		currentSegment.C(elementIndex, value);

		await wC();
	}

	public void vK(string value) {

		EnsureSegment();

		wI();

		currentSegment.C(elementIndex, value);

		wa();
	}

	/// <summary>
	/// Writes an empty element by starting and ending it with no value, which advances the position
	/// by one.
	/// </summary>
	public async System.Threading.Tasks.Task wR() {

		EnsureSegment();

		await wV();

		await wC();
	}

	/// <summary>
	/// Skips a component without writing it, and resets the sub-component position.
	/// </summary>
	public async System.Threading.Tasks.Task wQ() {

		EnsureSegment();

		componentIndex++;
		subComponentIndex = -1;
	}

	public async System.Threading.Tasks.Task wn() {

		EnsureSegment();

		subComponentIndex++;
	}

	/// <summary>
	/// Ends an element still in progress, then checks the position against the segment schema when
	/// one is attached (H() is not null). A position past the schema throws 1010.
	/// </summary>
	public async System.Threading.Tasks.Task wV() {

		EnsureSegment();

		if (elementStarted) {
			await wC();
		}

		Jwu elementSchema = currentSegment.B(elementIndex);

		if (elementSchema == null && currentSegment.H() != null) {
			throw new Jqo(1010, "Transaction schema does not include a data element at position " + elementIndex.ToString());
		}

		componentIndex = -1;
		subComponentIndex = -1;
		elementStarted = true;
	}

	public void wI() {

		EnsureSegment();

		if (elementStarted) {
			wa();
		}

		Jwu elementSchema = currentSegment.B(elementIndex);

		if (elementSchema == null && currentSegment.H() != null) {
			throw new Jqo(1010, "Transaction schema does not include a data element at position " + elementIndex.ToString());
		}

		componentIndex = -1;
		subComponentIndex = -1;
		elementStarted = true;
	}

	/// <summary>
	/// The index advances only when an element was started, so repeated calls do not skip
	/// positions.
	/// </summary>
	public async System.Threading.Tasks.Task wC() {

		EnsureSegment();

		if (elementStarted) {
			elementIndex++;
			elementStarted = false;
		}

	}

	public void wa() {

		EnsureSegment();

		if (elementStarted) {
			elementIndex++;
			elementStarted = false;
		}

	}

	/// <summary>
	/// Adds a repetition to the current element. It requires writer.eQ() and a nonzero repeat
	/// delimiter from base.B().C().
	/// </summary>
	public async System.Threading.Tasks.Task wy() {

		EnsureSegment();

		Jwz writer = X();

		if (!writer.eQ()) {
			throw new Jqo(1010, "The current EDI standard/version does not support repeatable elements.");
		}

		if (base.B().C() == 0) {

			throw new Jqo(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
		}

		if (! elementStarted) {

			// When the element has already been ended, the index steps back onto it. For example,
			// after vK("X") moves elementIndex from 0 to 1, this returns it to 0 so the repeat
			// targets element 0.
			elementIndex--;
		}

		JeL element = currentSegment.Y(elementIndex);

		element.gi();

		componentIndex = -1;
		subComponentIndex = -1;
	}

	public void wB() {

		EnsureSegment();

		Jwz writer = X();

		if (!writer.eQ()) {
			throw new Jqo(1010, "The current EDI standard/version does not support repeatable elements.");
		}

		if (base.B().C() == 0) {

			throw new Jqo(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
		}

		if (! elementStarted) {

			elementIndex--;
		}

		JeL element = currentSegment.Y(elementIndex);

		element.gi();

		componentIndex = -1;
		subComponentIndex = -1;
	}

	/// <summary>
	/// Requires a started element. The pre-increment puts the first component at 0, the next at 1,
	/// and so on.
	/// </summary>
	public async System.Threading.Tasks.Task vW(string value) {

		EnsureSegment();

		if (!elementStarted) {
			throw new Jqo(1010, "StartElement must be called before calling WriteComponentString.");
		}

		currentSegment.k(elementIndex, ++componentIndex, value);

		subComponentIndex = -1;
	}

	public void vg(string value) {

		EnsureSegment();

		if (!elementStarted) {
			throw new Jqo(1010, "StartElement must be called before calling WriteComponentString.");
		}

		currentSegment.k(elementIndex, ++componentIndex, value);

		subComponentIndex = -1;
	}
	
	/// <summary>
	/// Writes under the current componentIndex. This is why M writes an empty component before that
	/// component's sub-components.
	/// </summary>
	public async System.Threading.Tasks.Task vy(string value) {
	
		EnsureSegment();
	
		if(!elementStarted) {
			throw new Jqo(1010, "StartElement must be called before calling WriteComponentString.");
		}
		
		currentSegment.k(elementIndex, componentIndex, ++subComponentIndex, value);
	}

	public void vr(string value) {
	
		EnsureSegment();
	
		if(!elementStarted) {
			throw new Jqo(1010, "StartElement must be called before calling WriteComponentString.");
		}
		
		currentSegment.k(elementIndex, componentIndex, ++subComponentIndex, value);
	}

	/// <summary>
	/// Writes ready-made transaction text as is, plus the suffix. It refuses while a transaction is
	/// open. The text still counts toward transactionCount for the trailers.
	/// </summary>
	public async System.Threading.Tasks.Task vU(string data) {
	
		FlushSegment();
	
		if (state == StateTransaction) {
			throw Jwq.dd("Cannot write a new transaction until the previous one has been closed.");
		}
	
		transactionSchema = null;
		transactionHeader = null;
		
		await WriteTextAsync(data);
		
		transactionCount++;

	}

	/// <summary>
	/// With a caller-supplied stream, OpenOutput uses closeStreamAfterInterchange instead of always
	/// closing it.
	/// </summary>
	public async System.Threading.Tasks.Task vf(JaJ stream) {

		this.outputStream = stream;
		unaWritten = false;
	}

	/// <summary>
	/// Only when base.P() is 2: flushes a non-empty pending segment, then writes the
	/// FunctionalGroup open or close tag.
	/// </summary>
	public async System.Threading.Tasks.Task vq(bool start) {
		
		if (base.P() == 2) {
			if(currentSegment != null && currentSegment.a() > 0) {
				this.FlushSegment();
			}
		
			if(start) { // start tag
				await WriteTextAsync("<FunctionalGroup>");
				
			} else { // close tag

				await WriteTextAsync("</FunctionalGroup>");
			}
			
		}
	}

	/// <summary>
	/// Maps setting names to the getters and setters above. When mx() is true the value is read;
	/// otherwise it is assigned. Unrecognised names go to base.U. The delimiter setters take effect
	/// only while idle.
	/// </summary>
	protected internal override async System.Threading.Tasks.Task<string> U(Jqu setting) {

		string result = "";

		if (setting.mQ("ElementDelimiter")) {
			if (setting.mx()) {
				result = wS().ToString() ?? "";
			} else {
				vc(o(setting));
			}

		} else if (setting.mQ("SegmentDelimiter")) {
			if (setting.mx()) {
				result = wz().ToString() ?? "";
			} else {
				va(u(setting, true));
			}

		} else if (setting.mQ("ComponentDelimiter")) {
			if (setting.mx()) {
				result = wl().ToString() ?? "";
			} else {
				vJ(o(setting));
			}

		} else if (setting.mQ("ReleaseChar")) {
			if (setting.mx()) {
				result = gw().ToString() ?? "";
			} else {
				vX(o(setting));
			}

		} else if (setting.mQ("RepetitionChar")) {
			if (setting.mx()) {
				result = gd().ToString() ?? "";
			} else {
				vE(o(setting));
			}

		} else if (setting.mQ("IncludeUNA")) {
			if (setting.mx()) {
				result = B().ToString() ?? "";
			} else {
				M(setting.mh());
			}

		} else if (setting.mQ("EdifactSyntaxVersion")) {
			if (setting.mx()) {
				result = GetSyntaxVersion().ToString() ?? "";
			} else {
				SetSyntaxVersion(setting.mZ());
			}

		} else if (setting.mQ("SegmentSuffix")) {
			if (setting.mx()) {
				result = a().ToString() ?? "";
			} else {
				D(setting.mZ());
			}

		} else if (setting.mQ("encoding")) {

			if (setting.mx()) {
				result = V();
			} else {
				t(setting.mJ());
			}

		} else if (setting.mQ("CloseStreamAfterInterchange")) {
			if (setting.mx()) {
				result = S().ToString() ?? "";
			} else {
				vb(setting.mh());
			}

		} else if (setting.mQ("CrossFieldValidationEnabled")) {
			if (setting.mx()) {
				result = w().ToString() ?? "";
			} else {
				n(setting.mh());
			}
		} else if (setting.mQ("FieldDatatypeValidationEnabled")) {
			if (setting.mx()) {
				result = g().ToString() ?? "";
			} else {
				S(setting.mh());
			}
		} else if (setting.mQ("TransactionOnly")) {
			if (setting.mx()) {
				result = j().ToString() ?? "";
			} else {
				q(setting.mh());
			}
		} else if (setting.mQ("IncludeEmptyElements")) {
			if (setting.mx()) {
				result = M().ToString() ?? "";
			} else {
				a(setting.mh());
			}
		} else if (setting.mQ("ExpandQualifierValues")) {
			if (setting.mx()) {
				result = R().ToString() ?? "";
			} else {
				E(setting.mh());
			}
		} else if (setting.mQ("UNH2ControllingAgency")) {
			if (setting.mx()) {
				result = n();
			} else {
				X(setting.mJ());
			}
		} else {
			return await BaseConfigAsync(setting);
		}

		return result;
	}

	/// <summary>
	/// Copies a prepared element into the current segment, including its repeats, components and
	/// sub-components, then sets value on it.
	/// </summary>
	public void M(JeL element, string value) {


		JxN segmentSchema = null;
		Jwu elementSchema = null;

		segmentSchema = currentSegment.H();

		elementSchema = element.a();

		if (elementSchema != null && segmentSchema != null) {

			Jwu position = currentSegment.B(elementIndex);

			// Skips schema positions until one matches the element's schema. For example, if
			// positions 0 and 1 do not match and 2 does, elementIndex becomes 2 and positions 0
			// and 1 stay unset. Passing segmentSchema.B() throws.
			while (!(position.Id(elementSchema))) {

				elementIndex++;

				if (!(elementIndex < segmentSchema.B())) {

					throw Jwq.dj(element.k());
				}

				position = currentSegment.B(elementIndex);
			}
		}


		if (element.w()) {

			int repeatCount = element.u();

			if (repeatCount > 0) {

				wI();

				for (int repeat = 0; repeat < repeatCount; repeat++) {
					// t(repeat) selects which repetition the later reads (q, i) return.
					element.t(repeat);

					if (repeat > 0) {
						this.wB();
					}

					Jet components = element.q();

					if (components == null || components.i() <= 0) {

						this.vg(element.i());

					} else {

						for (int c = 0; c < components.i(); c++) {

							Jeg component = components.u(c);
							// A component with sub-components is written as an empty component
							// followed by its parts. When S() is at most 0, the component's own
							// a() value is written as a single sub-component.
							bool hasSubComponents = component.V();																								
							this.vg(hasSubComponents ? "" : component.a());
							if (hasSubComponents) {
								if (component.S() <= 0) {

									this.vr(component.a());

								} else {

									for (int s = 0; s < ((Jet)component).i(); s++) {

										Jeg subComponent = component.u(s);
										this.vr(subComponent.a());
									}
								}
							}
						}
					}
				}
				this.wa();

			} else {

				this.wI();

				Jet components = element.q();

				if (components == null || components.i() <= 0) {

					this.vg(element.i());

				} else {

					for (int c = 0; c < components.i(); c++) {

						Jeg component = components.u(c);

						bool hasSubComponents = component.V();

						this.vg(hasSubComponents ? "" : component.a());

						if (hasSubComponents) {

							if (component.S() <= 0) {

								this.vr(component.a());

							} else {

								for (int s = 0; s < ((Jet)component).i(); s++) {
									Jeg subComponent = component.u(s);
									this.vr(subComponent.a());
								}
							}
						}
					}
				}
				this.wa();
			}
		} else {

			int repeatCount = element.u();


			if (repeatCount > 0) {

				for (int repeat = 0; repeat < repeatCount; repeat++) {

					element.t(repeat);

					if (repeat > 0) {
						this.wB();
					}

					this.vK(element.i());
				}
			} else {

				this.vK(element.i());
			}
		}

		// wa or vK has already advanced elementIndex, so previousElement=true targets the element
		// just written.
		B(value, true);

	}

	/// <summary>
	/// Restores the output-related settings, counters and buffer, and drops the stream (IOException
	/// from QN is ignored). The includeUna and encoding options are kept.
	/// </summary>
	private void ResetWriter() {

		segmentSuffix = 0;
		fileWriteMode = 0;
		unaWritten = false;

		stateBeforeTransaction = 0;

		transactionSchema = null;
		loopStack = null;

		outputFile = "";

		outputData.H();

		Y(0);

		ResetCounters();

		if (outputStream != null) {
			try {
				outputStream.QN();

			} catch (System.IO.IOException) {
			}

			outputStream = null;
		}

		loopWriter = new CM(this.owner, this.biz);
	}

	/// <summary>
	/// Also runs from OpenOutput, so every new output restarts its counts and segment numbering.
	/// </summary>
	private void ResetCounters() {
	
		state = StateIdle;
		segmentIndex = 0;
		segmentCount = 0;
		groupCount = 0;
		transactionCount = 0;

		currentSegment = null;
		groupHeader = null;
		interchangeHeader = null;
		transactionHeader = null;
		elementIndex = 0;
		componentIndex = 0;
		subComponentIndex = 0;
		elementStarted = false;
	}

	protected internal char wl() {
		return base.B().Y();
	}
	
	/// <summary>
	/// Like the other delimiter setters, this is ignored unless idle.
	/// </summary>
	protected internal void vJ(char value) {

		if (state == StateIdle) {
			base.B().X(value);
		}
	}

	protected internal char wS() {
 
		return base.B().M();
	}
	
	protected internal void vc(char value) {

		if (state == StateIdle) {
			base.B().a(value);
		}
	}

	protected internal char wz() {
		 
		return base.B().L();
	}
	
	protected internal void va(char value) {

		if (state == StateIdle) {
			base.B().w(value);
		}
	}

	protected internal char gd() {

		return base.B().C();
	}
	
	protected internal void vE(char value) {

		if (state == StateIdle) {
			base.B().R(value);
		}
	}

	protected internal char gw() {

		return base.B().S();
	}
	
	protected internal void vX(char value) {

		if (state == StateIdle) {
			base.B().Y(value);
		}
	}

	/// <summary>
	/// Only meaningful when base.P() is 1. Otherwise the getter returns 0 and the setter does
	/// nothing.
	/// </summary>
	private int GetSyntaxVersion() {

		if (1 == base.P()) {
			return ((Jwo)X()).Y();
		}
		return 0;
	}

	private void SetSyntaxVersion(int value) {

		if (1 == base.P()) {
			((Jwo)X()).S(value);
		}
	}


	/// <summary>
	/// Acts only when idle, so only the first start call of an output opens it. Later start calls
	/// return at once.
	/// </summary>
	private void OpenOutput() {
		
		if (state != StateIdle) {
			return;
		}

		// Mode 0 refuses a file for which Jwq.dr returns true, raising error 306.
		if (outputFile.Length > 0 && P() == 0 && Jwq.dr(outputFile)) {
			throw new Jqo(306, "File \"" + outputFile + "\" exists and FileWriteMode is not set to overwrite or append.");
		}
		
		ResetCounters();
		
		closeStream = false;
		if (outputStream == null) {
			if (outputFile.Length > 0) {
				try {
					outputStream = new Jad(outputFile, P() == 2);
				} catch (System.IO.FileNotFoundException ex) {
					throw new Jqo(306, "An I/O exception has occurred: " + Jqo.B(ex));
				}
			} else if (!noOutputBuffer) {
				outputStream = new Jae();
			}
            // A stream created here is owned and closed with the output, including when
            // noOutputBuffer left it null.
            closeStream = true;
		} else {
			closeStream = closeStreamAfterInterchange;
		}
	}

	/// <summary>
	/// Closes the remaining levels, then flushes with QT. An owned stream is captured into
	/// outputData when it is a Jae, then disposed and dropped so the next OpenOutput creates a new
	/// one. IOException becomes error 306.
	/// </summary>
	private void CloseOutput() {

		CloseToLevel(StateIdle);
		try {
			if (outputStream != null) {
				outputStream.QT();
				if (closeStream) {
					if (outputStream is Jae) {
						outputData.E(((Jae)outputStream).i());
					}
					outputStream.QN();
					
					outputStream = null;
				}
			}
		} catch (System.IO.IOException) {

			throw new Jqo(306, "Error writing data.");
		}
	}
	
	/// <summary>
	/// Asynchronous twin of CloseOutput, flushing through t().
	/// </summary>
	private async System.Threading.Tasks.Task CloseOutputAsync() {

		await CloseToLevelAsync(StateIdle);
		try {
			if (outputStream != null) {
				await outputStream.t();
				if (closeStream) {
					if (outputStream is Jae) {
						outputData.E(((Jae)outputStream).i());
					}
					outputStream.QN();
					
					outputStream = null;
				}
			}
		} catch (System.IO.IOException) {

			throw new Jqo(306, "Error writing data.");
		}
	}

	/// <summary>
	/// Each CloseCurrentLevel lowers state. For example, a transaction inside a group closed to
	/// Interchange takes two passes: wM returns to Group, then we returns to Interchange.
	/// </summary>
	private void CloseToLevel(int level) {

		while (state > level) {
			CloseCurrentLevel();
		}
	}

	private async System.Threading.Tasks.Task CloseToLevelAsync(int level) {

		while (state > level) {

			await CloseCurrentLevelAsync();
		}
	}

	private void EnsureSegment() {
		if (currentSegment == null){
			throw new Jqo(1010, "A new segment must be started before writing elements or components to it.");
		}
	}
	
	private void CloseCurrentLevel() {
	
		this.FlushSegment(); // in case a buffer is waiting to be validated
		
		switch (state) {
		
		case StateInterchange:
			wT();
			break;
		case StateGroup:
			we();
			break;
		case StateTransaction:
			wM();
			break;
		}
	}
	
	private async System.Threading.Tasks.Task CloseCurrentLevelAsync(){
		
		this.FlushSegment(); // in case a buffer is waiting to be validated
		
		switch (state) {
		
		case StateInterchange:
			await wx();
			break;
		case StateGroup:
			await wU();
			break;
		case StateTransaction:
			await wj();
			break;
		}
	}

	/// <summary>
	/// Serializes the pending segment, encodes it with V(), writes it to the stream when there is
	/// one, and always reports it through vz. The finally block clears the segment and resets the
	/// cursor even when serialization throws.
	/// </summary>
	private void FlushSegment()
	{	
		StringBuilder sb = new StringBuilder();
		string suffix = "";
		JdJ segmentWriter = null;
		Jwa streamingWriter = null;
		int headerFlag = 0;
		
		try {
			if (currentSegment != null) {

				PrepareSegment();

				// When D() is nonzero, the segment is validated with the datatype flag, and
				// cross-field checks run only when w() is true.
				if (this.D() != 0) {

					currentSegment.X(g());
					currentSegment.w(this, true);

					if (this.w()) {
						currentSegment.Jv(this);
					}
				}

				if (2 == base.P()) {

					// For base.P() 2 the same suffix mapping as WriteSuffix is also passed to the
					// segment writer.
					if (segmentSuffix == 1) {
						suffix = "\r";
					} else if (segmentSuffix == 2) {
						suffix = "\n";
					} else if (segmentSuffix != 0) {
						suffix = "\r\n";
					}

					segmentWriter = (JdJ) X();
			
					segmentWriter.w(base.k());
					segmentWriter.R(currentSegment, suffix, M(), R(), sb);

				} else if (6 == base.P()) {
					streamingWriter = (Jwa) X();
					streamingWriter.Y(currentSegment, M(), R(), sb, loopWriter);

				} else {

					if (5 == base.P()) {
						// With base.P() 5, an FHS at interchange level, BHS at group level or MSH
						// at transaction level sets headerFlag to 1 for P.
						if ((state == StateInterchange && Jwq.w(currentSegment.E(), "FHS"))
							|| (state == StateGroup && Jwq.w(currentSegment.E(), "BHS"))
							|| (state == StateTransaction && Jwq.w(currentSegment.E(), "MSH"))) {
							headerFlag = 1;
						}
					}
					currentSegment.P(base.B(), headerFlag, M(), sb);

				}

				var data = JqY.KN(sb.ToString(),V());

				if (this.outputStream != null)
				{
					outputStream.Wr(data);
				}

				this.vz(data);

				currentSegment = null;
				
				// No suffix is appended when base.P() is 6.
				if(6 != base.P()) this.WriteSuffix();
			}
		} catch(System.IO.IOException ex) {
			throw Jwq.dt(ex);
		} finally {
			currentSegment = null;
			elementIndex = 0;
			componentIndex = -1;
			subComponentIndex = -1;
		}
	}
	
	/// <summary>
	/// Header segments are recognised by reference and passed to X().yh before serialization.
	/// </summary>
	private void PrepareSegment() {

		if (currentSegment == interchangeHeader || currentSegment == groupHeader || currentSegment == transactionHeader) {
			X().yh(currentSegment);
		}
	}

	/// <summary>
	/// Makes the segment current, resets the cursor so the first element is 0, and stamps the
	/// running segment number.
	/// </summary>
	private void BeginSegment(JBe segment) {

		currentSegment = segment;
		subComponentIndex = -1;
		componentIndex = -1;
		elementIndex = 0;
		elementStarted = false;

		segment.H(segmentIndex++);
	}
	
	/// <summary>
	/// Encodes raw text with the configured encoding. Through WriteDataAsync it is followed by the
	/// suffix, so UNA text and loop tags each get one.
	/// </summary>
	private async System.Threading.Tasks.Task WriteTextAsync(string text) {
	
		var data = JqY.KN(text, V());
		
		await WriteDataAsync(data,0,data.Length);
	}

	private async System.Threading.Tasks.Task WriteDataAsync(byte[] data, int offset, int count){
		try {

			// Null or empty data writes nothing and produces no output event.
			if (data != null && count > 0) {
				if (this.outputStream != null)
				{
					await outputStream.Al(data, offset, count);
				}

				this.vz(data);

				this.WriteSuffix();
			}

		} catch(System.IO.IOException ex) {
			throw Jwq.dt(ex);
		}

	}

	/// <summary>
	/// For example, segmentSuffix 3 falls into the last branch and writes "\r\n"; 0 writes nothing.
	/// </summary>
	private void WriteSuffix() {

		byte[] data;

		if (segmentSuffix == 1) {

			data = JqY.KN("\r", V());
		} else if (segmentSuffix == 2) {

			data = JqY.KN("\n", V());
		} else if (segmentSuffix != 0) {

			data = JqY.KN("\r\n", V());
		} else {
			return;
		}

		if (this.outputStream != null)
		{
			outputStream.Wr(data);
		}

		this.vz(data);
	}

	public override void FireError(int errorCode, string description) {

		if (owner != null) {
			owner.FireError(errorCode, description);
		}
	}

	/// <summary>
	/// Location, line and column are dropped; the rest is forwarded to t as a warning.
	/// </summary>
	public override void b(int ErrorCode, string Description, int LineNumber, string PositionInText, string Location, string SegmentRule, string ElementRule, int dataLength, int line, int column) {

		this.t(ErrorCode, Description, LineNumber, PositionInText, SegmentRule, ElementRule, dataLength);
	}

	public virtual void t(int errorCode, string description, int lineNumber, string positionInText, string segmentRule, string elementRule, int dataLength) {
				
		if (owner != null) {
			owner.FireWarning(errorCode, description, lineNumber, positionInText, segmentRule, elementRule, dataLength);			
		}
		
	}

	/// <summary>
	/// Each chunk of written bytes is reported to the owner, whether or not an output stream
	/// exists.
	/// </summary>
	public virtual void vz(byte[] data) {

		if (owner != null) {
			owner.FireOutput(data);
		}
	}

	/// <summary>
	/// Gives U a way to reach the base implementation for setting names it does not handle.
	/// </summary>
	private System.Threading.Tasks.Task<string> BaseConfigAsync(Jqu setting) {
		return base.U(setting);
	} 

}
}
