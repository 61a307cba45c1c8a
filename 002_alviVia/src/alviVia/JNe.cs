/*
 * Pairs a key object, held as either a JNz or a JNv, with a binding signature and a list of
 * further signatures. Keys arrive through E, X, o, V or F. t then runs Qc on the signatures whose
 * first 8 fe() bytes match a given key's L output, and it records the outcome in state. o, V and F
 * build a new JKP per source signature, whereas u hands the same list entries to another instance.
 */
using System;
using System.Threading.Tasks;
using alviVia;

namespace alviVia
{
	sealed class JNe:Jqr, ICloneable
	{
		/// <summary>
		/// Null until E, X, o, V or F sets it; methods that call into it, such as g, q, E and B,
		/// throw NullReferenceException before then.
		/// </summary>
		private JNa publicKey = null;
		private int state = 1;
		private JKP bindingSignature = new JKP();
		private Joi signatures = new Joi();
		private alviVia.JoP keyIdHex = new alviVia.JoP();
		private alviVia.JoP fingerprintHex = new alviVia.JoP();
		
		public JNe():base()
		{
			state = 1;
			
			bindingSignature.F();
			
			publicKey = null;
		}
		
		public void E(int type, object data, byte flag, int size, uint time, string text)
		{
			publicKey = new JNz();
			JNz key = ((JNz) (object) publicKey);
			key.q(type);
			key.Ns(data);
			key.i(flag);
			key.Y(size);
			key.S((int) time);
			key.o(text);
		}
		
		public void X(JNa source)
		{
			if (source.D() == 7)
			{
				publicKey = new JNz();
			}
			else
			{
				publicKey = new JNv();
			}
			publicKey.IG(source);
		}
		
		public JNa M()
		{
			return publicKey;
		}
		
		public void w(JKP signature)
		{
			bindingSignature.i(signature.R(), signature.i());
		}
		
		public bool a()
		{
			return bindingSignature.fX();
		}
		
		public int S()
		{
			return bindingSignature.fh();
		}
		
		public bool k()
		{
			return publicKey.D() == 7;
		}
		
		public void n(JKP signature)
		{
			this.signatures.Add(signature);
		}
		
		public void C(Joi target)
		{
			if (!JNh.a(bindingSignature))
			{
				target.Add(bindingSignature);
			}
			
			for (int k = 0; k < this.signatures.Count; k++)
			{
				JNN packet = (JNN) this.signatures[k];
				target.Add(packet);
			}
		}
		
		public void t(JNr key, string password, uint expiration)
		{
			bindingSignature.H(expiration);
			
			bindingSignature.Ac(key, password, M());
		}
		
		public string g()
		{
			keyIdHex.H();
			alviVia.JoP buffer = new alviVia.JoP();
			publicKey.L(buffer);
			Jiu.i(buffer.t(), buffer.L(), keyIdHex);
			return keyIdHex.F();
		}
		
		public void j(alviVia.JoP target)
		{
			publicKey.n(target);
		}
		
		public void Y(string name, alviVia.JoP target)
		{
			publicKey.i(name, target);
		}
		
		/// <summary>
		/// Only a key whose D() is 7 is accepted; any other throws Jqo 128 before the cast to JNz
		/// could fail.
		/// </summary>
		public async Task M(string passphrase)
		{
			if (publicKey.D() != 7)
			{
				throw new Jqo(128, Jiu.YP(128));
			}
			
			JNz key = ((JNz) (object) publicKey);
			await key.F(passphrase);
		}
		
		public void S(alviVia.JoP source)
		{
			publicKey.B(source);
		}
		
		public string q()
		{
			fingerprintHex.H();
			alviVia.JoP buffer = new alviVia.JoP();
			publicKey.n(buffer);
			Jiu.i(buffer.t(), buffer.L(), fingerprintHex);
			return fingerprintHex.F();
		}
		
		public int E()
		{
			return publicKey.w();
		}
		
		public long B()
		{
			return publicKey.C();
		}
		
		public uint aM()
		{
			return bindingSignature.fO();
		}
		
		/// <summary>
		/// State 2 or 4 means checking is done, and the call returns at once. A false Qc on the
		/// binding signature or on any matching list signature throws Jqo 119 and leaves state
		/// unchanged. List signatures that don't match are skipped.
		/// </summary>
		public void t(JNa key)
		{
			if (state != 2 && state != 4)
			{
				if (JNh.a(bindingSignature))
				{
					//That's ok for Subkeys
					state = 4;
				}
				else
				{
					alviVia.JoP keyId = new alviVia.JoP();
					
					key.L(keyId);
					// Only signatures whose issuer matches the first 8 bytes of the primary key's
					// ID are checked. If the binding signature is skipped, the state becomes 0 so
					// it can be checked again.
					bool bindingMatched = keyId.H(bindingSignature.fe(), 8);
					if (bindingMatched)
					{
						//That's our Public-Key
						if (!bindingSignature.Qc(key, publicKey))
						{
							throw new Jqo(119, "Subkey signature is not valid!");
						}
					}
					
					//Check all the other Subkeys if there are any
					for (int index = 0; index < this.signatures.Count; index++)
					{
						JKP signature = (JKP) this.signatures[index];
						if (keyId.H(signature.fe(), 8))
						{
							// Found the Public-Key used to create the signature
							if (!signature.Qc(key, publicKey))
							{
								throw new Jqo(119, "Subkey signature is not valid!");
							}
						}
					}
					
					state = bindingMatched ? 2 : 0;
				}
			}
		}
		
		/// <summary>
		/// True as soon as one list signature's w() is 40; the binding signature is not looked at.
		/// </summary>
		public bool aa()
		{
			for (int k = 0; k < this.signatures.Count; k++)
			{
				JKP signature = (JKP) this.signatures[k];
				if (signature.w() == 40)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Example: created 1,000,000 and lifetime 3600 give a limit of 1,000,000 + 3,600,000 =
		/// 4,600,000, so this is true once Jiu.q() exceeds that. A lifetime of 0 never reports
		/// true.
		/// </summary>
		public bool aN()
		{
			long created = B();
			long lifetime = this.aM();
			return lifetime > 0 && Jiu.q() > created + lifetime * 1000L;
		}
		
		/// <summary>
		/// Passes each entry of this list to target's Add as it is, whereas o, V and F build a new
		/// JKP per signature.
		/// </summary>
		public void u(JNe target)
		{
			Joi targetSignatures = target.signatures;
			Joi ownSignatures = this.signatures;
			
			targetSignatures.Clear();
			for (int index = 0; index < ownSignatures.Count; index++)
			{
				targetSignatures.Add((JNN) ownSignatures[index]);
			}
		}
		
		/// <summary>
		/// If source has no key, this object's current key stays. The new signatures are appended
		/// to whatever this list already holds. V does the same, with an awaited t in place of R.
		/// </summary>
		public void o(JNe source, string passphrase)
		{
			state = source.state;
			
			if (source.publicKey != null)
			{
				publicKey = new JNz();
				JNz key = ((JNz) (object) publicKey);
				key.k(source.publicKey);
				key.R(passphrase);
			}
			
			this.w(source.bindingSignature);
			
			for (int index = 0; index < source.signatures.Count; index++)
			{
				JKP target = new JKP();
				
				JKP original = (JKP) source.signatures[index];
				
				target.i(original.R(), original.i());
				
				this.signatures.Add(target);
			}
		}
		
		public async Task V(JNe source, string passphrase)
		{
			this.state = source.state;
			
			if (source.publicKey != null)
			{
				this.publicKey = new JNz();
				JNz key = ((JNz) (object) this.publicKey);
				key.k(source.publicKey);
				await key.t(passphrase).ConfigureAwait(false);
			}
			
			this.w(source.bindingSignature);
			
			for (int index = 0; index < source.signatures.Count; index++)
			{
				JKP target = new JKP();
				
				JKP original = (JKP) source.signatures[index];
				
				target.i(original.R(), original.i());
				
				this.signatures.Add(target);
			}
		}
		
		override public object Clone()
		{
			JNe copy = new JNe();
			
			this.F(copy, false);
			
			return copy;
		}
		
		/// <summary>
		/// publicOnly only matters when D() is 7: it makes the copy a JNv filled by k instead of a
		/// JNz filled by IG. Keys of any other type become a JNv through IG. Clone passes false, so
		/// its copy keeps a JNz.
		/// </summary>
		public void F(JNe target, bool publicOnly)
		{
			target.state = state;
			
			if (publicKey != null)
			{
				int packetType = publicKey.D();
				if (packetType == 7)
				{
					if (publicOnly)
					{
						target.publicKey = new JNv();
						target.publicKey.k(publicKey);
					}
					else
					{
						target.publicKey = new JNz();
						((JNz) (object) target.publicKey).IG((JNz) (object) publicKey);
					}
				}
				else
				{
					target.publicKey = new JNv();
					target.publicKey.IG(publicKey);
				}
			}
			
			target.w(bindingSignature);
			
			for (int index = 0; index < this.signatures.Count; index++)
			{
				JKP copy = new JKP();
				
				JKP original = (JKP) this.signatures[index];
				
				copy.i(original.R(), original.i());
				
				target.signatures.Add(copy);
			}
		}
	}
}
