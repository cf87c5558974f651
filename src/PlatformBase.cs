using System;
using UnityEngine;

/// <summary>
/// The default channel, with no SDK: init and login answer at once. A channel with a native SDK
/// uses initNative/loginNative, which keep the actions here; the answers AndroidBridge hands on
/// (initCb, login_cb, charge_cb, charge_faild) run them.
/// </summary>
public class PlatformBase
{
	public PlatformChannelType channelType;
	public bool NeedAccountSystem;
	public bool NeedFetchObb;
	public bool AutoLogin;
	public string Account = string.Empty;

	protected Action m_initComplete;
	protected Action m_loginOk;
	protected Action m_loginFail;
	// Purchase result: (true, the store's answer) or (false, null). Kept by the channel.
	protected Action<bool, string> m_chargeCb;

	public virtual void init(Action done)
	{
		if (done != null)
		{
			done();
		}
	}

	// The device id is the account.
	public virtual void login(Action ok, Action fail)
	{
		m_loginOk = ok;
		m_loginFail = fail;
		login_cb(UtilsGame.DeviceId());
	}

	public virtual void logout()
	{
		Account = string.Empty;
	}

	protected void initNative(Action done)
	{
		m_initComplete = done;
		AndroidBridge.activityObj.Call("init", AndroidBridge.str_ObjName);
	}

	protected void loginNative(Action ok, Action fail)
	{
		m_loginOk = ok;
		m_loginFail = fail;
		AndroidBridge.activityObj.Call("login", AndroidBridge.str_ObjName);
	}

	// Runs the kept init completion once, on success only.
	public virtual void initCb(string str)
	{
		if (str == AndroidBridge.str_Success && m_initComplete != null)
		{
			Action done = m_initComplete;
			m_initComplete = null;
			done();
		}
	}

	// The account, or "0"/empty for a failure; the kept actions run once.
	public virtual void login_cb(string str)
	{
		Action ok = m_loginOk;
		Action fail = m_loginFail;
		m_loginOk = null;
		m_loginFail = null;
		if (string.IsNullOrEmpty(str) || str == AndroidBridge.str_Faild)
		{
			if (fail != null)
			{
				fail();
			}
			return;
		}
		Account = str;
		if (ok != null)
		{
			ok();
		}
	}

	// The game's purchase handler: a single slot, the last one set wins.
	public void setChargeCallBack(Action<bool, string> cb)
	{
		m_chargeCb = cb;
	}

	public virtual void charge_cb(string str)
	{
		if (m_chargeCb != null)
		{
			m_chargeCb(true, str);
		}
	}

	public virtual void charge_faild()
	{
		if (m_chargeCb != null)
		{
			m_chargeCb(false, null);
		}
	}

	// No Facebook login is asked for by the launcher.
	public virtual void fb_login_cb(string str)
	{
	}
}
