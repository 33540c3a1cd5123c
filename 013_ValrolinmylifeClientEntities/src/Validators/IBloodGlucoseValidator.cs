/*
 * Contract exposing a settable current blood glucose unit for validation.
 */
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Entities.Validators;

public interface IBloodGlucoseValidator
{
  eBloodGlucoseUnit CurrentBloodGlucoseUnit { get; set; }
}
