// Stands in for the Unity engine's Debug and LogType: messages go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		/// <summary>The host runs as the released player, not a development build.</summary>
		public static bool isDebugBuild => false;

		public static void Log(object message)
		{
			Write(LogType.Log, message, null);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(LogType.Log, string.Format(format, args), null);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message, null);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write(LogType.Warning, string.Format(format, args), null);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message, null);
		}

		/// <summary>
		/// The context object is ignored here, while Unity attaches it to the console entry so the
		/// editor can select that object.
		/// </summary>
		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message, null);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write(LogType.Error, string.Format(format, args), null);
		}

		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		private static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Log)
				Console.WriteLine(text);
			else
			{
				Console.Error.WriteLine(type + ": " + text);
				if (stackTrace != null)
					Console.Error.WriteLine(stackTrace);
			}
			Application.RaiseLog(text, stackTrace ?? string.Empty, type);
		}
	}
}
