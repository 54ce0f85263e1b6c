/*
 * Awake calls Init, which deactivates and then destroys this object, so the test button panel is
 * removed as soon as it wakes.
 */
using UnityEngine;

namespace Hangar {
  public class TestButtons : MonoBehaviour {
    private void Awake() {
      Init();
    }

    public void Money() {
    }
    
    public void Crystals() {
    }

    public void Case(int index) {
    }

    public void AllCards() {
    }

    public void AddRareCard() {
    }

    public void Init() {
      gameObject.SetActive(false);
      Destroy(gameObject);
    }

    public void AddExp(int value) {
    }
  }
}
