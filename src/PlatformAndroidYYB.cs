/*
 * Android YYB channel with no account system, no OBB fetch and no auto login. Init and login pass
 * straight to PlatformBase's native calls.
 */
using System;
using UnityEngine;

public class PlatformAndroidYYB : PlatformBase {

	public const string name="longyuan_android_yyb";

	public PlatformAndroidYYB()
	{
		this.NeedAccountSystem = false;
		this.NeedFetchObb = false;
		this.AutoLogin = false;
		this.channelType = PlatformChannelType.Android_Alvenix_YYB;
	}

	public override void init(Action ActComplete)
	{
		initNative(ActComplete);
	}

	public override void login(Action ActLogin, Action LoginFaild)
	{
		loginNative(ActLogin, LoginFaild);
	}

}
