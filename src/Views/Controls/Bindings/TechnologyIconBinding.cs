/*
 * Content icon binding whose sprite template is "t_p_{0}".
 */
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
	[AddComponentMenu( "Braredex/Bindings/Game/Technology Icon Binding" )]
	public class TechnologyIconBinding : BaseContentIconBinding
	{
		#region controlss callbacks

		protected override void OnAwake()
		{
			// Set before base.OnAwake runs.
			Template = "t_p_{0}";
			base.OnAwake();
		}

		#endregion
	}
}
