/*
 * A plain pair of a display description and its value, one for each entry in the list that
 * GoogleLocations builds.
 */
namespace ValvoNia
{
    public class GoogleLocation
    {
        private string _description;
        private string _value;

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
