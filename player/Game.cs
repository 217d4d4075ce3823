// The host's part of Unity's player for TelmeLor: the scenes of the build settings, the data folder, the frame loop,
// and the touch and screen of the device as text commands (call, show, wait, quit).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Player
{
	/// <summary>
	/// Runs text commands against the objects Host holds. The only state kept between commands is
	/// the object on which the last drag began.
	/// </summary>
	public sealed class Game
	{
		public const string k_startupScene = "Startup";

		/// <summary>
		/// Set by a call to OnBeginDrag. OnDrag and OnEndDrag calls look only at this object, so
		/// they find nothing until a drag has begun.
		/// </summary>
		private GameObject m_dragObject;

		public Game(string dataFolder)
		{
			Host.DataPath = dataFolder;
			Host.RegisterScene(k_startupScene, typeof(TelmeLor.GameStartupLocalDirector), typeof(AnimationAutoDestroy));
			Host.RegisterScene(TelmeLor.SceneIdentifiers.k_mainMenu, typeof(TelmeLor.MainMenuLocalDirector), typeof(FPSDisplay), typeof(FrameworkOverlay.DebugComponent), typeof(FrameworkOverlay.CrossPromoView), typeof(ShopButton));
			Host.RegisterScene(TelmeLor.SceneIdentifiers.k_theme, typeof(TelmeLor.ThemeLocalDirector));
			Host.RegisterScene(TelmeLor.SceneIdentifiers.k_linkPix, typeof(LinkPix.PuzzleLocalDirector), typeof(BoardLayout));
			Host.RegisterScene(TelmeLor.SceneIdentifiers.k_shop, typeof(TelmeLor.ShopLocalDirector));
			Host.RegisterScene(FrameworkOverlay.OverlayLocalDirector.k_overlayScene, typeof(FrameworkOverlay.OverlayLocalDirector));
		}

		public string ActiveScene => Host.ActiveScene;

		public void Start()
		{
			SceneManager.LoadScene(k_startupScene);
		}

		public void Frame(float deltaTime)
		{
			Host.Frame(deltaTime);
		}

		// Runs one command line; returns what it prints. `wait` is left to the caller's frame loop.
		public string Execute(string line)
		{
			// Words are split on spaces with empty entries dropped, so extra spaces are harmless,
			// but no argument can contain a space.
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return string.Empty;
			}
			switch (words[0])
			{
				case "show":
					return Show();
				case "call":
					// For "call PuzzleView.OnZoomSliderChanged 0.5", the target is
					// "PuzzleView.OnZoomSliderChanged" and the arguments are ["0.5"].
					return words.Length < 2 ? "usage: call <Component>[@<object>].<Method> [args]" : Call(words[1], words.Skip(2).ToArray());
				default:
					return "unknown command: " + words[0];
			}
		}

		public string Show()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("scene " + Host.ActiveScene);
			foreach (GameObject gameObject in Host.Objects.Where(o => o.activeInHierarchy))
			{
				builder.Append(PathOf(gameObject.transform));
				// Takes the text of the first enabled TMP_Text or TMP_InputField. Components that
				// are not a Behaviour give null for enabled, and null is not false, so they count
				// as enabled.
				string text = Host.ComponentsOf(gameObject).Where(c => (c as Behaviour)?.enabled != false).Select(c => (c as TMP_Text)?.text ?? (c as TMP_InputField)?.text).FirstOrDefault(t => t != null);
				if (!string.IsNullOrEmpty(text))
				{
					builder.Append(": ").Append(text);
				}
				builder.AppendLine();
			}
			foreach (string label in Host.Labels)
			{
				builder.AppendLine("label: " + label);
			}
			return builder.ToString();
		}

		private static string PathOf(Transform transform)
		{
			// Builds the path from the root down, e.g. "Canvas/Board/Cell_3".
			return transform.parent == null ? transform.gameObject.name : PathOf(transform.parent) + "/" + transform.gameObject.name;
		}

		private string Call(string target, string[] args)
		{
			int dot = target.LastIndexOf('.');
			if (dot <= 0)
			{
				return "usage: call <Component>[@<object>].<Method> [args]";
			}
			string methodName = target.Substring(dot + 1);
			string componentName = target.Substring(0, dot);
			string objectName = null;
			int at = componentName.IndexOf('@');
			if (at >= 0)
			{
				objectName = componentName.Substring(at + 1);
				componentName = componentName.Substring(0, at);
			}

			// A scene's component (a drag's events go to the object where it began), else the device's back key
			bool dragging = methodName == "OnDrag" || methodName == "OnEndDrag";
			// When several objects match, the last one in Host.Objects wins.
			object component = Host.Objects
				.Where(o => o.activeInHierarchy && (objectName == null || o.name == objectName) && (!dragging || o == m_dragObject))
				.SelectMany(o => Host.ComponentsOf(o))
				.LastOrDefault(c => IsNamed(c.GetType(), componentName));
			// Only this exact target reaches the fallback, so naming an object with @ never does.
			if (component == null && target == "InputService.OnBackPressed")
			{
				component = CoreFramework.GlobalDirector.Service<CoreFramework.InputService>();
			}
			if (component == null)
			{
				return "no active " + componentName + (objectName == null ? string.Empty : "@" + objectName);
			}
			if (methodName == "OnBeginDrag")
			{
				m_dragObject = ((Component)component).gameObject;
			}

			// The first overload whose parameter count fits is invoked; later ones are not tried.
			foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == methodName))
			{
				ParameterInfo[] parameters = method.GetParameters().Where(p => p.ParameterType != typeof(PointerEventData)).ToArray();
				// PointerEventData parameters are filled by the player and are not counted, so
				// M(int a, int b = 2) accepts one or two arguments.
				if (args.Length > parameters.Length || args.Length < parameters.Count(p => !p.IsOptional))
				{
					continue;
				}
				int next = 0;
				object result;
				try
				{
					object[] values = method.GetParameters().Select(p => p.ParameterType == typeof(PointerEventData) ? new PointerEventData()
						: next < args.Length ? Convert(args[next++], p.ParameterType) : p.DefaultValue).ToArray();
					result = method.Invoke(component, values);
				}
				catch (Exception exception)
				{
					// An argument of the wrong type, or the method's own failure, is this line's error: the player reads on
					return "error: " + (exception is TargetInvocationException ? exception.InnerException : exception).Message;
				}
				// Methods that return a value print "= " followed by it; a null result prints just
				// "= ".
				return method.ReturnType == typeof(void) ? string.Empty : "= " + result;
			}
			return "no public " + methodName + " with " + args.Length + " arguments on " + component.GetType().Name;
		}

		private static bool IsNamed(Type type, string name)
		{
			// Base classes match too, so a name such as "MonoBehaviour" finds any component
			// derived from it.
			for (; type != null; type = type.BaseType)
			{
				if (type.Name == name)
				{
					return true;
				}
			}
			return false;
		}

		private static object Convert(string value, Type type)
		{
			if (type.IsEnum)
			{
				// Enum names are matched ignoring case, so "shop" gives GameScenes.Shop.
				return Enum.Parse(type, value, true);
			}
			// The invariant culture keeps "0.5" meaning one half whatever the machine's locale.
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
