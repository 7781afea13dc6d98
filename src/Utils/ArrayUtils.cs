/*
 * Returns a random element; Range excludes its integer upper bound, so last + 1 lets every index
 * be chosen.
 */
namespace DynamicMusic.Utils {
    public static class ArrayUtils<T>
    {
        public static T GetRandom(T[] ts)
        {
            int last = ts.Length - 1;
            return ts[UnityEngine.Random.Range(0, last + 1)];
        }
    }
}
