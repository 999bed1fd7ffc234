/*
 * Exposes the user's normalization time from the game data; the read-only base only reads it, and
 * the derived wrapper's hiding property also writes it back to the same field.
 */
namespace Assets.Model.Base.Gameplay.Users {
	using System;
	using Assets.Model.Base.Common.Events;
	using Assets.Model.Base.Gameplay.Users.Data;

	public abstract class NormalizationWrapperReadOnly {
		protected readonly UserGameData GameData;
		public UserEvent OnNormalized = new UserEvent("OnNormalized");

		protected NormalizationWrapperReadOnly(User user) {
			GameData = user.GameData.MustBeUpdatable();
		}

		public DateTime Time {
			get {
				return GameData.NormalizationTime;
			}
		}
	}

	public class NormalizationWrapper : NormalizationWrapperReadOnly {
		public NormalizationWrapper(User user) : base(user) {
		}
		public new DateTime Time {
			get { return GameData.NormalizationTime;}
			set { GameData.NormalizationTime = value; }
		}
	}
}
