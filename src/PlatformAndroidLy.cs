/*
 * Android channel with no account system, no OBB fetch and no auto login. Its init and login pass
 * straight to PlatformBase's initNative and loginNative.
 */
using System;
using UnityEngine;

public class PlatformAndroidLy : PlatformBase {

	public const string name="longyuan_android";

	public PlatformAndroidLy()
	{
		this.NeedAccountSystem = false;
		this.NeedFetchObb = false;
		this.AutoLogin = false;
		this.channelType = PlatformChannelType.Android_Alvenix;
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
