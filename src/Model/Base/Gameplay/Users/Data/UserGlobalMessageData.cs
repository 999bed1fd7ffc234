namespace Assets.Model.Base.Gameplay.Users.Data
{
  /// <summary>
  /// The user's part of the global messages. The client keeps read marks in the message wrapper,
  /// so this block carries nothing it reads.
  /// </summary>
  public class UserGlobalMessageData : IUpdatable<UserGlobalMessageData>
  {
    public void Update(UserEditContext user, UserGlobalMessageData other)
    {
    }

    public int CalcHash()
    {
      return 0;
    }
  }
}
