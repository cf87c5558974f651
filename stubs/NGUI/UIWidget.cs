// Stand-in for the NGUI plug-in: the base of everything NGUI draws, knowing its panel and draw call.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    private UIPanel m_panel;
    private UIDrawCall m_drawCall;

    // The panel set by the host, else the nearest UIPanel on this object or a parent.
    public UIPanel panel
    {
        get
        {
            if (m_panel != null)
            {
                return m_panel;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                UIPanel found = t.GetComponent<UIPanel>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
        set
        {
            m_panel = value;
        }
    }

    // The draw call set by the host, else the one of the widget's panel (null without a panel).
    public UIDrawCall drawCall
    {
        get
        {
            if (m_drawCall != null)
            {
                return m_drawCall;
            }
            UIPanel p = panel;
            return p != null ? p.drawCall : null;
        }
        set
        {
            m_drawCall = value;
        }
    }
}
