/*
 * Holds an integer index, starting at zero, and two member objects created with each record.
 */
namespace alviVia
{
    internal sealed class StateRecord : Jqr
    {
        public int Index;
        public Joi Entries = new Joi();
        public JoP Parts = new JoP();
        public StateRecord()
        {
            Index = 0;
        }
    }

}
