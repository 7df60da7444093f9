// Stand-in for the Unity engine's value types and statics: Vector3, Quaternion (the maths done by
// System.Numerics), Color, Random, Time, Debug, Gizmos and the inspector attributes.
using System;
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";

        internal N.Vector3 Numerics => new N.Vector3(x, y, z);
        internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>Turns about Z, then X, then Y, as Unity's Euler angles do.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            From(Axis(N.Vector3.UnitY, y) * Axis(N.Vector3.UnitX, x) * Axis(N.Vector3.UnitZ, z));

        public Vector3 eulerAngles
        {
            get
            {
                float pitch = MathF.Asin(Math.Clamp(-2f * (y * z - w * x), -1f, 1f));
                float yaw = MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                float roll = MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
                return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
            }
        }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = MathF.Min(MathF.Abs(N.Quaternion.Dot(a.Numerics, b.Numerics)), 1f);
            return dot > 1f - 1e-6f ? 0f : MathF.Acos(dot) * 2f * 180f / MathF.PI;
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            return angle <= maxDegreesDelta ? to : From(N.Quaternion.Slerp(from.Numerics, to.Numerics, maxDegreesDelta / angle));
        }

        public static Quaternion Inverse(Quaternion rotation) => From(N.Quaternion.Inverse(rotation.Numerics));

        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.Numerics * b.Numerics);
        public static Vector3 operator *(Quaternion rotation, Vector3 point) =>
            Vector3.From(N.Vector3.Transform(point.Numerics, rotation.Numerics));

        private N.Quaternion Numerics => new N.Quaternion(x, y, z, w);
        private static Quaternion From(N.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
        private static N.Quaternion Axis(N.Vector3 axis, float degrees) => N.Quaternion.CreateFromAxisAngle(axis, degrees * MathF.PI / 180f);
        private static float Degrees(float radians) => (radians * 180f / MathF.PI % 360f + 360f) % 360f;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>The maximum is excluded.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 point;
                do point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                while (point.magnitude > 1f);
                return point;
            }
        }
    }

    public static class Time
    {
        public static float time => (float)Simulation.now;
        public static float deltaTime => Simulation.Step;
        public static float fixedDeltaTime => Simulation.Step;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[Info: Unity Log] {message}");
        public static void LogWarning(object message) => Console.WriteLine($"[Warning: Unity Log] {message}");
        public static void LogError(object message) => Console.WriteLine($"[Error: Unity Log] {message}");
    }

    /// <summary>Keeps what was drawn in <see cref="drawn"/>, as the editor's scene view would show it.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static readonly List<(string shape, Vector3 center, float radius, Color color)> drawn =
            new List<(string shape, Vector3 center, float radius, Color color)>();

        public static void DrawSphere(Vector3 center, float radius) => drawn.Add(("sphere", center, radius, color));
        public static void DrawWireSphere(Vector3 center, float radius) => drawn.Add(("wire sphere", center, radius, color));
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) => type = requiredComponent;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray()) listener();
        }
    }
}
