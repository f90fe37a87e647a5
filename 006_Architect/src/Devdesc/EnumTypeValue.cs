namespace Architect.Devdesc
{
    /// <summary>
    /// One value of an enum type: its identifier, its value text and its display text.
    /// </summary>
    public class EnumTypeValue
    {
        #region Constructors

        public EnumTypeValue(string name, string value, SingleElementTag visibleName)
        {
            Name = name;
            Value = value;
            VisibleName = visibleName;
        }
        #endregion

        #region Properties

        public string Name { get; set; }
        public string Value { get; set; }
        public SingleElementTag VisibleName { get; set; }
        #endregion
    }
}
