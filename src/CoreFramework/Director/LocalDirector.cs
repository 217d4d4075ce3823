using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Root of a scene: registers the scene's factories, starts once the global services are ready,
	/// updates its controllers and disposes them when the scene unloads
	/// </summary>
	public abstract class LocalDirector : MonoBehaviour
	{
		protected FactorySupplier m_factorySupplier;

		private readonly List<Controller> m_controllers = new List<Controller>();

		public T GetFactory<T>() where T : Factory
		{
			return m_factorySupplier.GetFactory<T>();
		}

		protected virtual void Awake()
		{
			m_factorySupplier = new FactorySupplier(this);
			OnRegisteringLocalServices();
		}

		protected virtual void Start()
		{
			GlobalDirector.CallWhenReady(OnGlobalDirectorReady);
		}

		protected virtual void OnRegisteringLocalServices()
		{
		}

		protected virtual void StartInitialisedState()
		{
		}

		protected virtual void Update()
		{
			for (int i = 0; i < m_controllers.Count; ++i)
			{
				m_controllers[i].Update();
			}
		}

		protected virtual void OnDestroy()
		{
			List<Controller> controllers = new List<Controller>(m_controllers);
			m_controllers.Clear();
			foreach (Controller controller in controllers)
			{
				controller.OnDispose();
			}
		}

		internal void RegisterController(Controller controller)
		{
			m_controllers.Add(controller);
		}

		private void OnGlobalDirectorReady()
		{
			m_factorySupplier.CompleteInitialisation();
			StartInitialisedState();
		}
	}
}
