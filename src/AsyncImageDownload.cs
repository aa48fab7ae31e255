using UnityEngine;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Loads pictures into UITextures: from the cache file under DataManager.m_strImagePath when one
/// is there, else downloaded with WWW and stored. One object, kept across scene loads.
/// </summary>
public class AsyncImageDownload : MonoBehaviour
{
	private static AsyncImageDownload m_Instance = null;

	public static AsyncImageDownload Instance
	{
		get { return m_Instance; }
	}

	public static void CreateSingleton()
	{
		if (m_Instance != null)
			return;

		GameObject obj = new GameObject("AsyncImageDownload");
		m_Instance = obj.AddComponent<AsyncImageDownload>();
		DontDestroyOnLoad(obj);
	}

	public void SetAsyncImage(string url, UITexture texture)
	{
		StartCoroutine(DownloadImage(url, texture));
	}

	IEnumerator DownloadImage(string url, UITexture texture)
	{
		string strCachePath = DataManager.GetInstance().m_strImagePath + CacheName(url);
		bool bCached = File.Exists(strCachePath);

		WWW www = new WWW(bCached ? "file://" + strCachePath : url);
		yield return www;

		// On an error nothing is cached, so the next call for this URL tries the network again,
		// and the texture keeps its current picture.
		if (!string.IsNullOrEmpty(www.error))
		{
			if (DataManager.IsDebugMode)
				print("AsyncImageDownload error " + url + " " + www.error);
			yield break;
		}

		if (!bCached)
		{
			Directory.CreateDirectory(DataManager.GetInstance().m_strImagePath);
			File.WriteAllBytes(strCachePath, www.bytes);
		}

		if (texture != null)
		{
			texture.mainTexture = www.texture;
		}
	}

	static string CacheName(string url)
	{
		byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(url));
		// BitConverter writes the hash as dash-separated hex, so removing the dashes leaves 32
		// uppercase hex digits and one URL always names the same file.
		return System.BitConverter.ToString(hash).Replace("-", string.Empty) + ".png";
	}
}
