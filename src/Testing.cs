/// <summary>
/// Maps each test mode to a display name by indexing a parallel array.
/// </summary>
public static class Testing
{
  public enum Mode
  {
    NORMAL,
    SINGLE_CHUNK
  }

  public static string GetPathName (this Mode testMode)
  {
    return testModeNames[(int)testMode];
  }

  static string[] testModeNames =
  {
    "Normal",
    "Single Chunk"
  };
}
