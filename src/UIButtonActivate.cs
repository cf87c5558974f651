using UnityEngine;

/// <summary>
/// Simple script that enables or disables specified game objects on click.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// Object that will be activated or deactivated.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// If 'false', then the target will be disabled instead of enabled.
	/// </summary>

	public bool state = true;

	/// <summary>
	/// Does nothing without a target, and sets the same state on every click rather than toggling.
	/// </summary>
	void OnClick () { if (target != null) NGUITools.SetActive(target, state); }
}
