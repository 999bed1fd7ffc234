/*
 * Keeps an ordered list of child contexts in step with a sequence of data items, and reports each
 * change as updated, added and removed batches. ContextList holds what does not depend on the item
 * type: the enabled flag, the count property, binding dependencies and the per-index placeholders
 * used by path lookups. ContextList<TContext> reconciles the list by position in InternalSet and
 * reuses contexts removed earlier. SetterAs and the extension methods choose how items are created
 * and filled.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Assets.Dependencies.Utility;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Common.Contextes.Core {
	public abstract class ContextList : Context, IContextCollection, IDynamicContext {
		private Dictionary<int, VariableContext<IContext>> _placeHolders;
		private bool _enabled;

		protected readonly IntProperty CountProperty = new IntProperty();

		private readonly List<IBinding> _dependencies = new List<IBinding>();

		protected ContextList() {
		}

		public override bool Enabled { get { return _enabled; } }

		public delegate void ChangedDelegate(SmartIEnumerable<IContext> changed);

		public event Collection.ItemsChanged OnItemsChanged;

		public event ChangedDelegate Updated;
		public event ChangedDelegate Added;
		public event ChangedDelegate Removed;

		protected abstract IEnumerable<IContext> GetContexts();

		public abstract int Count { get; }

		public abstract IContext this[int index] { get; }

		public ReadProperty<int> ItemsCount {
			get { return CountProperty; }
		}

		/// <summary>
		/// The flag turns repeated Enable or Disable calls into no-ops for the children, though
		/// Context.Enable still runs OnEnabledAction each time.
		/// </summary>
		protected override void EnableImpl() {
			if (Enabled) return;
			_enabled = true;
			foreach (var cx in GetContexts()) {
				cx.Enable();
			}
		}

		protected override void DisableImpl() {
			if (!Enabled) return;
			_enabled = false;
			foreach (var cx in GetContexts()) {
				cx.Disable();
			}
		}

		public void AddBindingDependency(IBinding binding) {
			if (binding == null) return;
			if (_dependencies.Contains(binding)) return;
			_dependencies.Add(binding);
		}

		/// <summary>
		/// Each index gets one placeholder, created on first request around the item at that index
		/// at that moment; later requests return the same object.
		/// </summary>
		public VariableContext GetItemPlaceholder(int index) {
			VariableContext<IContext> cx;
			if (_placeHolders != null && _placeHolders.TryGetValue(index, out cx)) return cx;

			// In ContextList<TContext> an index out of range yields null, so the placeholder can
			// start out empty.
			cx = new VariableContext<IContext>(this[index]);
			if (_placeHolders == null) _placeHolders = new Dictionary<int, VariableContext<IContext>>();
			_placeHolders.Add(index, cx);

			return cx;
		}

		protected void RaiseUpdated(SmartIEnumerable<IContext> updated) {
			Raise(Updated, updated);
		}

		protected void RaiseAdded(SmartIEnumerable<IContext> added) {
			Raise(Added, added);
		}

		protected void RaiseRemoved(SmartIEnumerable<IContext> removed) {
			Raise(Removed, removed);
		}

		private static void Raise(ChangedDelegate e, SmartIEnumerable<IContext> updated) {
			if (e != null) {
				e(updated);
			}
		}

		protected void RaiseItemsChanged() {
			if (OnItemsChanged != null)
			{
				OnItemsChanged();
			}
		}
	}

	public class ContextList<TContext> : ContextList, IEnumerable<TContext> where TContext : class, IContext {
		private readonly List<TContext> _list = new List<TContext>();

		/// <summary>
		/// _cache holds contexts removed from the list, for GetTContext to reuse. The other three
		/// lists gather one batch of changes until the matching Purge method raises it.
		/// </summary>
		private List<TContext> _cache;
		private List<TContext> _removing;
		private List<TContext> _adding;
		private List<TContext> _updating;

		/// <summary>
		/// Set while InternalSet runs, so a nested call, such as one from an updater or event
		/// handler, returns without doing anything.
		/// </summary>
		private bool _running;

		public delegate void ChangedDelegateT(SmartIEnumerable<TContext> changed);

		public event ChangedDelegateT UpdatedT;
		public event ChangedDelegateT AddedT;
		public event ChangedDelegateT RemovedT;

		public ReadOnlyCollection<TContext> List { get { return _list.AsReadOnly(); } }

		public override int Count {
			get {
				return _list.Count;
			}
		}

		public override IContext this[int index] {
			get {
				return index >= 0 && index < _list.Count ? _list[index] : null;
			}
		}

		/// <summary>
		/// Example: with three contexts and five data items, the first three are updated in place,
		/// and two are taken from _cache or the creator, appended and filled. With one data item
		/// instead, the first is updated and the contexts at index 2 and then 1 are removed.
		/// Batches fire as updated, added, removed.
		/// </summary>
		private void InternalSet<TData>(IEnumerable<TData> datas, UpdaterDelegate<TContext, TData> updater, CreatorDelegate creator) {
			if (_running) return;
			_running = true;
			try {
				// A null sequence clears the list and raises only the removed batch.
				if (datas == null) {
					Clear();
					return;
				}

				var ctr = 0;
				foreach (var data in datas) {
					if (ctr >= _list.Count) {
						var cx = GetTContext(creator);
						AddToList(ref _adding, cx);
						_list.Add(cx);
						// The updater runs before PurgeAdding enables the new context.
						updater(cx, data);
					}
					else {
						var cx = _list[ctr];
						AddToList(ref _updating, cx);
						updater(cx, data);
					}

					ctr++;
				}
				int count;
				// Trimming from the end keeps the indexes of the kept contexts unchanged.
				while ((count = _list.Count) > ctr) {
					AddToList(ref _removing, _list[count - 1]);
					_list.RemoveAt(count - 1);
				}

				PurgeUpdating();
				PurgeAdding();
				PurgeRemoving();

				// Set only after all batches are raised, so handlers still see the old ItemsCount
				// while Count is already new.
				CountProperty.Set(_list.Count);
			}
			finally {
				_running = false;
			}
		}

		public void Clear() {
			AddToList(ref _removing, _list);
			_list.Clear();
			PurgeRemoving();
			CountProperty.Set(_list.Count);
		}

		protected void RaiseUpdatedT(SmartIEnumerable<TContext> updated) {
			RaiseT(UpdatedT, updated);
		}

		protected void RaiseAddedT(SmartIEnumerable<TContext> added) {
			RaiseT(AddedT, added);
		}

		protected void RaiseRemovedT(SmartIEnumerable<TContext> removed) {
			RaiseT(RemovedT, removed);
		}

		private static void RaiseT(ChangedDelegateT e, SmartIEnumerable<TContext> updated) {
			if (e != null) {
				e(updated);
			}
		}

		public IEnumerator<TContext> GetEnumerator() {
			return _list.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		protected override IEnumerable<IContext> GetContexts() {
			return _list.Select(context => context as IContext);
		}

		private static void InitList(ref List<TContext> list) {
			if (list == null) {
				list = new List<TContext>();
			}
		}

		private static void AddToList(ref List<TContext> list, TContext cx) {
			InitList(ref list);
			list.Add(cx);
		}

		private static void AddToList(ref List<TContext> list, IEnumerable<TContext> cxs) {
			InitList(ref list);
			list.AddRange(cxs);
		}

		/// <summary>
		/// Each removed context is disabled before the events fire and is then parked in _cache, so
		/// a later reconcile can hand it out again instead of creating a new one.
		/// </summary>
		private void PurgeRemoving() {
			InitList(ref _removing);
			if (_removing.Count == 0) return;

			foreach (var cx in _removing) {
				cx.Disable();
			}

			RaiseRemovedT(_removing.Make());
			RaiseRemoved(new SmartIEnumerable<IContext>(AsIEnumerable(_removing)));
			_cache.AddRange(_removing);
			_removing.Clear();
		}

		private void PurgeAdding() {
			InitList(ref _adding);
			if (_adding.Count == 0) return;

			foreach (var cx in _adding) {
				// Added contexts follow the list's state: they are enabled only while the list is
				// enabled, otherwise they stay as created or as left when removed.
				if (Enabled) cx.Enable();
			}

			RaiseAddedT(_adding.Make());
			RaiseAdded(new SmartIEnumerable<IContext>(AsIEnumerable(_adding)));
			_adding.Clear();
		}

		private void PurgeUpdating() {
			InitList(ref _updating);
			if (_updating.Count == 0) return;

			RaiseUpdatedT(_updating.Make());
			RaiseUpdated(new SmartIEnumerable<IContext>(AsIEnumerable(_updating)));
			_updating.Clear();
		}

		/// <summary>
		/// Reuse takes the last cached context, so the cache acts as a stack; the creator runs only
		/// when the cache is empty.
		/// </summary>
		private TContext GetTContext(CreatorDelegate creator) {
			InitList(ref _cache);
			if (_cache.Count == 0) {
				return creator();
			}
			var lastIndex = _cache.Count - 1;
			var cx = _cache[lastIndex];
			_cache.RemoveAt(lastIndex);

			return cx;
		}

		/// <summary>
		/// Yields lazily, so it reads the list's contents at the time it is enumerated.
		/// </summary>
		private static IEnumerable<IContext> AsIEnumerable(IEnumerable<TContext> list) {
			foreach (var cx in list) {
				yield return cx;
			}
		}

		public delegate TContext CreatorDelegate();
		public delegate void UpdaterDelegateUser <in TDContext, in TData>(TDContext cx, UserReadContext user, TData data) where TDContext : TContext;
		public delegate void UpdaterDelegate <in TDContext, in TData>(TDContext cx, TData data) where TDContext : TContext;

		/// <summary>
		/// Captures a list and a data sequence, so the caller can then choose the concrete context
		/// type and, optionally, the creator and updater.
		/// </summary>
		public struct SetterAs<TData> {
			private readonly ContextList<TContext> _list;
			private readonly IEnumerable<TData> _data;

			public SetterAs(ContextList<TContext> list, IEnumerable<TData> data) {
				_list = list;
				_data = data;
			}

			public void Set<TDContext>() where TDContext : ISettableContext<TData>, TContext, new() {
				// Every context the list holds or reuses must be a TDContext, or the cast in the
				// updater throws InvalidCastException; contexts of another type parked in _cache
				// by earlier calls count too.
				_list.InternalSet(_data, (cx, d) => Updater((TDContext)cx, d), () => new TDContext());
			}

			public void Set<TDContext>(CreatorDelegate creator, UpdaterDelegate<TDContext, TData> updater) where TDContext : ISettableContext<TData>, TContext, new() {
				// Only the overloads that take a creator and an updater check them for null; user
				// is passed through unchecked.
				if (creator == null) {
					throw new System.ArgumentNullException("creator");
				}
				if (updater == null) {
					throw new System.ArgumentNullException("updater");
				}

				_list.InternalSet(_data, (cx, d) => updater((TDContext) cx, d), creator);
			}

			public void Set<TDContext>(UserReadContext user) where TDContext : ISettableContext2<TData>, TContext, new() {
				_list.InternalSet(_data, (cx, d) => Updater2((TDContext)cx, user, d), () => new TDContext());
			}

			public void Set<TDContext>(UserReadContext user, CreatorDelegate creator, UpdaterDelegateUser<TDContext, TData> updater) where TDContext : ISettableContext2<TData>, TContext, new() {
				if (creator == null) {
					throw new System.ArgumentNullException("creator");
				}
				if (updater == null) {
					throw new System.ArgumentNullException("updater");
				}

				_list.InternalSet(_data, (cx, d) => updater((TDContext)cx, user, d), creator);
			}

			private static void Updater<TDContext>(TDContext cx, TData data) where TDContext : ISettableContext<TData>, TContext {
				cx.Set(data);
			}

			private static void Updater2<TDContext>(TDContext cx, UserReadContext user, TData data) where TDContext : ISettableContext2<TData>, TContext {
				cx.Set(user, data);
			}
		}
	}

	public static class ContextListSetterExtensions {
		/// <summary>
		/// Uses TContext itself as the concrete type, so items are built with new TContext() and
		/// filled through ISettableContext.Set.
		/// </summary>
		public static void Set<TContext, TData>(this ContextList<TContext> list,
			IEnumerable<TData> data)
			where TContext : class, IContext, ISettableContext<TData>, new() {

			list.GetSetter(data).Set<TContext>();
		}

		public static void Set<TContext, TData>(this ContextList<TContext> list,
			UserReadContext user,
			IEnumerable<TData> data)
			where TContext : class, IContext, ISettableContext2<TData>, new() {

			list.GetSetter(data).Set<TContext>(user);
		}

		public static ContextList<TContext>.SetterAs<TData> GetSetter<TContext, TData>(this ContextList<TContext> list,
			IEnumerable<TData> data)
			where TContext : class, IContext {
			return new ContextList<TContext>.SetterAs<TData>(list, data);
		}
	}
}
