/*
 * Copies frame-to-frame changes of a master Transform onto slave Transforms. OnEnable builds an
 * event from handlers for the position, rotation and scale modes that are not None, and snapshots
 * the master. Each Update passes every slave to that event, where its change since the snapshot is
 * added to the slave on the selected axes, then takes a new snapshot. Position follows the chosen
 * coordinate system. Rotation always uses world Euler angles, and scale always uses local scale as
 * a ratio.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Base.Common.Animations
{
    public class GameObjectLinker : MonoBehaviour
    {
        /// <summary>
        /// Scale components closer to zero than this count as zero.
        /// </summary>
        private const float Tolerance = 0.000001f;

        /// <summary>
        /// Each linked field names OnEnable as its edit callback.
        /// </summary>
        [ObservableProperty(EditedCallbackName = "OnEnable")]
        public Transform Master;

        [ObservableProperty(EditedCallbackName = "OnEnable")]
        public CoordinatesSystem Coordinates;

        [ObservableProperty(EditedCallbackName = "OnEnable")]
        public PositionMode Position;

        [ObservableProperty(EditedCallbackName = "OnEnable")]
        public PositionMode Rotation;

        [ObservableProperty(EditedCallbackName = "OnEnable")]
        public PositionMode Scale;

        [ObservableProperty(EditedCallbackName = "OnEnable")]
        public List<Transform> Slaves;

        /// <summary>
        /// The master's values at the last snapshot; each handler applies the master's change since
        /// then.
        /// </summary>
        private Vector3 _oldPosition = Vector3.zero;
        private Vector3 _oldRotation = Vector3.zero;
        private Vector3 _oldScale = Vector3.zero;

        /// <summary>
        /// Holds up to three handlers, one each for position, rotation and scale.
        /// </summary>
        private event Action<Transform> SetTransformAction;

        public void OnEnable()
        {
            // Clears the handlers first, so repeated OnEnable calls never add the same handler
            // twice.
            ClearAction();
            // Because && binds tighter than ||, this returns when Master is null, when Slaves is
            // null, or when all three modes are None.
            if (Master == null || Slaves == null || Position == PositionMode.None &&
                Rotation == PositionMode.None &&
                Scale == PositionMode.None)
            {
                return;
            }

            // Snapshots before the handlers are attached, so the first Update applies only
            // movement made after enabling.
            SetOldValues();
            SetAction();
        }

        private void SetAction()
        {
            if (Position != PositionMode.None)
            {
                SetTransformAction += SetPosition;
            }

            if (Rotation != PositionMode.None)
            {
                SetTransformAction += SetRotation;
            }

            if (Scale != PositionMode.None)
            {
                SetTransformAction += SetScale;
            }
        }

        /// <summary>
        /// Removing a handler that is not attached has no effect, so all three can be removed
        /// unconditionally.
        /// </summary>
        private void ClearAction()
        {
            if (SetTransformAction == null)
            {
                return;
            }

            SetTransformAction -= SetPosition;
            SetTransformAction -= SetRotation;
            SetTransformAction -= SetScale;
        }

        public void Update()
        {
            if (SetTransformAction == null)
            {
                return;
            }

            foreach (var slave in Slaves)
            {
                SetTransformAction(slave);
            }

            // The snapshot is taken after every slave has been updated, so all slaves receive the
            // same delta in a frame.
            SetOldValues();
        }


        private void SetOldValues()
        {
            // Unity's bool conversion is false for both null and destroyed objects.
            if (!Master)
            {
                return;
            }

            _oldPosition = GetPosition(Master);
            _oldRotation = Master.eulerAngles;
            _oldScale = Master.localScale;
        }

        private void SetPosition(Transform slave)
        {
            var slavePosition = GetPosition(slave);
            // Example: the master moves from (0,0,0) to (1,2,0), a slave sits at (5,5,5) and
            // Position is X. The sum gives (6,7,5), but Y and Z are reset, giving (6,5,5).
            var newValue = slavePosition + GetPosition(Master) - _oldPosition;
            if ((Position & PositionMode.X) == 0)
            {
                newValue.x = slavePosition.x;
            }

            if ((Position & PositionMode.Y) == 0)
            {
                newValue.y = slavePosition.y;
            }

            if ((Position & PositionMode.Z) == 0)
            {
                newValue.z = slavePosition.z;
            }

            SetPosition(slave, newValue);
        }

        private void SetRotation(Transform slave)
        {
            // Example: master yaw going from 10 to 30 turns a slave at 100 to 120 when Y is
            // selected.
            var newValue = slave.eulerAngles + Master.eulerAngles - _oldRotation;
            if ((Rotation & PositionMode.X) == 0)
            {
                newValue.x = slave.eulerAngles.x;
            }

            if ((Rotation & PositionMode.Y) == 0)
            {
                newValue.y = slave.eulerAngles.y;
            }

            if ((Rotation & PositionMode.Z) == 0)
            {
                newValue.z = slave.eulerAngles.z;
            }

            slave.eulerAngles = newValue;
        }

        private void SetScale(Transform slave)
        {
            // Scales by the ratio of new to old master scale. If the master's x goes from 2 to 3,
            // a slave x of 4 becomes 6. An old component near zero uses a factor of 1.
            var x = slave.localScale.x * (Math.Abs(_oldScale.x) < Tolerance ? 1 : Master.localScale.x / _oldScale.x);
            var y = slave.localScale.y * (Math.Abs(_oldScale.y) < Tolerance ? 1 : Master.localScale.y / _oldScale.y);
            var z = slave.localScale.z * (Math.Abs(_oldScale.z) < Tolerance ? 1 : Master.localScale.z / _oldScale.z);

            var newValue = new Vector3(x, y, z);
            // An unselected axis reverts to the slave's own value only when the computed value is
            // not near zero; a near-zero computed value is kept.
            if ((Scale & PositionMode.X) == 0 && Math.Abs(x) > Tolerance)
            {
                newValue.x = slave.localScale.x;
            }
            if ((Scale & PositionMode.Y) == 0 && Math.Abs(y) > Tolerance)
            {
                newValue.y = slave.localScale.y;
            }
            if ((Scale & PositionMode.Z) == 0 && Math.Abs(z) > Tolerance)
            {
                newValue.z = slave.localScale.z;
            }
            slave.localScale = newValue;
        }

        private Vector3 GetPosition(Transform target)
        {
            // Only position depends on this setting.
            return Coordinates == CoordinatesSystem.Global ? target.position : target.localPosition;
        }

        private void SetPosition(Transform target, Vector3 position)
        {
            if (Coordinates == CoordinatesSystem.Global)
            {
                target.position = position;
            }
            else
            {
                target.localPosition = position;
            }
        }

        public enum CoordinatesSystem
        {
            Global = 0,
            Local = 1,
        }

        /// <summary>
        /// X, Y and Z are single bits, and the combined values are their ORs, for example XY = 3 =
        /// X|Y and All = 7. This lets each axis be tested with &amp;.
        /// </summary>
        [Flags]
        public enum PositionMode
        {
            None = 0,
            All = 7,
            X = 1,
            Y = 2,
            Z = 4,
            XY = 3,
            XZ = 5,
            YZ = 6,
        }
    }
}
