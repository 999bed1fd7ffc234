/*
 * Shows the bound item's texture on this object's UITexture. A local texture is applied at once;
 * otherwise the texture is taken from the asset bundles, waiting for a download when needed. The
 * _downloading flag tracks a pending wait: disabling unsubscribes from it and re-enabling checks
 * the bundles again. Once a texture is available, OnLoaded assigns it and resizes the widget to
 * the item's Size.
 */
using System;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.UI
{
	[Obsolete ("Not used", true)]
	public class RemoteMultiTextureBinding : MultiValueBinding <RemoteMultiTextureBinding.RemoteTextureItem>
	{
		[Serializable]
		public class RemoteTextureItem
		{
			public Texture2D LocalTexture;

			public string BundleObjectName;

			public Vector2 Size;
		}

		private static readonly ILog Log = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

		private UITexture _target;

		/// <summary>
		/// This holds the item most recently passed to SetNewValue. Download callbacks finish
		/// loading for this item, not for the one that was current when the download started.
		/// </summary>
		private RemoteMultiTextureBinding.RemoteTextureItem _currentValue;

		private bool _downloading;

		protected override void OnAwake ()
		{
			this._target = this.GetComponent<UITexture> ();
			base.OnAwake ();
		}

		protected override void SetNewValue (RemoteMultiTextureBinding.RemoteTextureItem value)
		{
			// A null value is ignored and the texture already shown stays.
			if (value == null) {
				return;
			}

			this._currentValue = value;
			if (value.LocalTexture) {
				this.OnLoaded ();
			} else {
				this.CheckInBundles ();
			}
		}

		protected override void OnEnabled ()
		{
			if (this._downloading) {
				CheckInBundles ();
			}
		}

		protected void OnDisable()
		{
			if ( this._downloading )
				AppView.Bundles.UnsubscribeLoadingTexture ( this._currentValue.BundleObjectName, OnTextureDownloaded );
		}

		private void CheckInBundles ()
		{
			if (this.CheckIfLoadedFromBundle ()) {
				return;
			}
			var objectName = this._currentValue.BundleObjectName;
			if ( string.IsNullOrEmpty(objectName) )
			{
				Log.Error("RemoteMultiTextureBinding cannot load remote texture, names are empty!", gameObject:gameObject);
				return;
			}

			if (AppView.Bundles.CanGetBundleForTexture2D (objectName)) {
				this._downloading = true;
				// The callback is registered for when the bundle arrives. A non-null result means
				// the texture was already present, which the preceding GetTexture lookup should
				// have caught.
				var tex = AppView.Bundles.GetOrWaitTexture ( objectName, true, this.OnTextureDownloaded );
				if (tex == null) {
					Log.InfoFormat ("RemoteMultiTextureBinding starting loading bundle for object '{0}'", objectName);
				} else {
					Log.Warn ("RemoteMultiTextureBinding Texture2D was loaded already but has tried to be downloaded");
				}
			} else {
				Log.ErrorFormat ("RemoteMultiTextureBinding Couldn't get '{0}' Texture2D from bundle", objectName);
			}
		}

		private bool CheckIfLoadedFromBundle ()
		{
			// Clearing the flag first means a texture already in the bundles ends any pending
			// wait; CheckInBundles sets the flag again only when it starts a new wait.
			this._downloading = false;
			var tex = AppView.Bundles.GetTexture (this._currentValue.BundleObjectName);
			if (!tex) {
				return false;
			}

			// The fetched texture is stored on the item, so setting the same item again takes the
			// LocalTexture path.
			this._currentValue.LocalTexture = tex as Texture2D;
			this.OnLoaded ();

			return true;
		}

		private void OnTextureDownloaded (Texture tex)
		{
			this._downloading = false;

			if (_currentValue == null) {
				return;
			}

			CheckIfLoadedFromBundle ();
		}

		private void OnLoaded ()
		{
			_downloading = false;

			if (this._currentValue == null || this._target == null) {
				return;
			}

			this._target.mainTexture = this._currentValue.LocalTexture;
			var width = (int)this._currentValue.Size.x;
			var height = (int)this._currentValue.Size.y;

			// A Size of zero on both axes keeps the widget's current dimensions; if only one side
			// is zero, the size is still applied.
			if (width == 0 && height == 0) {
				return;
			}
			
			this._target.SetDimensions (width, height);
		}
	}
}
