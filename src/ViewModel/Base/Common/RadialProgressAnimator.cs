/*
 * Animates a RadialProgress fill between updates of two bound floats: the current progress and the
 * time left. Every change of either one snaps the display to the current progress and sets a speed
 * that would reach 1 just as the time runs out. Update then adds that speed each frame until the
 * next change. Unbind drops both subscriptions and nulls the properties, so any later OnChange
 * call returns early.
 */
using Assets.Views.Common.Binding.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.TDR;
using UnityEngine;

namespace Assets.ViewModel.Base.Common
{
    public class RadialProgressAnimator : NguiBinding
    {
        protected RadialProgress receiver;

        protected Property<float> LeftTime;

        public BindingPath LeftTimePath;
        protected Property<float> CurrentValue;

        protected float Speed;
        protected float NormalizationDeltaTime = 1f;
        protected float PastTime = -1f;

        protected override void RegisterPaths()
        {
            base.RegisterPaths();
            RegisterPath(ref LeftTimePath);
        }

        protected override void OnAwake()
        {
            receiver = gameObject.GetComponent<RadialProgress>();
        }

        protected override void Bind()
        {
            CurrentValue = FindProperty<float>(Path);
            if (CurrentValue != null)
            {
                CurrentValue.OnChange += OnChange;
            }

            LeftTime = FindProperty<float>(LeftTimePath);
            if (LeftTime != null)
            {
                LeftTime.OnChange += OnChange;
            }
        }

        protected override void Unbind()
        {
            if (LeftTime != null)
            {
                LeftTime.OnChange -= OnChange;
                LeftTime = null;
            }

            if (CurrentValue != null)
            {
                CurrentValue.OnChange -= OnChange;
                CurrentValue = null;
            }
        }

        protected override void OnChange()
        {
            if (CurrentValue == null)
                return;

            receiver.value = CurrentValue.Value;
            if (LeftTime != null && (float)LeftTime > 0)
            {
                // Example: progress 0.4 with 3 s left gives (1 - 0.4) / 3 = 0.2 per second, which
                // reaches 1.0 after 3 s. When LeftTime is missing or not positive, Speed keeps its
                // last value.
                Speed = (1 - (float)CurrentValue)/(float)LeftTime;
            }

            base.OnChange();
        }

        protected void Update()
        {
            if (float.IsNaN(receiver.value))
            {
                receiver.value = 0;
            }

            receiver.value += Speed*Time.deltaTime;
        }
    }
}
