/*
 * Turns OFTP reason fields into exceptions, traces sent and received protocol commands, and
 * forwards engine events to the listener in ikl. Oi and Og read a reason code, plus optional
 * reason text when iie is 3, from the buffer ihv and throw Jqo with a matching error code. bT
 * classifies each command, updates the state value in ikc, raises errors for some commands and
 * passes the frame to cr and K for tracing and logging. Every forwarder does nothing when ikl is
 * null, and several also stay silent while biu is set.
 */
using System;
using System.Threading.Tasks;

namespace alviVia
{
    internal sealed partial class AsyncOftpClientEngine : Sz
    {
        /// <summary>
        /// Builds a message from the two-character reason code at offset 1 of ihv, then throws; for
        /// example "04" yields "Invalid client password." with error 677.
        /// </summary>
        private void Oi()
        {
            int reasonCode = int.Parse(JqY.UC(ihv, 1, 2));
            string message = "";
            switch (reasonCode)
            {
                case 1: message += "Command not recognized."; break;
                case 2: message += "Protocol violation."; break;
                case 3: message += "Invalid client SSID code."; break;
                case 4: message += "Invalid client password."; break;
                case 5: message += "Local site emergency close down."; break;
                case 6: message += "Command contained invalid data."; break;
                case 7: message += "Exchange Buffer size error."; break;
                case 8: message += "Resources not available."; break;
                case 9: message += "Timeout."; break;
                case 10: message += "Mode or capabilities incompatible."; break;
                case 11: message += "Invalid challenge response."; break;
                case 12: message += "Secure authentication requirements incompatible"; break;
                case 99: message += "Unspecified OFTP protocol error."; break;
            }
            // Optional reason text is added only when iie is 3: the three characters at offset 3
            // give its length and the text starts at offset 6. Empty text is left out so the
            // message never ends in "()".
            if (iie == 3 && ihv.Length > 6)
            {
                int textLength = int.Parse(JqY.UC(ihv, 3, 3));
                string reasonText = JqY.UC(ihv, 6, textLength);
                if (reasonText.Length > 0) message = message + " (" + reasonText + ")";
            }
            // Codes 3, 4 and 9 get their own error numbers (675, 677, 201); every other listed
            // code becomes 671.
            switch (reasonCode)
            {
                case 1: throw new Jqo(671, message);
                case 2: throw new Jqo(671, message);
                case 3: throw new Jqo(675, message);
                case 4: throw new Jqo(677, message);
                case 5: throw new Jqo(671, message);
                case 6: throw new Jqo(671, message);
                case 7: throw new Jqo(671, message);
                case 8: throw new Jqo(671, message);
                case 9: throw new Jqo(201, message);
                case 10: throw new Jqo(671, message);
                case 11: throw new Jqo(671, message);
                case 12: throw new Jqo(671, message);
                case 99: throw new Jqo(671, message);
                // An unlisted code, such as 0, throws nothing: it only clears OFd and returns, and
                // its message stays empty and unused.
                default:
                    OFd = false;
                    return;
            }
        }

        /// <summary>
        /// Unlike Oi, this always throws 671 after clearing OFd, and the message is prefixed with
        /// the numeric code, as in "[EFNA:5] ", whatever the code is.
        /// </summary>
        private void Og()
        {
            int reasonCode = int.Parse(JqY.UC(ihv, 1, 2));
            string message = "[EFNA:" + reasonCode.ToString() + "] ";
            message += JMg.g(reasonCode);
            if (iie == 3 && ihv.Length > 6)
            {
                int textLength = int.Parse(JqY.UC(ihv, 3, 3));
                string reasonText = JqY.UC(ihv, 6, textLength);
                if (reasonText.Length > 0) message = message + " (" + reasonText + ")";
            }
            OFd = false;
            throw new Jqo(671, message);
        }

        /// <summary>
        /// Keeps the low six bits of the first byte; for example 0xC5 (197) gives 5.
        /// </summary>
        private static int JD(byte[] frame)
        {
            short first = (short)(frame[0] & 255);
            return (byte)(first & 63);
        }

        private void bT(int direction, byte[] data)
        {
            // Direction 0 takes the command byte at index 4 and any other direction takes index 0,
            // so data must hold at least five bytes when direction is 0.
            int command = direction == 0 ? data[4] : data[0];
            bool incoming = direction == 1;
            // Command 51 and command 53 raise an error in either direction, while command 78 does
            // so only for incoming frames, and command 88 changes ikc only for incoming frames.
            switch (command)
            {
                case 73: ikc = 1; break;
                case 88: if (incoming) ikc = 2; break;
                case 72: ikc = 3; break;
                case 50: ikc = 4; break;
                case 51:
                    ikc = 9;
                    FireError(687, "File was not accepted by the destination.");
                    break;
                case 68: break;
                case 67: break;
                case 84: ikc = 5; break;
                case 52: ikc = 6; break;
                case 53:
                    ikc = 6;
                    FireError(687, "File was not successfully received by the destination.");
                    break;
                case 70: ikc = 8; break;
                case 82: break;
                case 69: ikc = 7; break;
                case 78:
                    ikc = 7;
                    if (incoming) FireError(687, "The file was not processed successfully by the destination.");
                    break;
                case 80: break;
                case 74: break;
                case 65: break;
                case 83: break;
                // Commands not listed here return at once, so they are neither traced nor logged.
                default: return;
            }
            byte[] frame = data;
            // Incoming data has ihw copied in front of it, so the traced frame has the same layout
            // as an outgoing one.
            if (direction == 1)
            {
                frame = new byte[data.Length + ihw.Length];
                Array.Copy(ihw, 0, frame, 0, ihw.Length);
                Array.Copy(data, 0, frame, ihw.Length, data.Length);
            }
            // For command 88, Jz masks eight bytes when Fr() is true, before any conversion.
            if (this.Fr() && command == 88) frame = Jz(frame);
            if (iil) frame = yv(frame);
            string commandName = JMg.aM(command);
            // Tracing through cr comes before logging and always receives the frame after any
            // masking and conversion.
            cr(direction, frame, command, commandName);
            if (!(this.cG() < 1))
            {
                this.K(1, (direction == 1 ? "Incoming [" : "Outgoing [") + command.ToString() + "] " + commandName, "OFTP");
            }
            if (!(this.cG() < 3))
            {
                // The dump always shows converted bytes: when iil is set the frame has already
                // been through yv, otherwise it is converted here just for the dump.
                string dump = iil ? JqY.Uj(frame) : JqY.Uj(yv(frame));
                this.K(1, dump, "OFTP");
            }
            // EA runs for command 82 only after that command has been traced and logged.
            if (command == 82) EA();
        }

        public void v(string arg1, string arg2, string arg3, string arg4, string arg5, int arg6, string arg7, string[] arg8, string arg9, int arg10)
        {
            if (this.biu == null && ikl != null)
            {
                ikl.FireEndResponse(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10);
            }
        }

        public override void FireError(int errorCode, string description)
        {
            if (this.biu == null && ikl != null)
            {
                ikl.FireError(errorCode, description);
            }
        }

        public void d(int arg1, string arg2, string arg3, string arg4, string arg5, string arg6, int arg7, string arg8, long arg9, string arg10, bool[] arg11)
        {
            if (this.biu == null && ikl != null)
            {
                ikl.FireEndTransfer(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9, arg10, arg11);
            }
        }

        public void I(int arg1, string[] arg2, string arg3, string arg4, string arg5, string arg6)
        {
            if (this.biu == null && ikl != null)
            {
                ikl.FireStartTransfer(arg1, arg2, arg3, arg4, arg5, arg6);
            }
        }

        public void k(int arg1, string arg2, string arg3, string arg4, string arg5, string arg6, long arg7, byte[] arg8)
        {
            if (this.biu == null && ikl != null)
            {
                ikl.FireTransfer(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8);
            }
        }

        public void bO(string arg1, int arg2)
        {
            if (ikl != null)
            {
                ikl.FireCertificateReceived(arg1, arg2);
            }
        }

        public void g(string arg1, string arg2, string arg3, string arg4, bool[] arg5, string[] arg6, bool[] arg7, int[] arg8, string[] arg9)
        {
            if (ikl != null)
            {
                ikl.FireAcceptFile(arg1, arg2, arg3, arg4, arg5, arg6, arg7, arg8, arg9);
            }
        }

        public void cr(int direction, byte[] command, int commandId, string commandName)
        {
            if (ikl != null)
            {
                ikl.FirePITrail(direction, command, commandId, commandName);
            }
        }

        public override void K(int level, string message, string logType)
        {
            if (ikl != null)
            {
                ikl.FireLog(level, message, logType);
            }
        }

        /// <summary>
        /// Returns a copy, so the caller's frame is left unchanged; the frame must be at least 39
        /// bytes long or the loop throws IndexOutOfRangeException.
        /// </summary>
        public static byte[] Jz(byte[] frame)
        {
            byte[] masked = new byte[frame.Length];
            Array.Copy(frame, 0, masked, 0, masked.Length);
            // Bytes 31 through 38 are replaced with asterisks.
            for (int i = 0; i < 8; i++) masked[31 + i] = (byte)'*';
            return masked;
        }

        /// <summary>
        /// Each call creates a new JoP, so no converter state carries over from one frame to the
        /// next.
        /// </summary>
        public static byte[] yv(byte[] data)
        {
            JoP converter = new JoP();
            converter.wG(data);
            return converter.t();
        }

        /// <summary>
        /// Evaluated once, when the type is initialized: true only if Jox.fp() returns '/'.
        /// </summary>
        private static bool b = '/' == Jox.fp();

        /// <summary>
        /// yJ, Of and bv only pass their calls on to base-class members.
        /// </summary>
        private Task<string> yJ(Jqu certificate) => base.U(certificate);

        private Task Of() => base.AW();

        private Task bv(int level, string value) => base.W(level, value);
    }
}
