/*
 * Eases the object's rotation each frame toward a tilt set by the X, Y and Z inputs, scaled by Mul
 * and capped per axis by Limit. Update reads the raw x, y and z quaternion components of the
 * current rotation. It moves each one a Speed fraction of the way to its target, with a minimum
 * step from MinDecrement, and snaps to the target when a step would reach or pass it.
 */
namespace Assets.Views.Base.Common.Cameras
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class CameraRotator : MonoBehaviour
    {
        [Range(-1, 1)]
        public float X;

        [Range(-1, 1)]
        public float Y;

        [Range(-1, 1)]
        public float Z;

        public Vector3 Mul = new Vector3(1, 1, 1);
        
        public Vector3 Limit = new Vector3(45, 45, 45);
        
        [Range(0, 1)]
        public float Speed = 0.1f;
        
        /// <summary>
        /// Minimum step per axis, indexed 0 to 2 for x, y and z, so the list needs at least three
        /// entries.
        /// </summary>
        [Range(0, 0.005f)]
        public List<float> MinDecrement = new List<float> { 0.0005f, 0.001f, 0.0005f };

        void Update ()
        {
            Vector3 cameraOffset = new Vector3(X, Y, Z);
            Vector3 currentRotation = new Vector3(transform.rotation.x, transform.rotation.y, transform.rotation.z);

            // Inputs are crossed between axes: Z drives the x component, negated X drives y, and Y
            // drives z.
            float xMul = cameraOffset.z * Mul.x;
            float yMul = -cameraOffset.x * Mul.y;
            float zMul = cameraOffset.y * Mul.z;

            // Limit is in degrees and is mapped onto the component range by dividing by 90. For
            // example, xMul 0.6 with Limit.x 45 gives 54 degrees, which is over the cap, so the
            // target becomes 0.5 with the sign of xMul.
            Vector3 targetRotation = new Vector3(
                Math.Abs(xMul) * 90 < Limit.x ? xMul : Limit.x / 90 * (xMul < 0 ? -1 : 1),
                Math.Abs(yMul) * 90 < Limit.y ? yMul : Limit.y / 90 * (yMul < 0 ? -1 : 1),
                Math.Abs(zMul) * 90 < Limit.z ? zMul : Limit.z / 90 * (zMul < 0 ? -1 : 1)
                );

            Vector3 newRotation = new Vector3(targetRotation.x - currentRotation.x, targetRotation.y - currentRotation.y, targetRotation.z - currentRotation.z);
            Vector3 splitNewRotation = new Vector3(newRotation.x * Speed, newRotation.y * Speed, newRotation.z * Speed);
            // A step smaller than the minimum is replaced by the minimum, and a zero step becomes
            // a positive minimum, which the snap below then absorbs.
            Vector3 fixedSplitNewRotation = new Vector3(
                Math.Abs(splitNewRotation.x) < MinDecrement[0] ? MinDecrement[0] * (splitNewRotation.x < 0 ? -1 : 1) : splitNewRotation.x,
                Math.Abs(splitNewRotation.y) < MinDecrement[1] ? MinDecrement[1] * (splitNewRotation.y < 0 ? -1 : 1) : splitNewRotation.y,
                Math.Abs(splitNewRotation.z) < MinDecrement[2] ? MinDecrement[2] * (splitNewRotation.z < 0 ? -1 : 1) : splitNewRotation.z
                );

            // If the step reaches or passes the target from either side, the target itself is
            // used, so the value settles exactly on it.
            float horizontalRotation = 
                (currentRotation.x <= targetRotation.x && currentRotation.x + fixedSplitNewRotation.x >= targetRotation.x)
                || (currentRotation.x >= targetRotation.x && currentRotation.x + fixedSplitNewRotation.x <= targetRotation.x)
                ? targetRotation.x
                : currentRotation.x + fixedSplitNewRotation.x;

            float verticalRotation =
                (currentRotation.y <= targetRotation.y && currentRotation.y + fixedSplitNewRotation.y >= targetRotation.y)
                || (currentRotation.y >= targetRotation.y && currentRotation.y + fixedSplitNewRotation.y <= targetRotation.y)
                ? targetRotation.y
                : currentRotation.y + fixedSplitNewRotation.y;

            float interaxialRotation =
                (currentRotation.z <= targetRotation.z && currentRotation.z + fixedSplitNewRotation.z >= targetRotation.z)
                || (currentRotation.z >= targetRotation.z && currentRotation.z + fixedSplitNewRotation.z <= targetRotation.z)
                ? targetRotation.z
                : currentRotation.z + fixedSplitNewRotation.z;

            transform.rotation = new Quaternion(horizontalRotation, verticalRotation, interaxialRotation, 1);
        }
    }
}
