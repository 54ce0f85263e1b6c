/*
 * Downloads URLs one at a time from a first-in first-out queue and hands each response text, or
 * null after an error or a five-second timeout, to its callback. Load appends a request and calls
 * Next only when nothing is in flight; Next takes the head, creates a persistent host object on
 * demand and runs LoadFromGD on it, and each finished request calls Next again. An empty queue
 * clears the loading flag and destroys the host. Exceptions from callbacks are swallowed so the
 * queue keeps moving. Two helpers turn row cells into number arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Default.Utils
{
    public static class GoogleDocsLoader
    {
        private class RequestInfo
        {
            public string Url;
            public Action<string> OnRecive;

            public RequestInfo(string url, Action<string> onRecive)
            {
                Url = url;
                OnRecive = onRecive;
            }
        }

        private static List<RequestInfo> queue = new List<RequestInfo>();
        /// <summary>
        /// True from the moment Next dequeues a request until it finds the queue empty; Load checks
        /// it so a new request waits its turn instead of starting another run.
        /// </summary>
        private static bool loading = false;

        private static EmptyBehaviour loaderObject;
        private static Coroutine loadCoroutine;

        public static void Load(string url, System.Action<string> onRecive)
        {
            queue.Add(new RequestInfo(url, onRecive));
            if (!loading)
                Next();
        }

        private static void DestroyLoadObject()
        {
            if (loaderObject != null)
            {
                UnityEngine.Object.Destroy(loaderObject.gameObject);
                loaderObject = null;
            }
        }

        private static IEnumerator LoadFromGD(RequestInfo requestInfo)
        {
            var request = new WWW(requestInfo.Url);

            DateTime startTime = DateTime.Now;
            // A wall-clock limit of five seconds, checked once per frame.
            while (!request.isDone && ((DateTime.Now - startTime).TotalSeconds < 5))
            {
                yield return null;
            }

            if (!request.isDone || request.error != null)
            {
                // The error is read after Dispose inside a try, so a throw there cannot stop the
                // callback or the queue.
                request.Dispose();
                Debug.Log("LoadFromGD request error");

                try
                {
                    Debug.Log(request.error);
                }
                catch (Exception)
                {
                }

                try
                {
                    if (requestInfo.OnRecive != null)
                        requestInfo.OnRecive(null);
                }
                catch (Exception)
                {
                }

                Next();
                yield break;
            }

            try
            {
                if (requestInfo.OnRecive != null)
                    requestInfo.OnRecive(request.text);
            }
            catch (Exception)
            {
            }

            request.Dispose();
            Next();
        }

        private static void Next()
        {
            if (queue.Count == 0)
            {
                loading = false;
                DestroyLoadObject();
                return;
            }

            var requestInfo = queue[0];
            queue.RemoveAt(0);
            loading = true;

            if (loaderObject == null)
            {
                loaderObject = new GameObject("loadObject").AddComponent<EmptyBehaviour>();
                UnityEngine.Object.DontDestroyOnLoad(loaderObject.gameObject);
            }

            if (loadCoroutine != null)            
                loaderObject.StopCoroutine(loadCoroutine);
            

            loadCoroutine = loaderObject.StartCoroutine(LoadFromGD(requestInfo));
        }

        /// <summary>
        /// Reads cells from startIndex on, turning blank or lone '\r' cells into 0, then drops
        /// trailing values equal to 0, not only blanks. Example: cells "HP","10","","5","","\r"
        /// give [10, 0, 5].
        /// </summary>
        public static float[] GetFloatValuesFromRow(string[] row, int startIndex = 1)
        {
            // A row with no cell at startIndex gives an empty array.
            if (row.Length < startIndex + 1)
                return new float[0];

            var list = new List<float>();
            for (int j = startIndex; j < row.Length; j++)
            {
                if (string.IsNullOrEmpty(row[j]) || row[j] == '\r'.ToString())
                    list.Add(0f);
                else
                    list.Add(Data.Sheet.Float(row[j]));
            }

            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] == 0f)
                    list.RemoveAt(i);
                else
                    break;
            }

            return list.ToArray();
        }

        public static int[] GetIntValuesFromRow(string[] row, int startIndex = 1)
        {
            var values = GetFloatValuesFromRow(row, startIndex);
            var newValues = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // The cast truncates toward zero, so 2.7 becomes 2 and -1.5 becomes -1.
                newValues[i] = (int)values[i];
            }

            return newValues;
        }
    }
}
