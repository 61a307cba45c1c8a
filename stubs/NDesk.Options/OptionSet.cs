// Stand-in for the NDesk.Options library (not served): its OptionSet and OptionException over the
// served Mono.Options, which carries the same option-parsing API under another namespace.
using System.Collections.Generic;

namespace NDesk.Options
{
    public class OptionSet : Mono.Options.OptionSet
    {
        /// <summary>Parses the arguments and returns the ones that matched no option.</summary>
        public new List<string> Parse(IEnumerable<string> arguments)
        {
            try
            {
                return base.Parse(arguments);
            }
            catch (Mono.Options.OptionException ex)
            {
                throw new OptionException(ex.Message, ex);
            }
        }
    }

    public class OptionException : System.Exception
    {
        public OptionException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
