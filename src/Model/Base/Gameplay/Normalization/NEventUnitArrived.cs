using System;
using Assets.Model.Base.Gameplay.Units;

namespace Assets.Model.Base.Gameplay.Normalization
{
	public class NEventUnitArrived : NEvent
	{
        private readonly Unit _unit;
		
		public NEventUnitArrived(Unit unit, DateTime time)
			: base(time)
		{
            _unit = unit;
		}

	    protected override void PostProcess(UserEditContext user, DateTime fromTime)
	    {
	        user.Units.Arrive(_unit);
            user.Units.OnUnitStateChanged.Enqueue(_unit);
        }
	 }
}
