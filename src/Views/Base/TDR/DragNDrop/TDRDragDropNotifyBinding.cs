/*
 * Mirrors a TDRDragDropItem on the same GameObject into a bool view-model property, setting it
 * true when a drag starts and false when it ends.
 */
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Base.TDR.DragNDrop
{
  internal class TDRDragDropNotifyBinding : NguiBinding
  {
    public TDRDragDropItem ObservedComponent;
    private ViewModel.Base.Common.Contextes.Core.Property<bool> TargetProperty;

    protected override void OnAwake()
    {
      ObservedComponent = gameObject.GetComponent<TDRDragDropItem>();
      if (ObservedComponent == null)
      {
        Debug.LogWarning("TDRDragDropNotifyBinding: TDRDragDropItem is not found in current GameObject");
      }
    }

    protected override void OnStart()
    {
      if (ObservedComponent != null)
      {
        // Subscribed in OnStart, after OnAwake has looked up the component; when it was missing,
        // OnAwake only logged a warning and no handlers are attached.
        ObservedComponent.OnDragStartEvent += OnDragStart;
        ObservedComponent.OnDragEndEvent += OnDragEnd;
      }
    }

    protected override void Bind()
    {
      // The property is resolved from Path; while it is null, both drag handlers return without
      // setting anything.
      TargetProperty = FindProperty<bool>(Path);
    }

    private void OnDragStart()
    {
      if (TargetProperty != null)
      {
        TargetProperty.Set(true);
      }
    }

    private void OnDragEnd()
    {
      if (TargetProperty != null)
      {
        TargetProperty.Set(false);
      }
    }
  }
}
