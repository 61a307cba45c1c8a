using System;
using System.Collections.Generic;

namespace alviVia {
	/// <summary>
	/// Code lists of the envelope elements, by the element description the formats give when they
	/// build their envelope definitions. With the qualifier flag of a format on (Jwz.S), each
	/// element gets its permitted values and their meanings, which translations then show next to
	/// the codes. Mode 0 are the X12 envelope lists, mode 1 the EDIFACT ones; an element without a
	/// list is left as it is.
	/// </summary>
	internal static class Jwr {
		private static readonly Dictionary<string, string[]> X12 = new Dictionary<string, string[]> {
			{ "Authorization Information Qualifier", new[] {
				"00", "No Authorization Information Present (No Meaningful Information in I02)",
				"01", "UCS Communications ID",
				"02", "EDX Communications ID",
				"03", "Additional Data Identification",
				"04", "Rail Communications ID",
				"05", "Department of Defense (DoD) Communication Identifier",
				"06", "United States Federal Government Communication Identifier" } },
			{ "Security Information Qualifer", new[] {
				"00", "No Security Information Present (No Meaningful Information in I04)",
				"01", "Password" } },
			{ "Interchange ID Qualifier", new[] {
				"01", "Duns (Dun & Bradstreet)",
				"02", "SCAC (Standard Carrier Alpha Code)",
				"03", "FMC (Federal Maritime Commission)",
				"04", "IATA (International Air Transport Association)",
				"08", "UCC EDI Communications ID (Comm ID)",
				"09", "X.121 (CCITT)",
				"10", "Department of Defense (DoD) Activity Address Code",
				"11", "DEA (Drug Enforcement Administration)",
				"12", "Phone (Telephone Companies)",
				"13", "UCS Code",
				"14", "Duns Plus Suffix",
				"16", "Duns Number With 4-Character Suffix",
				"20", "Health Industry Number (HIN)",
				"27", "Carrier Identification Number as assigned by Health Care Financing Administration (HCFA)",
				"28", "Fiscal Intermediary Identification Number as assigned by Health Care Financing Administration (HCFA)",
				"29", "Medicare Provider and Supplier Identification Number as assigned by Health Care Financing Administration (HCFA)",
				"30", "U.S. Federal Tax Identification Number",
				"33", "National Association of Insurance Commissioners Company Code (NAIC)",
				"ZZ", "Mutually Defined" } },
			{ "Interchange Control Standards Identifier", new[] {
				"U", "U.S. EDI Community of ASC X12, TDCC, and UCS" } },
			{ "Acknowlegment Requested Code", new[] {
				"0", "No Interchange Acknowledgment Requested",
				"1", "Interchange Acknowledgment Requested (TA1)" } },
			{ "Interchange Usage Indicator Code", new[] {
				"I", "Information",
				"P", "Production Data",
				"T", "Test Data" } },
			{ "Responsible Agency Code", new[] {
				"T", "Transportation Data Coordinating Committee (TDCC)",
				"X", "Accredited Standards Committee X12" } },
		};

		private static readonly Dictionary<string, string[]> Edifact = new Dictionary<string, string[]> {
			{ "Syntax identifier", new[] {
				"UNOA", "UN/ECE level A",
				"UNOB", "UN/ECE level B",
				"UNOC", "UN/ECE level C",
				"UNOD", "UN/ECE level D",
				"UNOE", "UN/ECE level E",
				"UNOF", "UN/ECE level F",
				"UNOW", "UN/ECE level W (UTF-8)",
				"UNOY", "UN/ECE level Y (ISO 10646-1)" } },
			{ "Test indicator", new[] {
				"1", "Interchange is a test" } },
			{ "Processing priority code", new[] {
				"A", "Highest priority" } },
			{ "Controlling agency, coded", new[] {
				"UN", "UN/CEFACT" } },
		};

		/// <summary>Gives element the code list of its description, if mode has one.</summary>
		public static void j(int mode, Jtu element, string description) {
			Dictionary<string, string[]> lists = mode == 1 ? Edifact : X12;
			string[] codes;
			if (element == null || description == null || !lists.TryGetValue(description, out codes)) {
				return;
			}
			for (int i = 0; i + 1 < codes.Length; i += 2) {
				element.E(codes[i], codes[i + 1]);
			}
		}
	}
}
