/*
 * Specializes the JxK reader for one Jwz format: limit comes from the format's ev(), and each
 * definition given to eW supplies a count through M(). While that count is positive, eQ compares
 * B() against it, and bN resets it to -1.
 */
using System;
using System.Threading.Tasks;

namespace alviVia
{
internal sealed class Jde : JxK 
{
      private int limit;
	
  private int expectedLength;
  
   private Jwz format;
	
 public Jde(Jwz format) {
		this.format = format;
		this.limit = this.format.ev();
		this.expectedLength = -1;
	}

	public override void eW(JxN definition) {
		base.eW(definition);
		if (definition != null) {
			this.expectedLength = definition.M();
		}
	}

    public override async Task eU()
    {
        if ((w() == 1) && (B() > 0))
        {
            await eI('\n');
        }

        await base.eU();
    }

    protected internal override bool eQ(char ch)
    {
        if (expectedLength > 0)
        {
            return B() == expectedLength;
        }

        return base.eQ(ch);
    }

	protected internal override bool eK(char ch) {
		return false;
	}

	protected internal override async Task bl(JdP input, char ch) {
      await base.bl(input, ch);
      if (B() == limit) {
        await bN(input, false);
      }
    }

    protected internal override async Task bN(JdP input, bool flag) {
      expectedLength = -1;
      await base.bN(input, flag);
    }

   protected internal override async Task eI(char ch) {
      await base.eI(ch);
      // When B() reaches 2 and u() is null, a() is handed to format.ec, the method JdM.yx also
      // feeds with the version, before n(format).
      if ((format != null) && (u() == null) && (B() == 2)) {
        format.ec(a());
        await n(format);
      }
    }
}
}
