/*
 * Holds one segment reference of a message set as read by JxB.n: marker, requirement character,
 * mask index, ordinal and maximum use. Defaults are maximum use 1, mask 0 (no rules in
 * JxM.ParseRules) and ordinal 0, which JxB.n replaces with an implicit or explicit ordinal.
 */
namespace alviVia
{
    internal sealed class Jxd : Jxt
    {
        /// <summary>
        /// Stores the code of the char given to a(char); JxM compares it with 0, 33 and 46.
        /// </summary>
        private int marker;
        private int mask;
        private int ordinal;
        private char requirement;
        private int maxUse;
        private bool option;

        public Jxd()
        {
            this.maxUse = 1;
            this.mask = 0;
            this.ordinal = 0;
            this.option = false;
        }

        public int M()
        {
            return this.marker;
        }

        public void a(char c)
        {
            this.marker = c;
        }

        public char a()
        {
            return this.requirement;
        }

        public void o(char c)
        {
            this.requirement = c;
        }

        public int S()
        {
            return this.mask;
        }

        public void w(int c)
        {
            this.mask = c;
        }

        public int k()
        {
            return this.ordinal;
        }

        public void n(int c)
        {
            this.ordinal = c;
        }

        public int g()
        {
            return this.maxUse;
        }

        public void S(int c)
        {
            this.maxUse = c;
        }

        public void B(bool c)
        {
            this.option = c;
        }
    }
}
