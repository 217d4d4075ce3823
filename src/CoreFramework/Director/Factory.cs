namespace CoreFramework
{
	/// <summary>
	/// Creates objects for the director that owns it
	/// </summary>
	public abstract class Factory
	{
		protected LocalDirector m_ownerDirector;

		protected virtual void OnCompleteInitialisation()
		{
		}

		internal void SetOwner(LocalDirector ownerDirector)
		{
			m_ownerDirector = ownerDirector;
		}

		internal void CompleteInitialisation()
		{
			OnCompleteInitialisation();
		}
	}
}
