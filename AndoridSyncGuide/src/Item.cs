namespace AndoridSyncGuide
{
    /// <summary>
    /// One vCard line: NAME;PARAMETERS:VALUE.
    /// </summary>
    public class Item
    {
        internal Item(string name, string parametersString, string value)
        {
            Name = name;
            ParametersString = parametersString;
            Value = value;
        }

        public string Name { get; private set; }

        public string ParametersString { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// The line as written in the file, folded when longer than 76 characters.
        /// </summary>
        internal string ToItemString()
        {
            return vCardUtil.FoldData(Name + (string.IsNullOrEmpty(ParametersString) ? "" : ";" + ParametersString) + ":" + Value);
        }
    }
}
