/*
 * Stores distributor records in a zip archive under the given directory and serves them back, with
 * defaults when the archive holds no list. Each write reads the whole list, changes it in memory
 * and writes it back with PutList, all while holding a cGlobalLock on the same directory. The
 * country and per-country lookups keep the first loaded list in mcolDistributors and reuse it
 * instead of reopening the archive.
 */
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.DefaultValues;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;

namespace Valrolin.mylife.Data.Desktop.DataSource
{
	public class cDistributorDataSource : iDistributorDataSource
	{
		//used by ZipFileAccess framework, determines where data is zipped to (folder)
		private string mtDirectoryPath;

		/// <summary>
		/// Filled on the first lookup call and not reloaded by the add, edit or delete methods.
		/// </summary>
		private List<cValrolinDistributorDTO> mcolDistributors;

		public cDistributorDataSource(string ptDirectoryPath)
		{
			mtDirectoryPath = ptDirectoryPath;
			mcolDistributors = null;
		}

		public List<cValrolinDistributorDTO> GetAllDistributors()
		{
			// The lock is acquired before the archive is opened and released after it is disposed,
			// so every archive access in this class happens under the lock.
			using (var loFileLock = new cGlobalLock(mtDirectoryPath))
			using (var loZipFile = new cZipArchiveDistributors(mtDirectoryPath))
			{
				if (loZipFile.ZipEntryDistributors.TryGetList(out List<cValrolinDistributorDTO> lcolDistributors))
				{
					return lcolDistributors;
				}

				// default value
				return cDefaultValues.ValrolinDistributors.ToList();
			}
		}

		public bool AddDistributor(cValrolinDistributorDTO poDistributor)
		{
			return AddDistributors(new List<cValrolinDistributorDTO> { poDistributor });
		}

		public bool AddDistributors(List<cValrolinDistributorDTO> pcolDistributors)
		{
			using (var loFileLock = new cGlobalLock(mtDirectoryPath))
			using (var loZipFile = new cZipArchiveDistributors(mtDirectoryPath))
			{
				if (!loZipFile.ZipEntryDistributors.TryGetList(out List<cValrolinDistributorDTO> lcolDistributors))
				{
					lcolDistributors = new List<cValrolinDistributorDTO>();
				}

				// Ids are not checked, so adding an existing id keeps both records.
				lcolDistributors.AddRange(pcolDistributors);

				loZipFile.ZipEntryDistributors.PutList(lcolDistributors);
			}

			return true;
		}

		public bool EditDistributor(cValrolinDistributorDTO poDistributor)
		{
			return EditDistributors(new List<cValrolinDistributorDTO> { poDistributor });
		}

		public bool EditDistributors(List<cValrolinDistributorDTO> plcolDistributors)
		{
			using (var loFileLock = new cGlobalLock(mtDirectoryPath))
			using (var loZipFile = new cZipArchiveDistributors(mtDirectoryPath))
			{
				if (!loZipFile.ZipEntryDistributors.TryGetList(out List<cValrolinDistributorDTO> lcolDistributors))
				{
					return false;
				}

				int lnCount = lcolDistributors.Count;

				foreach (var loDistributor in plcolDistributors)
				{
					// When no id matches, FirstOrDefault yields null and Remove removes nothing,
					// which the count check below then catches.
					lcolDistributors.Remove(lcolDistributors.Where(x => x.Id == loDistributor.Id).FirstOrDefault());
				}

				int lnDeltaCount = lcolDistributors.Count;
				// Example: 5 stored and 2 edits with known ids leaves 3, and 5 − 3 = 2 passes. If
				// one id is unknown, 4 remain and 5 − 4 = 1 ≠ 2, so the method returns false
				// before PutList and nothing is saved.
				if ((lnCount - lnDeltaCount) != plcolDistributors.Count)
				{
					return false;
				}

				// Edited records are appended at the end, so list order changes after an edit.
				lcolDistributors.AddRange(plcolDistributors);

				loZipFile.ZipEntryDistributors.PutList(lcolDistributors);
			}

			return true;
		}

		public bool DeleteDistributor(cValrolinDistributorDTO poDistributor)
		{
			return DeleteDistributors(new List<cValrolinDistributorDTO> { poDistributor });
		}

		public bool DeleteDistributors(List<cValrolinDistributorDTO> pcolDistributor)
		{
			using (var loFileLock = new cGlobalLock(mtDirectoryPath))
			using (var loZipFile = new cZipArchiveDistributors(mtDirectoryPath))
			{
				if (!loZipFile.ZipEntryDistributors.TryGetList(out List<cValrolinDistributorDTO> lcolDistributors))
				{
					return false;
				}

				int lnCount = lcolDistributors.Count;

				foreach (var loDistributor in pcolDistributor)
				{
					lcolDistributors.Remove(lcolDistributors.Where(x => x.Id == loDistributor.Id).FirstOrDefault());
				}

				int lnDeltaCount = lcolDistributors.Count;
				// Uses the same all-or-nothing check as EditDistributors: one unmatched id aborts
				// the delete with nothing written.
				if ((lnCount - lnDeltaCount) != pcolDistributor.Count)
				{
					return false;
				}

				loZipFile.ZipEntryDistributors.PutList(lcolDistributors);
			}

			return true;
		}

		public List<string> GetDistributorCountries()
		{
			if (mcolDistributors == null)
			{
				mcolDistributors = GetAllDistributors();
			}

			if (mcolDistributors == null || !mcolDistributors.Any())
			{
				return new List<string>();
			}

			// Israel is left out of the list. Example: Austria, Israel, Austria, Belgium becomes
			// Austria, Belgium.
			return mcolDistributors.Where(k => !k.Country.Equals("Israel")).Select(loDistributor => loDistributor.Country).OrderBy(country => country).Distinct().ToList();
		}

		public cValrolinDistributorDTO[] GetValrolinDistributors(string pCountryName)
		{
			// Unlike GetDistributorCountries, this also reloads when the cached list is empty.
			if (mcolDistributors == null || !mcolDistributors.Any())
			{
				mcolDistributors = GetAllDistributors();
			}

			return mcolDistributors.Where(loDistributor => loDistributor.Country == pCountryName)?.OrderBy(item => item.Name1).ToArray();
		}
	}
}
