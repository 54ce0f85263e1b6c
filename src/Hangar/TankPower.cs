/*
 * Shows the summed Power of all equipped cards, recomputed on Awake and whenever
 * PlayerCards.OnCardsChange fires; the listener is added once and removed on destroy. ShowNote
 * pops a localized explanation next to the number.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

namespace Hangar {
  public class TankPower : MonoBehaviour {
    [SerializeField]
    private Text powerText;

    private bool initialized;

    public void Init() {
      if (initialized) {
        return;
      }

      // The initialized flag keeps repeated Init calls from adding the listener twice.
      PlayerInfo.PlayerCards.OnCardsChange.AddListener(EquipChanged);
      initialized = true;
    }

    private void EquipChanged(Card card) {
      Refresh();
    }

    public void Refresh() {
      var allPower = 0;
      for (int i = 0; i < PlayerInfo.PlayerCards.Equipped.Count; i++) {
        allPower += PlayerInfo.PlayerCards.Equipped[i].Power;
      }

      powerText.text = allPower.ToString();
    }

    private void Awake() {
      Init();
      Refresh();
    }

    private void OnDestroy() {
      if (initialized) {
        PlayerInfo.PlayerCards.OnCardsChange.RemoveListener(EquipChanged);
      }
    }

    public void ShowNote() {
      NotePopup.Show(powerText.transform.position, new Vector3(155, -120, 0), NotePopup.Allow.CenterTop, Localizator.s("this_id_power").ToUpper());
    }
  }
}
