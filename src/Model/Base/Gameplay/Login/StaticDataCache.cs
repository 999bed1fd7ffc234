/*
 * Keeps a small disk cache of static data, each entry a gzip-compressed JSON file indexed by hash
 * in a shared info file. The constructor loads the index, falling back to an empty one, and drops
 * entries saved by older client versions. Load looks up an entry by hash, decompresses it and
 * records the access time; an unreadable entry is removed and the error rethrown. Save writes a
 * new file, evicts the least recently accessed entries to respect the item limit, writes the
 * index, and only then swaps it in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets.Model.Base.Common.Logging;
using Json;
using Zlib;
using UnityEngine;
using Assets.Model.Base.Gameplay.Static;
namespace Assets.Model.Base.Gameplay.Login
{
	public class StaticDataCache
	{
		/// <summary>
		/// Index entry; LastAccessTime drives eviction and ClientVersion drives removal of old
		/// versions.
		/// </summary>
		private class Item
		{
			[JsonAttribute("n")]
			public string FileName;

			[JsonAttribute("h")]
			public string Hash;

			[JsonAttribute("v")]
			public string ClientVersion;

			[JsonAttribute("c")]
			public DateTime CreationTime;

			[JsonAttribute("a")]
			public DateTime LastAccessTime;
		}

		private class Info
		{
			[JsonAttribute("l")]
			public List<Item> Items;
		}

		private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		private static readonly Encoding Encoding = Encoding.UTF8;

		/// <summary>
		/// Upper bound on entries after a Save; reaching it triggers eviction before the new item
		/// is added.
		/// </summary>
		private const int MaxNumberOfItems = 10;

		private const string InfoFileName = "static.dat";

		private const string DataFileNameFormat = "static-{0}.dat";

		private readonly string _path;

		private readonly string _clientVersion;

		private Info _info;

		public StaticDataCache()
		{
			_path = Application.persistentDataPath + "/";
			_clientVersion = AppModel.Settings.GameServer.Credentials.ClientVersion;
			Log.Info("Path: " + _path);
			LoadInfo();
			DeleteOldVersions();
		}

		/// <summary>
		/// Returns null instead of throwing when the index cannot be read, for example if the
		/// deserialized item list is null; statementNumber records how far it got.
		/// </summary>
		public string[] GetKnownHashes()
		{
			int statementNumber = -1;
			try
			{
				string[] hashes = _info.Items.Select((Item i) => i.Hash).ToArray();
				statementNumber++;
				Log.InfoFormat("Get known hashes: {0}", hashes.ToJsonStr(false));
				statementNumber++;
				return hashes;
			}
			catch
			{
				Log.ErrorFormat("[TDRU-3050][StaticDataCache::GetKnownHashes], statementNumber = {0}", statementNumber);
				return null;
			}
		}

		public StaticData Load(string hash)
		{
			Item item = _info.Items.Find((Item i) => i.Hash == hash);
			if (item == null)
			{
				// An unknown hash is an error, so callers should pick a hash returned by
				// GetKnownHashes.
				throw new ApplicationException("Hash has not been found: \"" + hash + "\"");
			}

			string fileName = item.FileName;
			string path = _path + fileName;
			try
			{
				string value;
				using (FileStream stream = File.Open(path, FileMode.Open))
				{
					using (GZipStream decompressingStream = new GZipStream(stream, CompressionMode.Decompress))
					{
						using (StreamReader streamReader = new StreamReader(decompressingStream, Encoding))
						{
							value = streamReader.ReadToEnd();
						}
					}
				}
				StaticData result = JsonMain.FromJsonStr<StaticData>(value);
				Log.InfoFormat("Loaded static data: {0} ({1:0.##}KCh, \"{2}\")", fileName, (double)value.Length / 1024.0, hash);
				// A failure to record the access time does not fail the load.
				try
				{
					item.LastAccessTime = DateTime.UtcNow;
					SaveInfo(_info);
				}
				catch { }
				return result;
			}
			catch (Exception exception)
			{
				Log.Error(string.Format("Error on loading static data: {0} (\"{1}\")", fileName, hash), exception);
				// A file that cannot be read or parsed is deleted and dropped from the index so it
				// is not offered again; cleanup errors are ignored and the original exception is
				// rethrown.
				try
				{
					DeleteFile(path);
					_info.Items.Remove(item);
					SaveInfo(_info);
				}
				catch { }

				throw;
			}
		}

		public void Save(string hash, StaticData data)
		{
			DateTime utcNow = DateTime.UtcNow;
			// File names use the current tick count, so each save creates a new file instead of
			// overwriting one.
			string fileName = string.Format(DataFileNameFormat, utcNow.Ticks);
			string path = _path + fileName;
			try
			{
				using (FileStream stream = File.Open(path, FileMode.Create))
				{
					using (GZipStream compressingStream = new GZipStream(stream, CompressionMode.Compress))
					{
						using (StreamWriter streamWriter = new StreamWriter(compressingStream, Encoding))
						{
							string json = data.ToJsonStr(false);
							streamWriter.Write(json);
							Log.InfoFormat("Saved static data: {0} ({1:0.##}KCh, \"{2}\")", fileName, (double)json.Length / 1024.0, hash);
						}
					}
				}
				// Changes go to a copy of the index; _info is replaced only after SaveInfo
				// succeeds, so a failed save leaves the in-memory index as it was.
				Info info = new Info
				{
					Items = new List<Item>(_info.Items)
				};
				if (info.Items.Count >= MaxNumberOfItems)
				{
					Log.InfoFormat("Shrinking to {0} items", MaxNumberOfItems);
					// Sorted by newest access first, so the loop removes from the end; with 10
					// items it removes one, leaving 9, and the new item brings the count back to
					// 10.
					info.Items.Sort((Item l, Item r) => r.LastAccessTime.CompareTo(l.LastAccessTime));
					while (info.Items.Count >= MaxNumberOfItems)
					{
						int index = info.Items.Count - 1;
						Item item = info.Items[index];
						info.Items.RemoveAt(index);
						Log.InfoFormat("Removed item: {0} (\"{1}\", created at {2}, last time accessed at {3})", item.FileName, item.Hash, item.CreationTime, item.LastAccessTime);
						DeleteFile(_path + item.FileName);
					}
				}
				Item newItem = new Item
				{
					FileName = fileName,
					Hash = hash,
					CreationTime = utcNow,
					LastAccessTime = utcNow,
					ClientVersion = _clientVersion
				};
				info.Items.Add(newItem);
				SaveInfo(info);
				_info = info;
			}
			catch (Exception exception)
			{
				Log.Error(string.Format("Error on saving static data: {0} (\"{1}\")", fileName, hash), exception);
				// Only the new data file is removed on failure.
				DeleteFile(path);
			}
		}

		private void DeleteOldVersions()
		{
			int statementNumber = -1;
			try
			{
				// Walks backwards so RemoveAt does not shift entries still to be visited; entries
				// whose version compares lower than the current client version are removed with
				// their files.
				for (int index = _info.Items.Count - 1; index >= 0; index--)
				{
					statementNumber++;
					Item item = _info.Items[index];
					statementNumber++;
					if (AuthenticateUtils.CompareVersions(item.ClientVersion, _clientVersion) >= 0)
					{
						continue;
					}

					statementNumber++;
					_info.Items.RemoveAt(index);
					statementNumber++;
					DeleteFile(_path + item.FileName);
					statementNumber++;
					Log.InfoFormat("Deleted file with old version. [Name: {0}, Version: {1}]", item.FileName, item.ClientVersion);
				}
			}
			catch
			{
				Log.ErrorFormat("[TDRU-3050][StaticDataCache::DeleteOldVersions], statementNumber = {0}", statementNumber);
			}
		}

		private void LoadInfo()
		{
			try
			{
				// A missing index file and unreadable JSON both lead to an empty index.
				if (!File.Exists(_path + "static.dat"))
				{
					Log.Info("Initialize info");
					CreateInfo();
					return;
				}
				string value = File.ReadAllText(_path + "static.dat", Encoding);
				_info = JsonMain.FromJsonStr<Info>(value);
				Log.InfoFormat("Loaded info: {0} items", _info.Items.Count);
			}
			catch (Exception exception)
			{
				Log.Error("Unable to load info, empty info will be used", exception);
				CreateInfo();
			}
		}

		private void SaveInfo(Info info)
		{
			try
			{
				string path = _path + "static.dat";
				File.WriteAllText(path, info.ToJsonStr(false), Encoding);
				Log.InfoFormat("Saved info: {0} items", info.Items.Count);
			}
			catch (Exception exception)
			{
				Log.Error("Unable to save info, changes will not be applied", exception);
				// Rethrown so Save keeps its previous index and Load's callers can ignore it.
				throw;
			}
		}

		private void CreateInfo()
		{
			_info = new Info
			{
				Items = new List<Item>()
			};
		}

		/// <summary>
		/// Deletion errors are only logged, so cleanup never aborts the caller.
		/// </summary>
		private static void DeleteFile(string path)
		{
			try
			{
				File.Delete(path);
			}
			catch (Exception exception)
			{
				Log.Warn("Unable to delete file: " + path, exception);
			}
		}
	}
}
