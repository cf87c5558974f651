// Stand-in for the NGUI plug-in: the area its widgets are drawn in, with its world corners and draw call.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    // Size in local units, centred on the panel's position; used while worldCorners is not set.
    public float width = 1136f;
    public float height = 640f;

    private Vector3[] m_corners;
    private UIDrawCall m_drawCall;

    // Bottom-left, top-left, top-right, bottom-right; a host may set them.
    public Vector3[] worldCorners
    {
        get
        {
            if (m_corners != null)
            {
                return m_corners;
            }
            Vector3 c = transform.position;
            float x = width * 0.5f * transform.localScale.x;
            float y = height * 0.5f * transform.localScale.y;
            return new Vector3[]
            {
                new Vector3(c.x - x, c.y - y, c.z),
                new Vector3(c.x - x, c.y + y, c.z),
                new Vector3(c.x + x, c.y + y, c.z),
                new Vector3(c.x + x, c.y - y, c.z)
            };
        }
        set
        {
            m_corners = value;
        }
    }

    // The draw call the panel's widgets share.
    internal UIDrawCall drawCall
    {
        get
        {
            if (m_drawCall == null)
            {
                m_drawCall = new UIDrawCall();
            }
            return m_drawCall;
        }
    }
}
