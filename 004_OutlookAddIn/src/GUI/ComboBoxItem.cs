/*
 * Pairs a display string with a typed value for list controls, which show Text because ToString
 * returns it.
 */
namespace OutlookAddIn.GUI
{
    public class ComboBoxItem<T>
    {
        public string Text { get; set; }
        public T Value { get; set; }

        public ComboBoxItem(string pText, T pValue)
        {
            Text = pText;
            Value = pValue;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
