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

		/// <summary>Starts downloading the URL.</summary>
		public WWW(string url)
			: this(url, (Action<byte[]>)null)
		{
		}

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

		/// <summary>
		/// A texture of the downloaded image's size (PNG, JPEG or GIF; its pixels are not decoded, as
		/// nothing is drawn); data that is no image gives the engine's 8x8 error texture.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (!_isDone) return null;
				int width, height;
				if (_bytes == null || !ImageSize(_bytes, out width, out height))
				{
					width = 8;
					height = 8;
				}
				return new Texture2D(width, height, TextureFormat.RGB24, false);
			}
		}

		private static bool ImageSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 10 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F')
			{
				width = d[6] | (d[7] << 8);
				height = d[8] | (d[9] << 8);
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				// JPEG: walk the segments to the frame header (SOF0..SOF15 but DHT, JPG and DAC).
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					byte marker = d[i + 1];
					int length = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + length;
				}
			}
			return false;
		}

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
