namespace Architect.Enums
{
    using System.ComponentModel.DataAnnotations;
    using Architect.FrameworkExtensions.DataAnnotations;
    using Architect.Properties;

    /// <summary>
    /// Defines the product model.
    /// </summary>
    public enum ProductModel : int
    {
        /// <summary>
        /// None value.
        /// </summary>
        [Display(Name = "ProductModel_None", ResourceType = typeof(Resources))]
        None = 0,

        /// <summary>
        /// NX3003 product model.
        /// </summary>
        NX3003 = 1,

        /// <summary>
        /// NX3004 product model.
        /// </summary>
        NX3004 = 2,

        /// <summary>
        /// NX3005 product model.
        /// </summary>
        NX3005 = 3,

        /// <summary>
        /// NX3010 product model.
        /// </summary>
        NX3010 = 4,

        /// <summary>
        /// NX3020 product model.
        /// </summary>
        NX3020 = 5,

        /// <summary>
        /// NX3030 product model.
        /// </summary>
        NX3030 = 6,

        /// <summary>
        /// NX5100 product model.
        /// </summary>
        NX5100 = 7,

        /// <summary>
        /// NX5101 product model.
        /// </summary>
        NX5101 = 8,

        /// <summary>
        /// NJ1001 product model.
        /// </summary>
        NJ1001 = 9,

        /// <summary>
        /// NJ1005 product model.
        /// </summary>
        NJ1005 = 10,

        /// <summary>
        /// NJ2001 product model.
        /// </summary>
        NJ2001 = 11,

        /// <summary>
        /// NJ6000 product model.
        /// </summary>
        NJ6000 = 12,

        /// <summary>
        /// NJ6001 product model.
        /// </summary>
        NJ6001 = 13,

        /// <summary>
        /// NJ6005 product model.
        /// </summary>
        NJ6005 = 14,

        /// <summary>
        /// NJ6010 product model.
        /// </summary>
        NJ6010 = 15,

        /// <summary>
        /// NJ6011 product model.
        /// </summary>
        NJ6011 = 16,

        /// <summary>
        /// NJ6020 product model.
        /// </summary>
        NJ6020 = 17,

        /// <summary>
        /// NJ6100 product model.
        /// </summary>
        NJ6100 = 18,

        /// <summary>
        /// NJ6101 product model.
        /// </summary>
        NJ6101 = 19,

        /// <summary>
        /// NX1001 product model.
        /// </summary>
        NX1001 = 20,

        /// <summary>
        /// NX1005 product model.
        /// </summary>
        NX1005 = 21,

        /// <summary>
        /// NX2001 product model.
        /// </summary>
        NX2001 = 22,

        /// <summary>
        /// NX2020 product model.
        /// </summary>
        NX2020 = 23,

        /// <summary>
        /// NX4000 product model.
        /// </summary>
        NX4000 = 24,

        /// <summary>
        /// NX4010 product model.
        /// </summary>
        NX4010 = 25,

        /// <summary>
        /// NX5000 product model.
        /// </summary>
        NX5000 = 26,

        /// <summary>
        /// NX5001 product model.
        /// </summary>
        NX5001 = 27,

        /// <summary>
        /// NX5110 product model.
        /// </summary>
        NX5110 = 28,

        /// <summary>
        /// NX5210 product model.
        /// </summary>
        NX5210 = 29,

        /// <summary>
        /// NX6000 product model.
        /// </summary>
        NX6000 = 30,

        /// <summary>
        /// NX6010 product model.
        /// </summary>
        NX6010 = 31,

        /// <summary>
        /// NX6020 product model.
        /// </summary>
        NX6020 = 32,

        /// <summary>
        /// NX6100 product model.
        /// </summary>
        NX6100 = 33,

        /// <summary>
        /// NX8000 product model.
        /// </summary>
        NX8000 = 34,

        /// <summary>
        /// PO1000 product model.
        /// </summary>
        PO1000 = 35,

        /// <summary>
        /// PO1001 product model.
        /// </summary>
        PO1001 = 36,

        /// <summary>
        /// PO1002 product model.
        /// </summary>
        PO1002 = 37,

        /// <summary>
        /// PO1003 product model.
        /// </summary>
        PO1003 = 38,

        /// <summary>
        /// PO1004 product model.
        /// </summary>
        PO1004 = 39,

        /// <summary>
        /// PO1006 product model.
        /// </summary>
        PO1006 = 40,

        /// <summary>
        /// PO1010 product model.
        /// </summary>
        PO1010 = 41,

        /// <summary>
        /// PO1112 product model.
        /// </summary>
        PO1112 = 42,

        /// <summary>
        /// PO1113 product model.
        /// </summary>
        PO1113 = 43,

        /// <summary>
        /// PO1114 product model.
        /// </summary>
        PO1114 = 44,

        /// <summary>
        /// PO1212 product model.
        /// </summary>
        PO1212 = 45,

        /// <summary>
        /// PO1213 product model.
        /// </summary>
        PO1213 = 46,

        /// <summary>
        /// PO2020 product model.
        /// </summary>
        PO2020 = 47,

        /// <summary>
        /// PO2022 product model.
        /// </summary>
        PO2022 = 48,

        /// <summary>
        /// PO2025 product model.
        /// </summary>
        PO2025 = 49,

        /// <summary>
        /// PO2132 product model.
        /// </summary>
        PO2132 = 50,

        /// <summary>
        /// PO2134 product model.
        /// </summary>
        PO2134 = 51,

        /// <summary>
        /// PO7079 product model.
        /// </summary>
        PO7079 = 52,

        /// <summary>
        /// PO7080 product model.
        /// </summary>
        PO7080 = 53,

        /// <summary>
        /// PO7081 product model.
        /// </summary>
        PO7081 = 54,

        /// <summary>
        /// PO9100 product model.
        /// </summary>
        PO9100 = 55,

        /// <summary>
        /// PO5063/v.1 product model.
        /// </summary>
        [Display(Name = "PO5063/v.1")]
        PO5063V1 = 56,

        /// <summary>
        /// PO5063/v.5 product model.
        /// </summary>
        [Display(Name = "PO5063/v.5")]
        PO5063V5 = 57,

        /// <summary>
        /// PO5064 product model.
        /// </summary>
        PO5064 = 58,

        /// <summary>
        /// PO5065 product model.
        /// </summary>
        PO5065 = 59,

        /// <summary>
        /// PO9097 product model.
        /// </summary>
        PO9097 = 60,

        /// <summary>
        /// PO9098 product model.
        /// </summary>
        PO9098 = 61,

        /// <summary>
        /// PO9999 product model.
        /// </summary>
        PO9999 = 62,

        /// <summary>
        /// NX9900 product model.
        /// </summary>
        NX9900 = 63,

        /// <summary>
        /// NX9999 product model.
        /// </summary>
        NX9999 = 64,

        /// <summary>
        /// NX6014 product model.
        /// </summary>
        NX6014 = 65
    }
}
