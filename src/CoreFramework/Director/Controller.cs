namespace CoreFramework
{
	/// <summary>
	/// Logic owned by a LocalDirector: updated each frame and disposed when its scene unloads
	/// </summary>
	public abstract class Controller
	{
		protected LocalDirector m_localDirector;

		public Controller(LocalDirector localDirector)
		{
			m_localDirector = localDirector;
			if (localDirector != null)
			{
				localDirector.RegisterController(this);
			}
		}

		public virtual void Update()
		{
		}

		public virtual void OnDispose()
		{
		}
	}
}
