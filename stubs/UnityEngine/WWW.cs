// Stand-in for the Unity engine: a web download, fetched over HTTP in the background; a coroutine
// yielding it waits until it is done.
using System;
using System.Net.Http;
using System.Threading;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient Client = new HttpClient();

		private readonly string _url;
		private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		private volatile bool _isDone;
		private byte[] _bytes;
		private string _error;
		private AssetBundle _assetBundle;

		private WWW(string url, Action<byte[]> onLoaded)
		{
			_url = url;
			Download(onLoaded);
		}

		private WWW(string url, byte[] cached)
		{
			_url = url;
			_bytes = cached;
			_isDone = true;
		}

		/// <summary>The bundle from the cache when that version was downloaded before, else downloads and caches it.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			byte[] cached = Caching.Get(url, version);
			if (cached != null) return new WWW(url, cached);
			return new WWW(url, bytes => Caching.Put(url, version, bytes));
		}

		private async void Download(Action<byte[]> onLoaded)
		{
			try
			{
				using (HttpResponseMessage response = await Client.GetAsync(_url, _cancel.Token).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
					{
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
					else
					{
						_bytes = body;
						if (onLoaded != null) onLoaded(body);
					}
				}
			}
			catch (OperationCanceledException)
			{
				_error = "Aborted";
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
			_isDone = true;
		}

		public bool isDone { get { return _isDone; } }

		public float progress { get { return _isDone ? 1f : 0f; } }

		/// <summary>Null while loading and on success; the reason when the download failed.</summary>
		public string error { get { return _isDone ? _error : null; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (!_isDone || _bytes == null) return null;
				if (_assetBundle == null) _assetBundle = new AssetBundle(_url, _bytes);
				return _assetBundle;
			}
		}

		public override bool keepWaiting { get { return !_isDone; } }

		public void Dispose()
		{
			if (!_isDone) _cancel.Cancel();
		}
	}
}
