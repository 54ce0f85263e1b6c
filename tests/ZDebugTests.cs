using System; using System.Linq; using Xunit; using Game; using UnityEngine;
public class ZDebugTests {
  [Fact] public void Dbg() {
    Battle.Start();
    Battle.Hold();
    Battle.Team(1)[0].TankController.Hit(100000, Battle.Player.TankController);
    string s = Battle.Wait(242) + Host.Run("screen", "tap GameOverTwoTeams/Window/HangarButton", "screen", "tap BattleReward/Window/CloseButton", "wait 1", "screen");
    System.IO.File.WriteAllText("/tmp/dbg.txt", s);
  }
}
