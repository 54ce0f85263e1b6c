/*
 * Startup step that initializes saved prefs and synchronized time, then starts three remote config
 * loads sharing one callback; the third completion initializes player info and opens the Hangar
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace Default
{
    public class LoadSceneManager : MonoBehaviour
    {
        private int loadedCounter;

        private void Start()
        {
            Dordevel.SavePrefs.Init();
            Utils.SynchronizedTime.Init();
            loadedCounter = 0;
            Data.WeaponList.LoadFromGD(LoadEnd);
            Data.CardList.LoadFromGD(LoadEnd);
            Data.CaseList.LoadFromGD(LoadEnd);
        }

        private void LoadEnd()
        {
            loadedCounter++;
            Debug.Log("Load from GD ended");

            // The 3 matches the three LoadFromGD calls in Start; adding a load means raising it.
            if (loadedCounter >= 3)
                LoadHangar();
        }

        private void LoadHangar()
        {
            PlayerInfo.PlayerInfoInitializer.Init();
            DOTween.KillAll(false);
            SceneManager.LoadScene("Hangar");
        }
    }
}
