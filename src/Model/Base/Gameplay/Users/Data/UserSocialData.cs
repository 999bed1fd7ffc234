namespace Assets.Model.Base.Gameplay.Users.Data
{
  using System.Collections.Generic;

  using Json;

  public class UserSocialData
  {
    [Json("i")]
    public string SocialId;

    [Json("n")]
    public string FullName;

    [Json("u")]
    public string PhotoUrl;

    [Json("x")]
    public string Sex;

    [Json("l")]
    public string Locale;

    [Json("d")]
    public string CustomData;

    [Json("a")]
    public bool IsApproved;

    [Json("f")]
    public string FacebookId;

    /// <summary>
    /// Zero when the JSON carries no value.
    /// </summary>
    [Json("gi")]
    public long BraredexGlobalId;

    /// <summary>
    /// Unique game center id
    /// </summary>
    [Json("g")]
    public string GameCenterIdMobile;

    /// <summary>
    /// Email from social or null if hasn't social or social hasn't email
    /// </summary>
    [Json("se")]
    public string SocialEmail;

    /// <summary>
    /// Email that user entered static
    /// </summary>
    [Json("m")]
    public string Email;

    /// <summary>
    /// Identificators for business accounts or alliances. (not required)
    /// </summary>
    [Json("bi")]
    public Dictionary<string, string> BusinessIds;

    public UserSocialData()
    {
    }

    /// <summary>
    /// Only the identity fields appear here; email, social ids and business ids are left out of the
    /// text.
    /// </summary>
    public override string ToString()
    {
      return string.Format(
        "SI:{0},FullName:{1},Photo:{2},Sex:{3}",
        this.SocialId,
        this.FullName,
        this.PhotoUrl,
        this.Sex);
    }
  }
}
