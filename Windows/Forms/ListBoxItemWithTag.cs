/*
 * Pairs display text with any object, letting a list show the text while keeping the object behind
 * it.
 */
namespace ElreVan.Windows.Forms
{
    public class ListBoxItemWithTag
    {
        private object tag;
        private string displayName;

        public ListBoxItemWithTag(string displayName, object tag)
        {
            this.DisplayName = displayName;
            this.Tag = tag;
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        /// <summary>
        /// List controls with no DisplayMember show an item's ToString, so this text is what
        /// appears.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

    }
}
