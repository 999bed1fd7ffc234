/*
 * Base behaviour that queues itself with InstantiateInitController on enable and runs OnStarting
 * only once, whether Unity calls Start first or the IInstantiateInitable call does.
 */
using Assets.Plugins.Runtime.Types.Core;
using Assets.Views.Common.Utils;

namespace Assets.Views.Base.Common.Binding {
	public abstract class InstantiateInitBehaviour2 : BetterBehaviour, IInstantiateInitable {
		void IInstantiateInitable.InstantiateInit() {
			Start();
		}

		protected bool IsStarted { get; private set; }

		protected void OnEnable() {
			InstantiateInitController.AddToInit(this);
			OnEnabling();
		}

		protected void Start() {
			if (IsStarted) {
				return;
			}
			IsStarted = true;
			OnStarting();
		}

		protected virtual void OnEnabling() {}

		protected virtual void OnStarting() {}
	}
}
