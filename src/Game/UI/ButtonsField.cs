/*
 * Places the fire buttons in a bottom corner of the screen and binds each one to a weapon
 * controller. The main button always drives the primary weapon; each action button drives the
 * action weapon at its own index, or is hidden when that slot is empty.
 */
using Game.Tank;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class ButtonsField : MonoBehaviour
    {
        [SerializeField] private ShotButton maingunButton;
        [SerializeField] private ShotButton[] actionButtons;

        private RectTransform baseRectTransform;

        public void Init(WeaponController weaponController, bool leftSide)
        {
            baseRectTransform = GetComponent<RectTransform>();
            // Both anchors go to the bottom-left (x 0) or bottom-right (x 1) corner. On the left
            // side the x offset is negated, so the panel sits as far from its corner as it would
            // on the right.
            baseRectTransform.anchorMin = new Vector2(leftSide ? 0 : 1f, 0);
            baseRectTransform.anchorMax = new Vector2(leftSide ? 0 : 1f, 0);
            baseRectTransform.anchoredPosition =
                new Vector2(baseRectTransform.anchoredPosition.x * (leftSide ? -1 : 1), baseRectTransform.anchoredPosition.y);

            Vector3 eulerAngles = new Vector3(0, leftSide ? 180 : 0, 0);
            baseRectTransform.localEulerAngles = eulerAngles;
            // The panel turns 180 degrees about Y to mirror the layout. Each button gets the same
            // turn, which cancels the parent's, so icons are not shown reversed.
            maingunButton.transform.localEulerAngles = eulerAngles;
            for (int i = 0; i < actionButtons.Length; i++)
            {
                actionButtons[i].transform.localEulerAngles = eulerAngles;
            }

            maingunButton.Init(weaponController.GetWeaponDelay, weaponController.ShootWeapon, weaponController.GetWeapon().ButtonIcon);
            for (int i = 0; i < actionButtons.Length; i++)
            {
                ActionWeapon actionWeapon = weaponController.GetActionWeapon(i);
                if (actionWeapon != null)
                {
                    // Copies the loop counter so each lambda keeps its own slot. Capturing i
                    // directly would leave every button using the value i holds after the loop.
                    int index = i;
                    actionButtons[i].Init(() => weaponController.GetActionWeaponDelay(index), () => weaponController.UseAction(index), actionWeapon.ButtonIcon);
                }
                else
                {
                    actionButtons[i].Hide();
                }
            }
        }
    }
}
