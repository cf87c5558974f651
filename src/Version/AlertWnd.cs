/*
 * A reusable two-button alert: show fills the four labels, stores both callbacks and activates the
 * object, and onOk or onCancel hides it before running the matching callback, if any.
 */
using UnityEngine;

namespace Version
{
    public class AlertWnd : IxleVoMonoBehaviour
    {
        public UILabel lblTitle;
        public UILabel lblOk;
        public UILabel lblCancel;
        public UILabel lblInfo;

        private System.Action m_okFunc;
        private System.Action m_cancelFunc;

        public AlertWnd()
        {
        }

        public void show(string title, string message, string strOk, string strCancel, System.Action okFunc = null, System.Action cancelFunc = null)
        {
            lblTitle.text = title;
            lblInfo.text = message;
            lblOk.text = strOk;
            lblCancel.text = strCancel;
            // Each call replaces both callbacks, so omitting one clears any left from an earlier
            // show.
            m_okFunc = okFunc;
            m_cancelFunc = cancelFunc;
            gameObject.SetActive(true);
        }

        public void onOk()
        {
            // Hiding first lets the callback call show again without being hidden afterwards.
            close();
            if (null != m_okFunc)
            {
                m_okFunc();
            }
        }

        public void onCancel()
        {
            close();
            if (null != m_cancelFunc)
            {
                m_cancelFunc();
            }
        }

        private void close()
        {
            gameObject.SetActive(false);
        }
    }
}
