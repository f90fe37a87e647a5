using System.ComponentModel.DataAnnotations;

namespace Licensing
{
    /// <summary>Product development stage.</summary>
    public enum DevelopmentStage
    {
        /// <summary>Alpha Version.</summary>
        [Display(Name = "Alpha")]
        Alpha = 0,

        /// <summary>Beta Version.</summary>
        [Display(Name = "Beta")]
        Beta = 1,

        /// <summary>Release Candidate Version.</summary>
        [Display(Name = "RC")]
        ReleaseCandidate = 2,

        /// <summary>Officially Released Version.</summary>
        [Display(Name = "")]
        Release = 3
    }
}
