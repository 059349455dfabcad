// Stand-in for Easy Save 2 (ES2): "file?tag=name[&encrypt=true&password=p]" paths under Application.persistentDataPath; a file is a JSON object of tags, each holding its value's JSON; encrypted values are AES with a PBKDF2 key from the password. No other ES2 formats or options.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Every call first turns its path into a file under the persistent data folder, plus a tag, an
/// encrypt flag and a password. Save reads the file's whole tag map, replaces one entry and
/// rewrites the file. Load throws KeyNotFoundException for a missing tag and decrypts any value
/// that starts with the "aes:" prefix before deserializing it.
/// </summary>
public static class ES2
{
	class Spec
	{
		public string file, tag = "", password;
		public bool encrypt;
	}

	static readonly JsonSerializerOptions fileFormat = new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	static Spec Parse(string path)
	{
		Spec s = new Spec();
		int q = path.IndexOf('?');
		s.file = Path.Combine(Application.persistentDataPath, q < 0 ? path : path.Substring(0, q));
		if (q >= 0)
			foreach (string pair in path.Substring(q + 1).Split('&')) {
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
				if (key == "tag") s.tag = value;
				else if (key == "encrypt") s.encrypt = value == "true";
				else if (key == "password") s.password = value;
			}
		return s;
	}

	static Dictionary<string, string> Read(string file)
	{
		return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
	}

	public static bool Exists(string path)
	{
		Spec s = Parse(path);
		return File.Exists(s.file) && (s.tag == "" || Read(s.file).ContainsKey(s.tag));
	}

	// Without a tag the value replaces the whole file, as ES2 does.
	public static void Save<T>(T value, string path)
	{
		Spec s = Parse(path);
		Dictionary<string, string> tags = s.tag == "" ? new Dictionary<string, string>() : Read(s.file);
		string json = JsonSerializer.Serialize(value);
		tags[s.tag] = s.encrypt ? "aes:" + Encrypt(json, s.password) : json;
		Directory.CreateDirectory(Path.GetDirectoryName(s.file));
		File.WriteAllText(s.file, JsonSerializer.Serialize(tags, fileFormat));
	}

	public static void Save<K, V>(Dictionary<K, V> value, string path)
	{
		Save<Dictionary<K, V>>(value, path);
	}

	public static T Load<T>(string path)
	{
		Spec s = Parse(path);
		Dictionary<string, string> tags = Read(s.file);
		if (!tags.TryGetValue(s.tag, out string stored))
			throw new KeyNotFoundException("ES2: no tag '" + s.tag + "' in " + s.file);
		if (stored.StartsWith("aes:"))
			stored = Decrypt(stored.Substring(4), s.password);
		return JsonSerializer.Deserialize<T>(stored);
	}

	public static Dictionary<K, V> LoadDictionary<K, V>(string path)
	{
		return Load<Dictionary<K, V>>(path);
	}

	// Stored as base64 of salt (16) + IV (16) + AES-CBC cipher text.
	static string Encrypt(string text, string password)
	{
		byte[] salt = RandomNumberGenerator.GetBytes(16);
		using (Aes aes = Aes.Create()) {
			aes.Key = Key(password, salt);
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
			byte[] all = new byte[32 + cipher.Length];
			salt.CopyTo(all, 0);
			aes.IV.CopyTo(all, 16);
			cipher.CopyTo(all, 32);
			return Convert.ToBase64String(all);
		}
	}

	static string Decrypt(string stored, string password)
	{
		byte[] all = Convert.FromBase64String(stored);
		using (Aes aes = Aes.Create()) {
			aes.Key = Key(password, all.AsSpan(0, 16).ToArray());
			return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(32), all.AsSpan(16, 16)));
		}
	}

	static byte[] Key(string password, byte[] salt)
	{
		if (string.IsNullOrEmpty(password))
			throw new ArgumentException("ES2: encrypted data needs a password");
		return Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32);
	}
}
