/*
 * Pairs the service name that gets saved with its display text, which the ListBox shows through
 * ToString.
 */
namespace VelvaTo.SQLite.Views
{
    public class ListItem
    {
        public string ServiceName { get; }
        public string DisplayName { get; }

        public ListItem(string serviceName, string displayName)
        {
            ServiceName = serviceName;
            DisplayName = displayName;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
