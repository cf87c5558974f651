/*
 * Moves and turns a camera from its pose at construction to a target position and local Euler
 * angles over a set time, as a tween stepped once per frame. Each update adds the frame's time,
 * interpolates by elapsed over total time, and then runs an optional update callback. The finish
 * callback runs once the driver sees the end.
 */
using System;
using UnityEngine;

public class CameraTargetMoveTween : BaseTween
{
	private Camera m_camera;

	private Vector3 m_startPos;

	private Vector3 m_startEulerAngle;

	private Vector3 m_wantPos;

	private Vector3 m_wantEulerAngle;

	private Action m_finCall;

	private Action m_updateCall;

	private float m_movetime;

	private float m_time;

	public CameraTargetMoveTween(Camera camera, Vector3 pos, Vector3 eulerAngle, float time, Action finCall = null, Action updateCall = null)
	{
		m_camera = camera;
		// The start pose is captured here, so a tween built early and run later starts from that
		// older pose.
		m_startPos = camera.transform.position;
		m_startEulerAngle = camera.transform.localEulerAngles;
		m_wantPos = pos;
		m_wantEulerAngle = eulerAngle;
		m_movetime = time;
		m_finCall = finCall;
		m_updateCall = updateCall;
	}

	public override bool isEnd()
	{
		// A destroyed camera ends the tween at once.
		return m_time >= m_movetime || m_camera == null;
	}

	public override void onUpdate()
	{
		if (m_camera != null)
		{
			m_time += Time.deltaTime;
			// Lerp clamps its fraction to 1, so a last frame that overshoots the time still lands
			// exactly on the target.
			m_camera.transform.position = Vector3.Lerp(m_startPos, m_wantPos, m_time / m_movetime);
			// Each angle turns the short way, so 350 to 10 degrees turns through 0.
			m_camera.transform.localEulerAngles = new Vector3(Mathf.LerpAngle(m_startEulerAngle.x, m_wantEulerAngle.x, m_time / m_movetime),
				Mathf.LerpAngle(m_startEulerAngle.y, m_wantEulerAngle.y, m_time / m_movetime),
				Mathf.LerpAngle(m_startEulerAngle.z, m_wantEulerAngle.z, m_time / m_movetime));
			if (m_updateCall != null)
			{
				m_updateCall();
			}
		}
	}

	public override void onFininsh()
	{
		if (m_finCall != null)
		{
			m_finCall();
		}
	}
}
