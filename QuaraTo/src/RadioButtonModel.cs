namespace QuaraTo
{
    /// <summary>
    /// Used for displaying and using radio buttons.
    /// </summary>
    public class RadioButtonModel
    {
        public int ID { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// A plain auto property, so bound views are not told of later changes.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
