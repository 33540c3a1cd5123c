/*
 * View-model base that validates several entity models together and exposes their combined
 * failures as its own ValidationErrors. ValidateModel collects the models once through AddModels,
 * validates each one, unions their failures and raises change notifications for the header and for
 * all bindings. Each read of ViewLoaded calls OnViewLoaded.
 */
using FluentValidation.Results;
using Valrolin.mylife.Core.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Client.Entities.EntityBase
{
	public class cEntityViewModelBase : cEntityObjectBase
	{
		private List<cEntityObjectBase> moModels;

		public string ValidationHeaderText
		{
			get { return ValidationErrors.GetValidationErrorsHeader(); }
		}

		public virtual bool ValidationHeaderVisible
		{
			get { return (this.ValidationErrors != null && this.ValidationErrors.Any()); }
		}

		public Object ViewLoaded
		{
			get
			{
				OnViewLoaded();
				return null;
			}
		}

		protected virtual void OnViewLoaded()
		{
		}

		protected virtual void GetBloodGlucseUnit(ref eBloodGlucoseUnit? peBGUnit)
		{			
		}

		protected virtual void AddModels(List<cEntityObjectBase> poModels)
		{
		}

		protected void ValidateModel()
		{
			// AddModels runs only on the first call; models added after that are not seen.
			if (moModels == null)
			{
				moModels = new List<cEntityObjectBase>();
				AddModels(moModels);

			}

			moValidationErrors = new List<ValidationFailure>();
			// With no models, the errors reset to an empty list and no change is raised.
			if (moModels.Count > 0)
			{
				foreach (var oModel in moModels)
				{
					if (oModel != null)
					{
						//Little bit ugly, but it works since we want to share the validators in Mobile and Web
						if (oModel is cPatientProfile)
						{
							// Profiles get their unit from GetBloodGlucseUnit, which stays null
							// unless it is overridden.
							eBloodGlucoseUnit? lpBGUnit = null;
							GetBloodGlucseUnit(ref lpBGUnit);
                            oModel.BGValue = lpBGUnit;
						}																		

						oModel.Validate();
						moValidationErrors = moValidationErrors.Union(oModel.ValidationErrors).ToList();
					}
				}
				this.RaisePropertyChanged(() => ValidationErrors);
				this.RaisePropertyChanged(() => ValidationHeaderText);
				this.RaisePropertyChanged(() => ValidationHeaderVisible);
				this.RaisePropertyChanged(null);
			}
		}
	}
}
