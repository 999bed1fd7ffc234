/*
 * Static helpers for parallax layers. Tilt shifts a target by the change in a scale-derived
 * offset, keeping its state in the caller's ref arguments. CalculateRange gives a view's travel
 * range, and MoveObject maps a position within that range to a clamped local offset.
 */
using UnityEngine;

public class ParallaxHelper
{
	
	public static Vector3 Tilt(ref Vector3 tiltOffset, ref Vector2 previousTiltOffset, Vector2 tiltOffsetCoeficient, float screenScaleCoeficient, Vector3 targetPosition)
	{
		tiltOffset.z = targetPosition.z;

	    // Offset per axis is the scale coefficient divided by the tilt coefficient; for example,
	    // 10 / 5 gives 2.
	    float offsetX = screenScaleCoeficient / tiltOffsetCoeficient.x;
	    float offsetY = screenScaleCoeficient / tiltOffsetCoeficient.y;

		tiltOffset.x = targetPosition.x + offsetX- previousTiltOffset.x;
		tiltOffset.y = targetPosition.y + offsetY - previousTiltOffset.y;
			
			
	    // Moves only by the change since the last call: offset 2 with previous 0 shifts by +2, and
	    // a repeat call with the same inputs shifts by 0.
	    targetPosition.x = targetPosition.x + offsetX - previousTiltOffset.x;
		targetPosition.y = targetPosition.y + offsetY - previousTiltOffset.y;
		previousTiltOffset.x = offsetX;
		previousTiltOffset.y = offsetY;

		return targetPosition;
	}

	public static Vector2 CalculateRange(Vector2 maxViewSize, float viewScale)
	{
        float rX = (maxViewSize.x - (viewScale * Screen.width / 3f));
        float rY = (maxViewSize.y - (viewScale * Screen.height/ 3f));

		return new Vector2(rX, rY);
	}

	public static Vector3 MoveObject(ref Vector3 previousTargetPosition,Vector2 positionRange,  float maxScaleCoeficient, float currentScale, float localScale, 
		Vector2 sideOffset, Vector3 originalOffset, Vector2 minMargins, Vector2 maxMargins)
	{
		float persentageScreenX = previousTargetPosition.x / positionRange.x;
		float persentageScreenY = -previousTargetPosition.y / positionRange.y;
	
		// Position is taken as a fraction of the range, with y negated, then truncated to whole
		// units.
		Vector3 tempTargetPosition = new Vector3((int)(persentageScreenX * sideOffset.x / (maxScaleCoeficient)), (int)(persentageScreenY * sideOffset.y), 0);

		float endLocalX = (originalOffset + tempTargetPosition).x;

		float currentLocalScale  = (currentScale / localScale);
		endLocalX = Mathf.Clamp(endLocalX, minMargins.x * currentLocalScale, maxMargins.x * currentLocalScale);
		
		tempTargetPosition.x = endLocalX;
		
		return originalOffset + tempTargetPosition;
	}
}
