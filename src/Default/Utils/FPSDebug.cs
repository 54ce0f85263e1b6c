/*
 * Turns its own game object off when it starts; AvgFPS returns the mean of the FPS sample array.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Default.Utils
{
    public class FPSDebug : MonoBehaviour
    {
        private int counter;
        private float[] FPS;
        private float lastFpsCheck;

        private Text text;

        void Start()
        {
            gameObject.SetActive(false);
        }

        public float AvgFPS { get { return FPS.Average(); } }
    }
}
