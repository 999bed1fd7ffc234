namespace Assets.Views.Controls.Layouts.Virtual.LayoutEngines
{
    /// <summary>
    /// Natural numbers items left to right, Reverse right to left.
    /// </summary>
    public enum ControlsFillType
    {
        Natural,// элементы нумерованны слева направо
        Reverse,// элементы нумерованные с права на лево
    }
}
