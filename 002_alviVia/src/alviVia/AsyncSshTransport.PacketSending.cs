/*
 * Frames and sends packets, with small async helpers that look up an item by path and pass data or
 * messages on. YR builds one packet: it optionally compresses the payload, pads it, appends a
 * trailer computed over the sequence counter mey, and writes the bytes. Concurrent callers
 * coordinate through the semaphore mgb and the flag mdp, which marks a send in progress. While mdp
 * is set, other callers poll bT until it clears. Outside a rekeying call, YR also waits until NA()
 * is true and mfh is false.
 */
namespace alviVia;

using System;
using System.Threading.Tasks;

internal abstract partial class AsyncSshTransport : AsyncTcpConnection {
    async Task JCb(string name,string value) {
        await V(name,JqY.KN(value,this.j())) ;
    }
    async Task scV(string path,byte[] data) {
        JCt item;
        item = bw(path);
        // When k() is positive the data goes to n; otherwise, including zero, it goes to M.
        if (this.k() > 0) {
            await n(item,data) ;
        } else {
            await M(item,data) ;
        }
    }
    async Task myX(string path) {
        await bL(bw(path)) ;
    }
    /// <summary>
    /// This method and the four below contain no await. Each returns an already completed task
    /// holding the JCN result, and any exception is stored in the returned task.
    /// </summary>
    async Task<byte[]> m(byte[] data,string mode) {
        return JCN.j(data,mode);
    }
    async Task<string> BND(byte[] data,string mode) {
        return JCN.Y(data,mode);
    }
    async Task<byte[]> WLb(byte[] data,string first,string second) {
        return JCN.k(data,first,second);
    }
    async Task<string> PQX(byte[] data) {
        return JCN.M(data);
    }
    async Task<byte[]> WLM(string text) {
        return JCN.a(text);
    }
    async Task g(string path,int type,byte[] payload) {
        Kf message=null;
        JCt item;
        // The cast keeps only the low byte of type, so 256 becomes 0.
        message = AsyncSshTransport.Ud((byte)type);
        // An empty path skips the lookup and adds no item bytes before the payload; a null path
        // throws on Equals.
        if (! path.Equals("")) {
            item = bw(path);
            message.UA(item.B());
            item = null;
        }
        message.UU(payload);
        await Uh(message) ;
    }
    async Task j(string path,byte[] data) {
        JCt item;
        int length;
        item = bw(path);
        // Data is sent at once only when Pk() is positive and j() is false; otherwise everything
        // is handed to item.H.
        if ((item.Pk() > 0) && ! item.j()) {
            // Example: for 100 bytes where t returns 40, bytes 0 to 39 are sent and bytes 40 to 99
            // go to item.H.
            length = item.t(data.Length,mcl);
            await j(item,data,0,length) ;
            if (length < data.Length) {
                item.H(data,length,data.Length - length);
            }
        } else {
            item.H(data,0,data.Length);
        }
        item=null;
    }
    async Task xCO(Kf packet) {
        await k(packet,false) ;
    }
    async Task l(Kf packet,bool flag) {
        await w(packet,flag,false) ;
    }
    async Task YR(Kf packet,bool rekeying,bool noWait) {
        byte[] buffer = null;
        int payloadLength;
        int packetLength = 0;
        int paddingLength = 0;
        Jqo deferred = null;
        await mgb.WaitAsync();
        // mdp is read under the lock; the lock is released while polling so the sender that set
        // mdp can finish.
        if (mdp) {
            mgb.Release();
            while (mdp) {
                await bT();
            }
            await mgb.WaitAsync();
        }
        if (! rekeying) {
            if (! NA() || mfh) {
                mgb.Release();
                while (! NA() || mfh) {
                    // With noWait the caller gets error 1133 instead of blocking while the
                    // condition holds.
                    if (noWait) throw new Jqo(1133, "would block, reason: key reExchange");
                    await bT();
                    // If Ay() fails while waiting, V() is called and the packet is dropped without
                    // an error.
                    if (! Ay()) {
                        ((JY)this).V();
                        return;
                    }
                }
                await mgb.WaitAsync();
            }
        }
        // mdp is set while the lock is held, then the lock is released so framing and writing run
        // outside it.
        mdp = true;
        mgb.Release();
        try {
            await OU(noWait);
        } catch (Jqo error) {
            // mdp must be cleared on this failure path or every later sender would wait forever.
            mdp = false;
            throw error;
        }
        YR(packet,true);
        buffer = null;
        payloadLength = packet.B();
        packetLength = 0;
        paddingLength = 0;
        try {
            if (mfa != null) {
                int compressedLength = 0;
                if (!mfc) {
                    // The mcd bytes prefix the compressed output only on the first compressed
                    // packet, because mfc stays true afterwards.
                    Array.Copy(mcd,0,mfb,0,mcd.Length);
                    compressedLength += mcd.Length;
                    mfc = true;
                }
                byte[] payload = packet.L();
                int chunkLength = 0;
                // The payload starts at offset 5, after the 4-byte length and the padding-length
                // byte. Chunks are at most 65530 bytes, so a 70000-byte payload gives a 65530-byte
                // chunk at offset 5 and a 4465-byte chunk at offset 65535.
                for (int offset = 5; offset < payloadLength; offset += chunkLength) {
                    mfa.mc();
                    chunkLength = payloadLength - offset < 65530 ? payloadLength - offset : 65530;
                    mfa.H(payload,offset,chunkLength);
                    do {
                        // When the output buffer is full, it grows by 65536 bytes before the next
                        // read.
                        if (mfb.Length == compressedLength) {
                            byte[] larger = new byte[compressedLength + 65536];
                            Array.Copy(mfb,0,larger,0,compressedLength);
                            mfb = larger;
                            larger = null;
                        }
                        mfa.H();
                        int previousLength = compressedLength;
                        int read = await mfa.AI(mfb,compressedLength,mfb.Length - compressedLength);
                        compressedLength = previousLength + read;
                    } while (! mfa.V());
                    compressedLength += mfa.t(mfb,compressedLength,mfb.Length - compressedLength);
                }
                payloadLength = 5 + compressedLength;
                payload = null;
            }
            if (EG()) {
                // The 16 added here reserves a 16-byte trailer. The length field written below
                // excludes that trailer and the 4 length bytes, and the padding fills the gap
                // between the payload and the trailer.
                packetLength = 4 + JqY.Qf(Math.Max(payloadLength + 4,16),meg) + 16;
                paddingLength = packetLength - payloadLength - 16;
                buffer = new byte[packetLength];
                JqY.xO(packetLength - 4 - 16,buffer,0,4);
                buffer[4] = (byte)paddingLength;
                if (mfa != null) {
                    Array.Copy(mfb,0,buffer,5,payloadLength - 5);
                } else {
                    packet.x(5,payloadLength - 5,buffer,5);
                }
                dL.g(buffer,packetLength - paddingLength - 16,paddingLength);
                ((JCg) s).G(mdw,buffer,0,buffer.Length,buffer,0);
            } else {
                if (mes) {
                    int alignedLength = JqY.Qf(Math.Max(payloadLength - 4 + 4,12),meg);
                    packetLength = alignedLength + 4;
                } else {
                    packetLength = JqY.Qf(Math.Max(payloadLength + 4,16),meg);
                }
                paddingLength = packetLength - payloadLength;
                // meu extra bytes after the packet hold the trailer computed below.
                buffer = new byte[packetLength + meu];
                JqY.xO(packetLength - 4,buffer,0,4);
                buffer[4] = (byte)paddingLength;
                if (mfa != null) {
                    Array.Copy(mfb,0,buffer,5,payloadLength - 5);
                } else {
                    packet.x(5,payloadLength - 5,buffer,5);
                }
                dL.g(buffer,packetLength - paddingLength,paddingLength);
                if (s != null && mes) {
                    I(s,mdw,buffer,4,packetLength - 4,buffer,4);
                }
                if (meo != null) {
                    meo.Initialize();
                    // The trailer input is the sequence number derived from mey, then the whole
                    // packet.
                    byte[] sequence = JqY.bw(mey);
                    meo.TransformBlock(sequence,0,sequence.Length,sequence,0);
                    meo.TransformBlock(buffer,0,packetLength,buffer,0);
                    meo.TransformFinalBlock(new byte[0],0,0);
                    Array.Copy(dL.L(meo),0,buffer,packetLength,meu);
                    sequence = null;
                } else if (mep != null) {
                    mep.S(buffer,0,packetLength);
                    mep.JJ(JqY.bM(mey));
                    Array.Copy(mep.vI(),0,buffer,packetLength,meu);
                }
                if (s != null && ! mes) {
                    I(s,mdw,buffer,0,packetLength,buffer,0);
                }
            }
        } catch (Exception error) {
            // The message is built before d runs, and the finally clears mdp and calls Jq.r even
            // if d throws.
            string message = "Error encrypting packet: " + Jqo.B(error);
            try {
                await d(false,false);
            } finally {
                mdp = false;
                alviVia.Jq.r(biz);
            }
            throw new Jqo(error,1014,message);
        }
        try {
            if (noWait) {
                await Yh(buffer,packetLength + meu);
            } else {
                await P(buffer,0,packetLength + meu,1);
            }
        } catch (Exception error) {
            // Error 135 is held back, so mey still advances and mdp clears before it is rethrown.
            if (error is Jqo && ((Jqo) error).n() == 135) {
                deferred = (Jqo) error;
            } else {
                try {
                    await d(false,false);
                } finally {
                    mdp = false;
                }
                string message = "Error sending packet: " + Jqo.B(error);
                throw new Jqo(error,1000,message);
            }
        }
        // mey advances only after the write step, so every packet that is framed and written gets
        // the next sequence value.
        mey++;
        mdp = false;
        if (mcm == 4) {
            // Only packetLength is added to c; the meu trailer bytes are not counted.
            c = c + packetLength;
        }
        if (deferred != null) throw deferred;
        alviVia.Jq.r(biz);
    }
}
