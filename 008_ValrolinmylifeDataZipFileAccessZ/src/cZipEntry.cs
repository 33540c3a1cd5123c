/*
 * Defines a callback type that receives a typed zip entry, an archive entry and a sequence of
 * items of that entry's type.
 */
using System.Collections.Generic;
using System.IO.Compression;
using Valrolin.mylife.Core.Common.Extensions;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip
{
	public delegate void ChangedEventHandler<T, T_Archive>(aZipEntry<T, T_Archive> poSender, ZipArchiveEntry poOldEntry, IEnumerable<T> poNewData) where T_Archive : aZipArchive<T_Archive>;
}
