using System;
using UnityEngine;

namespace Dordevel.UI
{
    /// <summary>
    /// A screen opened through ScreenController: Init runs once before the first Show, and Hide
    /// and InstantHide switch the object off.
    /// </summary>
    public abstract class AbstractScreen : MonoBehaviour
    {
        internal bool initialized;
        internal object[] lastArgs;

        public virtual void Init()
        {
        }

        public virtual void Show(object[] args = null)
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide(Action onHideCallback)
        {
            gameObject.SetActive(false);
            onHideCallback?.Invoke();
        }

        public void InstantHide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Closes this screen (back button, Escape); the screen it covered comes back.
        /// </summary>
        public virtual void OnBackPressed()
        {
            ScreenController.Close(this);
        }
    }
}
