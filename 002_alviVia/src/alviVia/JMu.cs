namespace alviVia
{
	internal sealed class JMu : Cr
	{
		public JMu(object owner) : base(null, owner)
		{
		}

		/// <summary>
		/// Each call creates a new JMh that references this instance.
		/// </summary>
		protected internal override ue Kf()
		{
			return new JMh(false, this);
		}
	}
}
