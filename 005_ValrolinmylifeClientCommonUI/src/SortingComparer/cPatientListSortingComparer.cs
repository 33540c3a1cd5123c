/*
 * Orders patient presenters for a patient list by one column in one direction. The constructor
 * turns a column name string into an ePatientListCol and keeps it with the direction. Compare then
 * calls CompareAscending, which picks a branch by that column, and flips the sign for descending
 * order. Both choices are fixed for the life of the instance, so sorting by another column or
 * direction needs a new comparer. Columns with no branch log an error and compare as equal.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Core.Common.Tables;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.SortingComparer
{
    public class cPatientListSortingComparer : IComparer<cPatientPresenter>
    {
        /// <summary>
        /// Compare acts only on Ascending and Descending.
        /// </summary>
        private eMylifeSortDirection meSortDirection;
        /// <summary>
        /// Every CompareAscending call reads this column; only the constructor sets it.
        /// </summary>
        private ePatientListCol mtColumnNameToSort;

        public cPatientListSortingComparer(eMylifeSortDirection peSortDirection, string ptPropertyToSort)
        {
            this.meSortDirection = peSortDirection;
            // ptPropertyToSort must match an ePatientListCol member name exactly, because this
            // Enum.Parse overload is case-sensitive. An unknown name throws ArgumentException and
            // null throws ArgumentNullException, so no comparer is built. A numeric string such as
            // "99" still parses even if no member has that value, and every comparison then
            // reaches the logging branch.
            this.mtColumnNameToSort = (ePatientListCol)System.Enum.Parse(typeof(ePatientListCol), ptPropertyToSort);
        }
    
        /// <summary>
        /// x and y must be non-null, since CompareAscending reads their properties without
        /// checking.
        /// </summary>
        public int Compare(cPatientPresenter x, cPatientPresenter y)
        {
            if (meSortDirection == eMylifeSortDirection.Ascending)
            {
                return CompareAscending(x, y);
            }
            
            // Descending mode reverses the ascending result instead of swapping the arguments. For
            // example, an ascending result of 3 becomes -1, -2 becomes 1, and 0 stays 0.
            if (meSortDirection == eMylifeSortDirection.Descending)
            {
                
                var comparison = CompareAscending(x, y);
                if (comparison > 0)
                {
                    return -1;
                }
                else if (comparison < 0)
                {
                    return 1;
                }
            }
            // Ties in descending mode end here, and so does any direction value other than
            // Ascending or Descending, which leaves every pair equal.
            return 0;
        }

        /// <summary>
        /// Returns a negative value when the first presenter comes before the second in ascending
        /// order, a positive value when it comes after, and zero on a tie.
        /// </summary>
        private int CompareAscending(cPatientPresenter poFirstPresenter, cPatientPresenter poSecondPresenter)
        {
            // Birth dates are rebuilt from year, month and day only, so any time-of-day part is
            // dropped. A missing date sorts before any present one.
            if (mtColumnNameToSort.Equals(ePatientListCol.DateOfBirth))
            {
                DateTime? DateTimeSecondPatient = null;
                DateTime? DateTimeFirstPatient = null;
                if (poFirstPresenter.Patient.DateOfBirth != null)
                    DateTimeFirstPatient = new DateTime(poFirstPresenter.Patient.DateOfBirth.Value.Year,poFirstPresenter.Patient.DateOfBirth.Value.Month,poFirstPresenter.Patient.DateOfBirth.Value.Day);
                
                if(poSecondPresenter.Patient.DateOfBirth != null)
                    DateTimeSecondPatient = new DateTime(poSecondPresenter.Patient.DateOfBirth.Value.Year,poSecondPresenter.Patient.DateOfBirth.Value.Month,poSecondPresenter.Patient.DateOfBirth.Value.Day);

                // Example: a first patient with no birth date against a second born on any day
                // gives -1, so undated patients lead in ascending order and trail in descending
                // order.
                if(DateTimeFirstPatient == null && DateTimeSecondPatient !=null)
                {
                    return -1;
                }
                if(DateTimeFirstPatient != null && DateTimeSecondPatient == null)
                {
                    return 1;
                }
                if(DateTimeFirstPatient < DateTimeSecondPatient)
                {
                    return -1;
                }
                if(poFirstPresenter.Patient.DateOfBirth > poSecondPresenter.Patient.DateOfBirth)
                {
                    return 1;
                }
                // When both dates are null, the lifted < and > in the two checks above are false,
                // so the pair ties here.
                return 0;
            }

            else if (mtColumnNameToSort.Equals(ePatientListCol.Device1))
            {
                // StringComparer.InvariantCulture compares culture-aware text under invariant
                // rules and sorts null before any string, so presenters with no device text come
                // first in ascending order.
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Device1, poSecondPresenter.Device1);
                
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.Device2))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Device2, poSecondPresenter.Device2);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.Device3))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Device3, poSecondPresenter.Device3);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.Device4))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Device4, poSecondPresenter.Device4);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.Device5))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Device5, poSecondPresenter.Device5);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.DiabetesTherapyType))
            {
                // A patient without PatientTherapy ties with every other patient in this column
                // and in the other therapy-based columns, whatever the other side holds.
                if (poFirstPresenter.Patient.PatientTherapy == null || poSecondPresenter.Patient.PatientTherapy == null)
                    return 0;
                // Values are ordered by their own < and > operators, giving -1, 1 or 0.
                if (poFirstPresenter.Patient.PatientTherapy.DiabetesTherapyType < poSecondPresenter.Patient.PatientTherapy.DiabetesTherapyType)
                {
                    {
                        return -1;
                    }
                }
                else if (poFirstPresenter.Patient.PatientTherapy.DiabetesTherapyType > poSecondPresenter.Patient.PatientTherapy.DiabetesTherapyType)
                {
                    {
                        return 1;
                    }
                }
                else 
                { 
                    return 0;
                }

            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.DiabetesType))
            {
                if (poFirstPresenter.Patient.PatientTherapy == null || poSecondPresenter.Patient.PatientTherapy == null)
                    return 0;
                if (poFirstPresenter.Patient.PatientTherapy.DiabetesType < poSecondPresenter.Patient.PatientTherapy.DiabetesType)
                {
                    {
                        return -1;
                    }
                }
                else if (poFirstPresenter.Patient.PatientTherapy.DiabetesType > poSecondPresenter.Patient.PatientTherapy.DiabetesType)
                {
                    {
                        return 1;
                    }
                }
                else
                {
                    return 0;
                }

            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.EmailAddress))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.EmailAddress, poSecondPresenter.Patient.EmailAddress);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.FirstName))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.FirstName, poSecondPresenter.Patient.FirstName);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.Gender))
            {
                if (poFirstPresenter.Patient.Gender < poSecondPresenter.Patient.Gender)
                {
                    {
                        return -1;
                    }
                }
                else if (poFirstPresenter.Patient.Gender > poSecondPresenter.Patient.Gender)
                {
                    {
                        return 1;
                    }
                }
                else
                {
                    return 0;
                }
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.Height))
            {
                // Both heights are read in the same unit, centimeters, before decimal.Compare
                // orders them.
                return decimal.Compare(poFirstPresenter.Patient.Height.AsCentimeters, poSecondPresenter.Patient.Height.AsCentimeters);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.Insulin))
            {
                // The Insulin, long-acting and short-acting insulin columns all follow the same
                // rule: a missing therapy on either side ties, and otherwise the names are
                // compared with the invariant string comparer.
                if (poFirstPresenter.Patient.PatientTherapy == null || poSecondPresenter.Patient.PatientTherapy == null)
                    return 0;

                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.PatientTherapy.Insulin, poSecondPresenter.Patient.PatientTherapy.Insulin);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.LastName))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.LastName, poSecondPresenter.Patient.LastName);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.LongActingInsulin))
            {
                if (poFirstPresenter.Patient.PatientTherapy == null || poSecondPresenter.Patient.PatientTherapy == null)
                    return 0;
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.PatientTherapy.LongActingInsulin, poSecondPresenter.Patient.PatientTherapy.LongActingInsulin);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.MiddleName))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.MiddleName, poSecondPresenter.Patient.MiddleName);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.NameOfPhysician))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Physician, poSecondPresenter.Physician);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.Notes))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.Notes, poSecondPresenter.Patient.Notes);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.PatientID))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.Id, poSecondPresenter.Patient.Id);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.PhoneNumber1))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.PhoneNumber1, poSecondPresenter.Patient.PhoneNumber1);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.PhoneNumber2))
            {
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.PhoneNumber2, poSecondPresenter.Patient.PhoneNumber2);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.ShortActingInsulin))
            {
                if (poFirstPresenter.Patient.PatientTherapy == null || poSecondPresenter.Patient.PatientTherapy == null)
                    return 0;
                return StringComparer.InvariantCulture.Compare(poFirstPresenter.Patient.PatientTherapy.ShortActingInsulin, poSecondPresenter.Patient.PatientTherapy.ShortActingInsulin);
            }
            else if (mtColumnNameToSort.Equals(ePatientListCol.Weight))
            {
                // Weight is compared in kilograms on both sides and gives the same -1, 1 or 0
                // result as the other numeric branches.
                if (poFirstPresenter.Patient.Weight.AsKilograms < poSecondPresenter.Patient.Weight.AsKilograms)
                {
                    return -1;
                }
                else if (poFirstPresenter.Patient.Weight.AsKilograms > poSecondPresenter.Patient.Weight.AsKilograms)
                {
                    return 1;
                }
                return 0;
            }

            else
            {
                {
                    // A column without a branch above logs an error naming the column and returns
                    // 0, so sorting on it leaves every pair tied instead of throwing.
                    aLogger.LogError(this, mtColumnNameToSort.ToString() + " not found in cPatientListSortingComparer");
                    return 0;
                }
            }
        }
    }
}
