// The host's part (what the Unity editor's scenes and prefabs hold): small helpers that make the
// placeholder objects, in UI pixels under a parent.
using System.Collections.Generic;
using UnityEngine;

public static class Build
{
	/// <summary>Pixels to world units of the UI root: the screen's 1920 pixels span 2 units.</summary>
	public const float PixelToWorld = 2f / 1920f;

	public static GameObject Obj(string name, GameObject parent, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>A scene's root: the camera at the origin and the UI root that scales pixels to world units.</summary>
	public static GameObject Root(string name)
	{
		GameObject cam = Obj("Camera", null);
		UICamera.currentCamera = cam.AddComponent<Camera>();
		GameObject root = Obj(name, null);
		root.transform.localScale = new Vector3(PixelToWorld, PixelToWorld, PixelToWorld);
		return root;
	}

	public static UISprite Sprite(GameObject go, string spriteName, int width = 100, int height = 100)
	{
		UISprite sprite = go.AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		sprite.width = width;
		sprite.height = height;
		return sprite;
	}

	public static UILabel Label(string name, GameObject parent, float x = 0, float y = 0)
	{
		return Obj(name, parent, x, y).AddComponent<UILabel>();
	}

	public static UITexture Texture(GameObject go, string textureName)
	{
		UITexture t = go.AddComponent<UITexture>();
		if (textureName != null) t.mainTexture = new Texture2D { name = textureName };
		return t;
	}

	public static EventDelegate Call(MonoBehaviour target, string method)
	{
		return new EventDelegate(target, method);
	}

	/// <summary>A button with its sprite; a click calls the method of the target.</summary>
	public static GameObject Button(string name, GameObject parent, MonoBehaviour target, string method, float x = 0, float y = 0)
	{
		GameObject go = Obj(name, parent, x, y);
		Sprite(go, "Button_" + name, 200, 100);
		UIButton button = go.AddComponent<UIButton>();
		button.normalSprite = "Button_" + name;
		if (target != null) button.onClick.Add(Call(target, method));
		return go;
	}

	public static T Tween<T>(GameObject go, float duration, bool enabled, MonoBehaviour target = null, string method = null) where T : UITweener
	{
		T tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.enabled = enabled;
		if (target != null) tween.onFinished.Add(Call(target, method));
		return tween;
	}

	public static BoxCollider Box(GameObject go, float width, float height, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(width, height, 1);
		box.isTrigger = trigger;
		return box;
	}

	public static UISpriteAnimationCustom Anim(GameObject go, string prefix, int frames, int fps, bool loop)
	{
		UISpriteAnimationCustom anim = go.AddComponent<UISpriteAnimationCustom>();
		List<string> names = new List<string>();
		for (int i = 1; i <= frames; i++) names.Add(prefix + i.ToString("00"));
		anim.spriteNames = names.ToArray();
		anim.framesPerSecond = fps;
		anim.loop = loop;
		return anim;
	}

	public static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	/// <summary>"LoadingBar": the percentage label and a bar scaled by the controller.</summary>
	public static GameObject LoadingBar(GameObject parent)
	{
		GameObject go = Obj("LoadingBar", parent, 0, -600);
		LoadingBarController bar = go.AddComponent<LoadingBarController>();
		bar.ProgressLabel = Label("ProgressLabel", go, 0, 40);
		bar.LoadingBar = Obj("Bar", go);
		Sprite(bar.LoadingBar, "UI_loading_bar", 1, 20);
		return go;
	}

	public static GoogleAnalyticsV3 Analytics(GameObject parent)
	{
		return Obj("GAv3", parent).AddComponent<GoogleAnalyticsV3>();
	}
}
