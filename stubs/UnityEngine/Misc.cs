// Stand-in for the Unity engine (UnityEngine): Debug, Application, Screen, Time, SystemInfo, GUI, AndroidJavaClass, attributes, enums.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

	public enum FontStyle { Normal, Bold }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, LinuxPlayer = 13 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
		German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
		Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown
	}

	public static class Debug
	{
		public static void Log(object message) => Write(message, "", LogType.Log);
		public static void LogWarning(object message) => Write(message, "", LogType.Warning);
		public static void LogError(object message) => Write(message, "", LogType.Error);
		internal static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);

		// A line on standard output, then Application.logMessageReceived.
		static void Write(object message, string stackTrace, LogType type)
		{
			string text = message?.ToString() ?? "Null";
			Console.WriteLine(type == LogType.Exception ? text + "\n" + stackTrace : text);
			Application.Raise(text, stackTrace, type);
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		public static string persistentDataPath => Engine.DataPath;
		public static string identifier => Engine.Identifier;
		public static string version => Engine.Version;
		/// <summary>
		/// Always LinuxPlayer here; Unity reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage
		{
			get
			{
				var c = CultureInfo.CurrentUICulture;
				if (c.Name == "") return SystemLanguage.English;
				if (c.TwoLetterISOLanguageName == "zh") return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				var n = c.TwoLetterISOLanguageName == "nb" || c.TwoLetterISOLanguageName == "nn" ? "Norwegian" : new CultureInfo(c.TwoLetterISOLanguageName).EnglishName;
				return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.Unknown;
			}
		}
		public static int loadedLevel => Engine.loadedLevel;

		// The switch happens at the end of the current frame (of the next one when called between frames).
		public static void LoadLevel(int index) => Engine.RequestLevel(index, Engine.frame, null);
		// Progress stays 0 until the end of the next frame, when the scene switches.
		public static AsyncOperation LoadLevelAsync(int index)
		{
			var op = new AsyncOperation();
			Engine.RequestLevel(index, Engine.frame + 1, op);
			return op;
		}
		/// <summary>
		/// Only logs the address; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

		internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
		// Engine.Reset drops the handlers of scripts (they belong to objects that no longer exist).
		internal static void DropObjectHandlers()
		{
			foreach (var d in logMessageReceived?.GetInvocationList() ?? new Delegate[0])
				if (d.Target is Object) logMessageReceived -= (LogCallback)d;
		}
	}

	public static class Screen
	{
		public static int width => Engine.ScreenWidth;
		public static int height => Engine.ScreenHeight;
	}

	public static class Time
	{
		public static float time => (float)Engine.time;
		/// <summary>
		/// A fixed step scaled by timeScale, the same every frame; in Unity it is the measured
		/// length of the last frame.
		/// </summary>
		public static float deltaTime => Engine.FixedStep * timeScale;
		public static float timeScale { get; set; } = 1f;
	}

	public static class SystemInfo
	{
		public static int systemMemorySize
		{
			get
			{
				try
				{
					var line = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));
					return (int)(long.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) / 1024);
				}
				catch (Exception) { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
			}
		}
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static string deviceName => Environment.MachineName;
		public static string deviceModel => RuntimeInformation.OSArchitecture + " " + Environment.MachineName;
		public static string deviceUniqueIdentifier
		{
			get
			{
				uint h = 2166136261;
				foreach (char c in Environment.MachineName) h = (h ^ c) * 16777619;
				return h.ToString("x8");
			}
		}
	}

	public static class GUI
	{
		public static Color color = Color.white;
		// Pressed in the frame in which a touch begins inside it (GUI rectangles count y from the top).
		public static bool Button(Rect position, string text) => Engine.touches.Any(t => t.phase == TouchPhase.Began
			&& t.position.x >= position.x && t.position.x < position.x + position.width
			&& Engine.ScreenHeight - t.position.y >= position.y && Engine.ScreenHeight - t.position.y < position.y + position.height);
	}

	public static class GUILayout
	{
		/// <summary>
		/// Draws nothing and ignores its text, unlike Unity, which shows a label.
		/// </summary>
		public static void Label(string text) { }
	}

	// No Java here: the gallery picker answers from GALLERY_IMAGE, other calls are only logged.
	public class AndroidJavaClass : IDisposable
	{
		readonly string className;
		public AndroidJavaClass(string className) { this.className = className; }
		public void Dispose() { }
		public void CallStatic(string methodName, params object[] args)
		{
			if (className == "com.kakeragames.unimgpicker.Picker" && methodName == "show")
			{
				var receiver = GameObject.Find("Unimgpicker");
				var file = Environment.GetEnvironmentVariable("GALLERY_IMAGE");
				if (receiver == null) Debug.LogError("Unimgpicker object not found");
				else if (!string.IsNullOrEmpty(file) && File.Exists(file)) receiver.SendMessage("OnComplete", Path.GetFullPath(file));
				else receiver.SendMessage("OnFailure", "No photo picked (GALLERY_IMAGE is not set)");
			}
			else Debug.Log("AndroidJavaClass " + className + "." + methodName + " called");
		}
	}
}

namespace UnityEngine.SceneManagement
{
	// Placeholder: the scripts import this namespace; scenes are switched through Application.LoadLevel.
	public static class SceneManager { }
}

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}
