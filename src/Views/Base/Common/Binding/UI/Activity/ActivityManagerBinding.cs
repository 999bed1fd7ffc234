/*
 * Picks one of Targets by an int or bool property at Path. The target at the matching index
 * becomes active and all others inactive, and Inverse flips each state. A bool maps false to 0 and
 * true to 1. An index outside the list leaves every target inactive, or every target active with
 * Inverse.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI.Activity {
	[Obsolete]
	public class ActivityManagerBinding : NguiBinding {
		public List<GameObject> Targets;
		public bool Inverse;

		private Property<int> _intValue;
		private Property<bool> _boolValue;

		private GameObject _activatedGameObject;

		protected override void Bind() {
			Property property = FindProperty(Path);

			// Tries int first, then bool; if the property is neither, no handler is attached.
			if (!PropertiesHelper.TryGetProperty(property, out _intValue) 
				&& !PropertiesHelper.TryGetProperty(property, out _boolValue)) {
				
				return;
			}

			property.OnChange += OnChange;
		}

		protected override void Unbind() {
			_activatedGameObject = null;

			this.Unsubscribe(ref _intValue);
			this.Unsubscribe(ref _boolValue);
		}

		protected override void OnChange() {
			if (Targets == null || Targets.Count == 0) {
				return;
			}
			
			int index = GetCurrentIndex();
			for (int i = 0; i < Targets.Count; i++) {
				ApplyValue(Targets[i], i == index);
			}

			_activatedGameObject = null;
			base.OnChange();
		}

		private void ApplyValue(GameObject go, bool value) {
			// Skips missing or destroyed objects and the one already activated in this pass, so a
			// later duplicate entry can't switch the matching object off again.
			if (!go || go.Equals(_activatedGameObject)) {
				return;
			}

			bool isActive = Inverse ? !value : value;
			
			if (isActive) {
				_activatedGameObject = go;
			}

			go.SetActive(isActive);
		}

		private int GetCurrentIndex() {
			int targetIndex = 0;
			if (_intValue != null) {
				targetIndex = _intValue.Value;
			} else if (_boolValue != null) {
				targetIndex = _boolValue.Value ? 1 : 0;
			}
			return targetIndex;
		}
	}
}
