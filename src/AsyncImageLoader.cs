/*
 * Shows images in UITexture widgets and keeps a disk cache of them under
 * Application.persistentDataPath. getInstance makes sure the cache folder exists and creates a
 * single GameObject to host the loader, because coroutines need a MonoBehaviour. setAsyncImage
 * then either downloads the image or reads the cached file. Both paths end by assigning the
 * texture and activating its GameObject.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class AsyncImageLoader : MonoBehaviour
{
	private string path = Application.persistentDataPath + "/ImageCache/";

	/**
	单例模式，保证只能创建一个实例化对象
	*/
	public static AsyncImageLoader imageLoader = null;
	public static AsyncImageLoader getInstance()
	{
		Debug.Log (Application.persistentDataPath);
		if(Directory.Exists(Application.persistentDataPath+"/ImageCache") == false)
		{
			Directory.CreateDirectory(Application.persistentDataPath+"/ImageCache/");
		}

		//判断该静态变量是否已经被创建了，
		if (AsyncImageLoader.imageLoader != null) 
		{
			//如果被创建了，则直接返回
			return AsyncImageLoader.imageLoader;
		}
		
		//如果没有被创建，则创建游戏对象，并挂载脚本
		GameObject loaderObject = new GameObject();
		loaderObject.AddComponent<AsyncImageLoader>();
		AsyncImageLoader.imageLoader = loaderObject.GetComponent<AsyncImageLoader>();
		return AsyncImageLoader.imageLoader;
	}


	public void setAsyncImage(string url, UITexture texture) 
	{
		// The cache file name is the URL's string hash code, so a URL hits the cache only if a
		// file with that name was saved earlier.
		if(File.Exists(path+url.GetHashCode()) == false)
		{
			StartCoroutine(downloadImage(url,texture));
		}
		else
		{
			StartCoroutine(loadLocalImage(url,texture));
		}
	}

	IEnumerator downloadImage(string url, UITexture texture) 
	{
		WWW www = new WWW(url);
		yield return www;
		Debug.Log(url);
		Texture2D image = www.texture;
		byte[] pngData = image.EncodeToPNG();
		// Only an error-free download is written to the cache, but the texture is assigned either
		// way.
		if(www.error == null)
		{
			File.WriteAllBytes(path+url.GetHashCode(),pngData);
		}
		texture.mainTexture = image;
		texture.gameObject.SetActive(true);
	}

	IEnumerator loadLocalImage(string  url, UITexture texture) 
	{
		string filePath = "file:///" + path + url.GetHashCode();
		WWW www = new WWW(filePath);
		yield return www;

		texture.mainTexture = www.texture;
		texture.gameObject.SetActive(true);
	}
}
