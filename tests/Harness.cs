// Boots the game through the example's scenes for each test, on a fresh engine, fresh statics and a fresh save folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
	static List<KeyValuePair<FieldInfo, object>> firstValues;

	// Returns the save folder (GAME_DATA_PATH); pass the one a former boot returned to restart on its save.
	public static string Boot(string dataPath = null)
	{
		Host.Reset();
		RestoreStatics();
		dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "bubble-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Scenes.StartServer();
		Scenes.Register();
		Host.LoadFirstScene("Main");
		Host.Run(Commands.settle);
		return dataPath;
	}

	public static string Do(params string[] commands)
	{
		return string.Join("\n", commands.Select(Commands.Execute).Where(o => o.Length > 0));
	}

	// The exceptions the game printed while the commands ran (the engine logs a script's exception and goes on).
	public static string Exceptions(params string[] commands)
	{
		TextWriter error = Console.Error;
		StringWriter seen = new StringWriter();
		Console.SetError(seen);
		try
		{
			Do(commands);
		}
		finally
		{
			Console.SetError(error);
		}
		return string.Join("\n", seen.ToString().Split('\n').Where(l => l.StartsWith("Exception:")));
	}

	// The game's statics and the plug-in stand-ins' (not the engine's, which Host.Reset resets; not the server's, which keeps running).
	static IEnumerable<FieldInfo> StaticFields()
	{
		IEnumerable<Type> types = typeof(GameManager).Assembly.GetTypes().Concat(typeof(iTween).Assembly.GetTypes()
			.Where(t => t.Namespace == null || !(t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("GameServer"))));
		foreach (Type t in types.Where(t => !t.ContainsGenericParameters && t != typeof(GameServer) && t.DeclaringType != typeof(GameServer)))
		{
			RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsLiteral && !f.IsInitOnly)
					yield return f;
			}
		}
	}

	static void RestoreStatics()
	{
		if (firstValues == null)
			firstValues = StaticFields().Select(f => new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null)))).ToList();
		else
			foreach (KeyValuePair<FieldInfo, object> p in firstValues)
				p.Key.SetValue(null, Copy(p.Value));
	}

	// A collection is restored as a new copy of its first contents, since the game fills them in place.
	static object Copy(object value)
	{
		if (value is Array array)
			return array.Clone();
		if (value == null || value is string || !(value is IEnumerable) || value.GetType().GetConstructor(Type.EmptyTypes) == null)
			return value;
		object copy = Activator.CreateInstance(value.GetType());
		if (value is IDictionary dictionary)
		{
			foreach (DictionaryEntry e in dictionary)
				((IDictionary)copy)[e.Key] = e.Value;
			return copy;
		}
		MethodInfo add = value.GetType().GetMethod("Add");
		if (add == null || add.GetParameters().Length != 1)
			return value;
		foreach (object item in (IEnumerable)value)
			add.Invoke(copy, new[] { item });
		return copy;
	}
}
