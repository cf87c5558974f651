/*
 * Waits until the launcher's assembly is available, then replaces itself with a component of the
 * type named in Script, retrying in Awake, Start and every Update.
 */
using System;
using UnityEngine;

public class ScriptLoad : MonoBehaviour
{
	private bool isLoad;

	public string Script = string.Empty;

	private void Awake()
	{
		Load();
	}

	private void Start()
	{
		Load();
	}

	private void Update()
	{
		Load();
	}

	public void Load()
	{
		if (!isLoad && GameLauncher.Instance.Assembly != null && Script != string.Empty)
		{
			isLoad = true;
			Type type = GameLauncher.Instance.Assembly.GetType(Script);
			gameObject.AddComponent(type);
			UnityEngine.Object.Destroy(this);
		}
	}
}
