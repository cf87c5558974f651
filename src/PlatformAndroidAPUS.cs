/*
 * Android platform binding for the apus_android channel. The constructor turns off the account
 * system, OBB fetching and auto login, and init starts the native bridge with its object name,
 * then runs the completion callback at once.
 */
using System;
using UnityEngine;

public class PlatformAndroidAPUS : PlatformBase {

	public const string name="apus_android";

	private System.Action m_Action_InitCompete;
	private System.Action m_Action_LoginSuccess;
	private System.Action m_Action_LoginFaild;
	private System.Action<bool> m_Action_ChargeCb;

	private string m_auth_code = string.Empty;

	public PlatformAndroidAPUS()
	{
		this.NeedAccountSystem = false;
		this.NeedFetchObb = false;
		this.AutoLogin = false;
		this.channelType = PlatformChannelType.Android_APUS;
	}


    public override void init(Action ActComplete)
	{
        AndroidBridge.activityObj.Call("init", AndroidBridge.str_ObjName);
		if(ActComplete!=null)
		{
			ActComplete();
		}
	}

}
