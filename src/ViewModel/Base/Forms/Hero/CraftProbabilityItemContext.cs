/*
 * Turns a fraction into a rounded percent label for one grade. For example, 0.257 gives
 * Math.Round(25.7) = 26 and the label "26%".
 */
using System;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class CraftProbabilityItemContext: SimpleContext
	{
		public readonly IntProperty Grade = new IntProperty();
		public readonly StringProperty ProbabilityValue = new StringProperty();
		public readonly BoolProperty IsTransparent = new BoolProperty();

		public CraftProbabilityItemContext(int grade, double probability)
		{
			Grade.Set(grade);
			ProbabilityValue.Set(string.Format("{0}%", Math.Round(probability*100))); 
			// Below 1% the row is flagged transparent: 0.004 shows "0%" and sets IsTransparent.
			IsTransparent.Set(Math.Abs(probability) < 0.01);
		}
	}
}
