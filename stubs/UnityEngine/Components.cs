// Stand-in for UnityEngine's rendering, effects, camera, gizmo, debug and UI components (the engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        public Color color { get; set; } = Color.white;

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.TryGetValue(name, out var value) ? value : 0f;

        internal Material Copy()
        {
            var copy = (Material)MemberwiseClone();
            copy.id = NewId();
            copy.floats = new Dictionary<string, float>(floats);
            return copy;
        }
    }

    public class Renderer : Component
    {
        private Material sharedMaterial;

        public bool enabled { get; set; } = true;

        /// <summary>
        /// Gives the stored material or a new one and never a copy, whereas Unity copies the shared
        /// material on first access.
        /// </summary>
        public Material material => sharedMaterial ??= new Material();

        internal void CopyMaterial() => sharedMaterial = sharedMaterial?.Copy();
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class MeshParticleEmitter : Component
    {
        public float minEmission;
        public float maxEmission;
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Camera : Behaviour
    {
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Draws nothing here, whereas Unity draws in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, not to Unity's console.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}
