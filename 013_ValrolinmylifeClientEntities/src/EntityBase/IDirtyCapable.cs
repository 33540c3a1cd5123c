/*
 * Contract for objects that track a dirty flag, list dirty objects, and clear them.
 */
using System.Collections.Generic;

namespace Valrolin.mylife.Client.Entities.EntityBase
{
	public interface IDirtyCapable
	{
		bool IsDirty { get; }

		List<IDirtyCapable> GetDirtyObjects();

		void CleanAll();
	}
}
