namespace Assets.Utils
{
    /// <summary>
    /// The emblem of an alliance's wonder bonus: the bonus kinds (positive, negative) first, then
    /// the king's own emblem.
    /// </summary>
    public enum TdrEnumNoticeEmblemType
    {
        Defender = 0,
        Attacker = 1,
        King = 2
    }
}
