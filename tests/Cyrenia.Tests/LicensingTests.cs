using System.Collections.Generic;
using Licensing;
using Licensing.ALM;
using Licensing.WLM;
using Xunit;

namespace Cyrenia.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void WithoutDongleTheLicenceIsLiteAndAProFeatureIsRefusedWithItsMessage()
        {
            InitializeAsTheProgramDoes();
            var service = LicensingContext.Service;

            Assert.True(service.IsDefaultLicense());
            Assert.Equal("Lite", service.GetLicense().LicenseShortName);
            Assert.False(service.IsFeatureEnabled(ProFeature.Id));
            Assert.Equal("Cyrenia Professional", service.FeatureAvailableIn(ProFeature.Id));
            Assert.Equal("This feature is only available in Cyrenia Professional ", LicensingContext.FormatMessage(ProFeature.Id));
            Assert.Equal("This feature is required and available in Cyrenia Professional ", LicensingContext.FormatFeatureLicenseType(ProFeature.Id));
        }

        [Fact]
        public void AnInvalidAlmKeyRaisesTheInvalidLicenseError()
        {
            InitializeAsTheProgramDoes();
            var service = new AlmService();
            service.Initialize();
            var errors = new List<ActivationError>();
            service.LicenseError += (sender, e) => errors.Add(e.Error);

            Assert.False(service.ActivateLicense("Veltebex Automation", "0000-0000", "not-a-key"));
            Assert.Equal(ActivationError.InvalidLicense, Assert.Single(errors));
            Assert.True(service.IsDefaultLicense());
        }

        private static void InitializeAsTheProgramDoes()
        {
            LicensingContext.Initialize(new WlmService(), applicationName: "Cyrenia", companyName: "Veltebex Automation", companyShortName: "Veltebex");
        }

        /// <summary>The Pro feature the scan finds in this assembly (its name starts with Cyrenia).</summary>
        public class ProFeature : ILicensedFeature
        {
            public const int Id = 240;

            public bool IsAvailable => false;

            public int FeatureId => Id;

            public string Message => string.Empty;

            public bool Validate() => false;
        }
    }
}
