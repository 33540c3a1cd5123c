/*
 * Declares the operations for cached event instances keyed by a directory and a patient id:
 * disposing one patient, all patients or the whole instance, and getting or setting an instance.
 */
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using System;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Cache
{
	public interface iEventCacheInstanceManager
	{
		void DisposePatient(Guid poPatientId);
		void DisposePatients();
		void DisposeInstance();
		cCacheEvent GetInstance(String ptDirectory, Guid poPatient, cEventAsyncEvents poEventHandlers);
		void SetInstance(String ptDirectory, Guid poPatient, cEventAsyncEvents poEventHandlers);
	}
}
