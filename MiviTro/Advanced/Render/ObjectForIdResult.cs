namespace MiviTro.Advanced.Render
{
  /// <summary>
  /// What the evaluation of one item of an ObjectForId tells the loop that walks the items.
  /// </summary>
  public enum ObjectForIdResult
  {
    Successed = 0,
    OK = 1,
    Continue = 2,
    Skip = 3,
    SkipOthers = 4,
    NoAction = 5,
    /// <summary>
    /// Stops the loop.
    /// </summary>
    Break = 6,
  }

  /// <summary>
  /// Items evaluated one by one by their index.
  /// </summary>
  public interface IObjectForId
  {
    ObjectForIdResult Evaluate(int i);
  }

  /// <summary>
  /// Evaluates the items fromInclusive to toExclusive of segment.
  /// </summary>
  public delegate ObjectForIdResult GetSegements_For_Delegate(IObjectForId segment, int fromInclusive, int toExclusive);
}
