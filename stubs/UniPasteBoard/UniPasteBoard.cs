// Stand-in for the clipboard plug-in (UniPasteBoard): keeps the copied text in memory for the run.
public static class UniPasteBoard
{
    private static string _text;

    public static void SetClipBoardString(string text)
    {
        _text = text ?? string.Empty;
    }
}
