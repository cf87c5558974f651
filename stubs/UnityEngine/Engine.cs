// Stand-in for the Unity engine's player loop: messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines and end-of-frame destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> m_destroyLater = new List<Object>();
        private static readonly List<Coroutine> m_coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo> m_methods = new Dictionary<string, MethodInfo>();
        internal static int m_frame;

        // Like Unity, private message methods count too, declared on the type or a base type.
        internal static MethodInfo findMethod(Type type, string name, int paramCount)
        {
            string key = type.FullName + "." + name + "/" + paramCount;
            MethodInfo method;
            if (!m_methods.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount);
                }
                m_methods[key] = method;
            }
            return method;
        }

        internal static void send(Component component, string message)
        {
            MethodInfo method = findMethod(component.GetType(), message, 0);
            if (method != null)
            {
                invoke(component, method, null);
            }
        }

        internal static void invoke(Component component, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                // Unity logs an exception thrown by a message and goes on with the frame.
                Debug.LogException(e.InnerException);
            }
        }

        internal static void awake(Behaviour behaviour)
        {
            if (!behaviour.m_awoken)
            {
                behaviour.m_awoken = true;
                send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.m_destroyed)
            {
                send(behaviour, "OnEnable");
            }
        }

        internal static void destroyLater(Object obj)
        {
            m_destroyLater.Add(obj);
        }

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            m_coroutines.Add(coroutine);
            coroutine.step();
            return coroutine;
        }

        internal static void stopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in m_coroutines.Where(c => c.m_owner == owner))
            {
                coroutine.m_done = true;
            }
        }

        private static List<Behaviour> liveBehaviours()
        {
            return objects.ToList().Where(o => o.activeInHierarchy)
                .SelectMany(o => o.m_components.OfType<Behaviour>().ToList()).ToList();
        }

        private static void update(string message)
        {
            foreach (Behaviour behaviour in liveBehaviours())
            {
                if (behaviour.isActiveAndEnabled && behaviour.m_started)
                {
                    send(behaviour, message);
                }
            }
        }

        /// <summary>
        /// This loop sends only Start, Update and LateUpdate; FixedUpdate, OnGUI and Unity's other
        /// player-loop messages are never sent from here.
        /// </summary>
        internal static bool runFrame()
        {
            m_frame++;
            Time.nextFrame();
            Input.nextFrame();
            foreach (Behaviour behaviour in liveBehaviours())
            {
                if (behaviour.isActiveAndEnabled && !behaviour.m_started)
                {
                    behaviour.m_started = true;
                    send(behaviour, "Start");
                }
            }
            update("Update");
            foreach (Coroutine coroutine in m_coroutines.ToList())
            {
                // A destroyed or deactivated behaviour's coroutines stop.
                if (coroutine.m_owner == null || !coroutine.m_owner.gameObject.activeInHierarchy)
                {
                    coroutine.m_done = true;
                }
                coroutine.step();
            }
            m_coroutines.RemoveAll(c => c.m_done);
            update("LateUpdate");
            // What an OnDestroy destroys goes in the same pass.
            while (m_destroyLater.Count > 0)
            {
                Object obj = m_destroyLater[0];
                m_destroyLater.RemoveAt(0);
                obj.destroyNow();
            }
            if (Application.m_quit)
            {
                // Quitting ends the player: every object goes, and the next frame is a fresh start.
                foreach (GameObject obj in objects.ToList())
                {
                    obj.destroyNow();
                }
                m_coroutines.Clear();
                Application.m_quit = false;
                return false;
            }
            return true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_until;

        public WaitForSeconds(float seconds)
        {
            // The end time is fixed when the instance is made, so an instance that is kept and
            // yielded again does not wait a second time. Unity starts the wait when the instance
            // is yielded, so a reused one waits its full length each time.
            m_until = Time.time + seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        private readonly IEnumerator m_routine;
        private object m_waitFor;
        private int m_steppedFrame = -1;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
        }

        private bool waiting()
        {
            WaitForSeconds seconds = m_waitFor as WaitForSeconds;
            WWW www = m_waitFor as WWW;
            Coroutine inner = m_waitFor as Coroutine;
            // Only these three kinds hold a routine back. Anything else yielded, null included,
            // lets it go on one frame later, even where Unity would resume it at another point, as
            // with WaitForEndOfFrame later in the same frame.
            return (seconds != null && Time.time < seconds.m_until) || (www != null && !www.isDone) || (inner != null && !inner.m_done);
        }

        internal void step()
        {
            // One step a frame: a coroutine started this frame goes on in the next, as in Unity.
            if (m_done || m_steppedFrame == Engine.m_frame || waiting())
            {
                return;
            }
            m_steppedFrame = Engine.m_frame;
            try
            {
                if (!m_routine.MoveNext())
                {
                    m_done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                m_done = true;
                Debug.LogException(e);
                return;
            }
            m_waitFor = m_routine.Current;
            IEnumerator nested = m_waitFor as IEnumerator;
            if (nested != null)
            {
                m_waitFor = Engine.startCoroutine(m_owner, nested);
            }
        }
    }
}
