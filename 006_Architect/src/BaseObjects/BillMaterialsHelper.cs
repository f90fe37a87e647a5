using System;
using System.Collections.Generic;

namespace Architect.BaseObjects
{
    public static class BillMaterialsHelper
    {
        #region Constants
        public const string BusTerminalName = "PO8524";
        public const string BusTerminalDescription = "PROFIBUS Ponto Bus Terminal";

        public const string LRSideRackName = "NX9100";
        public const string LRSideRackDescription = "Left/Right Side Rack Ends";

        private const string RedundancyPanelCablePlcName = "AL2317";
        private const string RedundancyPanelCableForPlcDescription = "Redundancy Panel Cable PLC ";

        /// <summary>
        /// The A and B descriptions reuse the shared prefix, which ends in a space, giving
        /// "Redundancy Panel Cable PLC A".
        /// </summary>
        public const string RedundancyPanelCablePlcAName = "AL2317A";
        public const string RedundancyPanelCablePlcADescription = RedundancyPanelCableForPlcDescription + "A";

        public const string RedundancyPanelCablePlcBName = "AL2317B";
        public const string RedundancyPanelCablePlcBDescription = RedundancyPanelCableForPlcDescription + "B";

        public const string RedundancyCable = "AL2319";
        public const string RedundancyCableDescription = "Redundancy Module Cable";

        public const string ConnectorCoverName = "NX9102";
        public const string ConnectorCoverDescription = "Backplane Connector Cover";
        #endregion

        #region Constants: PROFIBUS Network Material
        public const string ProfibusDerivatorName = "AL2601";
        public const string ProfibusDerivatorDescription = "PROFIBUS Derivator connector";

        public const string ProfibusTerminatorName = "AL2602";
        public const string ProfibusTerminatorDescription = "PROFIBUS Terminator connector";

        public const string ProfibusCableSegmentName = "AL2303";
        public const string ProfibusCableSegmentDescription = "Segment XX m Custom PROFIBUS Cable";
        #endregion

        #region Methods
        /// <summary>
        /// Merges one line into the bill. A product with the same name (invariant-culture,
        /// case-sensitive match) has its quantity raised. Otherwise a new product is added. The
        /// description is used only for new entries.
        /// </summary>
        public static void ProcessMaterial(List<Product> products, string productName, string productDescription, int productQuantity = 1)
        {
            var product = products.Find((productItem) => productItem.Name.Equals(productName, StringComparison.InvariantCulture));

            if(product != null)
            {
                // With an existing quantity of 2 and a productQuantity of 3, the result is 5.
                product.Quantity += productQuantity;
                return;
            }

            products.Add(new Product(productName, productDescription, productQuantity));
        }
        #endregion
    }
}
