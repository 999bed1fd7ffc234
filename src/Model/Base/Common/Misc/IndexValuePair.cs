namespace Assets.Model.Base.Common.Misc
{
  /// <summary>
  /// An element of a sequence together with its position in it.
  /// </summary>
  public struct IndexValuePair<TIndex, TValue>
  {
    public readonly TIndex Index;
    public readonly TValue Value;

    public IndexValuePair(TIndex index, TValue value)
    {
      Index = index;
      Value = value;
    }
  }
}
