/*
 * Parses a token stream from JxL into dictionary objects: element definitions (Jta), code lists
 * with their code sets and usage places (Jtf, Jtq, JtY), composite and segment definitions (Jto,
 * Jxw), message sets of loops and segments (Jxg), rule strings (JxJ) and text records (Jtz).
 * Readers take tokens through jxl.E, peek with jxl.t(), check required punctuation with jxl.H and
 * pass error messages to jxl.a. One-element arrays act as shared by-reference state. A string
 * holder hands the last token read back to the caller so it can decide what comes next. Int
 * holders carry the running ordinal, offset and position counters through recursive calls.
 */
namespace alviVia
{
    using System;

    internal sealed class JxB
    {
        /// <summary>
        /// Reads an element definition: the number before '=', a data type token, then a min and a
        /// max length, each preceded by a comma. For the tokens 'N', ',', '1', ',', '35' after the
        /// number it returns Jta(num, "N", 1, 35).
        /// </summary>
        public static Jta Y(JxL jxl)
        {
            // Raw text up to the '=' delimiter, not a single token, becomes the element number.
            var num = jxl.Y('=');
            jxl.t(num, "Element number");
            
            var type = jxl.E();
            jxl.t(type, "Element data type");

            // jxl.H compares the token with the expected comma, so the two lengths must be comma
            // separated.
            jxl.H(jxl.E(), ",");
            var array = jxl.E();
            var minLength = Jwq.w(array);
            jxl.t(array, "Element min length");

            jxl.H(jxl.E(), ",");
            array = jxl.E();
            var maxLength = Jwq.w(array);
            jxl.t(array, "Element max length");

            return new Jta(num, type, minLength, maxLength);
        }

        /// <summary>
        /// Reads a code list: an element number, '=', a run of code entries, then zero or more
        /// bracketed code sets, each added with an ordinal.
        /// </summary>
        public static Jtf R(JxL jxl)
        {
            var array = jxl.E();
            jxl.t(array, "Element number");
            jxl.H(jxl.E(), "=");
            string text = null;
            
            var jte = new Jtf(array);
            int num;
            // Each entry is a code followed by one separator token. A ':' separator makes a pair:
            // the next value is joined as 'code:value'. An empty or '%' token after a code ends
            // the entries, with that code kept as the last one.
            while (true)
            {
                var array2 = jxl.E();
                if (array2.Length <= 0 || array2.Equals("%"))
                {
                    break;
                }

                text = jxl.E();
                if (Jwq.j(text) || Jwq.w(text, "%"))
                {
                    jte.E(array2);
                    break;
                }

                if (Jwq.w(text, ":"))
                {
                    text = jxl.E();
                    jte.E(array2 + ":" + text);
                    // Drops the token after the paired value so the loop lines up on the next code
                    // again.
                    jxl.E();
                    continue;
                }

                jte.E(array2);
            }

            // Single-slot holder, so that a and o can hand back the token they stopped on; the
            // loop condition below reads it.
            var array3 = new string[1];
            
            array3[0] = jxl.E();
            num = 1;
            // A set without an explicit ordinal gets the running number, and an explicit ordinal
            // restarts the count after it. Sets with ordinals none, none, (5), none get 1, 2, 5,
            // 6. An empty token ends the sets.
            while (array3[0].Length > 0)
            {
                var jtq = a(jxl, array3);
                if (jtq.X() == 0)
                {
                    jtq.o(num);
                    num++;
                }
                else
                {
                    num = jtq.X() + 1;
                }

                jte.P(jtq);
            }

            return jte;
        }

        /// <summary>
        /// Parses one code set starting at the '[' held in text[0]: an optional '(n)' ordinal,
        /// codes up to ']', then any '+' usage places. On return text[0] holds the first token
        /// after the set, which is how R knows whether another set follows.
        /// </summary>
        public static Jtq a(JxL jxl, string[] text)
        {
            
            var jtq = new Jtq();
            jxl.H(text[0], "[");
            text[0] = jxl.E();
            if (jxl.F(text[0], "("))
            {
                text[0] = jxl.E();
                // An explicit ordinal makes X() non-zero, so R keeps it and counts on from it.
                jtq.o(Jwq.w(text[0]));
                text[0] = jxl.E();
                jxl.H(text[0], ")");
                text[0] = jxl.E();
            }
            
            // flag tracks whether the codes sit between '{' and '}' and is passed with each added
            // code. flag2 turns on at the first '-' and stays on for the rest of the set.
            var flag = false;
            var flag2 = false;
            
            while (text[0].Length > 0)
            {
                if (jxl.F(text[0], "]"))
                {
                    break;
                }

                if (jxl.F(text[0], "{"))
                {
                    flag = true;
                }
                else if (jxl.F(text[0], "}"))
                {
                    flag = false;
                }
                else if (jxl.F(text[0], "*"))
                {
                    // '*' makes the set replace (see Jtq.F); it must not be followed directly by '-', '['
                    // or '#'.
                    jtq.F(true);
                    string text2 = jxl.t();
                    // An empty lookahead also fails this check, because string.Contains returns
                    // true for an empty argument.
                    if ("-[#".Contains(text2))
                    {
                        jxl.a("Failed to parse CodeSet.");
                    }
                }
                else if (jxl.F(text[0], "-"))
                {
                    // The token after '-' is only checked here, not consumed; the next pass of the
                    // loop reads it as a code.
                    flag2 = true;
                    var text3 = jxl.t();
                    if (!jxl.P(text3))
                    {
                        jxl.a("Failed to parse CodeSet.");
                    }
                }
                else if (!jxl.F(text[0], ","))
                {
                    if (jxl.F(text[0], "#"))
                    {
                        text[0] = jxl.E();
                        jtq.V(Jwq.w(text[0]));
                    }
                    else if (jxl.F(text[0], "|"))
                    {
                        jxl.a("Failed to parse CodeSet.'|' is not supported.");
                    }
                    else
                    {
                        // A code followed by '-' or ':' is joined with the next token into one
                        // entry; the tokens 'A', '-', 'Z' store 'A-Z'. The second part must
                        // satisfy jxl.P.
                        var text3 = jxl.t();
                        if (jxl.F(text3, "-") || jxl.F(text3, ":"))
                        {
                            jxl.E();
                            string text4 = jxl.E();
                            if (!jxl.P(text4))
                            {
                                jxl.a("Failed to parse CodeSet.");
                            }

                            text[0] = text[0] + text3 + text4;
                        }

                        // After a '-' has been seen, codes go to the removal list.
                        if (flag2)
                        {
                            jtq.t(text[0]);
                        }
                        else
                        {
                            jtq.t(text[0], flag);
                        }
                    }
                }

                text[0] = jxl.E();
            }

            // Steps past ']' so that any '+' usage places can be detected.
            text[0] = jxl.E();
            // Each o call consumes a whole usage place and leaves text[0] on the token after it,
            // so this loop ends at the first token that is not '+'.
            while (text[0].Length > 0)
            {
                if (!jxl.F(text[0], "+"))
                {
                    break;
                }

                jtq.R(o(jxl, text));
            }
            
            return jtq;
        }

        /// <summary>
        /// Parses one usage place after '+'. Two forms are read. '+ / / name / / g [- p]' sets b to
        /// 1 and puts the name in r. '+ name / k / / / g [- p]' puts the name in E and the number
        /// in k. In both forms the optional '-' part sets p, and array[0] is left on the token
        /// after the place.
        /// </summary>
        public static JtY o(JxL jxl, string[] array)
        {
            var jty = new JtY();
            jxl.H(array[0], "+");
            array[0] = jxl.E();
            if (jxl.F(array[0], "/"))
            {
                jty.b = 1;
                array[0] = jxl.E();
                jxl.H(array[0], "/");
                array[0] = jxl.E();
                if (!jxl.P(array[0]))
                {
                    jxl.a("Failed to parse CodeSetUsedPlace.");
                }

                jty.r = array[0];
                array[0] = jxl.E();
                jxl.H(array[0], "/");
                array[0] = jxl.E();
                jxl.H(array[0], "/");
                array[0] = jxl.E();
                jty.g = Jwq.w(array[0]);
                array[0] = jxl.E();
                if (jxl.F(array[0], "-"))
                {
                    array[0] = jxl.E();
                    jty.p = Jwq.w(array[0]);
                    array[0] = jxl.E();
                    return jty;
                }

                return jty;
            }
            
            if (!jxl.P(array[0]))
            {
                jxl.a("Failed to parse CodeSetUsedPlace.");
            }

            jty.E = array[0];
            array[0] = jxl.E();
            jxl.H(array[0], "/");
            array[0] = jxl.E();
            jty.k = Jwq.w(array[0]);
            array[0] = jxl.E();
            jxl.H(array[0], "/");
            array[0] = jxl.E();
            jxl.H(array[0], "/");
            array[0] = jxl.E();
            jxl.H(array[0], "/");
            array[0] = jxl.E();
            jty.g = Jwq.w(array[0]);
            array[0] = jxl.E();
            if (jxl.F(array[0], "-"))
            {
                array[0] = jxl.E();
                jty.p = Jwq.w(array[0]);
                array[0] = jxl.E();
            }
            
            return jty;
        }

        public static Jtv w(JxL jxl, int[] ordinalCounter)
        {
            var jtv = new Jtv();
            var text = jxl.E();
            if (jxl.F(text, "["))
            {
                text = jxl.E();
            }
            
            // An empty token here means no further reference, and the caller receives null.
            if (Jwq.j(text))
            {
                return null;
            }

            if (jxl.D(text))
            {
                jtv.n(text[0]);
                text = jxl.E();
                jxl.t(text, "ID");
            }
            
            jtv.g(text);
            text = jxl.E();
            var flag = false;
            var flag2 = false;
            // Tokens that match none of the branches are skipped by the read at the bottom of the
            // loop.
            while (!jxl.F(text, "]") && !Jwq.j(text))
            {
                if (jxl.F(text, "@"))
                {
                    text = jxl.E();
                    jxl.t(text, "Ordinal");
                    // The explicit ordinal also overwrites the shared counter, so later implicit
                    // ordinals continue from it.
                    ordinalCounter[0] = Jwq.w(text);
                    jtv.q(ordinalCounter[0]);
                    flag2 = true;
                }
                else if (jxl.F(text, ";"))
                {
                    text = jxl.E();
                    // continue bypasses the read at the bottom, so a token accepted by jxl.D is
                    // tested again by the loop instead of being parsed as a number.
                    if (jxl.D(text))
                    {
                        continue;
                    }

                    jtv.a(Jwq.w(text));
                }
                else if (jxl.F(text, ":"))
                {
                    text = jxl.E();
                    if (jxl.D(text))
                    {
                        continue;
                    }

                    jtv.E(Jwq.w(text));
                }
                else if (jxl.F(text, ","))
                {
                    // A marker-like token after a comma marks the character slot as used, so a
                    // later comma value is read as a number.
                    text = jxl.E();
                    if (jxl.D(text))
                    {
                        flag = true;
                        continue;
                    }

                    if (!flag)
                    {
                        jtv.S(text[0]);
                        flag = true;
                    }
                    else
                    {
                        jtv.X(Jwq.w(text));
                    }
                }
                
                text = jxl.E();
            }

            // Without '@', the shared counter is incremented first. Starting from 0, references
            // get 1, 2, 3; after '@7', the next implicit one gets 8.
            if (jxl.F(text, "]"))
            {
                if (!flag2)
                {
                    ordinalCounter[0]++;
                    jtv.q(ordinalCounter[0]);
                }

                return jtv;
            }

            // Reached only when the tokens ran out before ']'.
            return null;
        }

        /// <summary>
        /// Fills elements with references until a token other than '[' or '{' appears, and leaves
        /// that token in array[0]. A group '{' n ... has its body parsed recursively and appended n
        /// times.
        /// </summary>
        public static void Y(JxL jxl, Joi elements, string[] array, int[] ordinalCounter)
        {
            while (true)
            {
                array[0] = jxl.E();
                if (jxl.F(array[0], "["))
                {
                    elements.Add(w(jxl, ordinalCounter));
                }
                else
                {
                    if (!jxl.F(array[0], "{"))
                    {
                        break;
                    }

                    
                    var joi = new Joi();
                    array[0] = jxl.E();
                    var num = Jwq.w(array[0]);
                    Y(jxl, joi, array, ordinalCounter);
                    // The group's items are appended as the same instances each time. With a count
                    // of 2 and a body [A][B], the list gets A, B, A, B, and the repeats share one
                    // ordinal. The nested call stops on the token that closes the group, and the
                    // next read here steps past it.
                    for (var i = 0; i < num; i++)
                    {
                        for (var j = 0; j < joi.Count; j++)
                        {
                            elements.Add(joi[j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a composite definition: its number, '=', the element references, then an optional
        /// '+' run of syntax notes and an optional ',' run of mask strings. Ordinals restart at 0
        /// for each composite.
        /// </summary>
        public static Jto X(JxL jxl)
        {
            var text = jxl.E();
            jxl.t(text, "Composite Number");
            var jto = new Jto(text);
            jxl.H(jxl.E(), "=");
            var o = jto.Y();
            string[] text2 = new string[1];
            
            int[] array = new int[]
            {
                0
            };
            
            Y(jxl, o, text2, array);
            // Y stops on the first token that is neither a reference nor a group. '+' means syntax
            // notes follow, and B returning null ends them. The token after the notes is then read
            // to test for masks.
            if (jxl.F(text2[0], "+"))
            {
                while (true)
                {
                    var jxx = B(jxl);
                    if (jxx == null)
                    {
                        break;
                    }

                    jto.D(jxx);
                }

                text2[0] = jxl.E();
            }

            // Mask texts are read up to each comma. The loop stops only when Jwq.j accepts the
            // text and jxl.C reports true together; otherwise the text is added.
            if (jxl.F(text2[0], ","))
            {
                while (true)
                {
                    var text3 = jxl.Y(',');
                    if (Jwq.j(text3) && jxl.C())
                    {
                        break;
                    }

                    jto.w(text3);
                }
            }

            return jto;
        }

        /// <summary>
        /// Reads one syntax note, or returns null to end the list. A leading 'D' takes the next
        /// token and the text up to ')' as its two parts. Any other character that jxl.u rejects is
        /// paired with jxl.S(1). A character jxl.u accepts yields null.
        /// </summary>
        public static Jxx B(JxL jxl)
        {
            var jxx = new Jxx();
            var c = jxl.H();
            
            if (c == 'D')
            {
                var text = jxl.E();
                var value = jxl.Y(')');
                jxx.n(text, value);
                return jxx;
            }
            
            if (!jxl.u(c))
            {
                var text2 = jxl.S(1);
                jxx.n(c.ToString() ?? "", text2);
                return jxx;
            }
            
            return null;
        }

        /// <summary>
        /// Same grammar as X, building a segment definition instead. References go into Jxw.S(),
        /// syntax notes go through Jxw.S(Jxx) and mask strings through Jxw.C. JxM.BuildSegment
        /// reads them later.
        /// </summary>
        public static Jxw a(JxL jxl)
        {
            var text = jxl.E();
            jxl.t(text, "Composite Number");
            var jxw = new Jxw(text);
            jxl.H(jxl.E(), "=");
            var o = jxw.S();
            string[] text2 = new string[1];
            
            int[] array = new int[]
            {
                0
            };
            
            Y(jxl, o, text2, array);
            if (jxl.F(text2[0], "+"))
            {
                while (true)
                {
                    var jxx = B(jxl);
                    if (jxx == null)
                    {
                        break;
                    }

                    jxw.S(jxx);
                }

                text2[0] = jxl.E();
            }

            if (jxl.F(text2[0], ","))
            {
                while (true)
                {
                    var text3 = jxl.Y(',');
                    if (Jwq.j(text3) && jxl.C())
                    {
                        break;
                    }

                    jxw.C(text3);
                }
            }

            return jxw;
        }

        public static Jxd n(JxL jxl, int[] ordinalCounter)
        {
            var jxd = new Jxd();
            var text = jxl.E();
            if (jxl.F(text, "["))
            {
                text = jxl.E();
            }

            if (Jwq.j(text))
            {
                return null;
            }

            if (jxl.D(text))
            {
                jxd.a(text[0]);
                text = jxl.E();
                jxl.t(text, "ID");
            }

            jxd.S(text);
            text = jxl.E();
            var flag = false;
            var flag2 = false;
            
            while (!jxl.F(text, "]") && !Jwq.j(text))
            {
                if (jxl.F(text, "*"))
                {
                    text = jxl.E();
                    jxl.t(text, "Mask");
                    jxd.w(Jwq.w(text));
                }
                else if (jxl.F(text, "@"))
                {
                    text = jxl.E();
                    jxl.t(text, "Ordinal");
                    ordinalCounter[0] = Jwq.w(text);
                    jxd.n(ordinalCounter[0]);
                    flag2 = true;
                }
                else if (jxl.F(text, ","))
                {
                    text = jxl.E();
                    // Two commas in a row leave the requirement unset, so the next value is taken
                    // as maximum use. After the identifier, the tokens ',', ',', '10' give maxUse
                    // 10 and no requirement.
                    if (jxl.F(text, ","))
                    {
                        flag = true;
                        continue;
                    }

                    if (!flag)
                    {
                        jxd.o(text[0]);
                        flag = true;
                    }
                    else if (jxl.F(text, ">"))
                    {
                        // '>' consumes one more token and sets maximum use to 200000 in place of a
                        // parsed number.
                        jxl.E();
                        jxd.S(200000);
                    }
                    else
                    {
                        jxd.S(Jwq.w(text));
                    }
                }

                text = jxl.E();
            }

            if (jxl.F(text, "]"))
            {
                if (!flag2)
                {
                    ordinalCounter[0]++;
                    jxd.n(ordinalCounter[0]);
                }

                return jxd;
            }

            return null;
        }

        /// <summary>
        /// Reads a message set's body into joi until '}' or the end of input. '^' is skipped, and
        /// '+n' or '-n' sets the step added to matchingRef before each segment. '{' opens a nested
        /// loop, and anything else is a segment reference. All nesting levels share the counter
        /// holders, so positions and ordinals keep counting across loops.
        /// </summary>
        public static void f(JxL jxl, Joi joi, string[] array, int[] matchingRef, int[] offset, int[] indexOffset)
        {
            while (true)
            {
                array[0] = jxl.E();
                if (jxl.F(array[0], "^"))
                {
                    continue;
                }

                if (jxl.F(array[0], "+"))
                {
                    array[0] = jxl.E();
                    offset[0] = Jwq.w(array[0]);
                    continue;
                }

                if (jxl.F(array[0], "-"))
                {
                    array[0] = jxl.E();
                    offset[0] = -1 * Jwq.w(array[0]);
                    continue;
                }

                // A loop may carry a name token (any token jxl.D rejects) and a ':n' count passed
                // to jxp.E, where '>' means int.MaxValue and consumes one extra token. The
                // recursive call reads the body and consumes the closing '}'.
                if (jxl.F(array[0], "{"))
                {
                    var jxp = new JxP();
                    array[0] = jxl.t();
                    if (!jxl.D(array[0]))
                    {
                        jxp.S(jxl.E());
                        array[0] = jxl.t();
                    }

                    // Both reads are needed: the first consumes the ':' that was only peeked, and
                    // the second reads the count.
                    if (jxl.F(array[0], ":"))
                    {
                        array[0] = jxl.E();
                        array[0] = jxl.E();
                        if (jxl.F(array[0], ">"))
                        {
                            array[0] = jxl.E();
                            jxp.E(2147483647);
                        }
                        else
                        {
                            jxp.E(Jwq.w(array[0]));
                        }

                        array[0] = jxl.t();
                    }

                    // jxp.H runs only after the whole body has been added.
                    f(jxl, jxp.P(), array, matchingRef, offset, indexOffset);
                    jxp.H();
                    joi.Add(jxp);
                    continue;
                }

                // The token already read here, normally the opening '[', is not passed on. n reads
                // from the following token and skips a '[' of its own.
                if (!jxl.F(array[0], "}") && !jxl.C())
                {
                    var jxd = n(jxl, indexOffset);
                    // matchingRef grows by the current step even when n returns null. With the
                    // start values from w (0 and a step of 10), segments get 10, 20, 30; after
                    // '+5' the next gets 35, and after '-5' positions count down.
                    matchingRef[0] += offset[0];
                    if (jxd != null)
                    {
                        jxd.g(matchingRef[0]);
                        joi.Add(jxd);
                    }

                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Reads a set: its name, '=', then the body via f, with matchingRef at 0, a step of 10 and
        /// the ordinal counter at 0.
        /// </summary>
        public static Jxg w(JxL jxl)
        {
            var text = jxl.E();
            jxl.t(text, "Set Name");
            var jxg = new Jxg(text);
            jxl.H(jxl.E(), "=");
            int[] array = new int[1];
            
            int[] array2 = new int[]
            {
                10
            };
            
            int[] array3 = new int[1];
            
            var joi = jxg.g();
            string[] text2 = new string[1];
            
            f(jxl, joi, text2, array, array2, array3);
            return jxg;
        }

        /// <summary>
        /// Parses a rule string into a list of JxJ rules, one per ReadRule call, until input ends.
        /// List position matters, because ApplyRule indexes the list by element position.
        /// </summary>
        public static Joi u(string text)
        {
            var joi = new Joi();
            var jxl = new JxL(text);
            
            while (true)
            {
                var jxj = ReadRule(jxl);
                if (jxj == null)
                {
                    break;
                }

                joi.Add(jxj);
            }

            return joi;
        }

        /// <summary>
        /// Reads one rule: its first character, an optional second character accepted by Jwq.dw,
        /// then either '[a:b:c]' or '*n'. Returns null at the end of input.
        /// </summary>
        private static JxJ ReadRule(JxL jxl)
        {
            var text = jxl.E();
            if (Jwq.j(text))
            {
                return null;
            }

            char c = '\0';
            char c2 = '\0';
            // -2 marks a value as not given, and ApplyRule skips such values.
            var value = -2;
            var value2 = -2;
            var value3 = -2;
            var value4 = -2;
            c = text[0];
            text = jxl.t();
            // The next token is only peeked, and it is consumed only when its first character
            // qualifies.
            if (!Jwq.j(text) && text.Length > 0 && Jwq.dw(text[0]))
            {
                c2 = text[0];
                jxl.E();
                text = jxl.t();
            }

            if (jxl.F(text, "["))
            {
                jxl.E();
                text = jxl.Y(']');
                // Each of the first three ':' parts is parsed when present and non-empty. '5::9'
                // sets the first and third values and leaves the second at -2.
                string[] array = Jwq.j(text, ':');
                if (array.Length != 0 && array[0].Length > 0)
                {
                    value = Jwq.w(array[0]);
                }

                if (array.Length > 1 && array[1].Length > 0)
                {
                    value2 = Jwq.w(array[1]);
                }

                if (array.Length > 2 && array[2].Length > 0)
                {
                    value3 = Jwq.w(array[2]);
                }
            }
            else if (jxl.F(text, "*"))
            {
                jxl.E();
                value4 = Jwq.w(jxl.E());
            }

            return new JxJ(c, c2, value, value2, value3, value4);
        }

        /// <summary>
        /// Reads a text record of three comma-separated fields: a '~'-separated location, an
        /// integer, and the remaining text. In that text, literal \r and \n escapes become real
        /// line breaks. idx selects how the location parts are assigned.
        /// </summary>
        public static Jtz S(JxL jxl, int idx)
        {
            var text = jxl.Y(',');
            jxl.t(text, "WHERE the text is");
            var array = jxl.Y(',').Trim();
            jxl.t(array, "WHAT the text is");
            if (!IsInteger(array))
            {
                jxl.a(array + " cannot be parsed as integer");
            }

            var array2 = jxl.Y('\0').Replace("\\r", "\r").Replace("\\n", "\n");
            var jtz = new Jtz();
            jtz.S(idx);
            jtz.xS(array2);
            jtz.xG(Jwq.w(array));
            var joi = new Joi();
            
            Split(text, "~", joi);
            var count = joi.Count;
            // idx 0 starts with three fixed parts, idx 1 with two, and idx 2 and 3 with one. Then
            // come an optional integer part for B, a part for n, and numbers for E and k. If the
            // optional slot is not an integer, it is read as n and E and k move one place earlier.
            // For idx 0, 'A~1~2~x~3~4' gives n 'x', E 3 and k 4; 'A~1~2~7~x~3~4' also sets B to 7.
            // Any other idx sets only the index, text and number.
            switch (idx)
            {
                case 0:
                    if (count > 0)
                    {
                        jtz.i((string)joi[0]);
                    }

                    if (count > 1)
                    {
                        jtz.q(Jwq.w((string)joi[1]));
                    }

                    if (count > 2)
                    {
                        jtz.L(Jwq.w((string)joi[2]));
                    }

                    if (count > 3)
                    {
                        if (IsInteger((string)joi[3]))
                        {
                            jtz.B(Jwq.w((string)joi[3]));
                            if (count > 4)
                            {
                                jtz.n((string)joi[4]);
                            }

                            if (count > 5)
                            {
                                jtz.E(Jwq.w((string)joi[5]));
                            }

                            if (count > 6)
                            {
                                jtz.k(Jwq.w((string)joi[6]));
                            }
                        }
                        else
                        {
                            jtz.n((string)joi[3]);
                            if (count > 4)
                            {
                                jtz.E(Jwq.w((string)joi[4]));
                            }

                            if (count > 5)
                            {
                                jtz.k(Jwq.w((string)joi[5]));
                            }
                        }
                    }

                    break;
                case 1:
                    if (count > 0)
                    {
                        jtz.F((string)joi[0]);
                    }

                    if (count > 1)
                    {
                        jtz.L(Jwq.w((string)joi[1]));
                    }

                    if (count > 2)
                    {
                        if (IsInteger((string)joi[2]))
                        {
                            jtz.B(Jwq.w((string)joi[2]));
                            if (count > 3)
                            {
                                jtz.n((string)joi[3]);
                            }

                            if (count > 4)
                            {
                                jtz.E(Jwq.w((string)joi[4]));
                            }

                            if (count > 5)
                            {
                                jtz.k(Jwq.w((string)joi[5]));
                            }
                        }
                        else
                        {
                            jtz.n((string)joi[2]);
                            if (count > 3)
                            {
                                jtz.E(Jwq.w((string)joi[3]));
                            }

                            if (count > 4)
                            {
                                jtz.k(Jwq.w((string)joi[4]));
                            }
                        }
                    }

                    break;
                case 2:
                    if (count > 0)
                    {
                        jtz.xO((string)joi[0]);
                    }

                    if (count > 1)
                    {
                        if (IsInteger((string)joi[1]))
                        {
                            jtz.B(Jwq.w((string)joi[1]));
                            if (count > 2)
                            {
                                jtz.n((string)joi[2]);
                            }

                            if (count > 3)
                            {
                                jtz.E(Jwq.w((string)joi[3]));
                            }

                            if (count > 4)
                            {
                                jtz.k(Jwq.w((string)joi[4]));
                            }
                        }
                        else
                        {
                            jtz.n((string)joi[1]);
                            if (count > 2)
                            {
                                jtz.E(Jwq.w((string)joi[2]));
                            }

                            if (count > 3)
                            {
                                jtz.k(Jwq.w((string)joi[3]));
                            }
                        }
                    }

                    break;
                case 3:
                    if (count > 0)
                    {
                        jtz.xx((string)joi[0]);
                    }

                    if (count > 1)
                    {
                        if (IsInteger((string)joi[1]))
                        {
                            jtz.B(Jwq.w((string)joi[1]));
                            if (count > 2)
                            {
                                jtz.n((string)joi[2]);
                            }

                            if (count > 3)
                            {
                                jtz.E(Jwq.w((string)joi[3]));
                            }

                            if (count > 4)
                            {
                                jtz.k(Jwq.w((string)joi[4]));
                            }
                        }
                        else
                        {
                            jtz.n((string)joi[1]);
                            if (count > 2)
                            {
                                jtz.E(Jwq.w((string)joi[2]));
                            }

                            if (count > 3)
                            {
                                jtz.k(Jwq.w((string)joi[3]));
                            }
                        }
                    }

                    break;
            }

            return jtz;
        }

        /// <summary>
        /// Adds each part between delimiters to result, trimmed and in order.
        /// </summary>
        private static void Split(string array, string delimiter, Joi result)
        {
            var joq = new Jow(array, delimiter, false);
            while (joq.j())
            {
                result.Add(joq.o().Trim());
            }
        }

        /// <summary>
        /// True only when int.Parse succeeds. Any exception, including overflow or a non-numeric
        /// value, gives false. int.Parse accepts a sign and surrounding whitespace.
        /// </summary>
        private static bool IsInteger(string array)
        {
            bool result;
            try
            {
                int.Parse(array);
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
    }
}
