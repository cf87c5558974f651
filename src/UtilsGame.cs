using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class UtilsGame
{
	// The component already on go, else a new one.
	public static T addComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		return comp;
	}

	public static string DeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static string UrlEncode(string str)
	{
		return Uri.EscapeDataString(str);
	}

	// Lower-case hex of the MD5 of the UTF-8 bytes.
	public static string MD5Encrypt(string str)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
			return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
		}
	}
}
