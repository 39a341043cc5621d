// Stand-in for Unity's Random (seeded, InitState repeats the sequence).
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State { [SerializeField] internal int seed; [SerializeField] internal int count; }

        static int seed = Environment.TickCount;
        static int count;
        static System.Random rng = new System.Random(seed);

        public static void InitState(int newSeed) { seed = newSeed; count = 0; rng = new System.Random(newSeed); }

        public static State state
        {
            get { return new State { seed = seed, count = count }; }
            set { InitState(value.seed); for (int i = 0; i < value.count; i++) Next(); }
        }

        static double Next() { count++; return rng.NextDouble(); }

        public static float value => (float)Next();
        /// <summary>float range: min inclusive, max inclusive.</summary>
        public static float Range(float min, float max) => min + (float)Next() * (max - min);
        /// <summary>int range: min inclusive, max exclusive (returns min when max &lt;= min).</summary>
        public static int Range(int min, int max) => max <= min ? min : min + (int)Math.Floor(Next() * (max - min));
        public static Vector2 insideUnitCircle { get { double a = Next() * Math.PI * 2, r = Math.Sqrt(Next()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); } }
    }
}
