// Stands in for the Unity engine's UI and scene loading: components that hold their values, and
// scene loads that Engine.Frame carries out at the end of the frame from Engine.Scenes.
using System;

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float minValue, maxValue = 1;
        private float current;

        /// <summary>Kept within minValue and maxValue.</summary>
        public float value
        {
            get => current;
            set => current = Math.Clamp(value, minValue, maxValue);
        }
    }

    public class Image : Component
    {
        public Color color;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        /// <summary>At the end of the frame every scene object is destroyed and the scene at that index is built.</summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Engine.sceneToLoad = sceneBuildIndex;
    }
}
