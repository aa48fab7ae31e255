// Stand-in for NGUI: a small working replacement of the widgets, panel, button, grid, scroll bar,
// UI camera and event delegates that the scripts call.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
	public float alpha = 1f;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

public class UIPanel : MonoBehaviour
{
	public int depth;
	public float alpha = 1f;
	[SerializeField] Rect m_Clip = new Rect(0, 0, 1080, 1920);

	public void SetRect(float x, float y, float width, float height)
	{
		m_Clip = new Rect(x, y, width, height);
	}

	public Vector2 GetViewSize()
	{
		// This always gives the clip rect's size, which is 1080 by 1920 until SetRect changes it;
		// NGUI's panel gives the screen size when it does not clip.
		return new Vector2(m_Clip.width, m_Clip.height);
	}
}

/// <summary>Runs onClick when its object gets OnClick; normalSprite is shown on the object's sprite.</summary>
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] string m_NormalSprite = string.Empty;

	public string normalSprite
	{
		get { return m_NormalSprite; }
		set
		{
			m_NormalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}

	void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

/// <summary>Reposition stacks the active children downward, cellHeight apart; Start does it once.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellHeight = 100f;

	void Start()
	{
		Reposition();
	}

	/// <summary>
	/// This lays children out only in one downward column, with no sorting; NGUI's grid also
	/// arranges horizontally, by cell width and by a number of items per line.
	/// </summary>
	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, -cellHeight * i, child.localPosition.z);
			i++;
		}
	}
}

public class UIScrollBar : MonoBehaviour
{
	public float alpha = 1f;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float m_Value;

	public float value
	{
		get { return m_Value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_Value) return;
			m_Value = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UICamera : MonoBehaviour
{
	public static Camera currentCamera;
}

/// <summary>A call to a method of a target script by name, or to a callback.</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[NonSerialized] Callback mCallback;

	public EventDelegate()
	{
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public void Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return;
		}
		if (mTarget == null || mMethodName == null) return;
		MethodInfo method = null;
		for (Type t = mTarget.GetType(); t != null && method == null; t = t.BaseType)
		{
			method = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
		}
		if (method == null) throw new MissingMethodException(mTarget.GetType().Name, mMethodName);
		try
		{
			method.Invoke(mTarget, null);
		}
		catch (TargetInvocationException ex)
		{
			throw ex.InnerException ?? ex;
		}
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		list.Add(new EventDelegate(callback));
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray()) del.Execute();
	}
}
