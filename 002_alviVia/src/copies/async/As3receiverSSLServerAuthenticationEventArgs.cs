// Copied from src/nsoftware/IPWorksEDI/As3receiver.cs: the async public namespace uses As3receiverSSLServerAuthenticationEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
    ///   Represents an input event class for As3receiver SSLServerAuthentication event.
	/// </summary>
	public class As3receiverSSLServerAuthenticationEventArgs : EventArgs
	{
		/// <summary>
		///	<para>The certificate to be accepted or declined.</para>
		/// </summary>
		public string CertEncoded { get { return _CertEncodedB == null ? null : alviVia.Joz.Y(_CertEncodedB, Charset); } }

		/// <summary>
		///	<para>The certificate to be accepted or declined.</para>
		/// </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		internal byte[] _CertEncodedB;

		/// <summary>
		///	<para>The subject of the certificate.</para>
		/// </summary>
		public string CertSubject { get { return _CertSubject; } }
		internal string _CertSubject;

		/// <summary>
		///	<para>The issuer of the certificate.</para>
		/// </summary>
		public string CertIssuer { get { return _CertIssuer; } }
		internal string _CertIssuer;

		/// <summary>
		///	<para>Status message indicating the problem (if any) with the certificate.</para>
		/// </summary>
		public string Status { get { return _Status; } }
		internal string _Status;

		/// <summary>
		///	<para>This parameter indicates whether the certificate should be accepted or not.</para>
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		internal bool _Accept;

		/// <summary>
		///	<para>The character set used to decode text data.</para>
		/// </summary>
		public string Charset;
	}
}
