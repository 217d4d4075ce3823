// Stand-in for Unity's UnityEngine.Debug (engine not available here): the console is standard output, one line a message.
using System;
using System.Reflection;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Write("[Log] ", message);
		}

		public static void LogWarning(object message)
		{
			Write("[Warning] ", message);
		}

		public static void LogError(object message)
		{
			Write("[Error] ", message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write("[Log] ", string.Format(format, args));
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write("[Warning] ", string.Format(format, args));
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write("[Error] ", string.Format(format, args));
		}

		// The exception, its message and where it was thrown.
		public static void LogException(Exception exception)
		{
			// Unity logs the exception as given, with its whole stack trace; this stub first
			// unwraps TargetInvocationException and prints only the first line of the stack trace.
			while (exception is TargetInvocationException && exception.InnerException != null)
			{
				exception = exception.InnerException;
			}
			string where = string.Empty;
			if (exception.StackTrace != null)
			{
				string[] frames = exception.StackTrace.Split('\n');
				where = " " + frames[0].Trim();
			}
			Write("[Exception] ", exception.GetType().FullName + ": " + exception.Message + where);
		}

		private static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(prefix + text.Replace("\r\n", " ").Replace('\n', ' '));
		}
	}
}
