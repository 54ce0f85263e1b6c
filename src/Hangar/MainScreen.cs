using Default;
using Dordevel.UI;
using Hangar.Equipment;
using UnityEngine;

namespace Hangar {
  /// <summary>
  /// The hangar's main screen: case panel and player bar, the equipment and battle buttons. It
  /// opens itself when the hangar starts.
  /// </summary>
  public class MainScreen : AbstractScreen {
    [SerializeField]
    private Hangar.CasePanel.CasePanel casePanel;
    [SerializeField]
    private PlayerBar playerBar;

    private void Start() {
      ScreenController.Show<MainScreen>();
    }

    public override void Init() {
      casePanel.Init();
      playerBar.Init();
      base.Init();
    }

    /// <summary>
    /// Coming back from another screen refreshes the panels and turns the camera to the main view.
    /// </summary>
    public override void Show(object[] args = null) {
      base.Show(args);
      casePanel.Show();
      playerBar.Show();
      if (HangarInfo.Camera != null) {
        HangarInfo.Camera.MovePosition(HangarCamera.CameraPositionType.HalfRight);
      }
    }

    public void OpenEquipment() {
      ScreenController.Show<EquipmentWindow>(new object[] { HangarInfo.Camera });
    }

    public void StartBattle() {
      LoadLevel.Show("FirstLevel");
    }
  }
}
