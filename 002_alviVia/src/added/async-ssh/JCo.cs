/*
 * Maps SSH cipher and MAC names to the byte lengths that key derivation cuts from the exchange
 * hash output. X and w match cipher names exactly and ordinally, and E matches MAC names by
 * prefix. Any name not listed throws Jqo with code 1005, so the caller gets an exception rather
 * than a length of 0. The algorithm name must not be null, because each method calls a member on
 * it.
 */
using System;

namespace alviVia {
	/// <summary>
	/// IV, key and MAC key lengths of the SSH ciphers and MACs for key derivation (AsyncSshTransport.Ef); twin of
	/// the sync family's SshAlgorithmSizes: X (IV), w (key), E (MAC key; a short key for the
	/// bug-compatible HMAC-SHA1).
	/// </summary>
	internal static class JCo {
		/// <summary>
		/// The IV length follows the cipher's block size. All AES CBC and CTR variants share a
		/// 16-byte block, and 3DES, CAST and Blowfish share an 8-byte one.
		/// </summary>
		public static int X(string algorithm) {
			if (algorithm.Equals("aes256-cbc") || algorithm.Equals("aes256-ctr") || algorithm.Equals("aes192-cbc") || algorithm.Equals("aes192-ctr") || algorithm.Equals("aes128-cbc") || algorithm.Equals("aes128-ctr")) {
				return 16;
			}
			else if (algorithm.Equals("3des-cbc") || algorithm.Equals("3des-ctr")) {
				return 8;
			}
			else if (algorithm.Equals("cast128-cbc")) {
				return 8;
			}
			else if (algorithm.Equals("blowfish-cbc")) {
				return 8;
			}
			else if (algorithm.Equals("arcfour") || algorithm.Equals("arcfour128") || algorithm.Equals("arcfour256")) {
				// Arcfour is a stream cipher with no IV, so the length is 0.
				return 0;
			}
			else if (algorithm.Equals("aes128-gcm@openssh.com") || algorithm.Equals("aes256-gcm@openssh.com")) {
				// AES-GCM takes a 12-byte nonce as its IV.
				return 12;
			}
			else if (algorithm.Equals("chacha20-poly1305@openssh.com")) {
				return 8;
			}
			else {
				string message = ("Cipher algorithm \"" + algorithm + "\" not supported.");
				throw new Jqo(1005, message);
			}
		}

		public static int w(string algorithm) {
			if (algorithm.Equals("aes256-cbc") || algorithm.Equals("aes256-ctr") || algorithm.Equals("aes256-gcm@openssh.com")) {
				return 32;
			}
			else if (algorithm.Equals("aes192-cbc") || algorithm.Equals("aes192-ctr")) {
				return 24;
			}
			else if (algorithm.Equals("aes128-cbc") || algorithm.Equals("aes128-ctr") || algorithm.Equals("aes128-gcm@openssh.com")) {
				return 16;
			}
			else if (algorithm.Equals("3des-cbc") || algorithm.Equals("3des-ctr")) {
				return 24;
			}
			else if (algorithm.Equals("cast128-cbc")) {
				return 16;
			}
			else if (algorithm.Equals("blowfish-cbc")) {
				return 16;
			}
			else if (algorithm.Equals("arcfour") || algorithm.Equals("arcfour128")) {
				return 16;
			}
			else if (algorithm.Equals("arcfour256")) {
				return 32;
			}
			else if (algorithm.Equals("chacha20-poly1305@openssh.com")) {
				// The OpenSSH chacha20-poly1305 key is two 32-byte ChaCha20 keys, one for the
				// payload and one for the packet length, which gives 64.
				return 64;
			}
			else {
				string message = ("Cipher algorithm \"" + algorithm + "\" not supported.");
				throw new Jqo(1005, message);
			}
		}

		public static int E(string algorithm, bool shortSha1Key) {
			if (algorithm.StartsWith("hmac-sha1", StringComparison.Ordinal)) {
				return shortSha1Key ? 16 : 20;
			}
			else if (algorithm.StartsWith("hmac-md5", StringComparison.Ordinal)) {
				return 16;
			}
			else if (algorithm.StartsWith("hmac-sha2-256", StringComparison.Ordinal)) {
				return 32;
			}
			else if (algorithm.StartsWith("hmac-sha2-512", StringComparison.Ordinal)) {
				return 64;
			}
			else if (algorithm.StartsWith("hmac-ripemd160", StringComparison.Ordinal)) {
				return 20;
			}
			else if (algorithm.StartsWith("umac-", StringComparison.Ordinal)) {
				return 16;
			}
			else {
				string message = ("HMAC algorithm \"" + algorithm + "\" not supported.");
				throw new Jqo(1005, message);
			}
		}
	}
}
