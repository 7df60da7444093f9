// Stand-in for the Unity engine's built-in components: Rigidbody and Collider (no physics engine:
// the host sets velocities and sends collisions), Physics.OverlapSphere, AudioSource, AudioClip,
// Animator and ParticleSystem. Each keeps the state that the engine would act on.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationZ = 64
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void MoveRotation(Quaternion rot) => rotation = rot;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += VelocityChange(force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += VelocityChange(torque, mode);

        /// <summary>Pushes away from the centre, weaker with distance, nothing past the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = position - explosionPosition;
            float falloff = 1f - away.magnitude / explosionRadius;
            if (falloff > 0f) AddForce(away.normalized * (explosionForce * falloff));
        }

        private Vector3 VelocityChange(Vector3 force, ForceMode mode) =>
            mode == ForceMode.Impulse ? force / mass : force * (Time.fixedDeltaTime / mass);
    }

    public class Collider : Component
    {
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class Collision { }

    public static class Physics
    {
        /// <summary>The colliders of the active objects whose position lies within the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Simulation.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider>())
                .Where(c => Vector3.Distance(c.transform.position, position) <= radius)
                .ToArray();
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        private float volumeLevel = 1f;
        private bool paused;

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float pitch = 1f;
        public float spatialBlend;
        /// <summary>The play position in seconds; the frames move it on while playing.</summary>
        public float time;
        public readonly List<(AudioClip clip, float volumeScale)> oneShots = new List<(AudioClip clip, float volumeScale)>();

        public float volume
        {
            get => volumeLevel;
            set => volumeLevel = Math.Clamp(value, 0f, 1f);
        }

        public bool isPlaying { get; private set; }

        /// <summary>Starts from the beginning, or from where a pause left it.</summary>
        public void Play()
        {
            if (!paused) time = 0f;
            paused = false;
            isPlaying = true;
        }

        public void Pause()
        {
            paused |= isPlaying;
            isPlaying = false;
        }

        public void Stop()
        {
            paused = isPlaying = false;
            time = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale) => oneShots.Add((clip, volumeScale));
    }

    public class Animator : Component
    {
        public readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
    }

    public enum ParticleSystemStopAction { None, Destroy }

    public class ParticleSystem : Component
    {
        private ParticleSystemStopAction stopAction;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        public void Play() => isPlaying = true;

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) => this.system = system;

            public ParticleSystemStopAction stopAction
            {
                get => system.stopAction;
                set => system.stopAction = value;
            }
        }
    }
}
