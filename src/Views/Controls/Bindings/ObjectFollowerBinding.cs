/*
 * Makes this object copy a target's world position every frame. The target is picked from FollowTo
 * by the bound value: an integer is the index, and a bool selects 1 for true and 0 for false.
 */
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
	[AddComponentMenu("Braredex/Bindings/Game/Object Follower Binding")]
	public class ObjectFollowerBinding : NguiBinding
	{
		#region fields

		public List<GameObject> FollowTo;
		public Property<int> FollowToIndex;
		public Property<bool> FollowToFlag;

		private Transform target;

		#endregion

		#region protected methods

		protected override void Bind()
		{
			var propertyValue = FindProperty(Path);
			if (propertyValue == null)
				return;

			if (!PropertiesHelper.TryGetProperty(propertyValue, out FollowToIndex)
			    && !PropertiesHelper.TryGetProperty(propertyValue, out FollowToFlag))
			{
				return;
			}

			propertyValue.OnChange += OnChange;
		}

		protected override void Unbind()
		{
			base.Unbind();
			if (FollowToIndex != null)
				FollowToIndex.OnChange -= OnChange;
			if (FollowToFlag != null)
				FollowToFlag.OnChange -= OnChange;
		}

		protected override void OnChange()
		{
			// Cleared first, so an empty list or an out-of-range index stops following instead of
			// keeping the old target.
			target = null;

			if (FollowTo == null || 0 == FollowTo.Count)
				return;

			var index = 0;
			if (FollowToIndex != null)
			{
				index = FollowToIndex.Read();
			}
			else if (FollowToFlag != null)
			{
				index = FollowToFlag.Read() ? 1 : 0;
			}

			if (index < 0 || index >= FollowTo.Count)
			{
				return;
			}

		    this.target = FollowTo[index].transform;

			base.OnChange();
		}

		protected void Update()
		{
			// Unity's bool test on a Transform is false for null and also for a destroyed target.
			if (!target)
				return;

			// Copies world position only; rotation and scale are not followed.
			gameObject.transform.position = target.position;
		}

		#endregion
	}
}
