using System; using System.Linq; using Xunit; using Game; using UnityEngine;
public class ZDebugTests {
  [Fact] public void Dbg() {
    string s = "";
    for (int k = 0; k < 3; k++) {
      Profile.Fresh(); Dordevel.SavePrefs.Init(); PlayerInfo.PlayerInfoInitializer.Init();
      UnityEngine.Random.InitState(3);
      float v = UnityEngine.Random.value;
      UnityEngine.Random.InitState(3);
      Host.Start("FirstLevel");
      s += v + " " + string.Join(",", GameInfo.Tanks.Select(t => t.TankController.Name)) + "\n";
    }
    System.IO.File.WriteAllText("/tmp/dbg.txt", s);
  }
}
