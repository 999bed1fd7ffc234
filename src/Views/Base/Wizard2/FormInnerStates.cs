namespace Assets.Views.Base.Wizard2
{
    /// <summary>
    /// Values of FormEvent.FormInnerState, for forms that show different things under one
    /// FormType.
    /// </summary>
    public static class FormInnerStates
    {
        public const int None = 0;
    }
}
