/*
 * Marks a property that the entity graph walk in cEntityObjectBase skips.
 */
using System;

namespace Valrolin.mylife.Client.Entities.EntityBase
{
	[AttributeUsage(AttributeTargets.Property)]
	public class NotNavigableAttribute : Attribute
	{
		public NotNavigableAttribute()
		{
		}
	}
}
