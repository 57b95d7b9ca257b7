using UnityEngine;

namespace Vo
{
    public static class VoHelp
    {
        /// <summary>
        /// A sine of t mapped from -1..1 into 0..1.
        /// </summary>
        public static float SinWave(float t)
        {
            return (Mathf.Sin(t) + 1f) * 0.5f;
        }
    }
}
