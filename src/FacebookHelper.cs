using System;
using UnityEngine;

// Facebook goes through the Android activity; its answers come back to AndroidBridge's fb_* methods.
public class FacebookHelper
{
	public static readonly FacebookHelper instance = new FacebookHelper();

	public void initFB(Action callback)
	{
		AndroidBridge.activityObj.Call("initFB", AndroidBridge.str_ObjName);
		if (callback != null)
		{
			callback();
		}
	}

	public void OnApplicationPause(bool pause)
	{
		AndroidBridge.activityObj.Call("fbOnPause", pause);
	}
}
