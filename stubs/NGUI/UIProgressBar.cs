// Stand-in for the NGUI plug-in: a progress bar whose value runs from 0 to 1.
using System;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    private float m_value;

    public float value
    {
        get
        {
            return m_value;
        }
        set
        {
            m_value = Math.Clamp(value, 0f, 1f);
        }
    }
}
