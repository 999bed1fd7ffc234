namespace Assets.Views.Base.GlobalMap.Troops
{
    /// <summary>
    /// Explicit values keep numbers stable if stored or passed as ints.
    /// </summary>
    public enum GlobalMapTroopState
    {
        ToIdle = 0,
        ToStart = 1,
        ToFlying = 2, //Покадровая анимация при полете
        ToFinish = 3
    }
}
