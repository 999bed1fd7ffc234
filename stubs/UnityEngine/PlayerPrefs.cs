// Stand-in for the Unity engine: player preferences, kept in memory and written to a plain file
// under Application.persistentDataPath on Save().
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string FileName = "PlayerPrefs.txt";
		private static Dictionary<string, object> _values;

		private static Dictionary<string, object> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, object>();
					Load();
				}
				return _values;
			}
		}

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void DeleteAll() { Values.Clear(); }

		/// <summary>
		/// The file is written only here, while Unity also writes the preferences when the
		/// application quits, so values set without a later Save() are lost when the program ends.
		/// </summary>
		public static void Save()
		{
			var text = new StringBuilder();
			foreach (var pair in Values)
			{
				string kind, value;
				if (pair.Value is int)
				{
					kind = "i";
					value = ((int)pair.Value).ToString(CultureInfo.InvariantCulture);
				}
				else if (pair.Value is float)
				{
					kind = "f";
					value = ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture);
				}
				else
				{
					kind = "s";
					value = (string)pair.Value;
				}
				text.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, text.ToString(), Encoding.UTF8);
		}

		/// <summary>Forgets the values in memory, so the next read loads the saved file again.</summary>
		internal static void Unload()
		{
			_values = null;
		}

		private static void Load()
		{
			string path = FilePath;
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]);
				string value = Unescape(parts[2]);
				switch (parts[0])
				{
					case "i":
						int i;
						if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) _values[key] = i;
						break;
					case "f":
						float f;
						if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) _values[key] = f;
						break;
					case "s":
						_values[key] = value;
						break;
				}
			}
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			var result = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					result.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					result.Append(c);
				}
			}
			return result.ToString();
		}
	}
}
