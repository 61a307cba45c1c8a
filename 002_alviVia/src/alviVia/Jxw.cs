/*
 * Segment definition filled by JxB.a. It holds a name and an element list that S() returns live
 * for JxB.Y to append to. Syntax notes are added by S(Jxx) and read through g(). Mask strings are
 * added by C and read through M(), where JxM.ParseRules picks one by 1-based index.
 */
namespace alviVia
{
    internal sealed class Jxw : Jqr
    {
        private string name;
        private Joi elements;
        private Joi syntaxRules;
        private Joi masks;

        public Jxw()
        {
            this.name = "";
            this.elements = new Joi();
            this.syntaxRules = new Joi();
            this.masks = new Joi();
        }

        public Jxw(string a)
        {
            this.name = "";
            this.elements = new Joi();
            this.syntaxRules = new Joi();
            this.masks = new Joi();
            this.name = a;
        }
        
        public string n()
    {
         return this.name;
    }
        
        public Joi S()
    {
         return this.elements;
    }
        
        public Joi g()
    {
         return this.syntaxRules;
    }
        
        public Joi M()
    {
         return this.masks;
    }

        public void S(Jxx a)
    {
        this.syntaxRules.Add(a);
    }
        
        public void C(string a)
{
    this.masks.Add(a);
}
}
}
