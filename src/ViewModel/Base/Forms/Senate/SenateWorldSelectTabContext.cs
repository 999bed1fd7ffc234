using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Network.AuthServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Senate
{
	public class SenateWorldSelectTabContext: SimpleContext
	{
		public readonly Collection<WorldSelectItemContext> Collection = new Collection<WorldSelectItemContext>();

		public SenateWorldSelectTabContext() {}

		protected override void OnEnabled()
		{
			// The hash code is the key for this context's FPS request, and OnDisabled removes it
			// with the same key.
			FPSManager.AddFpsAction(FPSManager.FPSState.Fps30, GetHashCode());
		}

		protected override void OnDisabled()
		{
			FPSManager.RemoveAllFpsAction(GetHashCode());
		}

		public void Init()
		{
		    // Without credentials no request is sent and the list stays empty.
		    if (Settings.AuthServer.Credentials == null)
		        return;

		    Settings.AuthServer.Credentials.Validate("SenateWorldInit");
		    var curServer = Settings.AuthServer.Credentials.ClusterId;
			
			new GetGameServersCmd()
				.IfOk(cmd =>
				{
					var serverList = ((GetGameServersCmd)cmd).Response.Dto;

					foreach (var server in serverList)
					{
					    var item = new WorldSelectItemContext();
					    // The second argument ends up in CanMoveToServer, so it is true for every
					    // world except the current cluster; a null ClusterId compares against 0,
					    // leaving every world movable unless one has Id 0.
					    item.Set(server, server.Id != curServer.GetValueOrDefault());
						Collection.Add(item);
					}
				})
				.Execute();
		}
	}

	public class WorldSelectItemContext: SimpleContext
	{
		private const string PlanetePrefabPath = "3dModels/wSenat_planet/planet_{0}";
		private GetGameServersCmd.UserGameServerDto _serverData;

		public readonly BoolProperty CanMoveToServer = new BoolProperty();
		public readonly BoolProperty HasLevel = new BoolProperty();
		public readonly BoolProperty HasAlliance = new BoolProperty(false);
		public readonly BoolProperty HasKing = new BoolProperty();
		public readonly IntProperty Id = new IntProperty();
		public readonly StringProperty PlanetPath = new StringProperty();
		public readonly StringProperty ServerName = new StringProperty();
		public readonly StringProperty DefaultLocale = new StringProperty();
		public readonly StringProperty SectorName = new StringProperty();
		public readonly StringProperty CreationDate = new StringProperty();
		public readonly StringProperty Level = new StringProperty();
		public readonly StringProperty Population = new StringProperty();
		public readonly IntProperty PopulationColor = new IntProperty();
		public readonly StringProperty KingName = new StringProperty();
		public readonly Embassy.Emblem.AllianceEmblemContext AllianceEmblem = new Embassy.Emblem.AllianceEmblemContext();

		public readonly StringProperty PopulationLabel = new StringProperty();
		public readonly StringProperty AgeLabel = new StringProperty();

		public readonly StringProperty ChangeServerButtonLabel = new StringProperty();

		public WorldSelectItemContext() { }

		public void Set(GetGameServersCmd.UserGameServerDto serverData, bool isCurrent)
		{
			_serverData = serverData;

			CanMoveToServer.Set(isCurrent);

			FillFields();
		}

		private void FillFields()
		{
			if (_serverData == null)
				return;

			Id.Set(_serverData.Id);
			// The server Id picks the planet model, e.g. Id 7 gives
			// "3dModels/wSenat_planet/planet_7".
			PlanetPath.Set(string.Format(PlanetePrefabPath, _serverData.Id));
			ServerName.Set(_serverData.Name);
			SetAllianceIcon();

			PopulationLabel.Set(string.Format("{0}:", Localization.Get("forms-senate-gameWorlds_population")));
			AgeLabel.Set(string.Format("{0}:", Localization.Get("forms-senate-gameWorlds_age")));

			HasKing.Set(!string.IsNullOrEmpty(_serverData.KingAllianceName));
			KingName.Set(_serverData.KingAllianceName);

			SetDefaultLocale(_serverData.DefaultLocale);
			SetDate(_serverData.CreationDate);
			SetLevel(_serverData.Level);
			SetPopulation(_serverData.Population);
			SetSectorName(_serverData.SectorName);
			SetButtonLabel();
		}

		private void SetSectorName(string sectorName)
		{
			// Reads HasLevel, so SetLevel must run before this; moving SetSectorName earlier in
			// FillFields would show the "new sector" text for every world.
			SectorName.Set(HasLevel ? sectorName
				: Localization.Get("forms-senate-gameWorlds_new_sector"));
		}

		private void SetDefaultLocale(string locale)
		{
			DefaultLocale.Set(GetLanguageDisplayName(locale));
		}

		private void SetAllianceIcon()
		{
			// With no logo, HasAlliance keeps its initial false and the emblem is not set.
			if (_serverData.AllianceLogo == null || string.IsNullOrEmpty(_serverData.AllianceLogo))
				return;

			AllianceEmblem.Set(_serverData.AllianceLogo, 0, string.Empty, _serverData.IsCustomLogo);
			HasAlliance.Set(true);
		}

		private void SetDate(System.DateTime dateTime)
		{
			string hours = string.Empty;
			// Uses local time, so CreationDate must be in local time too; a future date gives a
			// negative difference and an empty label.
			double secondsDifference = (System.DateTime.Now - dateTime).TotalSeconds;
			
			// in a day
			if (secondsDifference >= 86400d)
			{
				// Whole units are taken off from largest to smallest, e.g. 93784 s gives "1 day 2
				// hours 3 minutes" and leaves 4 seconds unshown.
				double days = System.Math.Floor(secondsDifference / 86400d);
				secondsDifference -= days * 86400d;

				hours += $"{days} {Localization.Get("utils-common-dateUtils-day")} ";
			}

			// in a hour
			if (secondsDifference >= 3600d)
			{
				double hoursCount = System.Math.Floor(secondsDifference / 3600d);
				secondsDifference -= hoursCount * 3600d;

				hours += $"{hoursCount} {Localization.Get("utils-common-dateUtils-hous")} ";
			}

			// in a minute
			if (secondsDifference >= 60d)
			{
				double minutes = System.Math.Floor(secondsDifference / 60d);
				secondsDifference -= minutes * 60d;

				hours += $"{minutes} {Localization.Get("utils-common-dateUtils-minute")} ";
			}

			// Under one minute the label stays empty.
			CreationDate.Set(hours);
		}

		private void SetLevel(int? level)
		{
			// A missing level or a level of 1 or less leaves HasLevel false and Level empty, which
			// marks the world as new for the sector name and the button.
			if (!level.HasValue ||
			    (level.HasValue && level.Value <= 1))
				return;

			HasLevel.Set(true);
			Level.Set(string.Format(Localization.Get("controls-userProfileControl-userProfileControl_level"),
				level.GetValueOrDefault()));
		}

		private void SetPopulation(GameServerPopulation population)
		{
			// The enum value is handed over as a raw int for the view to choose a colour; values
			// outside the three cases get a colour but no text.
			PopulationColor.Set((int) population);

			switch (population)
			{
				case GameServerPopulation.High:
					Population.Set(Localization.Get("forms-senate-gameWorlds_population_high"));
					break;
				case GameServerPopulation.Medium:
					Population.Set(Localization.Get("forms-senate-gameWorlds_population_med"));
					break;
				case GameServerPopulation.Low:
					Population.Set(Localization.Get("forms-senate-gameWorlds_population_low"));
					break;
			}
		}

		private void SetButtonLabel()
		{
			if (!CanMoveToServer)
			{
				ChangeServerButtonLabel.Set(Localization.Get("forms-senate-gameWorlds_crnt_world"));
				return;
			}

			// Also depends on HasLevel being set first: a world where the level is above 1 gets
			// "return", any other gets "go to".
			ChangeServerButtonLabel.Set(HasLevel ? 
				Localization.Get("forms-senate-gameWorlds_return") 
				: Localization.Get("forms-senate-gameWorlds_goto"));
		}

		private static string GetLanguageDisplayName(string locale)
		{
			if (locale == null)
				return "International";

			// Throws for a locale name that CultureInfo does not know; a null locale never gets
			// here.
			string displayName = new System.Globalization.CultureInfo(locale).NativeName;

			// keep only the first word of the native name
			int index = displayName.IndexOf(' '); // get first space index
			// index > 0 also covers a name that starts with a space, which is kept whole.
			string displayLocale = (index > 0) ? displayName.Substring(0, index) : displayName;

			return FirstLetterToUpper(displayLocale);
		}

		private static string FirstLetterToUpper(string str)
		{
			if (str == null)
				return null;

			if (str.Length > 1)
				return char.ToUpper(str[0]) + str.Substring(1);

			return str.ToUpper();
		}

		public void OnChangeServerButtonClicked()
		{
		    // The chosen Id must be stored before the restart so the app starts on that world.
		    Settings.AuthServer.ServerToSelect = Id.Value;
			AppViewModel.Restart();
		}
	}
}
