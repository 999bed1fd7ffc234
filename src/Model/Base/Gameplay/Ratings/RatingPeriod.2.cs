namespace Assets.Model.Base.Gameplay.Ratings {
    public enum RatingPeriod {
        AllTime = 0,
        ThisWeek = 1,
        LastWeek = 2,
    }
}
