// Stand-in for the Unity engine's rendering, audio and animation types the project touches: plain data holders, nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class LayerMask
    {
        private static readonly string[] m_builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Only the built-in layer names are known, so a project-defined layer gives -1, where
        /// Unity returns its index.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(m_builtin, layerName);
        }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 1f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        // Orthographic only: the view spans 2 * orthographicSize high around the camera's position.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = position - transform.position;
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader, even for a name that matches nothing, where Unity returns
        /// null.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
        public Shader shader;
        public Texture mainTexture;
        public int renderQueue;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            mainTexture = mat.mainTexture;
            renderQueue = mat.renderQueue;
            foreach (KeyValuePair<string, Vector4> vector in mat.m_vectors)
            {
                m_vectors[vector.Key] = vector.Value;
            }
        }

        public void SetVector(string name, Vector4 vector)
        {
            m_vectors[name] = vector;
        }

        public Vector4 GetVector(string name)
        {
            Vector4 vector;
            m_vectors.TryGetValue(name, out vector);
            return vector;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, since nothing is played. In Unity it turns false once
        /// the clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Animator : Behaviour
    {
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
    }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class AssetBundle : Object
    {
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
