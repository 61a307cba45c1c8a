/*
 * Presents a translator as a designer-friendly component that passes its properties and methods
 * through to one internal alviVia.Bxt object held in obj. Each property accessor and method
 * forwards to obj and turns an alviVia.ewr thrown there into an
 * IPWorksEDITradacomstranslatorException; other exception types pass through unchanged. Public
 * Fire methods, hidden from editors, fill event-argument objects and raise the matching event,
 * either on the calling thread or posted through the SynchronizationContext in InvokeThrough.
 * Licensing is settled in the constructor, and RTKCheck runs once per instance before the first
 * method call that needs it.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Threading;
using System.IO;
using alviVia;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	///   The Tradacomstranslator component is used to translate EDI data between different standards.
	/// </summary>
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(TradacomstranslatorExtraValues))]
	public class Tradacomstranslator : System.ComponentModel.Component, alviVia.Biq, alviVia.BiJ {

		/// <summary>
		/// base.Dispose sits in a finally block so the component still leaves its container and
		/// raises Disposed when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// lob is set to null after disposal, so a second Dispose call skips it. obj is disposed
		/// whenever it is non-null.
		/// </summary>
		private void MyDispose()
		{
			if(lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if(obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// Each event has its own delegate type, so every handler receives the sender plus that
		/// event's own argument class.
		/// </summary>
		public delegate void OnEndFunctionalGroupHandler(object sender, TradacomstranslatorEndFunctionalGroupEventArgs e);
		public delegate void OnEndInterchangeHandler(object sender, TradacomstranslatorEndInterchangeEventArgs e);
		public delegate void OnEndLoopHandler(object sender, TradacomstranslatorEndLoopEventArgs e);
		public delegate void OnEndTransactionHandler(object sender, TradacomstranslatorEndTransactionEventArgs e);
		public delegate void OnErrorHandler(object sender, TradacomstranslatorErrorEventArgs e);
		public delegate void OnResolveSchemaHandler(object sender, TradacomstranslatorResolveSchemaEventArgs e);
		public delegate void OnSegmentHandler(object sender, TradacomstranslatorSegmentEventArgs e);
		public delegate void OnStartFunctionalGroupHandler(object sender, TradacomstranslatorStartFunctionalGroupEventArgs e);
		public delegate void OnStartInterchangeHandler(object sender, TradacomstranslatorStartInterchangeEventArgs e);
		public delegate void OnStartLoopHandler(object sender, TradacomstranslatorStartLoopEventArgs e);
		public delegate void OnStartTransactionHandler(object sender, TradacomstranslatorStartTransactionEventArgs e);
		public delegate void OnWarningHandler(object sender, TradacomstranslatorWarningEventArgs e);

		/// <summary>
		/// Receives every property and method call. It is built in the constructor with this
		/// component and syncObj.
		/// </summary>
		private alviVia.Bxt obj;
		/// <summary>
		/// Lock object created before obj and shared with it. InvokeEvent holds it for the whole
		/// time it waits on a posted handler.
		/// </summary>
		private object syncObj;

		// Run-time license key
		private string rtk;
		/// <summary>
		/// Holds the License that LicenseManager.Validate returns in the constructor's last branch.
		/// The other two branches leave it null, and MyDispose releases it.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// Backing fields for the twelve events. Each is null while it has no handlers and is
		/// changed only by the compare-and-swap loops in the event accessors.
		/// </summary>
		private OnEndFunctionalGroupHandler onEndFunctionalGroup;
		private OnEndInterchangeHandler onEndInterchange;
		private OnEndLoopHandler onEndLoop;
		private OnEndTransactionHandler onEndTransaction;
		private OnErrorHandler onError;
		private OnResolveSchemaHandler onResolveSchema;
		private OnSegmentHandler onSegment;
		private OnStartFunctionalGroupHandler onStartFunctionalGroup;
		private OnStartInterchangeHandler onStartInterchange;
		private OnStartLoopHandler onStartLoop;
		private OnStartTransactionHandler onStartTransaction;
		private OnWarningHandler onWarning;


		// Constructor with default values
		public Tradacomstranslator() : this(null, null)
		{
		}

		public Tradacomstranslator(string rtk) : this(null, rtk)
		{

		}


		public Tradacomstranslator(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		// The one where all the real work is done.
		public Tradacomstranslator(System.ComponentModel.IContainer container, string rtk)
		{
			// Required for Windows.Forms Class Composition Designer support
			if (container != null)
				container.Add(this);

			// An ewr thrown by any setup call below is caught and dropped, so construction still
			// goes on to the licensing step.
			try
			{
				// Must exist before obj, because the Bxt constructor takes it.
				syncObj = new object();
				obj = new alviVia.Bxt(this, syncObj);
				obj.u("IPWorksEDI");
				obj.E("8797");
				// fI, S through BdL, and ff are the same calls the Overwrite, SchemaFormat and
				// UseSchemaName setters make, so those three properties start from values fixed
				// here.
				obj.fI(false);
				((alviVia.BdL)obj).S(0);
				obj.ff(false);

			}
			catch (alviVia.ewr ewr)
			{
			}
			// The branches are checked in order. An explicit key wins; next comes the branch for a
			// non-null GetHttpContext at runtime; all other cases use plain LicenseManager
			// validation.
			if (rtk != null)
			{
					this.rtk = rtk;
					// Checking the key here sets rtk_pass, so later method calls no longer repeat
					// the check.
					RTKCheck();

			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
			{
				// LicenseManager.CurrentContext is static and shared by the whole process. Locking
				// on its type serializes this swap with any other code that locks on the same
				// type.
				lock (typeof(LicenseManager))
				{
					LicenseContext previousContext = LicenseManager.CurrentContext;
					try
					{
						try
						{
							// LockContext with the shared static key stops other code from
							// replacing CurrentContext until UnlockContext. A LicenseException
							// from Validate is swallowed, and on this path lob stays null.
							LicenseManager.CurrentContext = new Jat();
							LicenseManager.LockContext(licenseManagerLock);
							LicenseManager.Validate(typeof(Tradacomstranslator), this);
						}
						catch (System.Exception ex)
						{
						}
					}
					finally
					{
						// Runs even when Validate throws. UnlockContext must receive the same key
						// object given to LockContext, which is why licenseManagerLock is a single
						// static instance.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = previousContext;
					}
				}
			}
			else
			{
				// tell the licensemanager about the license so that at design-time it may find the appropriate keys
				lob = LicenseManager.Validate(typeof(Tradacomstranslator), this);
			}


		}

		/// <summary>
		/// The getter returns a constant and the setter discards its value, so the property shows
		/// in the designer but assignments change nothing.
		/// </summary>
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		[EditorAttribute("nsoftware.IPWorksEDI.AboutTradacomstranslatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		public string About
		{
			get {  return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("TRADACOMSTranslator")]
		public string RuntimeLicense {
			// A non-empty stored key is returned as is. Otherwise one is fetched through Jai.o and
			// cached in rtk.
			get
			{
				if (rtk !=null && rtk.Length > 0) return rtk;
				try
				{
					int result = 0;
					// Exceptions are swallowed, so reading this property never throws from here.
					// If rtk stays null or empty, the next read tries again. result is passed by
					// ref but not used afterward.
					rtk = Jai.o(68, typeof(Tradacomstranslator), ref result);
				}
				catch (System.Exception ex)
				{
				}
				// A null key comes back as an empty string.
				return rtk ?? "";
			}
			// Null and empty values are ignored, so they cannot clear a stored key. Trace for "-":
			// its length is 1, so rtk first becomes "-", then the next line resets it to null. The
			// next getter read then fetches a key again.
			set 
			{
				if (value != null && value.Length > 0)
				{
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Per-instance flag that limits the Jai.u check to one successful run.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// rtk_pass is set only after Jai.u returns. If Jai.u throws, the flag stays false and the
		/// next call to any method checks again.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass)
			{
				Jai.u(68, typeof(Tradacomstranslator), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// The add and remove accessors of this event and of every event below follow the same
		/// lock-free pattern.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndFunctionalGroupHandler OnEndFunctionalGroup
		{
			add
			{
				OnEndFunctionalGroupHandler v, u;
				// Compare-and-swap loop. The current list is read, a new combined delegate is
				// built, and the field is replaced only if it still holds the list that was read.
				// Example: threads A and B both read list L. A swaps in L+a first, so B's exchange
				// sees L+a instead of L and fails. B loops, rereads L+a and stores L+a+b, so
				// neither handler is lost.
				do
				{
					v = onEndFunctionalGroup;
					u = (OnEndFunctionalGroupHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onEndFunctionalGroup, u, v) != v);
			}
			remove
			{
				OnEndFunctionalGroupHandler v, u;
				do
				{
					v = onEndFunctionalGroup;
					// Delegate.Remove returns null when the last handler goes, so the field
					// returns to null and the matching Fire method skips its work.
					u = (OnEndFunctionalGroupHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onEndFunctionalGroup, u, v) != v);
			}
		}

		/// <summary>
		/// Each Fire method follows this shape. It does nothing when no handler is attached, builds
		/// the argument object, dispatches, and turns any handler exception into an ewr.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment)
		{
			if (onEndFunctionalGroup != null)
			{
				TradacomstranslatorEndFunctionalGroupEventArgs e = new TradacomstranslatorEndFunctionalGroupEventArgs();
				// Charset is copied from obj through the ewY cast before the event's own fields
				// are filled.
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try
				{
					// Handlers are posted through invoker only when one is set and the caller is
					// not already on that context. Waiting on the same context it just posted to
					// could keep the posted call from ever running, so same-context calls go
					// directly.
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onEndFunctionalGroup, e);
					}
					else
						onEndFunctionalGroup(this, e);
				}
				catch(Exception ex)
				{
					// The handler's exception becomes the inner exception of an ewr with code -1.
					// Its message is kept after a prefix naming the event.
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
					ReportEventError(err);
					// After the Error event has seen the failure, the same ewr is also handed to
					// obj through TT.
					obj.TT(err);
				}
			}

		}

		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndInterchangeHandler OnEndInterchange
		{
			add
			{
				OnEndInterchangeHandler v, u;
				do
				{
					v = onEndInterchange;
					u = (OnEndInterchangeHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onEndInterchange, u, v) != v);
			}
			remove
			{
				OnEndInterchangeHandler v, u;
				do
				{
					v = onEndInterchange;
					u = (OnEndInterchangeHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onEndInterchange, u, v) != v);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment)
		{
			if (onEndInterchange != null)
			{
				TradacomstranslatorEndInterchangeEventArgs e = new TradacomstranslatorEndInterchangeEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onEndInterchange, e);
					}
					else
						onEndInterchange(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
					ReportEventError(err);
					obj.TT(err);
				}
			}

		}

		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event OnEndLoopHandler OnEndLoop
		{
			add
			{
				OnEndLoopHandler v, u;
				do
				{
					v = onEndLoop;
					u = (OnEndLoopHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onEndLoop, u, v) != v);
			}
			remove
			{
				OnEndLoopHandler v, u;
				do
				{
					v = onEndLoop;
					u = (OnEndLoopHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onEndLoop, u, v) != v);
			}
		}

		/// <summary>
		/// Carries no data of its own; handlers get only the Charset copied from obj.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop()
		{
			if (onEndLoop != null)
			{
				TradacomstranslatorEndLoopEventArgs e = new TradacomstranslatorEndLoopEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onEndLoop, e);
					}
					else
						onEndLoop(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
					ReportEventError(err);
					obj.TT(err);
				}
			}

		}

		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event OnEndTransactionHandler OnEndTransaction
		{
			add
			{
				OnEndTransactionHandler v, u;
				do
				{
					v = onEndTransaction;
					u = (OnEndTransactionHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onEndTransaction, u, v) != v);
			}
			remove
			{
				OnEndTransactionHandler v, u;
				do
				{
					v = onEndTransaction;
					u = (OnEndTransactionHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onEndTransaction, u, v) != v);
			}
		}

		/// <summary>
		/// Same fields as FireEndFunctionalGroup, including the count, but raises the transaction
		/// event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment)
		{
			if (onEndTransaction != null)
			{
				TradacomstranslatorEndTransactionEventArgs e = new TradacomstranslatorEndTransactionEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onEndTransaction, e);
					}
					else
						onEndTransaction(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
					ReportEventError(err);
					obj.TT(err);
				}
			}

		}

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError
		{
			add
			{
				OnErrorHandler v, u;
				do
				{
					v = onError;
					u = (OnErrorHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onError, u, v) != v);
			}
			remove
			{
				OnErrorHandler v, u;
				do
				{
					v = onError;
					u = (OnErrorHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onError, u, v) != v);
			}
		}

		/// <summary>
		/// The Error event's own dispatcher.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (onError != null)
			{
				TradacomstranslatorErrorEventArgs e = new TradacomstranslatorErrorEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onError, e);
					}
					else
						onError(this, e);
				}
				catch(Exception ex)
				{
					// Unlike the other Fire methods, this catch skips ReportEventError, since that
					// would call the same failing Error handler again. The ewr goes straight to
					// obj.TT.
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(err);
				}
			}

		}

		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event OnResolveSchemaHandler OnResolveSchema
		{
			add
			{
				OnResolveSchemaHandler v, u;
				do
				{
					v = onResolveSchema;
					u = (OnResolveSchemaHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onResolveSchema, u, v) != v);
			}
			remove
			{
				OnResolveSchemaHandler v, u;
				do
				{
					v = onResolveSchema;
					u = (OnResolveSchemaHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onResolveSchema, u, v) != v);
			}
		}

		/// <summary>
		/// Carries the transaction code and standard version for a set that has no schema yet, so a
		/// handler can supply one before translation continues.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion)
		{
			if (onResolveSchema != null)
			{
				TradacomstranslatorResolveSchemaEventArgs e = new TradacomstranslatorResolveSchemaEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onResolveSchema, e);
					}
					else
						onResolveSchema(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					ReportEventError(err);
					obj.TT(err);
				}
			}

		}

		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event OnSegmentHandler OnSegment
		{
			add
			{
				OnSegmentHandler v, u;
				do
				{
					v = onSegment;
					u = (OnSegmentHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onSegment, u, v) != v);
			}
			remove
			{
				OnSegmentHandler v, u;
				do
				{
					v = onSegment;
					u = (OnSegmentHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onSegment, u, v) != v);
			}
		}

		/// <summary>
		/// Carries tag, name, loop name and the full segment text for each data segment.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment)
		{
			if (onSegment != null)
			{
				TradacomstranslatorSegmentEventArgs e = new TradacomstranslatorSegmentEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onSegment, e);
					}
					else
						onSegment(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
					ReportEventError(err);
					obj.TT(err);
				}
			}

		}

		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event OnStartFunctionalGroupHandler OnStartFunctionalGroup
		{
			add
			{
				OnStartFunctionalGroupHandler v, u;
				do
				{
					v = onStartFunctionalGroup;
					u = (OnStartFunctionalGroupHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onStartFunctionalGroup, u, v) != v);
			}
			remove
			{
				OnStartFunctionalGroupHandler v, u;
				do
				{
					v = onStartFunctionalGroup;
					u = (OnStartFunctionalGroupHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onStartFunctionalGroup, u, v) != v);
			}
		}

		/// <summary>
		/// Same fields as FireStartInterchange: tag, control number and full segment.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment)
		{
			if (onStartFunctionalGroup != null)
			{
				TradacomstranslatorStartFunctionalGroupEventArgs e = new TradacomstranslatorStartFunctionalGroupEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onStartFunctionalGroup, e);
					}
					else
						onStartFunctionalGroup(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
					ReportEventError(err);
					obj.TT(err);
				}
			}

		}

		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event OnStartInterchangeHandler OnStartInterchange
		{
			add
			{
				OnStartInterchangeHandler v, u;
				do
				{
					v = onStartInterchange;
					u = (OnStartInterchangeHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onStartInterchange, u, v) != v);
			}
			remove
			{
				OnStartInterchangeHandler v, u;
				do
				{
					v = onStartInterchange;
					u = (OnStartInterchangeHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onStartInterchange, u, v) != v);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment)
		{
			if (onStartInterchange != null)
			{
				TradacomstranslatorStartInterchangeEventArgs e = new TradacomstranslatorStartInterchangeEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onStartInterchange, e);
					}
					else
						onStartInterchange(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
					ReportEventError(err);
					obj.TT(err);
				}
			}

		}

		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event OnStartLoopHandler OnStartLoop
		{
			add
			{
				OnStartLoopHandler v, u;
				do
				{
					v = onStartLoop;
					u = (OnStartLoopHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onStartLoop, u, v) != v);
			}
			remove
			{
				OnStartLoopHandler v, u;
				do
				{
					v = onStartLoop;
					u = (OnStartLoopHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onStartLoop, u, v) != v);
			}
		}

		/// <summary>
		/// Passes only the loop name.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name)
		{
			if (onStartLoop != null)
			{
				TradacomstranslatorStartLoopEventArgs e = new TradacomstranslatorStartLoopEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Name = name;
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onStartLoop, e);
					}
					else
						onStartLoop(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
					ReportEventError(err);
					obj.TT(err);
				}
			}

		}

		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event OnStartTransactionHandler OnStartTransaction
		{
			add
			{
				OnStartTransactionHandler v, u;
				do
				{
					v = onStartTransaction;
					u = (OnStartTransactionHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onStartTransaction, u, v) != v);
			}
			remove
			{
				OnStartTransactionHandler v, u;
				do
				{
					v = onStartTransaction;
					u = (OnStartTransactionHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onStartTransaction, u, v) != v);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment)
		{
			if (onStartTransaction != null)
			{
				TradacomstranslatorStartTransactionEventArgs e = new TradacomstranslatorStartTransactionEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onStartTransaction, e);
					}
					else
						onStartTransaction(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
					ReportEventError(err);
					obj.TT(err);
				}
			}

		}

		[Description("Fires whenever a validation warning is encountered.")]
		public event OnWarningHandler OnWarning
		{
			add
			{
				OnWarningHandler v, u;
				do
				{
					v = onWarning;
					u = (OnWarningHandler)Delegate.Combine(v, value);
				}
				while(Interlocked.CompareExchange(ref onWarning, u, v) != v);
			}
			remove
			{
				OnWarningHandler v, u;
				do
				{
					v = onWarning;
					u = (OnWarningHandler)Delegate.Remove(v, value);
				}
				while(Interlocked.CompareExchange(ref onWarning, u, v) != v);
			}
		}

		/// <summary>
		/// The widest argument set. The eight parameters are copied field by field, and all of them
		/// are set before dispatch.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition)
		{
			if (onWarning != null)
			{
				TradacomstranslatorWarningEventArgs e = new TradacomstranslatorWarningEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._WarnCode = warnCode;
				e._Message = message;
				e._SegmentNumber = segmentNumber;
				e._SegmentTag = segmentTag;
				e._TechnicalErrorCode = technicalErrorCode;
				e._SegmentErrorCode = segmentErrorCode;
				e._ElementErrorCode = elementErrorCode;
				e._ElementPosition = elementPosition;
				try
				{
					if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					{
						InvokeEvent(onWarning, e);
					}
					else
						onWarning(this, e);
				}
				catch(Exception ex)
				{
					alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
					ReportEventError(err);
					obj.TT(err);
				}
			}

		}

		/// <summary>
		/// Raises Error directly on the current thread, without InvokeEvent and without a try
		/// block, and leaves Charset unset. An exception from the Error handler here escapes the
		/// calling Fire method's catch block before obj.TT is reached.
		/// </summary>
		void ReportEventError(alviVia.ewr ce)
		{
			if (onError != null)
			{
				TradacomstranslatorErrorEventArgs e = new TradacomstranslatorErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				onError(this, e);
			}
		}
		/// <summary>
		/// Read on every Fire call. A null value makes all handlers run on the thread that fires
		/// them.
		/// </summary>
		SynchronizationContext invoker;
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough
		{
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// The caller is held inside the syncObj lock until the posted handler has finished. As a
		/// result, two events fired from different threads are handed to the context one at a time.
		/// </summary>
		void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
		{
			lock (this.syncObj)
			{
				bool finished = false;
				Exception handlerError = null;
				// Post only queues the call and returns. The handler later runs on the invoker's
				// context. DynamicInvoke wraps a handler exception in TargetInvocationException,
				// so the inner exception is kept instead.
				invoker.Post(
					delegate(object obj)
					{
						try
						{
							onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
						}
						catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
						finally
						{
							// This is set in a finally block so the wait ends even when the
							// handler throws. That exception is rethrown after the wait, so the
							// calling Fire method's catch sees it.
							finished = true;
						}
					},
					null
				);
	
				// The firing thread repeats ewz.F on syncObj with 10 until the posted call sets
				// finished. If the context never runs the post, this loop does not end.
				while(!finished)
					alviVia.ewz.F(syncObj, 10);
				// Rethrowing here hands the handler's exception to the calling Fire method's catch
				// block.
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		/// Both accessors go to obj and do not touch the syncObj field that InvokeEvent locks.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			get { return ((alviVia.ewY)obj).M(); }
			set { obj.Tl(value); }
		}

		/// <summary>
		/// Properties from here on use one pattern. Each accessor makes a single call on obj inside
		/// a try block that converts only ewr, and unlike the methods, none of them calls RTKCheck.
		/// </summary>
		[Category("TRADACOMSTranslator")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The data to translate.")]
		public string InputData
		{
			get {
				try
				{
					return obj.o();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.X(value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}

		[Category("TRADACOMSTranslator")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The file to translate.")]
		public string InputFile
		{
			get {
				try
				{
					return obj.w();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.w(value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}

		/// <summary>
		/// The enum crosses to obj as an int. Neither cast checks that the value is a defined
		/// member, so an undefined number passes both ways unchanged.
		/// </summary>
		[Category("TRADACOMSTranslator")]
		[Browsable(false)]
		[DefaultValue(TradacomstranslatorInputFormats.tifTRADACOMS)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The format of the input data.")]
		public TradacomstranslatorInputFormats InputFormat
		{
			get {
				try
				{
					return (TradacomstranslatorInputFormats) obj.k();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.t((int) value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}

		[Category("TRADACOMSTranslator")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The translated data.")]
		public string OutputData
		{
			get {
				try
				{
					return obj.n();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.n(value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}

		[Category("TRADACOMSTranslator")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The file to which the translated data will be written.")]
		public string OutputFile
		{
			get {
				try
				{
					return obj.S();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.C(value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}

		[Category("TRADACOMSTranslator")]
		[Browsable(false)]
		[DefaultValue(TradacomstranslatorOutputFormats.tofXML)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The format of the output data.")]
		public TradacomstranslatorOutputFormats OutputFormat
		{
			get {
				try
				{
					return (TradacomstranslatorOutputFormats) obj.u();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.u((int) value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}

		/// <summary>
		/// One of the two properties that are browsable with visible serialization, so designer-set
		/// values are written into the designer's generated code.
		/// </summary>
		[Category("TRADACOMSTranslator")]
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Whether to overwrite the file.")]
		public bool Overwrite
		{
			get {
				try
				{
					return obj.C();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.fI(value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}

		[Category("TRADACOMSTranslator")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The rule defining how EDI elements are renamed when translating to XML or JSON.")]
		public string RenamingRule
		{
			get {
				try
				{
					return obj.i();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.L(value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}


		/// <summary>
		/// Calls RTKCheck first, like every public method below, and then hands the rule text to
		/// obj.
		/// </summary>
		public void AddRenamingRule(string rule)
		{
			RTKCheck();
			try
			{
				obj.fX(rule);
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}

		/// <summary>
		/// Read-only: there is no setter, so the count changes only through obj, for example by
		/// AddRenamingRule or LoadRenamingRules.
		/// </summary>
		[Category("TRADACOMSTranslator")]
		[Browsable(false)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The number of renaming rules.")]
		[ReadOnly(true)]
		public int RenamingRuleCount
		{
			get {
				try
				{
					return obj.E();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}

		/// <summary>
		/// DefaultValue of -1 tells the designer that -1 needs no serialization.
		/// </summary>
		[Category("TRADACOMSTranslator")]
		[Browsable(false)]
		[DefaultValue(-1)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The index of the current renaming rule.")]
		public int RenamingRuleIndex
		{
			get {
				try
				{
					return obj.L();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.g(value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}

		/// <summary>
		/// The getter calls H on obj directly, while the setter goes through the BdL cast, the same
		/// call the constructor makes with 0.
		/// </summary>
		[Category("TRADACOMSTranslator")]
		[Browsable(true)]
		[DefaultValue(TradacomstranslatorSchemaFormats.schemaAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The format of the schema file.")]
		public TradacomstranslatorSchemaFormats SchemaFormat
		{
			get {
				try
				{
					return (TradacomstranslatorSchemaFormats) obj.H();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					((alviVia.BdL)obj).S((int) value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}


		/// <summary>
		/// Four exact, case-sensitive keys are answered here before RTKCheck, so they work even
		/// without a checked key. For example, "BuildInfo" returns early, but "buildinfo" falls
		/// through to obj.TO.
		/// </summary>
		public string Config(string configurationString)
		{
			if (configurationString == "NodeID") return alviVia.BhC.F();
			if (configurationString == "BuildInfo") return "22.0.8797";
			if (configurationString == "MajorVersion") return "22";
			if (configurationString == "LicenseInfo") return Jai.E(68, typeof(Tradacomstranslator), rtk, "");
			// The match ignores leading spaces and letter case and needs an '=' after the first
			// character. "  usefipscompliantapi=true" calls Jai.E first, while
			// "UseFIPSCompliantAPI" with no '=' does not. In both cases the string still goes on
			// to obj.TO.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				Jai.E(rtk);
			}
			// Every other configuration string reaches obj only after the one-time license check.
			RTKCheck();
			try
			{
				return obj.TO(configurationString);
			}
			catch (alviVia.ewr ewr)
			{
				throw new IPWorksEDITradacomstranslatorException(ewr);
			}
		}

		/// <summary>
		/// Enum property with the same unchecked int round trip as InputFormat, sent to obj through
		/// fe.
		/// </summary>
		[Category("TRADACOMSTranslator")]
		[Browsable(false)]
		[DefaultValue(TradacomstranslatorSuffixes.suffixCRLF)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("What to append after each segment delimiter.")]
		public TradacomstranslatorSuffixes Suffix
		{
			get {
				try
				{
					return (TradacomstranslatorSuffixes) obj.j();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.fe((int) value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}

		[Category("TRADACOMSTranslator")]
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Whether the output XML uses element names based on name defined in the schema.")]
		public bool UseSchemaName
		{
			get {
				try
				{
					return obj.D();
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
			set {
				try
				{
					obj.ff(value);
				}
				catch (alviVia.ewr ewr)
				{
				  throw new IPWorksEDITradacomstranslatorException(ewr);
				}
 
			}
		}


		/// <summary>
		/// Returns whatever text JM produces, with ewr converted like every other call.
		/// </summary>
		public string DisplaySchemaInfo()
		{
			RTKCheck();
			try
			{
				return obj.JM();
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}

		/// <summary>
		/// The schema file path goes straight to obj; this method does no path checks of its own.
		/// </summary>
		public void ExportXMLSchema(string schemaFile)
		{
			RTKCheck();
			try
			{
				obj.fO(schemaFile);
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}

		/// <summary>
		/// Returns the text from obj.oo, with the license check run first.
		/// </summary>
		public string GenerateAck()
		{
			RTKCheck();
			try
			{
				return obj.oo();
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}


		public void LoadRenamingRules(string ruleFile)
		{
			RTKCheck();
			try
			{
				obj.fh(ruleFile);
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}


		public void LoadSchema(string fileName)
		{
			RTKCheck();
			try
			{
				obj.xe(fileName);
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}

		/// <summary>
		/// The cast to alviVia.BSi runs inside the try block, but only ewr is converted, so a
		/// failing cast surfaces as its own exception type.
		/// </summary>
		public void LoadSchemaStream(System.IO.Stream schemaStream)
		{
			RTKCheck();
			try
			{
				obj.xl((alviVia.BSi) schemaStream);
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}

		/// <summary>
		/// After the license check, obj.JW does the work; this component keeps no state of its own
		/// to clear.
		/// </summary>
		public void Reset()
		{
			RTKCheck();
			try
			{
				obj.JW();
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}


		public void SaveRenamingRules(string ruleFile)
		{
			RTKCheck();
			try
			{
				obj.fr(ruleFile);
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}

		/// <summary>
		/// Same cast and conversion rules as LoadSchemaStream, with the stream sent to fQ.
		/// </summary>
		public void SetInputStream(System.IO.Stream inputStream)
		{
			RTKCheck();
			try
			{
				obj.fQ((alviVia.BSi) inputStream);
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}

		/// <summary>
		/// Same cast and conversion rules, with the stream sent to fd.
		/// </summary>
		public void SetOutputStream(System.IO.Stream outputStream)
		{
			RTKCheck();
			try
			{
				obj.fd((alviVia.BSi) outputStream);
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}


		/// <summary>
		/// Triggers the translation run on obj. Events fired while it runs arrive through the Fire
		/// methods, and their handler errors are reported as described above.
		/// </summary>
		public void Translate()
		{
			RTKCheck();
			try
			{
				obj.oa();
			}
			catch (alviVia.ewr ewr)
			{
			  throw new IPWorksEDITradacomstranslatorException(ewr);
			}
 
		}

		/// <summary>
		/// One key for the whole process, shared by every instance. It is static so the LockContext
		/// and UnlockContext calls always pass the same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Static, so any value placed here would be seen by every instance.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Returns httpCtx when it is set, and otherwise the result of GetHttpContextBase. Any
		/// exception becomes null, which sends the constructor to its plain LicenseManager.Validate
		/// branch.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		private static object GetHttpContextBase()
		{
			return null;
		}

	}

}
