namespace ProgramsAndUpdatesDesktop.Helpers
{
    /// <summary>
    /// A saved snapshot in the history lists: Item is its file name, GUIName its text in the lists,
    /// and IsSelected whether it is ticked in Delete History.
    /// </summary>
    public class SelectedHistoryItems
    {
        public string Item { get; set; }
        public string GUIName { get; set; }
        public bool IsSelected { get; set; }
    }
}
