using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

namespace TelmeLor.Tests
{
	/// <summary>
	/// One start of the game, as the player starts it, in an assembly load context of its own so that every start
	/// begins with fresh statics (as a new process would) while the data folder carries the player's progress.
	/// </summary>
	public sealed class GameRun : IDisposable
	{
		public const float k_frameStep = 1.0f / 30.0f;

		private static readonly string[] k_ownAssemblies = { "Player", "TelmeLor", "Stubs" };

		private readonly GameContext m_context = new GameContext();
		private readonly object m_game;
		private readonly StringWriter m_log = new StringWriter();
		private readonly TextWriter m_console = Console.Out;

		public GameRun(string dataFolder, bool serverReachable = true)
		{
			Console.SetOut(m_log);
			SetStatic("PlayFab.PlayFabStandIn", "Reachable", serverReachable);
			m_game = Activator.CreateInstance(Type("Player.Game"), dataFolder);
			Invoke("Start");
		}

		public static string NewDataFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "telmelor-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		public string Log => m_log.ToString();

		public string ActiveScene => (string)m_game.GetType().GetProperty("ActiveScene").GetValue(m_game);

		public string Execute(string line) => (string)Invoke("Execute", line);

		public void SetStatic(string typeName, string member, object value)
		{
			Type type = Type(typeName);
			FieldInfo field = type.GetField(member);
			if (field != null)
			{
				field.SetValue(null, value);
			}
			else
			{
				type.GetProperty(member).SetValue(null, value);
			}
		}

		public object GetStatic(string typeName, string member)
		{
			Type type = Type(typeName);
			FieldInfo field = type.GetField(member);
			return field != null ? field.GetValue(null) : type.GetProperty(member).GetValue(null);
		}

		/// <summary>The game's global service of that type (GlobalDirector.Service), for the calls no screen makes.</summary>
		public dynamic Service(string typeName)
		{
			return Type("CoreFramework.GlobalDirector").GetMethod("Service").MakeGenericMethod(Type(typeName)).Invoke(null, null);
		}

		/// <summary>Presses a button as the player's `call` command does, once its component is on screen.</summary>
		public bool Press(string target)
		{
			return WaitUntil(() => Execute("call " + target).Length == 0);
		}

		public void Wait(float seconds)
		{
			for (float time = 0.0f; time < seconds; time += k_frameStep)
			{
				Invoke("Frame", k_frameStep);
			}
		}

		/// <summary>Runs frames until the condition holds, for at most the given game time; returns whether it held.</summary>
		public bool WaitUntil(Func<bool> condition, float seconds = 60.0f)
		{
			for (float time = 0.0f; time < seconds; time += k_frameStep)
			{
				if (condition())
				{
					return true;
				}
				Invoke("Frame", k_frameStep);
			}
			return condition();
		}

		public void Dispose()
		{
			Console.SetOut(m_console);
			m_context.Unload();
		}

		/// <summary>A type of this start's own assemblies (the game, the player and the stand-ins).</summary>
		public Type Type(string name)
		{
			return m_context.Assemblies.Select(a => a.GetType(name)).First(t => t != null);
		}

		private object Invoke(string method, params object[] args)
		{
			return m_game.GetType().GetMethod(method).Invoke(m_game, args);
		}

		private sealed class GameContext : AssemblyLoadContext
		{
			public GameContext() : base(isCollectible: true)
			{
				foreach (string name in k_ownAssemblies)
				{
					LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name + ".dll"));
				}
			}

			protected override Assembly Load(AssemblyName assemblyName)
			{
				return k_ownAssemblies.Contains(assemblyName.Name) ? Assemblies.First(a => a.GetName().Name == assemblyName.Name) : null;
			}
		}
	}
}
