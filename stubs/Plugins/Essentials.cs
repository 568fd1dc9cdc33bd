// Stand-in for the Xamarin.Essentials members the shared code calls (its served netstandard build throws
// for them). Preferences are kept in a JSON file, QUARATO_PREFERENCES or by default
// LocalApplicationData/QuaraTo/preferences.json, re-read at every access so values outlive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
	/// <summary>
	/// Values that outlive a restart, kept in a JSON file.
	/// </summary>
	public static class Preferences
	{
		static readonly object Sync = new object();

		/// <summary>
		/// The file: QUARATO_PREFERENCES, or LocalApplicationData/QuaraTo/preferences.json.
		/// </summary>
		public static string FilePath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("QUARATO_PREFERENCES");
				return string.IsNullOrEmpty(path)
					? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "QuaraTo", "preferences.json")
					: path;
			}
		}

		/// <summary>The stored string, or defaultValue.</summary>
		public static string Get(string key, string defaultValue) => Read(key, t => (string)t, defaultValue);

		/// <summary>The stored bool, or defaultValue.</summary>
		public static bool Get(string key, bool defaultValue) => Read(key, t => (bool)t, defaultValue);

		/// <summary>The stored double, or defaultValue.</summary>
		public static double Get(string key, double defaultValue) => Read(key, t => (double)t, defaultValue);

		/// <summary>The stored DateTime, or defaultValue.</summary>
		public static DateTime Get(string key, DateTime defaultValue) => Read(key, t => DateTime.FromBinary((long)t), defaultValue);

		/// <summary>Stores a string; null removes the key.</summary>
		public static void Set(string key, string value) => Write(key, value == null ? null : new JValue(value));

		/// <summary>Stores a bool.</summary>
		public static void Set(string key, bool value) => Write(key, new JValue(value));

		/// <summary>Stores a double.</summary>
		public static void Set(string key, double value) => Write(key, new JValue(value));

		/// <summary>Stores a DateTime, kind included.</summary>
		public static void Set(string key, DateTime value) => Write(key, new JValue(value.ToBinary()));

		static T Read<T>(string key, Func<JToken, T> convert, T defaultValue)
		{
			lock (Sync)
			{
				var token = Load()[key];
				return token == null || token.Type == JTokenType.Null ? defaultValue : convert(token);
			}
		}

		static void Write(string key, JToken value)
		{
			lock (Sync)
			{
				var all = Load();
				if (value == null)
				{
					all.Remove(key);
				}
				else
				{
					all[key] = value;
				}
				var path = FilePath;
				var folder = Path.GetDirectoryName(Path.GetFullPath(path));
				Directory.CreateDirectory(folder);
				File.WriteAllText(path, all.ToString());
			}
		}

		static JObject Load()
		{
			var path = FilePath;
			return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
		}
	}

	/// <summary>
	/// Kinds of network access.
	/// </summary>
	public enum NetworkAccess
	{
		/// <summary>Full internet access.</summary>
		Internet
	}

	/// <summary>
	/// The phone's network state.
	/// </summary>
	public static class Connectivity
	{
		/// <summary>The host's network is the phone's: Internet.</summary>
		public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
	}

	/// <summary>
	/// Facts about the phone.
	/// </summary>
	public static class DeviceInfo
	{
		/// <summary>The Android version of the stand-in phone: 13.0.</summary>
		public static Version Version { get; } = new Version(13, 0);
	}

	/// <summary>
	/// Secret values, kept in memory for the life of the process.
	/// </summary>
	public static class SecureStorage
	{
		static readonly Dictionary<string, string> Values = new Dictionary<string, string>();

		/// <summary>Stores a value.</summary>
		public static Task SetAsync(string key, string value)
		{
			lock (Values)
			{
				Values[key] = value;
			}
			return Task.CompletedTask;
		}

		/// <summary>The stored value, or null.</summary>
		public static Task<string> GetAsync(string key)
		{
			lock (Values)
			{
				return Task.FromResult(Values.TryGetValue(key, out var value) ? value : null);
			}
		}
	}

	/// <summary>
	/// Opens web pages.
	/// </summary>
	public static class Browser
	{
		/// <summary>Hands the address to Device.OpenUri, which the host carries out.</summary>
		public static Task OpenAsync(string uri)
		{
			Device.OpenUri(new Uri(uri));
			return Task.CompletedTask;
		}
	}
}
