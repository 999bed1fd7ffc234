namespace Assembly_CSharp.Tests.Session
{
    /// <summary>
    /// A test class's fixture: its tests begin on the program run anew for a user made anew
    /// (SignedInSession.StartAfresh), whatever the test classes before it changed.
    /// </summary>
    public sealed class FreshStart
    {
        public FreshStart()
        {
            SignedInSession.StartAfresh();
        }
    }
}
