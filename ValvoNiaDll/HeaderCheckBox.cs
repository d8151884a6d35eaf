/*
 * A check box whose text form is its content's text, or null if it has no content.
 */
using System.Windows.Controls;

namespace ValvoNia
{
    public class HeaderCheckBox : CheckBox
    {
        public override string ToString()
        {
            if (HasContent)
                return Content.ToString();

            return null;
        }
    }
}
