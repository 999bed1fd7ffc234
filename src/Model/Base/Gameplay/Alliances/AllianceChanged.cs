namespace Assets.Model.Base.Gameplay.Alliances
{
    /// <summary>
    /// Sent through StaticEvent each time the user enters, leaves or switches alliances.
    /// </summary>
    public class AllianceChanged
    {
        public readonly AllianceChangingKind Kind;

        public AllianceChanged(AllianceChangingKind kind)
        {
            Kind = kind;
        }
    }
}
