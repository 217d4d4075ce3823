/*
 * Keeps the game-wide services and factories in static state that outlives scenes.
 * CompleteInitialisation initialises the services in registration order, then the factories, then
 * marks the director ready and runs the callbacks queued with CallWhenReady. Only after that do
 * the runner's per-frame updates reach the services. Coroutines and timed callbacks run on that
 * same runner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Registry of the global services and factories. Services are created, then initialised together
	/// (CompleteInitialisation), then updated each frame by a runner object that survives scene loads
	/// </summary>
	public static class GlobalDirector
	{
		private const string k_runnerName = "GlobalDirector";

		private static readonly List<Service> s_services = new List<Service>();
		private static readonly FactorySupplier s_factorySupplier = new FactorySupplier(null);
		private static readonly Callback s_onReady = new Callback();
		private static GlobalDirectorRunner s_runner;
		private static bool s_ready;

		public static T Service<T>() where T : Service
		{
			foreach (Service service in s_services)
			{
				// Matches the exact type, or the type a service reports through GetBaseType, so a
				// subclass can be fetched by its base; the first match in registration order wins,
				// and null means none is registered.
				if (service.GetType() == typeof(T) || service.GetBaseType() == typeof(T))
				{
					return (T)service;
				}
			}

			return null;
		}

		public static T Factory<T>() where T : Factory
		{
			return s_factorySupplier.GetFactory<T>();
		}

		public static void RegisterService<T>() where T : Service, new()
		{
			foreach (Service registered in s_services)
			{
				// A second registration of the same concrete type is ignored.
				if (registered.GetType() == typeof(T))
				{
					return;
				}
			}

			T service = new T();
			s_services.Add(service);
			// Creates the runner if needed, so the service starts getting updates.
			GetRunner();

			if (s_ready)
			{
				InitialiseService(service);
			}
		}

		public static void RegisterFactory<T>() where T : Factory, new()
		{
			s_factorySupplier.RegisterFactory<T>();
		}

		public static void CompleteInitialisation()
		{
			for (int i = 0; i < s_services.Count; ++i)
			{
				InitialiseService(s_services[i]);
			}

			s_factorySupplier.CompleteInitialisation();
			// Set only after every service and factory is initialised, so UpdateServices skips
			// frames until then.
			s_ready = true;
			s_onReady.SafeInvoke();
		}

		public static void CallWhenReady(Action callback)
		{
			s_onReady.CallWhenTriggered(callback);
		}

		public static Coroutine WaitFor(float seconds, Action callback)
		{
			return ExecuteCoroutine(WaitForRoutine(seconds, callback));
		}

		public static Coroutine WaitForFrame(Action callback)
		{
			return ExecuteCoroutine(WaitForFrameRoutine(callback));
		}

		public static Coroutine ExecuteCoroutine(IEnumerator routine)
		{
			return GetRunner().StartCoroutine(routine);
		}

		public static void StopCoroutine(Coroutine routine)
		{
			GetRunner().StopCoroutine(routine);
		}

		internal static void UpdateServices()
		{
			if (!s_ready)
			{
				return;
			}

			for (int i = 0; i < s_services.Count; ++i)
			{
				s_services[i].ServiceUpdate();
			}
		}

		private static void InitialiseService(Service service)
		{
			if (!service.m_initialisationComplete)
			{
				// The flag is set before the call, so a service registered after readiness is not
				// initialised a second time.
				service.m_initialisationComplete = true;
				service.OnCompleteInitialisation();
			}
		}

		private static GlobalDirectorRunner GetRunner()
		{
			// Unity's null check also treats a destroyed runner as null, so a new one is made;
			// DontDestroyOnLoad keeps it across scene loads.
			if (s_runner == null)
			{
				GameObject runnerObject = new GameObject(k_runnerName);
				UnityEngine.Object.DontDestroyOnLoad(runnerObject);
				s_runner = runnerObject.AddComponent<GlobalDirectorRunner>();
			}

			return s_runner;
		}

		private static IEnumerator WaitForRoutine(float seconds, Action callback)
		{
			// Waits in scaled game time.
			yield return new WaitForSeconds(seconds);
			callback.SafeInvoke();
		}

		private static IEnumerator WaitForFrameRoutine(Action callback)
		{
			yield return null;
			callback.SafeInvoke();
		}
	}
}
