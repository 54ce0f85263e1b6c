/*
 * Loads DordevelAdsTestScene whenever Escape goes down, polled each frame in Update.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dordevel.Example {
  public class BackPressed : MonoBehaviour {

    private void Update() {
      if (Input.GetKeyDown(KeyCode.Escape)) {
        SceneManager.LoadScene("DordevelAdsTestScene");
      }
    }
  }
}
