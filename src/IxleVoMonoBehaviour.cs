/*
 * Base component that forwards Unity's lifecycle messages to overridable underscore methods, and
 * runs delays and tweens as coroutines on itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class IxleVoMonoBehaviour : MonoBehaviour
{
	public virtual void _Awake()
	{
	}

	public virtual void _OnEnable()
	{
	}

	public virtual void _Start()
	{
	}

	public virtual void _Reset()
	{
	}

	public virtual void _OnDisable()
	{
	}

	public virtual void _OnDestroy()
	{
	}

	public void OnEnable()
	{
		_OnEnable();
	}

	public void Awake()
	{
		_Awake();
	}

	public void Start()
	{
		_Start();
	}

	public void Reset()
	{
		_Reset();
	}

	public void OnDisable()
	{
		_OnDisable();
	}

	public void OnDestroy()
	{
		_OnDestroy();
	}

	public void DelayCall(float time, Action action)
	{
		StartCoroutine(waitCall(time, action));
	}

	private IEnumerator waitCall(float time, Action action)
	{
		yield return new WaitForSeconds(time);
		action();
	}

	public Coroutine StartTween(BaseTween tween)
	{
		return StartCoroutine(doTween(tween));
	}

	/// <summary>
	/// Each pass updates before checking the end, so even a zero-length tween gets one update.
	/// onFininsh runs after the loop, so it never runs if the coroutine is stopped first.
	/// </summary>
	private IEnumerator doTween(BaseTween tween)
	{
		while (true)
		{
			tween.onUpdate();
			if (tween.isEnd())
			{
				break;
			}
			yield return null;
		}
		tween.onFininsh();
	}
}
