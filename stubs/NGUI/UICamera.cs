// Stand-in for the NGUI plug-in: marks the camera that draws the UI.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    private static readonly List<UICamera> s_active = new List<UICamera>();
    private static Camera s_mainCamera;

    // The camera set by the host, else the Camera beside the first enabled UICamera.
    public static Camera mainCamera
    {
        get
        {
            if (s_mainCamera != null)
            {
                return s_mainCamera;
            }
            foreach (UICamera ui in s_active)
            {
                Camera cam = ui != null ? ui.GetComponent<Camera>() : null;
                if (cam != null)
                {
                    return cam;
                }
            }
            return null;
        }
        set
        {
            s_mainCamera = value;
        }
    }

    private void OnEnable()
    {
        s_active.Add(this);
    }

    private void OnDisable()
    {
        s_active.Remove(this);
    }
}
