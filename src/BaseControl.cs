/*
 * Serves as the base MonoBehaviour for screen controllers. It creates popup prefabs from Resources
 * under a given parent and initializes them through SendMessage with argument arrays. Their
 * buttons are routed to virtual callbacks that by default only destroy the popup. OpenRetryBox
 * turns an error result into localized text tagged with m_eRetryState, so subclasses set that
 * state before calling it. Awake creates the shared message queue and clears the API-running flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseControl : MonoBehaviour
{
	/// <summary>
	/// Values count up from 0 in declaration order and appear in retry messages, so inserting or
	/// reordering members changes the displayed codes.
	/// </summary>
	protected enum RETRY_STATE
	{
	    RETRY_GUEST_LOGIN,
	    RETRY_ACCOUNT_LOGIN,
	    RETRY_GET_ASSETS,
	    RETRY_LOAD_ASSETS,
	    RETRY_GET_BULLET_LIST,
	    RETRY_GET_TOOL_LIST,
		RETRY_GET_CONDITION_LIST,
		RETRY_GET_EFFECT_LIST,
		RETRY_GET_COLLECTION,
		RETRY_GET_ENEMY_LIST,
		RETRY_FB_BIND,
		RETRY_FB_SDK_LOGIN,
		RETRY_FB_LOGIN,
		RETRY_GET_PERSONAL_RECORD,
		RETRY_GET_WORLD_RECORD,
		RETRY_GET_FRIENDS_RECORD
	};

	protected class MessageData
	{
		public GameObject target;
		public string funcName;
		public System.Object value;
		public string retryMessage;
	}

	protected bool m_bIsApiRunning;
	protected Queue<MessageData> m_MsgQueue;
	protected RETRY_STATE m_eRetryState;

	/// <summary>
	/// Subclasses that override Awake must call this, or m_MsgQueue stays null.
	/// </summary>
	protected virtual void Awake()
	{
		m_MsgQueue = new Queue<MessageData>();
		m_bIsApiRunning = false;
	}
	
	protected void OpenPopUpBox(int iType, string message, Transform parent)
	{
		// Every object tagged PopUpBox is destroyed first so the new box replaces any open one;
		// Unity applies Destroy at the end of the frame.
		GameObject[] PopUpBoxObjects = GameObject.FindGameObjectsWithTag("PopUpBox");
		foreach (GameObject del in PopUpBoxObjects)
		{
			GameObject.Destroy(del);
		}
		
		// Setting parent keeps the world transform, so scale and position are reset afterwards to
		// sit at the parent's origin at unit scale.
		GameObject objTarget = Instantiate(Resources.Load("PopUpBox")) as GameObject;
		objTarget.transform.parent = parent;
		objTarget.transform.localScale = Vector3.one;
		objTarget.transform.localPosition = Vector3.zero;
		
		string leftButtonImgStr = string.Empty;
		string rightButtonImgStr = string.Empty;
		if (iType == 0)
		{
			leftButtonImgStr = "UI_login02_fb";
			rightButtonImgStr = "UI_login02_guest";
		}
		else if (iType == 1)
		{
			leftButtonImgStr = "UI_pause_confirm_no";
			rightButtonImgStr = "UI_pause_confirm_yes";
		}
		else if (iType == 2)
		{
		    // Type 2 has one right button and no callbacks, and it returns before the six-element
		    // call. Any iType outside 0 to 2 falls through with empty image names.
		    rightButtonImgStr = "UI_pause_confirm_yes";
		    
		    object[] _confirmObjs = new object[3];
		    _confirmObjs[0] = 1;
		    _confirmObjs[1] = message;
		    _confirmObjs[2] = rightButtonImgStr;
		    objTarget.SendMessage("InitializedConfirmBox", _confirmObjs);
		    return;
		}

		// Slots 2 and 4 hold the right image and callback; slots 3 and 5 hold the left ones.
		object[] _objs = new object[6];
		_objs[0] = 1;
		_objs[1] = message;
		_objs[2] = rightButtonImgStr;
		_objs[3] = leftButtonImgStr;
		_objs[4] = new PopUpBoxScript.CallbackDelegate(PopUpBoxRightCallback);
		_objs[5] = new PopUpBoxScript.CallbackDelegate(PopUpBoxLeftCallback);
		objTarget.SendMessage("Initialized", _objs);
	}
	
	/// <summary>
	/// Unlike OpenPopUpBox, existing boxes are not removed first; an iType other than 0 or 1
	/// creates the box and sends it nothing.
	/// </summary>
	protected void OpenBigPopUpBox(int iType, Transform parent)
	{
		GameObject objTarget = Instantiate(Resources.Load("BigPopUpBox")) as GameObject;
		objTarget.transform.parent = parent;
		objTarget.transform.localScale = Vector3.one;
		objTarget.transform.localPosition = Vector3.zero;

		if (iType == 0)
		{
			object[] _objs = new object[3];
			_objs[0] = 1;
			_objs[1] = new BigPopUpBoxScript.CallbackDelegate(PopUpBoxRightCallback);
			_objs[2] = new BigPopUpBoxScript.CallbackDelegate(PopUpBoxLeftCallback);
			objTarget.SendMessage("InitializedServiceAgreement", _objs);
		}
		else if (iType == 1)
		{
			object[] _objs = new object[1];
			_objs[0] = 4;
			objTarget.SendMessage("InitializedCopyright", _objs);
		}
	}

	protected void OpenRetryBox(string message, Transform parent)
	{
		GameObject[] PopUpBoxObjects = GameObject.FindGameObjectsWithTag("PopUpBox");
		foreach (GameObject del in PopUpBoxObjects)
		{
			GameObject.Destroy(del);
		}
		
		GameObject objTarget = Instantiate(Resources.Load("PopUpBox")) as GameObject;
		objTarget.transform.parent = parent;
		objTarget.transform.localScale = Vector3.one;
		objTarget.transform.localPosition = Vector3.zero;
		
		// Any of these three codes is shown as a connection failure, and an empty result or any
		// other integer becomes the unknown-error text. Non-numeric text is shown unchanged.
		if (message.Equals("10051") ||
			message.Equals("10065") ||
			message.Equals("11001"))
		{
			message = Localization.Get("NetworkConnectFailedMsg");
		}
		else if (message.Length == 0)
		{
			message = Localization.Get("UnknownErrorMsg");
		}
		else
		{
			int iOut;
			bool success = int.TryParse(message, out iOut);
			if (success)
			{
			    message = Localization.Get("UnknownErrorMsg");
			}
		}
		// RETRY_GET_ASSETS (2) with an empty result shows "#02 " plus the unknown-error text, and
		// RETRY_FB_LOGIN (12) gives "#012 ".
		message = "#0" + (int)m_eRetryState + " " + message;
		
        object[] _objs = new object[6];
        _objs[0] = 100;
        _objs[1] = message;
        _objs[2] = "UI_pause_confirm_yes";
        _objs[3] = "UI_pause_confirm_no";
        _objs[4] = new PopUpBoxScript.CallbackDelegate(RetryRightCallback);
        _objs[5] = new PopUpBoxScript.CallbackDelegate(RetryLeftCallback);
		objTarget.SendMessage("Initialized", _objs);
	}

	/// <summary>
	/// Subclasses override these handlers to act on the choice; an override that skips the base
	/// call must destroy the box itself.
	/// </summary>
	protected virtual void PopUpBoxRightCallback(GameObject obj)
	{
		GameObject.Destroy(obj);
		obj = null;
	}
	
	protected virtual void PopUpBoxLeftCallback(GameObject obj)
	{
		GameObject.Destroy(obj);
		obj = null;
	}
	
	protected virtual void RetryRightCallback(GameObject obj)
	{
		GameObject.Destroy(obj);
		obj = null;
	}
	
	protected virtual void RetryLeftCallback(GameObject obj)
	{
		GameObject.Destroy(obj);
		obj = null;
	}
}
