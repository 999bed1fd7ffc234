namespace Assets.Views.Base.GlobalMap.Troops
{
    /// <summary>
    /// Explicit values keep numbers stable if stored or passed as ints.
    /// </summary>
    public enum GlobalMapTroopState
    {
        Idle = 0,
        Start = 1,
        Flying = 2, //Покадровая анимация при полете
        Finish = 3
    }
}
