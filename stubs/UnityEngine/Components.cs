// Stand-in for UnityEngine's passive built-in components (Camera, Light, Renderer, ParticleSystem, Canvas, CanvasGroup): they keep their values, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> s_all = new List<Camera>();
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        /// <summary>
        /// Read-only here and always Screen width over height, whereas in Unity aspect can be set
        /// and follows the camera's viewport rect.
        /// </summary>
        public float aspect { get { return Screen.width / (float)Screen.height; } }

        // The first enabled camera on an active object; one named "MainCamera" wins.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in s_all)
                {
                    if (c.m_destroyed || !c.enabled || c.m_go.m_prefab || !c.m_go.activeInHierarchy) continue;
                    // Unity matches the MainCamera tag rather than the object's name, and gives
                    // null when no enabled camera has that tag; here the first eligible camera is
                    // returned instead.
                    if (c.m_go.m_name == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        float TanHalfFov { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float nx = pos.x / Screen.width * 2f - 1f, ny = pos.y / Screen.height * 2f - 1f;
            Quaternion r = transform.rotation;
            Vector3 o = transform.position;
            if (orthographic)
                return new Ray(o + r * new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane), r * Vector3.forward);
            Vector3 dir = new Vector3(nx * TanHalfFov * aspect, ny * TanHalfFov, 1f);
            return new Ray(o + r * (dir * nearClipPlane), r * dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hx, hy;
            if (orthographic) { hx = orthographicSize * aspect; hy = orthographicSize; }
            else
            {
                float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
                hx = z * TanHalfFov * aspect; hy = z * TanHalfFov;
            }
            return new Vector3((l.x / hx + 1f) * 0.5f * Screen.width, (l.y / hy + 1f) * 0.5f * Screen.height, l.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
    }

    public class Renderer : Component
    {
        Material m_material;
        [NonSerialized] bool m_instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return m_material; } set { m_material = value; m_instanced = false; } }
        // Like Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!m_instanced || Object.IsNull(m_material))
                {
                    m_material = Object.IsNull(m_material) ? new Material { m_name = "Default-Material" } : new Material(m_material) { m_name = m_material.m_name + " (Instance)" };
                    m_instanced = true;
                }
                return m_material;
            }
            set { sharedMaterial = value; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
        }
        Particle[] m_particles = new Particle[0];
        public int particleCount { get { return m_particles.Length; } }
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_particles.Length);
            Array.Copy(m_particles, particles, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            m_particles = new Particle[Math.Max(0, Math.Min(size, particles.Length))];
            Array.Copy(particles, m_particles, m_particles.Length);
        }
        public bool isPlaying { get; private set; }
        // The emission: each Play puts a burst of particles at the system's position; callers move them.
        const int Burst = 10;
        public void Play()
        {
            isPlaying = true;
            Particle[] list = new Particle[m_particles.Length + Burst];
            Array.Copy(m_particles, list, m_particles.Length);
            for (int i = m_particles.Length; i < list.Length; i++) list[i].position = transform.position;
            m_particles = list;
        }
        public void Clear() { m_particles = new Particle[0]; }
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
