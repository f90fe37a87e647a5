namespace Architect.BaseObjects
{
    public class Product
    {
        #region Constructor
        public Product(string name, string description, int quantity)
        {
            Name = name;
            Description = description;
            Quantity = quantity;
        }
        #endregion

        #region Properties
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// BillMaterialsHelper.ProcessMaterial adds to Quantity in place when a name repeats.
        /// </summary>
        public int Quantity { get; set; }
        #endregion
    }
}
