/*
 * Holds the user's client preferences and notification groups as a server-synced section. Update
 * copies every field from the incoming instance and then queues the GameSettings change event.
 * CalcHash combines the fields with the same multiply-by-397 and xor scheme as the other sections.
 */
namespace Assets.Model.Base.Gameplay.Users.Data
{
  using Json;

  /// <summary>
  /// Серверные настройки интереса (отправлять или нет уведомления)
  /// </summary>
  public class UserGameSettings : IUpdatable<UserGameSettings>
  {
    [Json("s")]
    public bool SoundsEnabled;

    [Json("m")]
    public bool MusicEnabled;

    [Json("l")]
    public bool SlidingSectorEnabled;

    [Json("g")]
    public bool MapGridEnabled;

    [Json("a")]
    public bool AnimationEnabled;

    [Json("f")]
    public bool InteractiveFullScreenMode;

    [Json("c")]
    public string LocaleName;

    [Json("z")]
    public double ZoomValue;

    /// <summary>
    /// Nullable: null means no groups are stored, and it hashes to 0.
    /// </summary>
    [Json(".s")]
    public NotificationGroupId? NotificationGroups;

    /// <summary>
    /// Every field is overwritten with no comparison, so OnChanged is queued on each call even when
    /// nothing differs.
    /// </summary>
    public void Update(UserEditContext user, UserGameSettings other)
    {
      this.SoundsEnabled = other.SoundsEnabled;
      this.MusicEnabled = other.MusicEnabled;
      this.SlidingSectorEnabled = other.SlidingSectorEnabled;
      this.MapGridEnabled = other.MapGridEnabled;
      this.AnimationEnabled = other.AnimationEnabled;
      this.InteractiveFullScreenMode = other.InteractiveFullScreenMode;
      this.LocaleName = other.LocaleName;
      this.ZoomValue = other.ZoomValue;
      this.NotificationGroups = other.NotificationGroups;

      user.GameSettings.OnChanged.Enqueue();
    }

    public int CalcHash()
    {
      int hash = this.SoundsEnabled.GetHashCode();
      hash = (hash * 397) ^ this.SoundsEnabled.GetHashCode();
      hash = (hash * 397) ^ this.MusicEnabled.GetHashCode();
      hash = (hash * 397) ^ this.SlidingSectorEnabled.GetHashCode();
      hash = (hash * 397) ^ this.MapGridEnabled.GetHashCode();
      hash = (hash * 397) ^ this.AnimationEnabled.GetHashCode();
      hash = (hash * 397) ^ this.InteractiveFullScreenMode.GetHashCode();
      hash = (hash * 397) ^ this.ZoomValue.GetHashCode();
      // A null locale contributes 0, so a null name and an empty hash value cannot be told apart
      // here.
      hash = (hash * 397) ^ (this.LocaleName != null ? this.LocaleName.GetHashCode() : 0);
      hash = (hash * 397) ^ (this.NotificationGroups != null ? this.NotificationGroups.Value.GetHashCode() : 0);
      return hash;
    }
  }
}
