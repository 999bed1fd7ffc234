using UnityEngine;

public class ParalaxRotation : MonoBehaviour {

	private Transform _gameObjectTransform;
	[Range( 0.1f, 100f)] public float _smooth = 5f;
	[Range( 1f, 100f)] public float _acc_max_percent_x = 45f;
	[Range( 1f, 100f)] public float _acc_max_percent_y = 45f;
	[Range( 0.11f, 180f)] public float _max_y = 10f;
	[Range( 0.11f, 180f)] public float _max_x = 10f;
	
	// Use this for initialization
	void Start () 
	{
		_gameObjectTransform = this.gameObject.transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
		// Sideways tilt (x) is negated and turns around Y; forward tilt (y) turns around X.
		// _max/100 is degrees per percent of tilt, e.g. 10 gives 0.1.
		float toYRotation = coordinateUpdate( -1f * Input.acceleration.x, _max_y/100f, _gameObjectTransform.rotation.eulerAngles.y);
		float toXRotation = coordinateUpdate( Input.acceleration.y, _max_x/100f, _gameObjectTransform.rotation.eulerAngles.x, true);
		
		// Z rotation is always reset to zero.
		_gameObjectTransform.eulerAngles = new Vector3(toXRotation, toYRotation);
	}
	
	private float coordinateUpdate(float ac , float one_per,  float coordinate, bool isX = false)
	{
		bool isMinus = false;
		if(ac < 0)
		{
			ac = ac * -1f;
			isMinus = true;
		}
		
		float bounding = 0;
		
		if(isX == true)
		{
			bounding = _acc_max_percent_x;
		}
		else
		{
			bounding = _acc_max_percent_y;
		}
		
		// Tilt is a percent of the bound, capped at 100. E.g. acceleration 0.225 with bound 45
		// gives 50%, which is 5° when _max is 10.
		if(ac*100f < bounding)
		{
			coordinate = angleUpdate(ac*100f/bounding*100f, one_per, coordinate, isMinus);
		}
		else
		{
			coordinate = angleUpdate(100f, one_per, coordinate, isMinus);
		}
		
		return coordinate;
	}
	
	private float angleUpdate(float current_percent_angle,float one_per, float cur_angle, bool isMinus)
	{
		float requestAngle = current_percent_angle * one_per;

		if (isMinus == true)
		{
			requestAngle *= -1f ;
		}

        // convert from 0..360 to -180..180
        // (не смог придумать ничего лучше, чтобы не использовать направление из-за подвохов с переходом от положительных значений к отрицательным
        // и наоборот - между такими значениями сумма на эту сумму выдавала ошибочные результаты)
        float curAngleInDegrees = outDegrees(cur_angle);
        // Each frame moves 1/_smooth of the remaining gap. E.g. _smooth 5, from 0° toward 10°,
        // gives 2°, then 3.6°.
        float d = toDegrees(curAngleInDegrees + (requestAngle - curAngleInDegrees) / _smooth);
        return d;
    }

    private float outDegrees(float d)
    {
        // 350° becomes -10°, so easing toward 10° takes the short way through zero.
        float rx = (d > 180f) ? (d - 360f) : d;

        d = rx;

        return rx;
    }

    private float toDegrees(float d)
    {
        // C# % keeps the sign of the dividend, so negatives get 360 added: -6 becomes 354.
        return (d < 0f) ? 360f + d % 360f : d % 360f;
    }
}
