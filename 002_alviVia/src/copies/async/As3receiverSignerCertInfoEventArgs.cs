// Copied from src/nsoftware/IPWorksEDI/As3receiver.cs: the async public namespace uses As3receiverSignerCertInfoEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
    ///   Represents an input event class for As3receiver SignerCertInfo event.
	/// </summary>
	public class As3receiverSignerCertInfoEventArgs : EventArgs
	{
		/// <summary>
		///	<para>Returns the issuer of the certificate.</para>
		/// </summary>
		public string Issuer { get { return _Issuer; } }
		internal string _Issuer;

		/// <summary>
		///	<para>Returns the serial number of the certificate.</para>
		/// </summary>
		public string SerialNumber { get { return _SerialNumber; } }
		internal string _SerialNumber;

		/// <summary>
		///	<para>Returns the certificate's subject key identifier.</para>
		/// </summary>
		public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }
		internal string _SubjectKeyIdentifier;

		/// <summary>
		///	<para>Returns the full encoded certificate</para>
		/// </summary>
		public string CertEncoded { get { return _CertEncodedB == null ? null : alviVia.Joz.Y(_CertEncodedB, Charset); } }
		/// <summary>
		///	<para>Returns the full encoded certificate</para>
		/// </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		internal byte[] _CertEncodedB;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}
}
