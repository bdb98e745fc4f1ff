/*
 * Base for alert list rows; each subclass supplies a name, category and display text.
 */
namespace ClassLibrary.Models
{
    public abstract class AlertListItem
    {
        public abstract string GetName ();
        public abstract string GetCategory ();
        public abstract string DisplayText { get; set; }
    }
}
