/*
 * Google Play channel, which needs an account system and an OBB fetch. Init and login go to
 * PlatformBase's native calls.
 */
using System;
using UnityEngine;

public class PlatformAndroidGooglePlay : PlatformBase {

	public const string name="googleplay";

	public PlatformAndroidGooglePlay()
	{
		this.NeedAccountSystem = true;
		this.NeedFetchObb = true;
		this.AutoLogin = false;
		this.channelType = PlatformChannelType.Android_GooglePlay;
	}

	public override void init(Action ActComplete)
	{
		initNative(ActComplete);
	}

	public override void login(Action ActLogin, Action LoginFaild)
	{
		loginNative(ActLogin, LoginFaild);
	}

	// The orders the store left unfinished, separated by '|'; each goes on as charge_cb does.
	public void faild_orders(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return;
		}
		// RemoveEmptyEntries skips empty pieces, so "a||b|" gives charge_cb("a") and then
		// charge_cb("b").
		foreach (string order in str.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
		{
			charge_cb(order);
		}
	}

}
