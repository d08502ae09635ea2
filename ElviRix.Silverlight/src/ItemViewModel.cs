namespace ElviRix.Silverlight
{
    /// <summary>
    /// One row of the old pages' lists: up to three lines of text and a tag telling the row's job.
    /// </summary>
    public class ItemViewModel
    {
        public string LineOne { get; set; }

        public string LineTwo { get; set; }

        public string LineThree { get; set; }

        public object Tag { get; set; }
    }
}
