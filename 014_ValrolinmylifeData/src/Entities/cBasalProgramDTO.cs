using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
	/// <summary>
	/// Data transfer object for an <see cref="Valrolin.mylife.Model.cEntityActivity"/>
	/// </summary>
	public class cBasalProgramDTO : cDataTransferObjectBase
	{
	    /// <summary>
	    ///	BASAL_PROGRAM_NAME
	    /// </summary>
	    private string mtBasalProgramName;

	    /// <summary>
	    /// BASAL_PROGRAM_ENTRIES
	    /// </summary>
	    private cBasalProgramEntryDTO[] moBasalProgramEntries;

		/// <summary>
		/// Gets or sets the name of the basal program.
		/// </summary>
		/// <value>
		/// The name of the basal pr.
		/// </value>
		[DataMember(Name = "BasalProgramName")]
		public string BasalProgramName
		{
			set { this.mtBasalProgramName = value; }
			get { return this.mtBasalProgramName; }
		}

		/// <summary>
		/// Gets or sets the basal program entries.
		/// </summary>
		/// <value>
		/// The basal program entries.
		/// </value>
		[DataMember(Name = "BasalProgramEntries")]
		public cBasalProgramEntryDTO[] BasalProgramEntries
		{
			set { this.moBasalProgramEntries = value; }
			get { return this.moBasalProgramEntries; }
		}
	    /// <summary>
	    /// Objectses the are equal.
	    /// </summary>
	    /// <param name="poBasalProgram1">The po basal program1.</param>
	    /// <param name="poBasalProgram2">The po basal program2.</param>
	    /// <returns></returns>
	    public static bool ObjectsAreEqual(cBasalProgramDTO poBasalProgram1, cBasalProgramDTO poBasalProgram2)
		{
		    // Do nothing if they are references to the same object.
		    if (poBasalProgram1 == poBasalProgram2)
			{
				// Two nulls count as equal.
				return true;
			}

		    // Return a value indicating difference if one of them is null.
		    if ((poBasalProgram1 == null) || (poBasalProgram2 == null))
			{
				return false;
			}

		    // Do a comparison of each value.
		    return (poBasalProgram1.BasalProgramName == poBasalProgram2.BasalProgramName) && ObjectsAreEqual(
		        poBasalProgram1.BasalProgramEntries, poBasalProgram2.BasalProgramEntries);
		}

	    /// <summary>
	    /// Objectses the are equal.
	    /// </summary>
	    /// <param name="paProgram1">The pa program1.</param>
	    /// <param name="paProgram2">The pa program2.</param>
	    /// <returns></returns>
	    private static bool ObjectsAreEqual(cBasalProgramEntryDTO[] paProgram1, cBasalProgramEntryDTO[] paProgram2)
		{
		    // Do nothing if they are references to the same object.
		    if (paProgram1 == paProgram2)
			{
				// Two null arrays count as equal.
				return true;
			}

		    // Return a value indicating difference if one of them is null.
		    if ((paProgram1 == null) || (paProgram2 == null))
			{
				return false;
			}

			// Comparison is by position, so the same entries in a different order are not equal.
			if (paProgram1.Length != paProgram2.Length)
			{
				return false;
			}

		    for (int i = 0; i < paProgram1.Length; i++)
			{
				if (!cBasalProgramEntryDTO.ObjectsAreEqual(paProgram1[i], paProgram2[i]))
				{
					return false;
				}
		    }

		    // If we haven't returned anything yet, the values are equal, return so.
		    return true;
		}

        /// <summary>
        /// Objectses the are equal.
        /// </summary>
        /// <param name="paBasalPrograms1">The pa basal programs1.</param>
        /// <param name="paBasalPrograms2">The pa basal programs2.</param>
        /// <returns></returns>
        public static bool ObjectsAreEqual(IEnumerable<cBasalProgramDTO> paBasalPrograms1,
			IEnumerable<cBasalProgramDTO> paBasalPrograms2)
		{
		    // Delegates to a base-class comparer, passing the single-program overload.
		    return ObjectsAreEqual(paBasalPrograms1, paBasalPrograms2, ObjectsAreEqual);
		}
	}
}
