using PlayerInfo;
using UnityEngine;
using UnityEngine.UI;

namespace Default.Utils
{
    /// <summary>
    /// An amount of one currency with its icon.
    /// </summary>
    public class PriceElement : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Text value;

        public void Show(Price price)
        {
            if (icon != null)
            {
                icon.sprite = MoneyIconList.GetIcon(price.Type);
            }

            value.text = price.Value.ToString();
        }

        /// <summary>
        /// A premium money price.
        /// </summary>
        public void Show(int value)
        {
            Show(new Price { Type = Money.Param.PremiumMoney, Value = value });
        }
    }
}
