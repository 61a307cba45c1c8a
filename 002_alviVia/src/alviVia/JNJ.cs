/*
 * Holds a user ID with one self signature and a list of further signatures, each paired by
 * position with a status byte and a text note. M either makes an incoming signature the self
 * signature or files it in the list. k hands a key, a password and userId to the self signature's
 * Ac, and nS runs Qc on it and records the outcome in state. The self-signature readers return
 * fixed fallbacks whenever JNh.a reports true for it.
 */
using System;
using alviVia;
namespace alviVia
{
	sealed class JNJ:Jqr, System.ICloneable
	{
		/// <summary>
		/// 1 after construction or n, 2 once k initialises a self signature or nS accepts one, 4
		/// when nS finds JNh.a true for the self signature, or any status handed to M; nS does
		/// nothing at 2 or 4.
		/// </summary>
		private int state = 0;
		private JNS userId = new JNS();
		private JKP selfSignature = new JKP();
		private Joi signatures = new Joi();
		/// <summary>
		/// a adds one entry to each of signatures, signatureStates and signatureNotes, which keeps
		/// them aligned by index; H and S check the index against the state list, and z and k
		/// against the note list.
		/// </summary>
		private JoP signatureStates = new JoP();
		private Joe signatureNotes = new Joe();
		private alviVia.JoP keyIdBuffer = new alviVia.JoP();
		
		public JNJ():base()
		{
			state = 1;
			selfSignature.F();
		}
		
		public JNS j()
		{
			return userId;
		}
		
		public void n(JNS value)
		{
			((JNN) userId).i(((JNN) value).R(), value.i());
			state = 1;
		}
		
		public string w()
		{
			return userId.R();
		}
		
		public uint L()
		{
			return (JNh.a(selfSignature))?0:selfSignature.fO();
		}
		
		public void S(JoP target)
		{
			if (!JNh.a(selfSignature))
			{
				selfSignature.w(target);
			}
			else
			{
				target.w(Jiu.i());
			}
		}
		
		public void g(JoP target)
		{
			if (!JNh.a(selfSignature))
			{
				selfSignature.j(target);
			}
			else
			{
				target.w(Jiu.X());
			}
		}
		
		public void M(JoP target)
		{
			if (!JNh.a(selfSignature))
			{
				selfSignature.u(target);
			}
			else
			{
				target.B(JNP.Y, 4);
			}
		}
		
		public int n()
		{
			return (JNh.a(selfSignature))?0:selfSignature.fh();
		}
		
		public int k()
		{
			return (JNh.a(selfSignature))?0:selfSignature.fr();
		}
		
		public bool X()
		{
			return !JNh.a(selfSignature) && selfSignature.fX();
		}
		
		/// <summary>
		/// Example: the self signature's fv() is 2000. An incoming one with fv() 1000 makes V true
		/// and is appended through a. One with 3000, or an equal 2000, makes V false and replaces
		/// the self signature, with state taken from status. When JNh.a reports true for the
		/// current self signature, the incoming one replaces it.
		/// </summary>
		public void M(JKP signature, int status)
		{
			if (!JNh.a(selfSignature))
			{
				if (V(signature))
				{
					this.a(signature, status);
					return ;
				}
			}
			
			state = status;
			this.selfSignature.i(signature.R(), signature.i());
		}
		
		public void a(JKP signature, int status)
		{
			JKP copy = new JKP();
			
			copy.i(signature.R(), signature.i());
			
			signatures.Add(copy);
			
			signatureStates.S((byte) (status & 0xff));
			signatureNotes.mI("");
		}
		
		public bool t(JNJ other)
		{
			return V(other.selfSignature);
		}
		
		/// <summary>
		/// Also true when JNh.a reports true for the incoming signature but false for the self
		/// signature, so M then appends it rather than replacing.
		/// </summary>
		public bool V(JKP signature)
		{
			if (JNh.a(selfSignature))
			{
				return false;
			}
			else if (JNh.a(signature))
			{
				return true;
			}

			return this.selfSignature.fv() > signature.fv();
		}
		
		public void C(Joi target)
		{
			if (!JNh.a(selfSignature))
			{
				target.Add(selfSignature);
			}
			
			for (int index = 0; index < signatures.Count; index++)
			{
				JNN packet = (JNN) signatures[index];
				target.Add(packet);
			}
		}
		
		/// <summary>
		/// Only when JNh.a reports true for the self signature are its fields initialised and state
		/// set to 2; an existing one keeps its fields and just gets the new expiration before Ac.
		/// </summary>
		public void k(JNr key, string password, uint expiration)
		{
			if (JNh.a(selfSignature))
			{
				this.selfSignature.i(19);
				this.selfSignature.F(19);
				this.selfSignature.D(15);
				
				this.selfSignature.V(Jiu.X()[0]);
				
				state = 2;
			}
			
			this.selfSignature.H(expiration);
			
			this.selfSignature.Ac(key, password, userId);
		}
		
		public bool M()
		{
			return !JNh.a(selfSignature);
		}
		
		public long E()
		{
			return (JNh.a(selfSignature))?Jiu.q():selfSignature.fv();
		}
		
		public int q()
		{
			return (JNh.a(selfSignature))?1:selfSignature.n();
		}
		
		public int S()
		{
			return (JNh.a(selfSignature))?2:selfSignature.C();
		}
		
		public int F()
		{
			return signatures.Count;
		}
		
		public JKP L(int index)
		{
			if (index < 0 || index >= signatures.Count)
			{
				throw new Jqo(508, "Invalid index, should not happen!");
			}
			return (JKP) signatures[index];
		}
		
		public int H(int index)
		{
			if (index < 0 || index >= signatureStates.L())
			{
				throw new Jqo(508, "Invalid index, should not happen!");
			}
			return (signatureStates.t()[index]);
		}
		
		public void S(int index, int status)
		{
			if (index < 0 || index >= signatureStates.L())
			{
				throw new Jqo(508, "Invalid index, should not happen!");
			}
			signatureStates.w(index, (byte) (status & 0xff));
		}
		
		public string Y(int index)
		{
			this.keyIdBuffer.H();
			JKP signature = this.L(index);
			Jiu.i(signature.fe(), 8, this.keyIdBuffer);
			return this.keyIdBuffer.F();
		}
		
		public string z(int index)
		{
			if (index < 0 || index >= signatureNotes.t())
			{
				throw new Jqo(508, "Invalid index, should not happen!");
			}
			return signatureNotes.mQ(index);
		}
		
		public void k(int index, string value)
		{
			if (index < 0 || index >= signatureNotes.t())
			{
				throw new Jqo(508, "Invalid index, should not happen!");
			}
			signatureNotes.Qy(index, value);
		}
		
		public long ne(int index)
		{
			JKP signature = this.L(index);
			return signature.fv();
		}
		
		public int nn(int index)
		{
			JKP signature = this.L(index);
			return signature.w();
		}
		
		public int nU(int index)
		{
			JKP signature = this.L(index);
			return signature.n();
		}
		
		public int nA(int index)
		{
			JKP signature = this.L(index);
			return signature.C();
		}
		
		/// <summary>
		/// When Qc returns false, Jqo 119 is thrown before state changes, so a later call tries
		/// again.
		/// </summary>
		public void nS(JNa key)
		{
			if (state != 2 && state != 4)
			{
				if (JNh.a(selfSignature))
				{
					//Invalid certificate, but leave that to the user to handle
					state = 4;
				}
				else
				{
					if (!this.selfSignature.Qc(key, userId))
					{
						throw new Jqo(119, "UserId signature is not valid!");
					}
					state = 2;
				}
			}
		}
		
		override public object Clone()
		{
			JNJ copy = new JNJ();
			
			// n resets state to 1, so M has to come after it to pass this object's state along
			// with the self signature.
			copy.n(userId);
			
			copy.M(selfSignature, state);
			
			for (int k = 0; k < signatures.Count; k++)
			{
				JKP target = new JKP();
				
				JKP source = (JKP) signatures[k];
				
				target.i(source.R(), source.i());
				
				copy.signatures.Add(target);
			}
			
			copy.signatureStates.V(signatureStates.t(), signatureStates.L());
			
			for (int k = 0; k < signatureNotes.t(); k++)
			{
				copy.signatureNotes.QI(signatureNotes.mQ(k), signatureNotes.ml(k));
			}
			
			copy.keyIdBuffer.V(keyIdBuffer.t(), keyIdBuffer.L());
			
			return copy;
		}
	}
}
