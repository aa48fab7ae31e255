// Stand-in for the Unity engine (UnityEngine): Resources, text and texture assets, WWW (files and
// http GET for real) and asset bundles (a JSON file of text assets naming the host's prefabs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Sprite : Object
	{
	}

	public static class Resources
	{
		/// <summary>The host's prefab of that name, else src/Resources/NAME.txt as a TextAsset or NAME.png as a texture.</summary>
		public static Object Load(string path)
		{
			GameObject prefab = Host.Prefab(path, false);
			if (prefab != null) return prefab;
			string file = Path.Combine(Host.ResourcesPath ?? string.Empty, path);
			if (File.Exists(file + ".txt")) return new TextAsset { name = path, text = File.ReadAllText(file + ".txt") };
			if (File.Exists(file + ".png")) return new Texture2D { name = path };
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// The operation is ticked until done before this returns, whereas Unity finishes it
			// over later frames.
			AsyncOperation op = new AsyncOperation();
			while (op.Tick()) { }
			return op;
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly string m_Url;
		readonly Task<byte[]> m_Task;

		public WWW(string url)
		{
			m_Url = url;
			m_Task = Task.Run(() => Fetch(url));
		}

		/// <summary>
		/// The version is ignored and nothing is cached, unlike Unity, which keeps a downloaded
		/// bundle by its version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		static async Task<byte[]> Fetch(string url)
		{
			if (url.StartsWith("http://") || url.StartsWith("https://"))
			{
				HttpResponseMessage response = await s_Client.GetAsync(url);
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsByteArrayAsync();
			}
			string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
			return await File.ReadAllBytesAsync(path);
		}

		public bool isDone { get { return m_Task.IsCompleted; } }
		/// <summary>
		/// Progress stays at 0.5 until the task completes, rather than following the download as
		/// Unity's does.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0.5f; } }

		public string error
		{
			get
			{
				if (!isDone || !m_Task.IsFaulted) return null;
				Exception ex = m_Task.Exception.GetBaseException();
				return ex.Message;
			}
		}

		public byte[] bytes { get { return isDone && !m_Task.IsFaulted ? m_Task.Result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			// No image is decoded: the texture only takes the file name from the URL with the
			// query dropped, so "a/b.png?v=2" gives "b.png".
			get { return new Texture2D { name = Path.GetFileName(m_Url.Split('?')[0]) }; }
		}

		public AssetBundle assetBundle
		{
			get { return error == null && isDone ? AssetBundle.Parse(bytes) : null; }
		}

		public void Dispose()
		{
		}
	}

	public class AssetBundle : Object
	{
		Dictionary<string, string> m_Texts = new Dictionary<string, string>();
		HashSet<string> m_Listed = new HashSet<string>();

		internal static AssetBundle Parse(byte[] data)
		{
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(data))
				{
					foreach (JsonProperty asset in doc.RootElement.EnumerateObject())
					{
						bundle.m_Texts[asset.Name] = asset.Value.ValueKind == JsonValueKind.String ? asset.Value.GetString() : asset.Value.GetRawText();
						if (asset.Value.ValueKind != JsonValueKind.Object) continue;
						foreach (JsonProperty group in asset.Value.EnumerateObject())
						{
							if (group.Value.ValueKind != JsonValueKind.Array) continue;
							foreach (JsonElement item in group.Value.EnumerateArray()) bundle.m_Listed.Add(item.ToString());
						}
					}
				}
			}
			catch (JsonException)
			{
				return null;
			}
			return bundle;
		}

		public Object Load(string name, Type type)
		{
			if (type == typeof(GameObject)) return m_Listed.Contains(name) ? Host.Prefab(name, true) : null;
			string text;
			return m_Texts.TryGetValue(name, out text) ? new TextAsset { name = name, text = text } : null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
