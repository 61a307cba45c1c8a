/*
 * Turns a loaded standard (Jtr) into an array of message descriptions (JxS), one per entry of the
 * standard's set table. Loading goes through Jxe, from a file name or a JaJ source, with
 * IOException rewrapped as Jqo. lK then walks each set's loops and segments and resolves element
 * references against the standard's element, composite and code-list definitions. It also applies
 * the per-segment mask rules parsed by JxB.u. usedNames scopes generated names to one message,
 * while currentSet, currentSegment and currentComposite give ApplyCodeSet the context of the
 * element being built.
 */
namespace alviVia
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Threading.Tasks;

    internal sealed class JxM : Jqr
    {
        /// <summary>
        /// Shared empty rule list that ParseRules returns when no mask applies; ApplyRule only
        /// reads it and returns at once, since every index is past its count.
        /// </summary>
        private static Joi noRules = new Joi();
        
        private Jxg currentSet;
        
        private Jxd currentSegment;
        
        private Jtv currentComposite;
        
        /// <summary>
        /// Table passed to Jwq.w when naming loops and segments. It is cleared for each message, so
        /// it covers one message at a time.
        /// </summary>
        private Hashtable usedNames = new Hashtable();

        
        /// <summary>
        /// Loads the standard from a file through Jxe.M, then builds its messages; only IOException
        /// is rewrapped as Jqo.
        /// </summary>
        public async Task<JxS[]> lA(string fileName)
        {
            
            Jtr jtr = null;
            try
            {
                var jxe = new Jxe();
                jtr = await jxe.M(fileName);
            }
            catch (IOException ex)
            {
                throw new Jqo(ex);
            }
            
            return this.lK(jtr);
        }

        
        public JxM()
        {
            this.currentSet = null;
            this.currentSegment = null;
            this.currentComposite = null;
        }

        /// <summary>
        /// Same as lQ, but reads the JaJ synchronously through Jxe.w.
        /// </summary>
        public JxS[] lW(JaJ jaJ)
        {
            
            Jtr jtr = null;
            try
            {
                var jxe = new Jxe();
                jtr = jxe.w(jaJ);
            }
            catch (IOException ex)
            {
                throw new Jqo(ex);
            }

            return this.lK(jtr);
        }

        
        public async Task<JxS[]> lQ(JaJ source)
        {
            
            Jtr jtr = null;
            try
            {
                var jxe = new Jxe();
                jtr = await jxe.B(source);
            }
            catch (IOException ex)
            {
                throw new Jqo(ex);
            }
            
            return this.lK(jtr);
        }

        
        /// <summary>
        /// Builds one JxS per set-table entry, in the table's enumeration order. An empty table
        /// raises Jqo 1044 after the loop.
        /// </summary>
        public JxS[] lK(Jtr jtr)
        {
            
            var hashtable = jtr.w();
            
            var array = new JxS[Jq.h(hashtable)];
            this.usedNames.Clear();
            
            var num = 0;
            
            var enumerator = Jq.J(hashtable);
            while (enumerator.MoveNext())
            {
                
                var text = (string)enumerator.Current;
                
                var jxg = (Jxg)Jq.O(hashtable, text);
                array[num++] = this.BuildMessage(jxg, jtr);
            }

            if (array.Length == 0)
            {
                throw new Jqo(1044, "Error while reading schema file.");

            }

            return array;
        }
        
        private JxS BuildMessage(Jxg messageSet, Jtr standard)
        {
            this.usedNames.Clear();
            this.currentSet = messageSet;
            var jxs = new JxS();
            jxs.Y(this.StandardName(standard.j()));
            jxs.j(messageSet.w());
            jxs.w(standard.Y());

            // The message id joins H, D and i with underscores.
            var text = jxs.H() + "_" + jxs.D() + "_" + jxs.i();
            jxs.S(text);
            var joi = messageSet.g();
            
            for (var i = 0; i < joi.Count; i++)
            {
                var item = joi[i];
                if (item is JxP)
                {
                    jxs.H(this.BuildLoop((JxP)item, standard));
                }
                else if (item is Jxd)
                {
                    jxs.H(this.BuildSegment((Jxd)item, standard));
                }
            }

            return jxs;
        }

        
        /// <summary>
        /// Builds a loop named from loop.k. After the first child is added, its g, C and V values
        /// are copied into the loop's g, V and t, so the g(1) set above only stands for an empty
        /// loop.
        /// </summary>
        private Jth BuildLoop(JxP loop, Jtr standard)
        {
            var jti = new Jti();
            jti.M(loop.k());
            jti.g(1);
            var joi = loop.P();
            for (var i = 0; i < joi.Count; i++)
            {
                var item = joi[i];
                if (item is JxP)
                {
                    jti.H(this.BuildLoop((JxP)item, standard));
                }
                else if (item is Jxd)
                {
                    jti.H(this.BuildSegment((Jxd)item, standard));
                }

                if (i == 0)
                {
                    var jth = jti.Y(jti.Y() - 1);
                    jti.g(jth.g());
                    jti.V(jth.C());
                    jti.t(jth.V());
                    
                }
            }
            
            // The loop's name is derived from jti.es() plus 'Loop' through the per-message
            // usedNames table.
            jti.S(Jwq.w(this.usedNames, jti.es() + "Loop", true));
            return jti;
        }

        /// <summary>
        /// Looks up the segment definition by id and throws if the standard lacks it. Element
        /// references are then built in order, with rules applied by position, and the definition's
        /// syntax notes are attached last.
        /// </summary>
        private Jth BuildSegment(Jxd jxd, Jtr jtr)
        {
            this.currentSegment = jxd;
            var jxn = new JxN();
            jxn.lA(jxd.j());
            jxn.S(Jwq.w(this.usedNames, jxd.j(), false));
            var jxw = jtr.H(jxd.j());
            
            if (jxw == null)
            {
                throw Jwq.dY("Could not find segment " + jxd.j());
            }

            // The required flag comes from the reference's marker and requirement (see WZ), and
            // the count from jxd.g, which holds the maximum use.
            jxn.g(JxM.WJ(jxd, jxw) ? 1 : 0);
            jxn.M(jxd.g());
            jxn.t(JxM.HasDotMarker(jxd));
            jxn.V(jxd.w());
            // The reference's mask index picks one of the definition's mask strings; index 0 means
            // no rules.
            var joi = this.ParseRules(jxw.M(), jxd.S());
            var joi2 = jxw.S();
            for (var i = 0; i < joi2.Count; i++)
            {
                var jtv = (Jtv)joi2[i];
                var jta = jtr.a(jtv.ls());

                Jwu jwu;
                if (jta == null)
                {
                    jwu = this.BuildComposite(jtv, jtr);
                }
                else
                {
                    // An id with an element definition becomes a simple element named from the
                    // segment name and its 1-based position, the same names BuildSyntaxRule
                    // builds. Any other id is built as a composite.
                    var name = Jwq.R(jxn.es(), i + 1);
                    jwu = this.BuildElement(name, jta, jtv, jtr);
                }

                this.ApplyRule(jwu, jtv, joi, i, jtr);
                jxn.lK(jwu);
            }

            var joi3 = jxw.g();
            for (var j = 0; j < joi3.Count; j++)
            {
                var jxx = (Jxx)joi3[j];
                var jtN = this.BuildSyntaxRule(jxx, jtr, jxn.es());
                jxn.lI(jtN);
            }
                
            
            return jxn;
        }

        /// <summary>
        /// Applies rule number index to one built element; a missing rule leaves it unchanged. A
        /// first character of '#' or '-' sets o to 0, and '@' sets it to 1. The second character is
        /// checked after that and overrides it: 'M' gives 1, 'C' or 'X' gives 0. A simple element
        /// (yI() 1) copies the three bracket values that are not -2. For a composite, a positive
        /// '*n' selects a mask for its components.
        /// </summary>
        private void ApplyRule(Jwu jwu, Jtv element, Joi rules, int index, Jtr standard)
        {

            if (index >= rules.Count)
            {
                return;
            }

            var jxj = (JxJ)rules[index];
            if (jxj.E() == '#' || jxj.E() == '-')
            {
                jwu.o(0);
            }

            if (jxj.E() == '@')
            {
                jwu.o(1);
            }

            if (jxj.P() == 'M')
            {
                jwu.o(1);
            }

            if (jxj.P() == 'C' || jxj.P() == 'X')
            {
                jwu.o(0);
            }
            
            if (jwu.yI() == 1)
            {
                var jtu = (Jtu)jwu;
                if (!(jxj.j() == -2))
                {
                    jtu.lW(jxj.j());
                }

                if (!(jxj.D() == -2))
                {
                    jtu.lA(jxj.D());
                }

                if (!(jxj.t() == -2))
                {
                    jtu.B(jxj.t());
                    return;
                }
                
            }
            else
            {
                var jJr = (JJr)jwu;
                if (jxj.S() <= 0)
                {
                    return;
                }
                
                this.ApplyCompositeRules(jJr, element, jxj.S(), standard);
            }
        }

        /// <summary>
        /// Parses mask ruleIndex of the composite's definition and applies its rules to the
        /// components by position, passing null as each component's reference.
        /// </summary>
        private void ApplyCompositeRules(JJr composite, Jtv element, int ruleIndex, Jtr standard)
        {
            if (element == null)
            {
                return;
            }

            var jto = standard.M(element.ls());
            var joi = this.ParseRules(jto.o(), ruleIndex);
            if (joi == null)
            {
                return;
            }

            for (var i = 0; i < composite.t(); i++)
            {
                var component = (Jtu)composite.X(i);
                ApplyRule(component, null, joi, i, standard);
            }
            
        }

        /// <summary>
        /// Picks the code value for an element. The first code set whose match passes for the
        /// current set name, segment id, segment ordinal and element ordinal wins. Inside a
        /// composite, the composite's ordinal is the element ordinal and the component's own
        /// ordinal is the code-set ordinal; outside one, the latter is 0.
        /// </summary>
        private void ApplyCodeSet(Jtu element, Jtv reference, Jtf codeList)
        {
            var joi = codeList.S();
            if (joi.Count == 0)
            {
                return;
            }
            
            var text = ((this.currentSet == null) ? "" : this.currentSet.w());
            var text2 = ((this.currentSegment == null) ? "" : this.currentSegment.j());
            var num = ((this.currentSegment == null) ? 0 : this.currentSegment.k());
            for (var i = 0; i < joi.Count; i++)
            {
                var jtq = (Jtq)joi[i];
                var ordinal = reference.lc();
                var codeSetOrdinal = 0;
                if (currentComposite != null)
                {
                    ordinal = currentComposite.lc();
                    codeSetOrdinal = reference.lc();
                }

                if (jtq.M(text, text2, num, ordinal, codeSetOrdinal))
                {
                    element.lK(jtq.w());
                    return;
                }
            }
        }

        /// <summary>
        /// index is 1-based, so index 3 selects ruleTexts[2]. Zero, a negative value, an index past
        /// the end or an empty entry gives the shared noRules.
        /// </summary>
        private Joi ParseRules(Joi ruleTexts, int index)
        {
            if (index > 0)
            {
                if (!(ruleTexts.Count < index))
                {
                    var text = (string)ruleTexts[index - 1];
                    if (text != null && text.Length > 0)
                    {
                        return JxB.u(text);
                    }

                }
            }

            return noRules;
        }

        /// <summary>
        /// Builds a syntax rule whose references use the prefix-plus-position names that elements
        /// get. For standard id 1, each position text first passes through JqY.UO(text, 0, 2).
        /// </summary>
        private JtN BuildSyntaxRule(Jxx note, Jtr standard, string prefix)
        {
            var jtN = new JtN();
            jtN.n(this.MapRuleType(note.E()));
            var num = note.P();
            for (var i = 0; i < num; i++)
            {
                var text = note.w(i);
                if (standard.j() == 1)
                {
                    text = JqY.UO(text, 0, 2);
                }
                
                jtN.j(Jwq.R(prefix, Jwq.w(text)));

            }

            return jtN;
        }

        /// <summary>
        /// Keeps types 1 to 7 unchanged and maps any other value to 0.
        /// </summary>
        private int MapRuleType(int type)
        {
            switch (type)
            {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                case 4:
                    return 4;
                case 5:
                    return 5;
                case 6:
                    return 6;
                case 7:
                    return 7;
                default:
                    return 0;
            }

        }

        /// <summary>
        /// lW and lA take the reference's value when it is non-negative, otherwise the element
        /// definition's. With a code list, jtf.i() sets the default, and ApplyCodeSet may replace
        /// it with the first matching code set's value.
        /// </summary>
        private Jwu BuildElement(string name, Jta definition, Jtv reference, Jtr standard)
        {
            var jtu = new Jtu();
            jtu.V(name);
            jtu.lQ(Jwq.u(definition.w()));
            
            if (!(reference.lb() < 0))
            {
                jtu.lW(reference.lb());
            }
            else
            {
                jtu.lW(definition.H());
            }

            if (!(reference.lA() < 0))
            {
                jtu.lA(reference.lA());
            }
            else
            {
                jtu.lA(definition.o());
            }

            jtu.B(reference.lW());
            jtu.o(JxM.Wp(reference, definition) ? 1 : 0);
            var jtf = standard.w(reference.ls());
            if (jtf != null)
            {
                jtu.lK(jtf.i());
                this.ApplyCodeSet(jtu, reference, jtf);
            }

            return jtu;
        }

        /// <summary>
        /// currentComposite stays set while the components are built, so ApplyCodeSet can use the
        /// composite's ordinal. Components are named from the composite id and their 1-based
        /// position.
        /// </summary>
        private Jwu BuildComposite(Jtv reference, Jtr standard)
        {
            this.currentComposite = reference;
            var jto = standard.M(reference.ls());
            if (jto == null)
            {
                
                throw Jwq.dY("Could not find composite " + reference.ls());
            }

            var jJr = new JJr();
            jJr.V(reference.ls());
            jJr.B(reference.lW());
            jJr.o(JxM.Wh(reference, jto) ? 1 : 0);
            var joi = jto.Y();
            for (var i = 0; i < joi.Count; i++)
            {
                var jtv = (Jtv)joi[i];

                jJr.w((Jtu)this.BuildElement(Jwq.R(jJr.M(), i + 1), standard.a(jtv.ls()), jtv, standard));
            }

            var joi2 = jto.D();
            for (var j = 0; j < joi2.Count; j++)
            {
                var jxx = (Jxx)joi2[j];
                var jtN = this.BuildSyntaxRule(jxx, standard, reference.ls());
                jJr.n(jtN);
            }

            this.currentComposite = null;
            return jJr;
        }
        
        /// <summary>
        /// Ids other than 0, 1 and 3 give 'Unknown'.
        /// </summary>
        private string StandardName(int sigId)
        {
            switch (sigId)
            {
                case 1:
                    return "EFACT";
                case 0:
                    return "X12";
                case 3:
                    return "TRADACOMS";
                default:
                    return "Unknown";
            }
        }

        private static bool HasDotMarker(Jxd segment)
        {
            var marker = segment.M();
            if (marker == 46)
            {
                return true;
            }

            return false;
        }
        
        public static bool WJ(Jxd segment, Jxw definition)
        {
            var num = segment.M();
            var requirement = segment.a();
            return JxM.WZ(num, requirement);
        }
        
        public static bool Wp(Jtv reference, Jta definition)
        {
            var eh = reference.eh();
            var eZ = reference.eZ();
            return JxM.WZ(eh, eZ);
        }
        
        public static bool Wh(Jtv reference, Jto composite)
        {
            var eh = reference.eh();
            var eZ = reference.eZ();
            return JxM.WZ(eh, eZ);
        }
        

        /// <summary>
        /// With marker 0 the requirement decides: 'M' gives true, and anything else gives false, an
        /// unset '\0' counting as 'O'. Marker 33 always gives true, and any other marker gives
        /// false.
        /// </summary>
        public static bool WZ(int marker, char requirement)
        {
            if (marker == 0)
            {
                if (requirement == '\0')
                {
                    requirement = 'O';
                }

                if (requirement == 'M')
                {
                    return true;
                }

                return false;
            }

            if (marker == 33)
            {
                return true;
            }

            return false;
        }
    }
}
