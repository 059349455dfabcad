// Stand-in for Unity's engine (UnityEngine): Application, Screen, Input, Time, Debug (standard error), Resources (text files), SystemInfo. No device.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>
		/// Unlike Unity's platform folder, this is the GAME_DATA_PATH setting or a BubbleShooter
		/// folder under local application data (else temp), created if missing.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p))
				{
					string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					p = Path.Combine(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root, "BubbleShooter");
				}
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static void LoadLevel(string name)
		{
			int i = Host.SceneIndex(name);
			if (i < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			else Host.RequestLoad(i);
		}

		public static void LoadLevel(int index) { Host.RequestLoad(index); }

		public static void Quit()
		{
			Host.SendAll("OnApplicationQuit");
			Host.quitRequested = true;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Settable here, unlike Unity's read-only size.
		/// </summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;
		public static int sleepTimeout { get; set; }
		public static bool showCursor { get; set; } = true;
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		public static Vector3 mousePosition { get { return Host.mouse; } }
		public static bool GetMouseButton(int button) { return Host.held[button]; }
		public static bool GetMouseButtonDown(int button) { return Host.down[button]; }
		public static bool GetMouseButtonUp(int button) { return Host.up[button]; }
		public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key); }
	}

	public static class Time
	{
		public static float time { get { return (float)Host.time; } }
		public static float deltaTime { get { return Host.step; } }
		public static float fixedDeltaTime { get { return Host.step; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> placeholders = new Dictionary<string, GameObject>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string ext in new[] { ".xml", ".txt" })
			{
				string f = Path.Combine(root, path + ext);
				if (File.Exists(f) && type.IsAssignableFrom(typeof(TextAsset)))
					return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(f) };
			}
			// A missing GameObject gives a blank placeholder prefab, one per path, where Unity
			// gives null; it still gives null when the path's folder exists.
			if (!type.IsAssignableFrom(typeof(GameObject)) || Directory.Exists(Path.GetDirectoryName(Path.Combine(root, path)))) return null;
			if (!placeholders.TryGetValue(path, out GameObject g) || g == null)
				placeholders[path] = g = Host.MakePrefab(new GameObject(Path.GetFileName(path)));
			return g;
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] h = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(h).ToLowerInvariant();
			}
		}
	}
}
