// Stand-in for the NGUI interface kit: NGUIText, the text settings and helpers of labels.
public static class NGUIText
{
    public enum Alignment
    {
        Automatic,
        Left,
        Center,
        Right,
        Justified,
    }

    /// <summary>
    /// Label markup opens with '['; each one is written as "[[]" so that it shows as a plain
    /// bracket instead of starting a tag.
    /// </summary>
    public static string EscapeString(string text)
    {
        return string.IsNullOrEmpty(text) ? text : text.Replace("[", "[[]");
    }
}
