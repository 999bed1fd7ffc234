/*
 * Drives the popup for buying and assigning construction workers. When the state carries an
 * ObjectToConstruct, the table lists one row per available worker, and each row can call
 * UseWorker, which closes the popup and passes the object to the state's CloseAction. Otherwise
 * the table lists buildings under construction. Sector building events and worker changes trigger
 * Refresh, which recomputes price, flags, table and texts. Buying checks crystals, runs
 * BuyConstructionWorkerCmd, and on success either closes the popup or marks it dirty.
 */
using System;
using System.Linq;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Triggers;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.BuyWorkerPopup;
using Assets.ViewModel.Base.Controls.MainScene.ActionPanel;
using Assets.Model.Base.Common.Misc;

namespace Assets.ViewModel.Base.Popups
{
	public class BuyWorkerPopupContext : PopupContextRefreshable<BuyWorkerPopupContext.State>
	{
		/// <summary>
		/// Captured in Initialize; ClosePopup compares it with the current count to tell whether a
		/// worker was gained while the popup was open.
		/// </summary>
		private int _workersCountWhenOpened;
		/// <summary>
		/// Written by Refresh and read by BuyWorker, so a purchase checks the price from the last
		/// refresh.
		/// </summary>
		private Resources _price;

		public readonly Collection<ActionProgressContextBase> Constructions = new Collection<ActionProgressContextBase>();
		public readonly BoolProperty IsMaxWorkersCount = new BoolProperty();
		public readonly BoolProperty HasLimitBuildingsUnderConstruction = new BoolProperty();
		public readonly StringProperty BusyString = new StringProperty();
		public readonly StringProperty BusyWorkers = new StringProperty();
		public readonly StringProperty AvailableWorkers = new StringProperty();
		public readonly StringProperty MaxString = new StringProperty();
		public readonly StringProperty MaxWorkers = new StringProperty();
		public readonly ResourcesContext WorkerPrice = new ResourcesContext();

		protected override void Set()
		{ }

		protected override void Initialize(UserReadContext user)
		{
			_workersCountWhenOpened = user.Workers.AvailableCount;
			IsMaxWorkersCount.Set(_workersCountWhenOpened == user.Workers.MaxCount);
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable<SceneObject>(user.Sector.OnBuildingFinished);
			Subscriber.Enable<SceneObject>(user.Sector.OnBuildingsAdded);
			Subscriber.Enable<SceneObject>(user.Sector.OnBuildingsRemoved);
			Subscriber.Enable<SceneObject>(user.Sector.OnBuildingStarted);
			Subscriber.Enable(user.Workers.OnChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			_price = RefreshPrice(user);
			IsMaxWorkersCount.Set(user.Workers.AvailableCount == user.Workers.MaxCount);
			// True when no worker is free for a new construction.
			HasLimitBuildingsUnderConstruction.Set(user.Workers.FreeWorkersCount == 0);
			UpdateTable(user);

			WorkerPrice.Set(_price);

			RefreshTexts(user);
		}

		public void OnCloseClick()
		{
			ClosePopup();
		}

		public void OnBuyWorker()
		{
			BuyWorker();
		}

		private void UpdateTable(UserReadContext user)
		{
			bool isWorkerUse = CurrentState.ObjectToConstruct != null;
			var actionContexts = new System.Collections.Generic.List<ActionProgressContextBase>();

			if (isWorkerUse)
			{
				// In worker-use mode each row is built from that worker's BuildingObject and gets
				// UseWorker as its action.
				for (int i = 0; i < user.Workers.AvailableCount; i++)
				{
					var context = new WorkerConstructionContext(user.Workers.Workers[i].BuildingObject, user);
					context.UseWorkerAction = UseWorker;

					actionContexts.Add(context);
				}
			}
			else
			{
				SceneObject[] objects = user.Sector.GetBuildingInConstructionProgress(true, true);

				foreach(SceneObject sceneObject in objects)
				{
					actionContexts.Add(new WorkerConstructionContext(sceneObject, user));
				}
			}

			Constructions.Set(actionContexts);
		}

		private void OnBuyWorkerCmdFinished(IGameCmd command)
		{
			bool isWorkerUse = CurrentState.ObjectToConstruct != null;
			// In list mode a bought worker ends the popup; in worker-use mode the popup stays open
			// and refreshes so the new worker appears as a row.
			if (!isWorkerUse)
			{
				ClosePopup();
				return;
			}

			MarkAsDirty();
        }

		/// <summary>
		/// OutOfWorkers is pushed only when the popup was opened for lack of workers, no worker was
		/// assigned, and the available count has not grown.
		/// </summary>
		private void ClosePopup(bool assignedWorker = false)
		{
			//Отправим триггер, если больше нет бесплатных работяг
			if (CurrentState.NotEnoughWorkers && !assignedWorker)
			{
				using (UserReadContext user = AppModel.ReadUser())
				{
					// Opened with 2 available and closed with 2 pushes the trigger; closed with 3
					// does not.
					if (_workersCountWhenOpened>=user.Workers.AvailableCount)
						AppModel.Triggers.PushEvent(ClientTriggerEventType.OutOfWorkers);
				}
			}

			Close(false);
		}

		private void RefreshTexts(UserReadContext user)
		{
			int busyWorkers = user.Workers.Workers.Count(info => info.State == WorkerState.Busy);
			int availableWorkers = user.Workers.AvailableCount;

			BusyString.Set(Localization.Get("forms-buyEngineerPopup-BusyEngineers"));
			BusyWorkers.Set(busyWorkers);
			AvailableWorkers.Set(availableWorkers);

			MaxString.Set(Localization.Get("forms-buyEngineerPopup-MaxEngineers"));
			MaxWorkers.Set(user.Workers.MaxCount);
		}

		private static Resources RefreshPrice(UserReadContext user)
		{
			int nonDisabledWorkers = user.Workers.Workers.Count(info => info.State != WorkerState.Disabled);
			// This is the index of the next slot to buy, capped at the last slot. With MaxCount 5
			// and 3 non-disabled workers it reads slot 3; with 5 non-disabled workers it stays at
			// 4. Workers must hold an entry at that index. A missing slot or price yields an empty
			// Resources.
			int calculatedWorkerId = Math.Min(user.Workers.MaxCount - 1, nonDisabledWorkers);

			var workerInfo = user.Workers.Workers[calculatedWorkerId];
			if (workerInfo == null || workerInfo.Price == null)
				return new Resources();

			return workerInfo.Price;
		}

		private void BuyWorker()
		{
			if (!MiniBankHelper.CheckAndShowMissingCrystalsPopup(_price))
				return;

			new BuyConstructionWorkerCmd()
				.IfOk(OnBuyWorkerCmdFinished)
				.Execute();
		}

		private void UseWorker()
		{
			// Closing with assignedWorker true skips the OutOfWorkers trigger; the callback runs
			// after the close.
			ClosePopup(true);

			if (CurrentState.CloseAction != null)
				CurrentState.CloseAction(CurrentState.ObjectToConstruct);
		}

		public class State
		{
			public SceneObject ObjectToConstruct;
			public Action<SceneObject> CloseAction;
			public bool NotEnoughWorkers;

			public State(SceneObject objectToConstruct = null, Action<SceneObject> closeAction = null, bool notEnoughWorkers = false)
			{
				ObjectToConstruct = objectToConstruct;
				CloseAction = closeAction;
				NotEnoughWorkers = notEnoughWorkers;
			}
		}
	}
}
