// Stand-in for the NGUI plug-in: a list of choices; choosing another one runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    // The list whose onChange is running.
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private string m_value;

    public string value
    {
        get
        {
            return m_value;
        }
        set
        {
            if (m_value == value)
            {
                return;
            }
            m_value = value;
            UIPopupList previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }

    public void Clear()
    {
        items.Clear();
    }
}
