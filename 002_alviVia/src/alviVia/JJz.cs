namespace alviVia
{
	/// <include file='EDI.doc.xml' path='docs/interface[@id="Delivery"]/*'/>
	internal sealed class JJz : JMS //Delivery
	{
		private JoP domainAttribute = new JoP();
		private JoP secureTransportRequired = new JoP(); //Security: Is Secure Transport Required
		private JoP messageDateTime = new JoP(); //Delivery.Date/Time
		private JoP receiverDomain = new JoP(); //Delivery: MessageReceiver Identification Qualifier
		private JoP receiverIdentifier = new JoP(); //Delivery: MessageReceiver Identification Value
		private JoP receiverLocation = new JoP(); //Delivery: MessageReceiver Location
		private JoP senderDomain = new JoP(); //Delivery: MessageSender Identification Qualifier
		private JoP senderIdentifier = new JoP(); //Delivery: MessageSender Identification Value
		private JoP senderLocation = new JoP();
		private JoP trackingId = new JoP();
		
		// Add xml header and DTD reference to top of XML file
		private bool writeXmlHeader = true;
		public JJz(object parent) : base(parent, "Delivery")
		{
			n();
		}

		/// <summary>
		///  This method is called to reset all of the properties of the control.
		/// </summary>
		protected internal void n()
		{
			// Resets every field to its default: secure transport on, both domains DUNS, all other
			// values empty.
			try 
			{
				H(true);
				o("");
				j("DUNS");
				this.w("");
				E("");
				this.L("DUNS");
				a("");
				n("");
				F("");

			}
			catch (Jqo)
			{
			}
			finally
			{
				base.IO();
			}
		}

		/// <summary>
		///  This method is called to generate the XML.
		/// </summary>
		protected internal override string yl()
		{

			// Output is built in a fixed order: optional XML declaration and DOCTYPE, then
			// secure-transport flag, date/time, receiver, sender and tracking ID, so element order
			// follows that sequence.
			JoP xml = new JoP();
			
			// Both domains are forced to "DUNS" before writing, so any value set through j or L is
			// overwritten whenever the XML is generated.
			k(receiverDomain, "DUNS"); //default value
			k(senderDomain, "DUNS"); //default value
			
			// D(false) drops the declaration and DOCTYPE, leaving only the DeliveryHeader element.
			if(writeXmlHeader) {
				// Add xml header and DTD reference to top of XML file
				xml.j("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				xml.j("<!DOCTYPE DeliveryHeader SYSTEM \"DeliveryHeader_MS_V02_00.dtd\">\r\n");
			}
			P(xml, "DeliveryHeader", 0, true);
			// The trailing numbers are indent depths: 0 for the root, 1 for its children, 2 and 3
			// for nested elements.
			Y(xml, "isSecureTransportRequired", "AffirmationIndicator", secureTransportRequired, 2);
			Y(xml, "messageDateTime", "DateTimeStamp", messageDateTime, 1);
			
			B("messageReceiverIdentification",xml,receiverDomain,receiverIdentifier,receiverLocation);
			B("messageSenderIdentification",xml,senderDomain,senderIdentifier,senderLocation);
			
			Y(xml, "messageTrackingID", "InstanceIdentifier", trackingId, 1);
			
			this.i(xml, "DeliveryHeader", 0);
			return xml.F();
		}
		
		/// <summary>
		/// Writes one party block; the domain and locationID elements appear only when their values
		/// are non-empty, while GlobalBusinessIdentifier is always written.
		/// </summary>
		private void B(string elementName, JoP output, JoP domain, JoP identifier, JoP location)
		{
			P(output,elementName,1,true);
			P(output,"PartnerIdentification",2,true);
			if(domain.L() > 0) {
				// The text set through S(string) goes into domainAttribute and is passed here for
				// each party.
				f(output,"domain","FreeFormText",domainAttribute.F(),domain,3);
			}
			this.u(output, "GlobalBusinessIdentifier", identifier, 3);
			if(location.L() > 0) Y(output,"locationID","Value",location,3);
			this.i(output, "PartnerIdentification",2);
			this.i(output, elementName, 1);
		}

		/// <summary>
		///  This method is called to process the XML.
		/// </summary>
		protected internal override void yN()
		{

			// Parsing reads the same paths that yl writes, so a change to an element name has to
			// be made in both places.
			S(secureTransportRequired, "/DeliveryHeader/isSecureTransportRequired/AffirmationIndicator", true);
			X(messageDateTime, "/DeliveryHeader/messageDateTime/DateTimeStamp", "../..", true);
			
			// Reading a party block must come before the domain check, because the check inspects
			// the domain it has just read.
			B("messageReceiverIdentification",receiverDomain, receiverIdentifier, receiverLocation);
			// Only DUNS is accepted; any other domain throws Jqo 3008 and the tracking ID is never
			// read.
			if(!receiverDomain.wj("DUNS"))
			{//If not DUNS then notify caller
				throw new Jqo(3008, "Unknown value for message receiver domain.");
			}
			
			B("messageSenderIdentification",senderDomain, senderIdentifier, senderLocation);
			if(!senderDomain.wj("DUNS"))
			{//If not DUNS then notify caller
				throw new Jqo(3008, "Unknown value for message sender domain.");
			} 
			
			
			S(trackingId, "/DeliveryHeader/messageTrackingID/InstanceIdentifier", true);
		}
		/// <summary>
		/// Moves into elementName/PartnerIdentification and back up two levels at the end, so the
		/// read position ends where it began.
		/// </summary>
		private void B(string elementName,JoP domain,JoP identifier,JoP location)
		{
			Y(elementName + "/PartnerIdentification", true);
			// A missing domain element counts as DUNS, so a header with no domain still passes the
			// check in yN.
			if(Y("domain", false)) X(domain,"FreeFormText/","../..", true); else domain.M("DUNS");
			X(identifier, "GlobalBusinessIdentifier", "..", true);
			if(Y("locationID", false)) X(location, "Value/", "../..", true);
			Y("../..", true);
		}
		
		/// <summary>
		///  Returns the value of the <b>messageDateTime</b> configuration setting.
		/// </summary>
		public string S()
		{
			return messageDateTime.F();
		}
		
		/// <summary>
		///  Returns the value of the <b>messageReceiverIdentification_PartnerIdentification_GlobalBusinessIdentifier</b> configuration setting.
		/// </summary>
		public string g()
		{
			return receiverIdentifier.F();
		}
		
		/// <summary>
		///  Returns the value of the <b>messageReceiverIdentification_PartnerIdentification_locationID_Value</b> configuration setting.
		/// </summary>
		public string M()
		{
			return receiverLocation.F();
		}
		
		/// <summary>
		///  Returns the value of the <b>messageSenderIdentification_PartnerIdentification_GlobalBusinessIdentifier</b> configuration setting.
		/// </summary>
		public string t()
		{
			return senderIdentifier.F();
		}
		
		/// <summary>
		///  Returns the value of the <b>messageSenderIdentification_PartnerIdentification_locationID_Value</b> configuration setting.
		/// </summary>
		public string V()
		{
			return senderLocation.F();
		}
		
		/// <summary>
		///  Returns the value of the <b>messageTrackingID_InstanceIdentifier</b> configuration setting.
		/// </summary>
		public string C()
		{
			return trackingId.F();
		}
		
		/// <summary>
		///  Returns true if <b>DeliveryHeader</b> specifies that Secure_Transport_Required is ON  Otherwise it it OFF.
		/// </summary>
		public bool L()
		{
			return P(secureTransportRequired);
		}
		
		/// <summary>
		///  Sets the value written with the <b>domain</b> FreeFormText element.
		/// </summary>
		public void S(string value)
		{
			k(domainAttribute, value);
		}
		
		/// <summary>
		///  Sets whether the xml header and DTD reference are written.
		/// </summary>
		public void D(bool value)
		{
			writeXmlHeader = value;
		}
		
		/// <summary>
		///  Sets the value of the <b>messageDateTime</b> configuration setting.
		/// </summary>
		public void o(string value)
		{
			k(messageDateTime, value);
		}
		
		/// <summary>
		///  Sets the value of the <b>messageReceiverIdentification_PartnerIdentification_GlobalBusinessIdentifier</b> configuration setting.
		/// </summary>
		public void w(string value)
		{
			k(receiverIdentifier, value);
		}
		
		/// <summary>
		///  Sets the value of the <b>messageReceiverIdentification_PartnerIdentification_domain</b> configuration setting.
		/// </summary>
		public void j(string value)
		{
			k(receiverDomain, value);
		}
		
		/// <summary>
		///  Sets the value of the <b>messageReceiverIdentification_PartnerIdentification_locationID_Value</b> configuration setting.
		/// </summary>
		public void E(string value)
		{
			k(receiverLocation, value);
		}
		
		/// <summary>
		///  Sets the value of the <b>messageSenderIdentification_PartnerIdentification_GlobalBusinessIdentifier</b> configuration setting.
		/// </summary>
		public void a(string value)
		{
			k(senderIdentifier, value);
		}
		
		/// <summary>
		///  Sets the value of the <b>messageSenderIdentification_PartnerIdentification_domain</b> configuration setting.
		/// </summary>
		public void L(string value)
		{
			k(senderDomain, value);
		}
		
		/// <summary>
		///  Sets the value of the <b>messageSenderIdentification_PartnerIdentification_locationID_Value</b> configuration setting.
		/// </summary>
		public void n(string value)
		{
			k(senderLocation, value);
		}
		
		/// <summary>
		///  Sets the value of the <b>messageTrackingID_InstanceIdentifier</b> configuration setting.
		/// </summary>
		public void F(string value)
		{
			k(trackingId, value);
		}
		
		/// <summary>
		///  Sets the value of the <b>isSecureTransportRequired_AffirmationIndicator</b> configuration setting.
		/// </summary>
		public void H(bool value)
		{
			n(secureTransportRequired, value);
		}
	}
}
