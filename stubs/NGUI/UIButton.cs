// Stand-in for the NGUI plug-in: marks a clickable object; a click is the OnClick message sent to it.
using UnityEngine;

public class UIButton : MonoBehaviour
{
}
