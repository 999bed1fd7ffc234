/*
 * Holds the user's game settings and keeps them in step with device-local copies in
 * AppModel.Settings. In the writable wrapper, getters overwrite a differing local value with the
 * user data. Setters write both sides and set SettingsDirty, and the three switch setters also
 * raise OnChanged. GetIfDirty hands out the data once per batch of changes, and ApplySettings
 * either seeds the local values or pushes them into the user data.
 */
namespace Assets.Model.Base.Gameplay.Users {
	using System.Reflection;
	using Assets.Model.Base.Common.Events;
	using Assets.Model.Base.Common.Logging;
	using Assets.Model.Base.Common.Settings;
	using Assets.Model.Base.Gameplay.Users.Data;

	public abstract class GameSettingsWrapperReadOnly {
		/// <summary>
		/// Set by setters; cleared only by GetIfDirty.
		/// </summary>
		protected bool SettingsDirty = false;
		protected UserGameSettings SettingsData;
		public UserEvent OnChanged = new UserEvent("GameSettingsWrapper.OnChanged");

		protected GameSettingsWrapperReadOnly(User user) {
			SettingsData = user.GameData.UserGameSettings.MustBeUpdatable();
		}

		protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Returns the settings once after a change: the flag is cleared on return, so the next
		/// call yields null until another setter runs.
		/// </summary>
		public UserGameSettings GetIfDirty() {
			if (!SettingsDirty) {
				return null;
			}
			SettingsDirty = false;
			return SettingsData;
		}

		public string LocaleName {
			get {
				// A null stored locale falls back to the device culture name.
				return SettingsData.LocaleName ?? AppModel.Settings.GetDeviceCulture().Name;
			}
		}
		

		public NotificationGroupId NotificationGroups {
			// A null value yields the enum's default.
			get { return SettingsData.NotificationGroups.GetValueOrDefault(); }
		}

		public bool SoundsEnabled {
			get { return SettingsData.SoundsEnabled; }
		}

		public bool MusicEnabled {
			get { return SettingsData.MusicEnabled; }
		}

		public bool AnimationEnabled {
			get { return SettingsData.AnimationEnabled; }
		}
	}

	public class GameSettingsWrapper : GameSettingsWrapperReadOnly {
		public GameSettingsWrapper(User user) : base(user) {
		}

		public new NotificationGroupId NotificationGroups {
			get {
				if (AppModel.Settings.NotificationGroupLocal.HasValue) {
					// A local value that differs from the user data, or a null user value, is
					// overwritten by the user data, so the stored user setting wins; a null user
					// value clears the local one.
					if (SettingsData.NotificationGroups != AppModel.Settings.NotificationGroupLocal.Value ||
					    SettingsData.NotificationGroups == null) {
						AppModel.Settings.NotificationGroupLocal = SettingsData.NotificationGroups;
					}
				}
				return SettingsData.NotificationGroups.GetValueOrDefault();
			}
			set {
				// Unlike the other setters, this one sets the dirty flag even when the value is
				// unchanged, and it raises no OnChanged.
				SettingsData.NotificationGroups = value;
				AppModel.Settings.NotificationGroupLocal = value;
				SettingsDirty = true;
			}
		}

		public new bool SoundsEnabled {
			get {
				if (AppModel.Settings.SoundEnabledLocal.HasValue) {
					// The local copy is a SettingState, and only Enabled counts as true when it is
					// compared with the user value.
					if (SettingsData.SoundsEnabled != (AppModel.Settings.SoundEnabledLocal.Value == SettingState.Enabled)) {
						AppModel.Settings.SoundEnabledLocal = SettingsData.SoundsEnabled ? SettingState.Enabled : SettingState.Disabled;
					}
				}
				return SettingsData.SoundsEnabled;
			}
			set {
				// An unchanged value returns early, so neither the dirty flag nor OnChanged fires.
				if (SettingsData.SoundsEnabled == value) {
					return;
				}
				SettingsData.SoundsEnabled = value;
				SettingsDirty = true;
				AppModel.Settings.SoundEnabledLocal = value ? SettingState.Enabled : SettingState.Disabled;
				OnChanged.Enqueue();
			}
		}

		public new bool MusicEnabled {
			get {
				if (AppModel.Settings.MusicEnabledLocal.HasValue) {
					if (SettingsData.MusicEnabled != (AppModel.Settings.MusicEnabledLocal.Value == SettingState.Enabled)) {
						AppModel.Settings.MusicEnabledLocal = SettingsData.MusicEnabled ? SettingState.Enabled : SettingState.Disabled;
					}
				}
				return SettingsData.MusicEnabled;
			}
			set {
				if (SettingsData.MusicEnabled == value) {
					return;
				}
				SettingsData.MusicEnabled = value;
				SettingsDirty = true;
				AppModel.Settings.MusicEnabledLocal = value ? SettingState.Enabled : SettingState.Disabled;
				OnChanged.Enqueue();
			}
		}

		public new bool AnimationEnabled {
			get {
				if (SettingsData.AnimationEnabled != AppModel.Settings.AnimationEnabledLocal) {
					AppModel.Settings.AnimationEnabledLocal = SettingsData.AnimationEnabled;
				}
				return SettingsData.AnimationEnabled;
			}
			set {
				if (SettingsData.AnimationEnabled == value) {
					return;
				}
				SettingsData.AnimationEnabled = value;
				SettingsDirty = true;
				AppModel.Settings.AnimationEnabledLocal = value;
				OnChanged.Enqueue();
			}
		}

		public void ApplySettings() {
			AppModel.MainThread.DispatchOrEnqueue("GameSettingsWrapper.ApplySettings", () => {
				// If any of the four local values is missing, all four are seeded from the user
				// data, with a null notification group stored as None; otherwise the local values
				// are pushed into the user data.
				if ((AppModel.Settings.SoundEnabledLocal == null) ||
				    (AppModel.Settings.MusicEnabledLocal == null) ||
				    (AppModel.Settings.AnimationEnabledLocalState == null) ||
				    (AppModel.Settings.NotificationGroupLocal == null)) {
					
					AppModel.Settings.SoundEnabledLocal = SettingsData.SoundsEnabled ? SettingState.Enabled : SettingState.Disabled;
					AppModel.Settings.MusicEnabledLocal = SettingsData.MusicEnabled ? SettingState.Enabled : SettingState.Disabled;
					AppModel.Settings.AnimationEnabledLocalState = SettingsData.AnimationEnabled ? SettingState.Enabled : SettingState.Disabled;
					AppModel.Settings.NotificationGroupLocal = SettingsData.NotificationGroups.HasValue
						? SettingsData.NotificationGroups.Value
						: NotificationGroupId.None;
				} else {
					// Any state other than Disabled counts as enabled; the setters mark the
					// settings dirty only for values that differ, except NotificationGroups, which
					// always does.
					MusicEnabled = AppModel.Settings.MusicEnabledLocal != SettingState.Disabled;
					SoundsEnabled = AppModel.Settings.SoundEnabledLocal != SettingState.Disabled;
					AnimationEnabled = AppModel.Settings.AnimationEnabledLocalState != SettingState.Disabled;
					NotificationGroups = AppModel.Settings.NotificationGroupLocal.Value;
				}
			});
		}
	}
}
