// Stand-in for the Unity engine's Java bridge: AndroidJavaObject and AndroidJavaClass hand every call to the Android device stand-in (stubs/Android).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_className;
        internal readonly object[] m_args;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
            m_args = args;
        }

        public void Call(string methodName, params object[] args)
        {
            AndroidDevice.call(this, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return cast<T>(AndroidDevice.call(this, methodName, args));
        }

        /// <summary>
        /// CallStatic goes through the same device call as Call, while Unity invokes a static Java
        /// method.
        /// </summary>
        public void CallStatic(string methodName, params object[] args)
        {
            AndroidDevice.call(this, methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return cast<T>(AndroidDevice.call(this, methodName, args));
        }

        public T Get<T>(string fieldName)
        {
            return cast<T>(AndroidDevice.call(this, fieldName, new object[0]));
        }

        public T GetStatic<T>(string fieldName)
        {
            return Get<T>(fieldName);
        }

        private static T cast<T>(object value)
        {
            return value == null ? default(T) : (T)value;
        }

        /// <summary>
        /// Empty here, while Unity's Dispose releases the Java object reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
