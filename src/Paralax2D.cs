using UnityEngine;

/// <summary>
/// Shifts and tilts the object from a smoothed accelerometer reading around its starting pose.
/// </summary>
public class Paralax2D : MonoBehaviour
{
    /// <summary>
    /// Low-pass weight; higher values smooth more but respond more slowly.
    /// </summary>
    public float gravityFilter = 0.9f; //this is to smooth out the iPhone accelerometer 
    public float maxRoll = 180; //max roll angle of iPhone
    public float maxPitch = 180; //max pitch angle of iPhone
    public float maxX = 2; //max X axif of Image
    public float maxY = 2; //max Y axis of Image
    public float maxRotX = 180; //rotations for border corections
    public float maxRotY = 180;

    private Vector3 gravityVector;
    private Vector3 accelerationVector;
    private float roll, pitch;
    private float gX, gY, gZ, gSum;
    private float startRotX, startRotY, startX, startY;


    /// <summary>
    /// The initial pose is recorded so all offsets are applied relative to it.
    /// </summary>
    void Start()
    {
        startRotX = transform.localEulerAngles.x;
        startRotY = transform.localEulerAngles.y;
        startX = transform.localPosition.x;
        startY = transform.localPosition.y;

        //get vector of gravity
        gravityVector = new Vector3(Input.acceleration.x, Input.acceleration.y, Input.acceleration.z);

        //update variables to avoid hiccups in startup
        updateMath();
    }

    void Update()
    {
    }

    /// <summary>
    /// Runs at the fixed physics rate, so the smoothing speed does not depend on frame rate.
    /// </summary>
    void FixedUpdate()
    {
        //update Guantlet with to iPhone accelerometer data
        updateMath();

        //set new position of Guantlet
        transform.localPosition = new Vector3(
            updateCoordinate(roll, startX, maxX),
            updateCoordinate(pitch, startY, maxY),
            transform.localPosition.z);


        // The two-argument Vector3 constructor sets Z to 0, so any Z rotation is reset.
        transform.localEulerAngles = new Vector3(
            updateCoordinate(pitch, startRotY, maxRotY),
            updateCoordinate(roll, startRotX, maxRotX));
    }

    /// <summary>
    /// The result is start minus max times data over 100; for example, max 2 and data 50 gives
    /// start minus 1.
    /// </summary>
    float updateCoordinate(float data, float startCoord, float maxCoord)
    {
        float value = 0; //temporary values
        bool neg = false; //is the data supposed to be negative?

        //new Value is the accelerometer data multiplied by the maxCoord range divided by 100
        value = maxCoord / 100 * data;

        if (neg)
        {
            value = -value;
        }

        //New Value is then added (or subtracted) from the start position
        value = startCoord - value;

        return value;
    }

    /// <summary>
    /// Computes pitch and roll in degrees, each limited to its configured maximum.
    /// </summary>
    void updateMath()
    {
        //disable if the physical unit does not change
        if (Input.acceleration.x == 0 && Input.acceleration.y == 0 && Input.acceleration.z == 0)
        {
            return;
        }

        //use the gravity vector to smoothen out the accelerometer and filter out outliers
        gravityVector.x = (gravityVector.x * gravityFilter) + (1 - gravityFilter) * Input.acceleration.x;
        gravityVector.y = (gravityVector.y * gravityFilter) + (1 - gravityFilter) * Input.acceleration.y;
        gravityVector.z = (gravityVector.z * gravityFilter) + (1 - gravityFilter) * Input.acceleration.z;

        //normalize vectors
        gX = gravityVector.x;
        gY = gravityVector.y;
        gZ = gravityVector.z;

        // Clamping Z to at most -0.2 keeps atan2 away from the flip that happens when the device
        // is held vertically.
        if (gZ > -0.2f)
        {
            gZ = -0.2f;
        }

        gSum = Mathf.Sqrt((gX * gX) + (gY * gY) + (gZ * gZ));
        if (gSum != 0)
        {
            gX /= gSum;
            gY /= gSum;
            gZ /= gSum;
        }

        //get roll and pitch using atan2
        pitch = Mathf.Atan2(gY, gZ) * 180 / Mathf.PI;
        // Remaps the atan2 result so a device lying flat, face up, gives an angle near 0.
        if (pitch > 0)
        {
            pitch = -(180 - pitch);
        }
        else
        {
            pitch = 180 + pitch;
        }

        if (Mathf.Abs(pitch) > maxPitch)
        {
            if (pitch < 0)
            {
                pitch = maxPitch * -1;
            }
            else
            {
                pitch = maxPitch;
            }
        }

        // After the clamp, gZ is always negative, so this check always passes.
        if (gZ != 0)
        {
            roll = Mathf.Atan2(gX, gZ) * 180 / Mathf.PI;
        }

        if (roll > 0)
        {
            roll = -(180 - roll);
        }
        else
        {
            roll = 180 + roll;
        }

        if (Mathf.Abs(roll) > maxRoll)
        {
            if (roll < 0)
            {
                roll = maxRoll * -1;
            }
            else
            {
                roll = maxRoll;
            }
        }
    }
}
