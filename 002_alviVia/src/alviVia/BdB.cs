/*
 * Builds and parses a DeliveryHeader XML document whose receiver and sender partners are
 * identified by domain, id and location. The constructor calls j() to seed the default field
 * values. Jb writes the fields as nested elements, optionally preceded by an XML prolog and
 * DOCTYPE. JA reads the same paths back and rejects any partner domain other than DUNS. The public
 * getters and setters give callers direct access to the same edM fields that both directions
 * share.
 */
namespace alviVia
{
internal sealed class BdB : BtY
{
	private edM domainText = new edM();
	private edM secureTransport = new edM();
	private edM messageDateTime = new edM();
	private edM receiverDomain = new edM();
	private edM receiverId = new edM();
	private edM receiverLocation = new edM();
	private edM senderDomain = new edM();
	private edM senderId = new edM();
	private edM senderLocation = new edM();
	private edM trackingId = new edM();
	/// <summary>
	/// Only g(bool) changes this flag; j() leaves it alone.
	/// </summary>
	private bool includeProlog = true;
	public BdB(object owner) : base(owner, "Delivery")
	{
		this.j();
	}
	/// <summary>
	/// Seeds defaults: secure transport on, both partner domains DUNS, and every other value empty.
	/// An ewr thrown by a setter is swallowed, and base.dc() runs either way.
	/// </summary>
	protected internal void j()
	{
		try {
			B(true);
			P("");
			this.M("DUNS");
			j("");
			R("");
			V("DUNS");
			n("");
			C("");
			a("");
		}
		catch (ewr) {
		}
		finally {
			base.dc();
		}
	}
	protected internal override string Jb()
	{
		edM xml = new edM();
		// Both domains are set to DUNS through the same helper the setters use, so values set
		// earlier through M or V do not reach the output.
		j(receiverDomain, "DUNS");
		j(senderDomain, "DUNS");
		if (includeProlog) {
			xml.M("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
			xml.M("<!DOCTYPE DeliveryHeader SYSTEM \"DeliveryHeader_MS_V02_00.dtd\">\r\n");
		}
		// The root element is at indent 0, the partner wrappers at 1, PartnerIdentification at 2
		// and its children at 3.
		P(xml, "DeliveryHeader", 0, true);
		S(xml, "isSecureTransportRequired", "AffirmationIndicator", secureTransport, 2);
		S(xml, "messageDateTime", "DateTimeStamp", messageDateTime, 1);
		WritePartner("messageReceiverIdentification", xml, receiverDomain, receiverId, receiverLocation);
		WritePartner("messageSenderIdentification", xml, senderDomain, senderId, senderLocation);
		S(xml, "messageTrackingID", "InstanceIdentifier", trackingId, 1);
		Y(xml, "DeliveryHeader", 0);
		return xml.j();
	}
	private void WritePartner(string element, edM xml, edM domain, edM id, edM location)
	{
		P(xml, element, 1, true);
		P(xml, "PartnerIdentification", 2, true);
		// The domain element is written only when domain.n() is positive. Its text comes from
		// domainText, which w(string) sets.
		if (domain.n() > 0) {
			this.L(xml, "domain", "FreeFormText", this.domainText.j(), domain, 3);
		}
		this.u(xml, "GlobalBusinessIdentifier", id, 3);
		if (location.n() > 0)
			S(xml, "locationID", "Value", location, 3);
		Y(xml, "PartnerIdentification", 2);
		Y(xml, element, 1);
	}
	protected internal override void JA()
	{
		this.u(secureTransport, "/DeliveryHeader/isSecureTransportRequired/AffirmationIndicator", true);
		X(messageDateTime, "/DeliveryHeader/messageDateTime/DateTimeStamp", "../..", true);
		// The receiver is read and validated before the sender is read, so a bad receiver domain
		// stops parsing with error 3008.
		ReadPartner("messageReceiverIdentification", receiverDomain, receiverId, receiverLocation);
		if (!receiverDomain.aT("DUNS")) {
			throw new ewr(3008, "Unknown value for message receiver domain.");
		}
		ReadPartner("messageSenderIdentification", senderDomain, senderId, senderLocation);
		if (!senderDomain.aT("DUNS")) {
			throw new ewr(3008, "Unknown value for message sender domain.");
		}
		this.u(trackingId, "/DeliveryHeader/messageTrackingID/InstanceIdentifier", true);
	}
	private void ReadPartner(string element, edM domain, edM id, edM location)
	{
		// The true argument marks PartnerIdentification as required. The false calls below only
		// test for optional children.
		this.i(element + "/PartnerIdentification", true);
		if (this.i("domain", false))
			X(domain, "FreeFormText/", "../..", true);
		else
			domain.E("DUNS");
		X(id, "GlobalBusinessIdentifier", "..", true);
		if (this.i("locationID", false))
			X(location, "Value/", "../..", true);
		// Climbs back up two levels so the next relative lookup starts from the document level
		// again.
		this.i("../..", true);
	}
	public string Y()
	{
		return messageDateTime.j();
	}
	public string w()
	{
		return receiverId.j();
	}
	public string t()
	{
		return receiverLocation.j();
	}
	public string u()
	{
		return senderId.j();
	}
	public string H()
	{
		return senderLocation.j();
	}
	public string i()
	{
		return trackingId.j();
	}
	public bool k()
	{
		return Y(secureTransport);
	}
	public void w(string value)
	{
		j(this.domainText, value);
	}
	public void g(bool value)
	{
		includeProlog = value;
	}
	public void P(string value)
	{
		j(messageDateTime, value);
	}
	public void j(string value)
	{
		j(receiverId, value);
	}
	public void M(string value)
	{
		j(receiverDomain, value);
	}
	public void R(string value)
	{
		j(receiverLocation, value);
	}
	public void n(string value)
	{
		j(senderId, value);
	}
	public void V(string value)
	{
		j(senderDomain, value);
	}
	public void C(string value)
	{
		j(senderLocation, value);
	}
	public void a(string value)
	{
		j(trackingId, value);
	}
	public void B(bool value)
	{
		Y(secureTransport, value);
	}
}
}
