/*
 * Writes an ebMS 3.0 UserMessage header through the element writer hne, using the settings held in
 * hnf, and then turns each included payload part into a JMq object for the outgoing message s. Jgi
 * first checks the required From, To, Service and Action values. It then writes MessageInfo,
 * PartyInfo, CollaborationInfo, optional MessageProperties and PayloadInfo in that order, closing
 * each element with hne.cn. The PayloadInfo pass also assigns content ids, picks at most one body
 * part r and marks parts for gzip, and the second pass relies on those choices. The body part's
 * output goes to s.pk, and every other included part is added to s.EM().
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// AS4 SOAP Message.
	/// </summary>
	internal abstract partial class JJw : alviVia.hi, Jeu, Jgh
	{ private sealed partial class giq {
		#pragma warning disable
		#region SOAP 
        /// <summary>
        /// Builds the ebMS UserMessage header and prepares the payload parts.
        /// </summary>
        public async Task Jgi()
        {
            hnf.j(1, "Started building user message.");
            // AS4From needs a non-null party, at least one PartyId (hxw.j() above zero) and a
            // non-empty Role. Each failure throws Jqo code 1210, and all these checks run before
            // anything is written to hne.
            if (hnf.Gp() == null || hnf.hxw.j() == 0 || JqY.bL(hnf.hxw.P())) {
                throw new Jqo(1210, "Id and Role of AS4From are required.");
            }
            if (hnf.GR() == null || hnf.hiv.j() == 0 || JqY.bL(hnf.hiv.P())) {
                throw new Jqo(1210, "Id and Role of AS4To are required.");
            }
            if (JqY.bL(hnf.ts)) {
                throw new Jqo(1210, "Service is required.");
            }
            if (JqY.bL(hnf.tr)) {
                throw new Jqo(1210, "ServiceAction is required.");
            }
            // Opens the UserMessage element. Every Y call is matched later by a cn call, so adding
            // or removing an element means keeping those pairs balanced, or the closing calls at
            // the end will close the wrong element.
            await hne.Y(string.Concat(hnf.y, ":UserMessage"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            if (!JqY.bL(hnf.ty)) {
                // The mpc attribute is written only when hnf.ty is non-empty, right after the
                // start tag and before any child element.
                await hne.a("mpc", "", hnf.ty);
            }
            // A new id from hnf.Bi() replaces hil when hil is empty or hin is false, so only a
            // non-empty hil with hin set is kept. The id chosen here is also the ConversationId
            // fallback further down.
            if (JqY.bL(hnf.hil) || !hnf.hin) {
                hnf.lE(hnf.Bi());
            }
            hnf.j(2, string.Concat("Building UserMessage at id: ", hnf.hil));
            hnf.j(2, "Building MessageInfo element.");
            await hne.Y(string.Concat(hnf.y, ":MessageInfo"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            await hne.M(string.Concat(hnf.y, ":Timestamp"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", hnf.BO());
            await hne.M(string.Concat(hnf.y, ":MessageId"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", hnf.hil);
            // RefToMessageId comes from this class's field j and is skipped when hxl is 1 or j is
            // empty; the log line after it runs either way.
            if (hnf.hxl != 1 && !JqY.bL(j)) {
                await hne.M(string.Concat(hnf.y, ":RefToMessageId"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", j);
            }
            hnf.j(2, string.Concat("Building UserMessage with RefToMessageId: ", j));
            // Closes MessageInfo.
            await hne.cn();
            hnf.j(2, "Building PartyInfo element.");
            await hne.Y(string.Concat(hnf.y, ":PartyInfo"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            await hne.Y(string.Concat(hnf.y, ":From"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            int i = 0;
            // Writes one PartyId per entry of hxw, for indexes 0 to j()-1. o(i) gives the optional
            // type attribute and C(i) the element text.
            while (i < hnf.hxw.j()) {
                await hne.Y(string.Concat(hnf.y, ":PartyId"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                if (!JqY.bL(hnf.hxw.o(i))) {
                    await hne.a("type", "", hnf.hxw.o(i));
                }
                await hne.L(hnf.hxw.C(i));
                await hne.cn();
                int num = i;
                i = num + 1;
            }
            // Role follows all the PartyId elements, then cn closes From.
            await hne.M(string.Concat(hnf.y, ":Role"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", hnf.hxw.P());
            await hne.cn();
            await hne.Y(string.Concat(hnf.y, ":To"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            int i1 = 0;
            // The To side repeats the From pattern using hiv.
            while (i1 < hnf.hiv.j()) {
                await hne.Y(string.Concat(hnf.y, ":PartyId"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                if (!JqY.bL(hnf.hiv.o(i1))) {
                    await hne.a("type", "", hnf.hiv.o(i1));
                }
                await hne.L(hnf.hiv.C(i1));
                await hne.cn();
                int num1 = i1;
                i1 = num1 + 1;
            }
            await hne.M(string.Concat(hnf.y, ":Role"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", hnf.hiv.P());
            // The first cn closes To and the second closes PartyInfo.
            await hne.cn();
            await hne.cn();
            hnf.BJ();
            hnf.j(2, "Building CollaborationInfo element.");
            await hne.Y(string.Concat(hnf.y, ":CollaborationInfo"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            // AgreementRef is written only when tU is non-empty. Its type and pmode attributes are
            // each added only when their own value is non-empty, so an empty tU drops both.
            if (!JqY.bL(hnf.tU)) {
                await hne.Y(string.Concat(hnf.y, ":AgreementRef"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                if (!JqY.bL(hnf.to)) {
                    await hne.a("type", "", hnf.to);
                }
                if (!JqY.bL(hnf.tJ)) {
                    await hne.a("pmode", "", hnf.tJ);
                }
                await hne.L(hnf.tU);
                await hne.cn();
            }
            await hne.Y(string.Concat(hnf.y, ":Service"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            if (!JqY.bL(hnf.td)) {
                await hne.a("type", "", hnf.td);
            }
            // The Service text is ts, already checked non-empty above; td supplies the optional
            // type attribute.
            await hne.L(hnf.ts);
            await hne.cn();
            await hne.M(string.Concat(hnf.y, ":Action"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", hnf.tr);
            // When hxl is 1, ConversationId is written empty. Otherwise tC is used, falling back
            // to the message id: an empty tC with hil "m1" gives ConversationId "m1".
            if (hnf.hxl == 1) {
				await hne.M(string.Concat(hnf.y, ":ConversationId"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", string.Empty);
			} else {
                await hne.M(string.Concat(hnf.y, ":ConversationId"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", (!JqY.bL(hnf.tC) ? hnf.tC : hnf.hil));
            }
            // Closes CollaborationInfo.
            await hne.cn();
            // MessageProperties appears only with a non-null wM() and at least one entry in hiw.
            // Each entry is cast to JeB, giving the name ym(), the optional type yT() and the
            // value yO().
            if (hnf.wM() != null && hnf.hiw.Count > 0) {
                hnf.j(2, "Building MessageProperties element.");
                await hne.Y(string.Concat(hnf.y, ":MessageProperties"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                int i2 = 0;
                while (i2 < hnf.hiw.Count) {
                    JeB item = (JeB)hnf.hiw[i2];
                    await hne.Y(string.Concat(hnf.y, ":Property"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                    await hne.a("name", "", item.ym());
                    if (!JqY.bL(item.yT())) {
                        await hne.a("type", "", item.yT());
                    }
                    await hne.L(item.yO());
                    await hne.cn();
                    item = null;
                    int num2 = i2;
                    i2 = num2 + 1;
                }
                await hne.cn();
            }
            hnf.j(2, "Building PayloadInfo element.");
            await hne.Y(string.Concat(hnf.y, ":PayloadInfo"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
            // r holds the body part chosen in the loop below and is compared by reference in the
            // second loop. When d is true no body part is chosen, so every part without an id gets
            // a generated one and an href.
            r = null;
            d = (hnf.hjr || hnf.hxl == 1);
            // The loop condition fails as soon as GA() is null. Parts whose dt() is false are
            // skipped here and again in the second loop, so they get neither a PartInfo nor a MIME
            // part.
            for (int i3 = 0; (hnf.GA() != null && i3 < hnf.hix.Count); i3 = (i3 + 1)) {
                JeP part = (JeP)hnf.hix [i3];
                if (!part.dt()) {
                    continue;
                }
                if (JqY.bL(part.P())) {
                    // Only the first part with no content id whose type JMq.EB accepts, and which
                    // will not be compressed, becomes the body part r. It gets an empty id, so
                    // PartInfo has no href. Every other part without an id gets a generated one.
                    if (!d && r == null && JMq.EB(part.Y()) && !(hnf.Gi() == 1 && hnf.hid)) {
                        part.aN("");
                        r = part;
                    } else {
                        part.aN(hnf.By());
                    }
                }
                await hne.Y(string.Concat(hnf.y, ":PartInfo"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                // The body part keeps an empty id and so gets no href; every other PartInfo points
                // to its part as cid:id.
                if (!JqY.bL(part.P())) {
                    await hne.a("href", "", string.Concat("cid:", part.P()));
                }
                await hne.Y(string.Concat(hnf.y, ":PartProperties"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                // hng collects this part's properties in write order: CompressionType, then
                // MimeType, then the part's own ds() entries.
                hng = new Joi();
                // When Gi() is 1, the part is compressed if JMq.EB rejects its type, or in every
                // case when hid is set. Such a part is marked with ad(true), gets a
                // CompressionType property and has part.k set to application/gzip. The body-part
                // test above excludes exactly these cases, so the body part never gets
                // CompressionType.
                if (hnf.Gi() == 1) {
                    if (!JMq.EB(part.Y()) || hnf.hid) {
                        hnh = new JeB("CompressionType", "application/gzip");
                        hng.Add(hnh);
                        part.ad(true);
                        part.k("application/gzip");
                        hnh = null;
                    }
                }
                // MimeType is added only for a non-empty part.Y().
                if (!JqY.bL(part.Y())) {
                    c = new JeB("MimeType", part.Y());
                    hng.Add(c);
                    c = null;
                }
                if (part.n() > 0) {
                    hng.AddRange(part.ds());
                }
                // Unlike MessageProperties, part properties are written with a name and value
                // only; no type attribute is emitted for them.
                for (int i4 = 0; (i4 < hng.Count); i4 = (i4 + 1)) {
                    h = (JeB)hng [i4];
                    await hne.Y(string.Concat(hnf.y, ":Property"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                    await hne.a("name", "", h.ym());
                    await hne.L(h.yO());
                    await hne.cn();
                    h = null;
                }
                // When tq is non-empty, an extra Property named by tq carries part.k() as its
                // value.
                if (!JqY.bL(hnf.tq)) {
                    await hne.Y(string.Concat(hnf.y, ":Property"), "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
                    await hne.a("name", "", hnf.tq);
                    await hne.L(part.k());
                    await hne.cn();
                }
                hng = null;
                // Closes PartProperties, then PartInfo.
                await hne.cn();
                await hne.cn();
                part = null;
            }
            // Closes PayloadInfo, then UserMessage, so the header XML is complete before any
            // payload data is read.
            await hne.cn();
            await hne.cn();
            hnf.j(2, "UserMessage XML is ready. Starting to build SOAP message");
            // A second pass over the same list, using the content ids, the body part r and the
            // compression marks set in the first pass.
            for (int i5 = 0; (hnf.GA() != null && i5 < hnf.hix.Count); i5 = (i5 + 1)) {
                b = (JeP)hnf.hix [i5];
                if (!b.dt()) {
                    continue;
                }
                // hnj, v and hnk are reset for each part. hnj is the MIME part being built, v the
                // input stream if any, and hnk marks a stream this method opened from a path and
                // closes itself.
                hnj = null;
                v = null;
                hnk = false;
                // A non-empty b.u() is treated as a file path. Without du(), the path goes to the
                // JMq constructor and a content id is set, generated by JMa.n() when b.P() is
                // empty. With du(), a Jaw stream is opened on the path instead, and a missing file
                // becomes Jqo 1221.
                if (!JqY.bL(b.u()))
                {
                    if (!b.du())
                    {
                            hnj = new JMq(b.u());
                            hnj.E(hnf.tf);
                            hnj.Ey(hnf.M());
                            hnm = b.P();
                            if (JqY.bL(hnm))
                            {
                                hnm = JMa.n();
                            }
                            hnj.M(hnm);
                            hnm = null;
                    }
                    else
                    {
                        hnj = new JMq();
                        hnj.E(hnf.tf);
                        hnj.Ey(hnf.M());
                        hnk = true;
                        try {
                            v = new Jaw(b.u());
                        }
                        catch (System.IO.FileNotFoundException obj) {
                            hnl = obj;
                            hnf.j(0, "Error opening file to compress.");
                            throw new Jqo(1221, string.Concat("Input file not found: ", b.u()));
                        }
                    }
                }
                else
                {
                    // With no path, the stream from b.H() is attached when it exists. Otherwise
                    // b.j() is set as content through EV, and a Jqo thrown there becomes Jqo 1224
                    // naming the index i5.
                    hnj = new JMq();
                    hnj.E(hnf.tf);
                    hnj.Ey(hnf.M());
                    v = b.H();
                    if (v != null)
                    {
                        hnj.EM(v);
                    }
                    else
                    {
                        try
                        {
                            await hnj.EV(b.j());
                        }
                        catch (Jqo setEx)
                        {
                            hnn = setEx;
                            throw new Jqo(1224, string.Concat("Error setting content for data at index ", i5.ToString(), " ."));
                        }
                    }
                }
                // These settings apply to every included part: hjf, the content id b.P(), the type
                // b.Y() and whether hjd has any entries.
                hnj.EX(hnf.hjf);
                hnj.M(b.P());
                hnj.H(b.Y());
                hnj.Et((hnf.hjd.Count > 0));
                // The body part is written into a Jqz through hnj.k, and the result of H() goes to
                // s.pk instead of the s.EM() list. Its stream is closed afterwards when this
                // method opened it or hjf is set.
                if (b == r)
                {
                    hno = new Jqz();
                    await hnj.k(hno);
                    s.pk(hno.H());
                    if (((hnk || hnf.hjf) && v != null))
                    {
                        try
                        {
                            v.QN();
                        }
                        catch (System.IO.IOException obj)
                        {
                            // A failed close is only logged, and the build continues.
                            hnp = obj;
                            hnf.j(0, "Error closing file stream.");
                        }
                    }
                }
                else
                {
                    // Attached parts get hnf.V(), and b.k() is passed to both Ek and Eg.
                    hnj.P(hnf.V());
                    hnj.Ek(b.k());
                    hnj.Eg(b.k());
                    // For parts with du(), the data is read from v, or from a JaB over b.j() when
                    // no stream exists. It is copied in 4096-byte chunks into a Jfi over hnq.R().
                    // A read count of zero or less closes hnr and ends the copy; the earlier
                    // variable i is reused to hold the count.
                    if (b.du())
                    {
                        hnq = new JMv(hnf.tf, "");
                        if (v == null)
                            v = new JaB(b.j());
                        hnr = new Jfi(hnq.R());
                        try
                        {
                            var buffer = new byte[4096];
                            while (true)
                            {
                                hnt = await v.WG(buffer);
                                i = hnt;
                                if (!(i > 0))
                                {
                                    hnr.QN();
                                    break;
                                }
                                else
                                    await hnr.Al(buffer, 0, i);
                            }
                        }
                        catch (System.IO.IOException readEx)
                        {
                            // An IOException while copying becomes Jqo 1222 wrapping the original,
                            // and the finally block still closes a stream opened from a path.
                            hnu = readEx;
                            hnf.j(0, "Error compressing file.");
                            throw new Jqo(hnu, 1222, "Error compressing file.");
                        }
                        finally
                        {
                            if ((hnk && v != null))
                            {
                                try
                                {
                                    v.QN();
                                }
                                catch (System.IO.IOException closeEx)
                                {
                                    hnv = closeEx;
                                    hnf.j(0, "Error closing file stream.");
                                }
                            }
                        }
                        // After copying, hnq.M() runs and hnq becomes the part's content through
                        // EP, with type b.t(). hjf decides whether ex() is called or the stream is
                        // cleared with EM(null).
                        hnq.M();
                        if (hnf.hjf)
                            hnj.ex();
                        else
                            hnj.EM(null);
                        hnj.EP(hnq);
                        hnj.H(b.t());
                        hnq = null;
                        hnr = null;
                    }
                    // Every included part other than the body ends up in s.EM(), in list order.
                    s.EM().Add(hnj);
                    b = null;
                    hnj = null;
                    v = null;
                }
            }
            hnf.j(1, "Finished building user message.");
        }
		#endregion
		#pragma warning restore
	} }
}
