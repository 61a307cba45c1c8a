/*
 * Keeps one packet plus a list of signatures for it. R stores each signature as passed and X
 * appends those same entries to a caller's list. Clone instead refills a new packet, and a new JKP
 * per signature, through i from the originals' R() and i().
 */
using System;
using alviVia;

namespace alviVia
{
	sealed class JNB:Jqr, System.ICloneable
	{
		private JNf packet = new JNf();
		private Joi signatures = new Joi();
		
		public JNB():base()
		{
			packet.F();
		}
		
		internal void Y(JNf source)
		{
			this.packet.i(source.R(), source.i());
		}
		
		public JNf F()
		{
			return packet;
		}
		
		public void R(JKP signature)
		{
			this.signatures.Add(signature);
		}
		
		public void X(Joi target)
		{
			for (int k = 0; k < signatures.Count; k++)
			{
				JNN item = (JNN) signatures[k];
				target.Add(item);
			}
		}
		
		public override object Clone()
		{
			JNB copy = new JNB();
			copy.Y(this.packet);
			
			for (int k = 0; k < signatures.Count; k++)
			{
				JKP target = new JKP();
				
				JKP original = (JKP) signatures[k];
				
				target.i(original.R(), original.i());
				
				copy.signatures.Add(target);
			}
			
			return copy;
		}
	}
}
