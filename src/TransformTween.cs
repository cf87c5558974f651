/*
 * Drives one Vector3 property of a Transform, chosen by TransfromType, from a given start value to
 * a target over a set time, as a tween stepped each frame. Each update interpolates by elapsed
 * over total time, writes the result to the chosen property, and runs an optional update callback.
 * The finish callback receives the transform.
 */
using System;
using UnityEngine;

public class TransformTween : BaseTween
{
	public enum TransfromType
	{
		WORLD_POSITION,
		LOCAL_POSITION,
		LOCAL_EULER_ANGLES,
		LOCAL_SCALE
	}

	private Transform m_transform;

	private TransfromType m_transType;

	private Vector3 m_startValue;

	private Vector3 m_wantValue;

	private Action<Transform> m_finCall;

	private Action m_updateCall;

	private float m_movetime;

	private float m_time;

	public TransformTween(Transform trans, TransfromType type, Vector3 startValue, Vector3 wantValue, float time, Action<Transform> finCall = null, Action updateCall = null)
	{
		m_transform = trans;
		m_transType = type;
		m_startValue = startValue;
		m_wantValue = wantValue;
		m_movetime = time;
		m_finCall = finCall;
		m_updateCall = updateCall;
	}

	public override bool isEnd()
	{
		// A destroyed transform ends the tween at once.
		return m_time >= m_movetime || m_transform == null;
	}

	public override void onUpdate()
	{
		if (m_transform != null)
		{
			m_time += Time.deltaTime;
			// Angles are lerped component by component, so going from 350 to 10 passes back
			// through 180 rather than the short way. The clamped fraction makes the last frame
			// land on the target.
			Vector3 v = Vector3.Lerp(m_startValue, m_wantValue, m_time / m_movetime);
			switch (m_transType)
			{
			case TransfromType.LOCAL_EULER_ANGLES:
				m_transform.localEulerAngles = v;
				break;
			case TransfromType.LOCAL_POSITION:
				m_transform.localPosition = v;
				break;
			case TransfromType.LOCAL_SCALE:
				m_transform.localScale = v;
				break;
			case TransfromType.WORLD_POSITION:
				m_transform.position = v;
				break;
			}
			if (m_updateCall != null)
			{
				m_updateCall();
			}
		}
	}

	public override void onFininsh()
	{
		LoggerHelper.Debug("--onFininshonFininsh------", true, 0);
		if (m_finCall != null)
		{
			m_finCall(m_transform);
		}
	}
}
