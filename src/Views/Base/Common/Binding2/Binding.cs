using System;
using Assets.Views.Base.Common.Binding2.PropertyBlock;
using Assets.Views.Base.Common.Binding2.ReceiverBlock;
using Assets.Views.Base.Common.Binding2.SynchBlock;
using Assets.Views.Base.Common.Binding2.TransportBlock;
using Assets.Views.Base.Common.Binding2.UIBlock;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding2
{
   /// <summary>
   /// Синхронизирует свойства ViewModel и View.
   /// </summary>
   [Serializable]
   public sealed class Binding : BindingBase
   {
      public UIBlock.UIBlock UiBlock;
      public PropertyBlock.PropertyBlock PropertyBlock;
      public ReceiverBlock.ReceiverBlock ReceiverBlock;
      public SynchronizationBlockBase SynchronizerBlock;
      public TransportBase TransportBlock;

      public Binding()
      {
         // The UI and property blocks get this binding in their constructors. SynchronizerBlock is
         // not created here, so it must be assigned before Awake, which hands it this binding, or
         // OnAwake throws.
         UiBlock = new UIBlock.UIBlock(this);
         PropertyBlock = new PropertyBlock.PropertyBlock(this);
         ReceiverBlock = new ReceiverBlock.ReceiverBlock();
      }

      /// <summary>
      /// Настройка логики после инициализации в редакторе.
      /// </summary>
      protected override void OnStart()
      {
         SynchronizerBlock.OnStart();
      }

      protected override void OnAwake()
      {
         SynchronizerBlock.OuterBinding = this;
         SynchronizerBlock.OnAwake();
      }

      /// <summary>
      /// Добавляет пути (свойства) в список, по которым будет осуществляться обновление контекста.
      /// </summary>
      protected override void RegisterPaths()
      {
         // The first context update can come before Awake, so the synchronizer gets this binding
         // here as well.
         SynchronizerBlock.OuterBinding = this;
         PropertyBlock.RegisterPaths();
      }

      /// <summary>
      /// Подписка на события в модели.
      /// </summary>
      protected override void Bind()
      {
         SynchronizerBlock.Bind();
      }

      /// <summary>
      /// Отписка от событий в модели.
      /// </summary>
      protected override void Unbind()
      {
         SynchronizerBlock.Unbind();
      }

      protected override void OnDestroyed()
      {
         // By this point BindingBase.OnDestroy has already unbound. The receiver is reset before
         // the synchronizer.
         ReceiverBlock.Reset();
         SynchronizerBlock.Reset();
      }

      public override void OnChange()
      {
         // Raises OnBindingValueProcessed before the synchronizer does its own change handling.
         base.OnChange();
         SynchronizerBlock.OnChange();
      }

   }
}
