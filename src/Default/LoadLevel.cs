/*
 * Shows a persistent loading screen while a scene loads asynchronously and fills a bar with the
 * load's progress. Show finds or creates the single instance, from the scene or a Resources
 * prefab, keeps it across scene changes and starts the load; the screen stays up until Hide is
 * called, which logs a load-time event for one scene and deactivates it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Default
{
    public class LoadLevel : MonoBehaviour
    {
        [SerializeField] private Image loadingBar;
        
        private static LoadLevel instance;

        private AsyncOperation loading;
        private float _lastTime;
        private DateTime loadStarted;

        private static void Init()
        {
            if (instance != null)
                return;
            
            // An instance already placed in the scene is preferred over the prefab.
            instance = FindObjectOfType<LoadLevel>();
            if (instance == null)
                instance = Instantiate(Resources.Load<LoadLevel>("LoadLevel"));
            DontDestroyOnLoad(instance.gameObject);
        }

        public static void Show(string sceneName)
        {
            Init();
            instance.LoadScene(sceneName);
        }

        public static void Hide()
        {
            if (instance != null)
                instance.SceneLoaded();
        }

        private void LoadScene(string sceneName)
        {
            // Start time for the load_time value that OnLevelLoaded reports.
            loadStarted = DateTime.Now;

            gameObject.SetActive (true);
            // Kills every running tween without completing it before the old scene is unloaded.
            DOTween.KillAll(false);
            _lastTime = Time.realtimeSinceStartup;
            StartCoroutine(LoadCoroutine(sceneName));
        }

        private System.Collections.IEnumerator LoadCoroutine(string sceneName)
        {
            loading = SceneManager.LoadSceneAsync(sceneName);
            yield return ProgressCoroutine();
        }

        private System.Collections.IEnumerator ProgressCoroutine()
        {
            while (!loading.isDone)
            {
                // Below 0.9 the raw progress is shown; at 0.9 or more it is scaled by 1/0.9.
                // Example: 0.45 fills 45% of the bar, 0.9 fills all of it.
                if (loading.progress >= 0.9f)
                {
                    loadingBar.fillAmount = loading.progress / 0.9f;
                }
                else
                {
                    loadingBar.fillAmount = loading.progress;
                }

                yield return null;
            }
            yield return loading;
        }

        private void OnLevelLoaded()
        {
            // Load time runs from LoadScene to Hide, not to the end of the async load, and is
            // reported in seconds.
            if (SceneManager.GetActiveScene().name == "FirstLevel")
                Amplitude.Instance.logEvent("battle_started", new System.Collections.Generic.Dictionary<string, object>() { { "load_time", (float)(DateTime.Now - loadStarted).TotalSeconds } });
        }

        private void RotateCircle()
        {
            _lastTime = Time.realtimeSinceStartup;
        }

        private void SceneLoaded()
        {
            OnLevelLoaded();
            gameObject.SetActive(false);
        }
    }
}
