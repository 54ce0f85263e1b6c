using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dordevel.UI
{
    /// <summary>
    /// Opens screens by type. A screen is found in the scene or loaded from Resources
    /// "Screens/TypeName"; a screen replaces the last screen, a popup stacks on top, a panel stays
    /// outside the stack. Back (Escape) closes the top one.
    /// </summary>
    public static class ScreenController
    {
        private static readonly Dictionary<Type, AbstractScreen> screens = new Dictionary<Type, AbstractScreen>();
        private static readonly List<AbstractScreen> stack = new List<AbstractScreen>();
        private static BackButton backButton;

        public static T Show<T>(object[] args = null) where T : AbstractScreen
        {
            Clean();
            var screen = Get<T>();
            if (!(screen is AbstractPanel))
            {
                var index = stack.IndexOf(screen);
                if (index >= 0)
                {
                    // Shown again: whatever lies above it closes.
                    CloseAbove(index);
                    stack.Remove(screen);
                }
                else if (!(screen is AbstractPopup))
                {
                    // A screen hides the screen under it and closes the popups over that one.
                    CloseAbove(LastScreenIndex());
                    if (stack.Count > 0)
                    {
                        stack[stack.Count - 1].InstantHide();
                    }
                }

                stack.Add(screen);
            }

            screen.lastArgs = args;
            screen.Show(args);
            // A screen that refuses its arguments hides itself and leaves the stack.
            if (!screen.gameObject.activeSelf)
            {
                stack.Remove(screen);
            }

            if (backButton == null)
            {
                backButton = new GameObject("ScreenController").AddComponent<BackButton>();
            }

            return screen;
        }

        /// <summary>
        /// Hides the screen and takes it off the stack; when a screen closes, the screen it
        /// covered shows again with its last arguments.
        /// </summary>
        public static void Close(AbstractScreen screen)
        {
            Clean();
            var index = stack.IndexOf(screen);
            if (index >= 0)
            {
                CloseAbove(index);
                stack.RemoveAt(index);
            }

            screen.Hide(null);
            if (index >= 0 && !(screen is AbstractPopup) && stack.Count > 0)
            {
                var under = stack[stack.Count - 1];
                if (!under.gameObject.activeSelf)
                {
                    under.Show(under.lastArgs);
                }
            }
        }

        /// <summary>
        /// Closes the top screen, except the last plain screen (the hangar's main screen).
        /// </summary>
        public static void Back()
        {
            Clean();
            if (stack.Count == 0)
            {
                return;
            }

            var top = stack[stack.Count - 1];
            if (stack.Count == 1 && !(top is AbstractPopup))
            {
                return;
            }

            top.OnBackPressed();
        }

        /// <summary>
        /// The open screens and popups, bottom first.
        /// </summary>
        public static IReadOnlyList<AbstractScreen> Stack
        {
            get
            {
                Clean();
                return stack;
            }
        }

        private static T Get<T>() where T : AbstractScreen
        {
            if (screens.TryGetValue(typeof(T), out var known) && known != null)
            {
                return (T)known;
            }

            var screen = Object.FindObjectOfType<T>();
            if (screen == null)
            {
                var prefab = Resources.Load<T>("Screens/" + typeof(T).Name);
                if (prefab == null)
                {
                    throw new InvalidOperationException("No screen " + typeof(T).Name + " in the scene or in Resources/Screens");
                }

                screen = Object.Instantiate(prefab);
            }

            screens[typeof(T)] = screen;
            if (!screen.initialized)
            {
                screen.initialized = true;
                screen.Init();
            }

            return screen;
        }

        private static int LastScreenIndex()
        {
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                if (!(stack[i] is AbstractPopup))
                {
                    return i;
                }
            }

            return -1;
        }

        private static void CloseAbove(int index)
        {
            while (stack.Count > index + 1)
            {
                var top = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                top.InstantHide();
            }
        }

        /// <summary>
        /// Drops screens destroyed with their scene.
        /// </summary>
        private static void Clean()
        {
            stack.RemoveAll(s => s == null);
        }

        /// <summary>
        /// Polls the Android back button (Escape) once per frame.
        /// </summary>
        private class BackButton : MonoBehaviour
        {
            private void Update()
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    Back();
                }
            }
        }
    }
}
