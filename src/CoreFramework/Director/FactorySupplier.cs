using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// Holds the factories of a director; they are initialised once the global services are ready
	/// </summary>
	public sealed class FactorySupplier
	{
		private readonly LocalDirector m_ownerDirector;
		private readonly List<Factory> m_factories = new List<Factory>();
		private bool m_initialised;

		public FactorySupplier(LocalDirector ownerDirector)
		{
			m_ownerDirector = ownerDirector;
		}

		/// <summary>
		/// Returns the existing factory when one is already registered, so each type is created
		/// once; a factory added after initialisation is initialised at once.
		/// </summary>
		public T RegisterFactory<T>() where T : Factory, new()
		{
			T factory = GetFactory<T>();
			if (factory == null)
			{
				factory = new T();
				factory.SetOwner(m_ownerDirector);
				m_factories.Add(factory);

				if (m_initialised)
				{
					factory.CompleteInitialisation();
				}
			}

			return factory;
		}

		public T GetFactory<T>() where T : Factory
		{
			foreach (Factory factory in m_factories)
			{
				// The is test also matches subclasses, so the first registered factory assignable
				// to T is returned.
				if (factory is T typedFactory)
				{
					return typedFactory;
				}
			}

			return null;
		}

		internal void CompleteInitialisation()
		{
			// Runs only once; factories added later are initialised from RegisterFactory.
			if (m_initialised)
			{
				return;
			}

			m_initialised = true;
			for (int i = 0; i < m_factories.Count; ++i)
			{
				m_factories[i].CompleteInitialisation();
			}
		}
	}
}
