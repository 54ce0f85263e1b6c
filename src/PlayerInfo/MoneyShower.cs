/*
 * Shows one currency amount in a Text, plus its icon when one is assigned, and updates it whenever
 * Money raises OnParamChanged for that Param; Money.Init must already have run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PlayerInfo
{
    public class MoneyShower : MonoBehaviour
    {
        [SerializeField]
        Image icon;

        [SerializeField]
        Text count;

        [SerializeField]
        Money.Param type;

        void Start()
        {
            Money.OnParamChanged.AddListener(Refresh);

            count.text = Money.Get(type).ToString();
            if (icon != null) {
                icon.sprite = MoneyIconList.GetIcon(type);
            }
        }

        void Refresh(Money.Param paramType, int value)
        {
            if (paramType != type) return;
            count.text = value.ToString();
        }

        void OnDestroy()
        {
            // The event is static, so without this it would keep referencing the destroyed
            // component and invoking Refresh on it.
            Money.OnParamChanged.RemoveListener(Refresh);
        }
    }
}
