using System.Reflection;

namespace alviVia
{
	///<summary>
	///Completes the request through the application instance's CompleteRequest method.
	///</summary>
	internal class Bht : BhB
	{
		/// <summary>
		/// Guards the lookup of the CompleteRequest method.
		/// </summary>
        private object syncRoot = new object();
        /// <summary>
        /// Holds the classic HttpApplication object, whose CompleteRequest is called by reflection.
        /// </summary>
        private object application = null;
		private MethodInfo completeRequestMethod = null;
		public Bht(
			object application)
		{
			this.application = application;
		}

        /// <summary>
		/// Signals that processing of the request has been completed.
		/// </summary>
        public override void pQ()
        {
            if (application != null)
            {
                // Double-checked lookup: the lock is taken only until the method is found. If it
                // is not found, every call looks it up again.
                if (this.completeRequestMethod == null)
                {
                	lock (this.syncRoot)
                	{
                		if (this.completeRequestMethod == null)
                		{
							this.completeRequestMethod = application.GetType().GetMethod("CompleteRequest");
                		}
                	}
                }

                if (this.completeRequestMethod != null)
                {
                	this.completeRequestMethod.Invoke(application, null);
                }
            }
        }
	}
}
