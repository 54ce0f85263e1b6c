/*
 * Handles the money and premium-currency plus buttons: each shows a not-available note popup
 * beside its button, pinned by the popup's top-right corner, and logs an Amplitude click event.
 */
using UnityEngine;
using Dordevel;
using Dordevel.UI;

namespace Hangar {
  public class MoneyBar : AbstractPanel {
    [SerializeField]
    private Transform moneyPlus;
    [SerializeField]
    private Transform premiumPlus;

    public void BuyMoney() {
      NotePopup.Show(moneyPlus.position, new Vector3(200, -50, 0), NotePopup.Allow.RightTop, Localizator.s("not_avaible_in_version").ToUpper());
      Amplitude.Instance.logEvent("money_shop_click");
    }

    public void BuyPremiumMoney() {
      NotePopup.Show(premiumPlus.position, new Vector3(40, -50, 0), NotePopup.Allow.RightTop, Localizator.s("not_avaible_in_version").ToUpper());
      Amplitude.Instance.logEvent("crystal_shop_click");
    }
  }
}
