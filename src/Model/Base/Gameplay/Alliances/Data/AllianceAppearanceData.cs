/*
 * Alliance appearance: short name, descriptions and logo flags. Update overwrites all six fields
 * from other.
 */
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceAppearanceData : IUpdatable<AllianceAppearanceData>
	{
		[JsonAttribute("s")]
		public string ShortName;
		[JsonAttribute("d")]
		public string Description;
		[JsonAttribute("e")]
		public string ExtendedDescription;
		[JsonAttribute("f")]
		public string Logo;
		/// <summary>
		/// UpdateAllianceSettingsCmd also sets IsCustomLogo and CustomLogoSkipped locally after a
		/// successful settings change.
		/// </summary>
		[JsonAttribute(".c")]
		public bool IsCustomLogo;
		[JsonAttribute(".s")]
		public bool CustomLogoSkipped;

		public void Update(UserEditContext user, AllianceAppearanceData other)
		{
			ShortName = other.ShortName;
			Description = other.Description;
			ExtendedDescription = other.ExtendedDescription;
			Logo = other.Logo;
			IsCustomLogo = other.IsCustomLogo;
			CustomLogoSkipped = other.CustomLogoSkipped;
		}

		public int CalcHash()
		{
			return 0;
		}
	}
}
