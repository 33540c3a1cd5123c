/*
 * Reads and saves one user's preferences, which are stored in a single list shared by every user
 * of a directory. With caching on, each call loads the directory's settings cache first and then
 * works on its list while holding the cache's dirty-sync lock. A cached save only marks the
 * user-settings entry dirty and does not write anything. With caching off, each call takes a
 * directory-wide lock, opens the preferences archive itself, and on save rewrites the whole list.
 * A lookup accepts at most one entry per user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;

namespace Valrolin.mylife.Data.ZipFileAccess.DataSource
{
	public class cUserDataSource : IUserDataSource
	{
		private string mtDirectory;
		private string mtUserId;
		/// <summary>
		/// Set once at construction, this flag decides for every later call whether the cache or
		/// the archive is used.
		/// </summary>
		private bool mbUseCache;
		private cAsyncExceptionHandler moAsyncExceptionHandler;

		public cUserDataSource(string ptDirectory, string ptUserId, cAsyncExceptionHandler poAsyncExceptionHandler, bool pbUseCache = true)
		{
			this.mtDirectory = ptDirectory;
			this.mtUserId = ptUserId;
			this.moAsyncExceptionHandler = poAsyncExceptionHandler;
			this.mbUseCache = pbUseCache;
		}

		public cCacheUserSettings GetCache()
		{
			// The cache is looked up by directory and exception handler only, not by user id, so
			// its list holds the entries of all users.
			return cCacheUserSettings.GetInstance(this.mtDirectory, this.moAsyncExceptionHandler);
		}

		public Boolean TryGetUserPreferences(out cUserPreferencesDTO poPreferences)
		{
			if (this.mbUseCache)
			{
				cCacheUserSettings loCache = this.GetCache();
				// Loading is done before the lock is taken. The lock then keeps this read apart
				// from saves that change the same list under that lock.
				loCache.EnsureLoaded();
				lock (loCache.DirtySyncLock)
				{
					if (loCache.UserPreferences != null)
					{
						return TryFindUserPreferences(loCache.UserPreferences, out poPreferences);
					}
				}
				// Reached when the cache has no list.
				poPreferences = null;
				return false;
			}
			using (cGlobalLock loLock = new cGlobalLock(this.mtDirectory))
			{
				using (cZipArchiveUserPreferences loArchive = new cZipArchiveUserPreferences(this.mtDirectory))
				{
					List<cUserPreferencesDTO> loList;
					// A successful read can still yield a null list, and that is handled the same
					// as a missing entry.
					if (loArchive.ZipEntryUserPreferences.TryGetList(out loList) && loList != null)
					{
						return TryFindUserPreferences(loList, out poPreferences);
					}
					poPreferences = null;
					return false;
				}
			}
		}

		private bool TryFindUserPreferences(IEnumerable<cUserPreferencesDTO> poList, out cUserPreferencesDTO poPreferences)
		{
			// The enumerator is advanced at most twice. One match is returned, and a second match
			// throws. For example, with entries for users A, B and A in that order, looking up B
			// succeeds and looking up A throws.
			using (IEnumerator<cUserPreferencesDTO> loEnumerator = poList.Where((loSetting) => { return loSetting.UserId == this.mtUserId; }).GetEnumerator())
			{
				if (loEnumerator.MoveNext())
				{
					cUserPreferencesDTO loResult = loEnumerator.Current;
					if (loEnumerator.MoveNext())
					{
						throw new InvalidOperationException(String.Format(MylifeTranslationDesigner.GetString("Error_NoUniqueUserPreferences"), this.mtUserId));
					}
					poPreferences = loResult;
					return true;
				}
			}
			// Reached when the list has no entry for this user.
			poPreferences = null;
			return false;
		}

		public cUserPreferencesDTO SaveUserPreferences(cUserPreferencesDTO poPreferences)
		{
			// A null argument, or one whose user id differs from this source's, is rejected before
			// any cache or archive is touched.
			if (poPreferences == null || poPreferences.UserId != this.mtUserId)
			{
				throw new InvalidOperationException(String.Format(MylifeTranslationDesigner.GetString("Error_UserDoesNotMatch"), this.mtUserId));
			}
			if (this.mbUseCache)
			{
				cCacheUserSettings loCache = this.GetCache();
				loCache.EnsureLoaded();
				lock (loCache.DirtySyncLock)
				{
					List<cUserPreferencesDTO> loList = loCache.UserPreferences;
					if (loList == null)
					{
						loList = new List<cUserPreferencesDTO>();
						loCache.UserPreferences = loList;
					}
					else
					{
						// Every entry for this user is removed before the new one is added, so
						// each user keeps at most one entry, as TryFindUserPreferences requires.
						loList.RemoveAll((loEntry) => { return loEntry.UserId == this.mtUserId; });
					}
					loList.Add(poPreferences);
					// This only flags the cached entry as changed. Writing it out is left to the
					// cache.
					loCache.SetDirty(cCacheUserSettings.eCachedZipEntry.UserSettings);
				}
			}
			else
			{
				using (cGlobalLock loLock = new cGlobalLock(this.mtDirectory))
				{
					using (cZipArchiveUserPreferences loArchive = new cZipArchiveUserPreferences(this.mtDirectory))
					{
						List<cUserPreferencesDTO> loList;
						if (loArchive.ZipEntryUserPreferences.TryGetList(out loList))
						{
							loList.RemoveAll((loEntry) => { return loEntry.UserId == this.mtUserId; });
						}
						else
						{
							loList = new List<cUserPreferencesDTO>();
						}
						loList.Add(poPreferences);
						// The whole list, other users' entries included, is written back while the
						// directory lock is still held.
						loArchive.ZipEntryUserPreferences.PutList(loList);
					}
				}
			}
			// The caller gets back the same object it passed in.
			return poPreferences;
		}

		public cUserPreferencesDTO GetUserPreferences()
		{
			cUserPreferencesDTO loPreferences;
			if (this.TryGetUserPreferences(out loPreferences))
			{
				return loPreferences;
			}
			// A missing entry is an error here, and duplicate entries still throw from the lookup.
			throw new InvalidOperationException(String.Format(MylifeTranslationDesigner.GetString("Error_NoUserPreferences"), this.mtUserId));
		}
	}
}
