/*
 * Serialized favorite-user entry: user ID, type, comment and an optional last robbery date.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Misc
{
	public class FavoriteUser
	{
		[JsonAttribute("u")]
		public long UserId;

		[JsonAttribute("t")]
		public FavoriteUserTypeId TypeId;

		[JsonAttribute("c")]
		public string Comment;

		[JsonAttribute(".r")]
		public DateTime? LastRobberyDate;
	}
}
