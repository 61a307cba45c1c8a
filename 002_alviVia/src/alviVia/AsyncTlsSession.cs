/*
 * Dispatches each received TLS handshake message on its type byte, as in the TLS standard (0
 * HelloRequest, 1 ClientHello, 2 ServerHello, 4 NewSessionTicket, 6 HelloRetryRequest, 8
 * EncryptedExtensions, 11 through 16, 20 Finished), to a per-type handler that receives the body
 * length read from the header. Around each handler the method calls w with the full
 * header-plus-body span, and it also calls nb with that span when coe is set. The
 * HelloRetryRequest handler reads the group id from the key_share extension and checks it against
 * a fixed group list. It stores the id in cno.f, marks cno.c so that a second retry request is
 * refused, and then calls fj.
 */
using System;
using System.Threading.Tasks;
using nsoftware.IPWorksEDI;

namespace alviVia
{
  internal sealed partial class AsyncTlsSession : aB
  {
    private async Task ProcessHandshakeMessage(Kf message) {
      int start = message.Y();
      byte type = message.F();
      int length = message.Yp();
      // A TLS handshake header is one type byte plus a three-byte length, so a body length of 36
      // gives a 40-byte span starting at start.
      int total = length + 4;

      switch (type) {
        case 4:
          if (coe) nb("NEW_SESSION_TICKET", message.h(start, total));
          if (!cok) {
            w(type, message, start, total);
          }
          // p returns the number of bytes it consumed, which must match the declared body length.
          if (p(message, cok) != length) {
            await U(50, "Invalid NEW_SESSION_TICKET length.");
          }
          break;
        case 8:
          if (coe) nb("EncryptedExtensions", message.h(start, total));
          w(type, message, start, total);
          if (await dQ(message) != length) {
            await U(50, "Invalid Encrypted Extensions length.");
          }
          break;
        case 1:
          if (!(cok && cno != null && cno.c)) {
            I = new Kf();
          }
          w(type, message, start, total);
          if (coe) nb("ClientHello", message.h(start, total));
          await r(message, length);
          break;
        case 2:
          if (coe) nb("ServerHello", message.h(start, total));
          w(type, message, start, total);
          await L(message, length);
          break;
        case 11:
          if (coe) nb("CERTIFICATE", message.h(start, total));
          w(type, message, start, total);
          await Y(message, length);
          break;
        case 12:
          w(type, message, start, total);
          await ne(message, length);
          break;
        case 13:
          w(type, message, start, total);
          if (cok) {
            await nn(message, length);
          } else {
            await nU(message, length);
          }
          break;
        case 15:
          // Here, and in case 20, w runs after the handler rather than before it as in the other
          // cases.
          if (coe) nb("CERTIFICATE_VERIFY", message.h(start, total));
          await z(message, length);
          w(type, message, start, total);
          break;
        case 14:
          w(type, message, start, total);
          await Yw(length);
          break;
        case 16:
          w(type, message, start, total);
          await nf(message, length);
          Yx(cno);
          break;
        case 20:
          if (coe) nb("FINISHED", message.h(start, total));
          await ng(message, length);
          w(type, message, start, total);
          if (cok) {
            if (cno.fzt) {
              Yj(false);
              if (cno.fzu) {
                await fL();
                await er();
              }
              await Yv(cno);
            }
            YA(cno);
          } else {
            // This is true exactly when cnl and s are equal.
            if ((cnl && s) || (!cnl && !s)) {
              await fg();
              await Yv(cno);
            }
          }
          await fw();
          if (cok && !cno.fzt) await di(true);
          break;
        case 0:
          await HandleHelloRequest(message, length);
          break;
        case 6:
          if (coe) nb("Tls_1_3_HELLO_RETRY_REQUEST", message.h(start, total));
          w(type, message, start, total);
          await HandleHelloRetryRequest(message, length);
          break;
        default:
          dA("Unexpected Handshake message: " + type.ToString());
          break;
      }
    }

    private async Task HandleHelloRequest(Kf message, int length) {
      dA("HelloRequest message received; server wants to renegotiate connection");
      // A HelloRequest is acted on only when b is 10. Otherwise it is logged and ignored.
      if (b == 10) {
        if (L()) {
          await fj();
        } else {
          dA("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
          // Level 1 is the TLS warning level, and 100 is the no_renegotiation alert.
          await nJ(1, 100);
        }
      }
    }

    private async Task HandleHelloRetryRequest(Kf message, int length) {
      if (cno.c) {
        await U(10, "HELLO_RETRY_REQUEST can only be sent once.");
      }
      cno.c = true;
      message.YB();

      // The count starts at 2, and J adds the bytes it parses, so the sum must equal the declared
      // length.
      int parsed = 2;
      var extensionTypes = new Joi();
      var extensionData = new Joi();
      parsed += J(message, 2, 2, 2, extensionTypes, extensionData);
      if (parsed != length) {
        await U(50, "Invalid length of HELLO_RETRY_REQUEST");
      }

      int groupId = 0;
      for (int i = 0; i < extensionTypes.Count; i++) {
        // Extension 51 is key_share, and its first two bytes are the group id in big-endian order,
        // so bytes 0x00 0x17 give 23.
        if ((int)extensionTypes[i] == 51) {
          byte[] data = (byte[])extensionData[i];
          groupId = data[0] & 255;
          groupId <<= 8;
          groupId |= data[1] & 255;
          break;
        }
      }
      // Zero also marks an absent extension, so a group id of 0 is reported as missing.
      if (groupId == 0) {
        await U(50, "Cannot find group id in HELLO_RETRY_REQUEST");
      }

      bool found = false;
      string[] groups = JqY.k("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
      for (int i = 0; i < groups.Length; i++) {
        if (qM.t(groups[i]) == groupId) {
          found = true;
          break;
        }
      }
      if (!found) {
        await U(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + groupId.ToString());
      }

      // The chosen group is recorded before fj is called, which is the same call HelloRequest
      // uses.
      cno.f = groupId;
      await fj();
    }
  }
}
