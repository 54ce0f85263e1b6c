namespace Hangar {
  /// <summary>
  /// The hangar scene's camera and tank, set by HangarInitializer for the screens that need them.
  /// </summary>
  public static class HangarInfo {
    public static HangarCamera Camera;
    public static HangarTank Tank;
  }
}
