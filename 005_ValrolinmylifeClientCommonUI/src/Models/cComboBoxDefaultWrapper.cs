/*
 * Pairs a model of any type with a default flag for combo box entries; the constructor does not
 * set DisplayText.
 */
namespace Valrolin.mylife.Client.CommonUI.Models
{
    public class cComboBoxDefaultWrapper<T>
	{
        public cComboBoxDefaultWrapper(T poWrappedModel, bool pbIsDefault = false)
        {
            this.Model = poWrappedModel;
            this.IsDefault = pbIsDefault;
        }

        public T Model { get; set; }

        public bool IsDefault { get; set; }

        public string DisplayText { get; set; }
    }
}
