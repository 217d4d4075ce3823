using System;

namespace CoreFramework
{
	/// <summary>
	/// A global service, created and updated by the GlobalDirector
	/// </summary>
	public abstract class Service
	{
		internal bool m_initialisationComplete;

		public virtual void OnCompleteInitialisation()
		{
		}

		public virtual void ServiceUpdate()
		{
		}

		/// <summary>
		/// The type this service is fetched by through GlobalDirector.Service
		/// </summary>
		public virtual Type GetBaseType()
		{
			return GetType();
		}
	}
}
