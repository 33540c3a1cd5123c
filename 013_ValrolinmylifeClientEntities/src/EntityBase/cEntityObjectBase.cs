/*
 * Base for client entities that tracks changes, checks dirtiness across nested objects and
 * validates with FluentValidation. SetProperty marks the object dirty and raises the change
 * through ViewModelBase.Set. WalkObjectGraph visits this object, its entity-typed properties and
 * the entity items in its IList properties, so CleanAll and IsAnythingDirty cover nested objects.
 * Validate stores the validator's failures, and IsValid and the IDataErrorInfo members read them,
 * so Validate must run before they report anything.
 */
using FluentValidation;
using FluentValidation.Results;
using GalaSoft.MvvmLight;
using Valrolin.mylife.Client.Entities.Validators;
using Valrolin.mylife.Core.Common;
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Valrolin.mylife.Client.Entities.EntityBase
{
	public class cEntityObjectBase : ViewModelBase, IDirtyCapable, IDataErrorInfo, ICloneable
	{
		private bool mbIsDirty;
		protected IEnumerable<ValidationFailure> moValidationErrors;
		private IValidator moValidator;
		/// <summary>
		/// Unit handed to an IBloodGlucoseValidator by Validate; while null, the validator is used
		/// as it is.
		/// </summary>
		public eBloodGlucoseUnit? BGValue;

		[NotNavigable]
		public bool IsDirty
		{
			get { return mbIsDirty; }
			private set { mbIsDirty = value; }
		}

		public cEntityObjectBase() : base()
		{
			// GetValidator runs from the base constructor, before any derived constructor body, so
			// overrides must not rely on fields those bodies set.
			moValidator = GetValidator();
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Looks only at this object, not the graph: the list holds this object when it is dirty
		/// and is empty otherwise.
		/// </summary>
		public List<IDirtyCapable> GetDirtyObjects()
		{
			List<IDirtyCapable> loReturn = new List<IDirtyCapable>();
			if (IsDirty == true)
			{
				loReturn.Add(this);
			}

			return loReturn;
		}

		/// <summary>
		/// The snippet always returns false, so the walk goes into every reachable entity and
		/// clears each one.
		/// </summary>
		public void CleanAll()
		{
			WalkObjectGraph(
							obj =>
							{
								if (obj.IsDirty == true)
									obj.IsDirty = false;
								return false;
							}, collection => { });
		}

		/// <summary>
		/// Returning true only stops the walk from going beneath that object; once set, the flag
		/// stays true.
		/// </summary>
		public virtual bool IsAnythingDirty()
		{
			var lbIsDirty = false;
			WalkObjectGraph(
							obj =>
							{
								if (obj.IsDirty == true)
								{
									lbIsDirty = true;
									return true;
								}
								return false;
							}, collection => { });
			return lbIsDirty;
		}

		/// <summary>
		/// Equal values return false and leave IsDirty alone. A null field skips the equality
		/// check, so null over null still goes to Set. With makeDirty false the value changes
		/// without setting IsDirty.
		/// </summary>
		public bool SetProperty<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression, ref T field, T newValue, bool makeDirty = true)
		{
			if (field != null && field.Equals(newValue))
			{
				return false;
			}

			if (makeDirty == true)
			{
				IsDirty = true;
			}

			return base.Set<T>(propertyExpression, ref field, newValue);
		}

		/// <summary>
		/// Depth-first walk from this object. lbVisited uses List.Contains, which compares with
		/// Equals, so cycles and shared objects are visited once. A snippet that returns true stops
		/// the walk from going into that object's properties. poSnippetForCollection runs on each
		/// IList property before its items are walked.
		/// </summary>
		private void WalkObjectGraph(Func<cEntityObjectBase, bool> poSnippetForObject, Action<IList> poSnippetForCollection, params string[] paExemptProperties)
		{
			var lbVisited = new List<cEntityObjectBase>();

			Action<cEntityObjectBase> walk = null;

			var loExemptions = new List<string>();
			if (paExemptProperties != null)
			{
				loExemptions = paExemptProperties.ToList();
			}

			walk = (o) =>
			{
				if (o != null && lbVisited.Contains(o) == false)
				{
					lbVisited.Add(o);
					if (poSnippetForObject(o) == false)
					{
						foreach (var oProperty in o.GetBrowsableProperties())
						{
							if (loExemptions.Contains(oProperty.Name) == false && oProperty.IsDefined(typeof (NotNavigableAttribute), true) == false)
							{
								// A property declared as exactly cEntityObjectBase fails
								// IsSubclassOf and falls to the IList branch.
								if (oProperty.PropertyType.IsSubclassOf(typeof (cEntityObjectBase)))
								{
									var o1 = (cEntityObjectBase) oProperty.GetValue(o, null);
									walk(o1);
								}
								else
								{
									var lst = oProperty.GetValue(o, null) as IList;
									if (lst != null)
									{
										poSnippetForCollection(lst);
										foreach (var oItem in lst)
										{
											if (oItem is cEntityObjectBase)
											{
												walk((cEntityObjectBase) oItem);
											}
										}
									}
								}
							}
						}
					}
				}
			};

			walk(this);
		}

		protected virtual IValidator GetValidator()
		{
			return null;
		}
		
		[NotNavigable]
		public IEnumerable<ValidationFailure> ValidationErrors
		{
			get { return moValidationErrors; }
		}

		public void Validate()
		{
			// Without a validator, earlier failures stay as they were.
			if (moValidator == null)
			{
				return;
			}

			//Its important to init the IBloodGlucoseValidator ans have a new Instance of the validator
			if (moValidator is IBloodGlucoseValidator && BGValue != null)
			{
				(moValidator as IBloodGlucoseValidator).CurrentBloodGlucoseUnit = BGValue.Value;
				moValidator = GetValidator();
			}

			var loResult = moValidator.Validate(new ValidationContext<object>(this));
			// Failures are replaced, not merged, on each run.
			moValidationErrors = loResult.Errors;
		}

		[NotNavigable]
		public virtual bool IsValid
		{
			get
			{
				if (moValidationErrors != null && moValidationErrors.Any())
				{
					return false;
				}
				
				return true;
			}
		}
		
		string IDataErrorInfo.Error
		{
			get
			{
				if (moValidationErrors != null && moValidationErrors.Any())
				{
					//Return something here, not a problem yet... Follow conventions from Microsoft
					return "Some problem";
				}
				
				return string.Empty;
			}
		}

		/// <summary>
		/// Joins the messages of failures whose PropertyName matches exactly, one per line with a
		/// trailing newline; returns an empty string when there are none.
		/// </summary>
		string IDataErrorInfo.this[string ptColumnName]
		{
			get
			{
				StringBuilder loBuilder = new StringBuilder();
				if (moValidationErrors != null && moValidationErrors.Any())
				{
					foreach (var loItem in moValidationErrors)
					{
						if (loItem.PropertyName == ptColumnName)
						{
							loBuilder.AppendLine(loItem.ErrorMessage);
						}
					}
				}
				return loBuilder.ToString();
			}
		}
	}
}
