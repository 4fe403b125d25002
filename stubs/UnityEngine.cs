// Stand-in for Unity's engine (UnityEngine), which can't run outside Unity: only the members that
// src/ calls, so the library builds and runs as a plain .NET library.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override bool Equals(object other)
        {
            return other is Vector2 v && x == v.x && y == v.y;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y);
        }
    }

    public static class Debug
    {
        // Standard error, so the trace stays visible beside a caller's results on standard output.
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
