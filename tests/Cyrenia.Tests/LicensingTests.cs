/*
 * Checks the licensing layer as the program sets it up. A freshly initialized WLM-backed context
 * reports the default licence, named Lite. Under that licence the feature of the controller
 * project generator is refused, and its messages name the edition it needs. An ALM service given a
 * malformed key reports InvalidLicense once and keeps the default licence. Each test first
 * reinitializes the static LicensingContext, whose service the tests share.
 */
using System.Collections.Generic;
using Architect;
using Architect.ArchitectureLevels.DeviceComponents;
using Licensing;
using Licensing.ALM;
using Licensing.WLM;
using Xunit;

namespace Cyrenia.Tests
{
    public class LicensingTests
    {
        /// <summary>The Pro feature of the program: creating or updating a controller's project.</summary>
        private static readonly int ProFeature = new NextoProjectGenerator().FeatureId;

        /// <summary>
        /// One identification supplies the name and company for both the context initialization and
        /// the ALM activation call.
        /// </summary>
        private static readonly ApplicationIdentification Program = new ApplicationIdentification();

        [Fact]
        public void WithoutDongleTheLicenceIsLiteAndAProFeatureIsRefusedWithItsMessage()
        {
            // The context is static, so each test resets it before reading
            // LicensingContext.Service.
            InitializeAsTheProgramDoes();
            var service = LicensingContext.Service;

            Assert.True(service.IsDefaultLicense());
            Assert.Equal("Lite", service.GetLicense().LicenseShortName);
            Assert.False(service.IsFeatureEnabled(ProFeature));
            Assert.Equal("Cyrenia Professional", service.FeatureAvailableIn(ProFeature));
            // Both expected messages keep their trailing space.
            Assert.Equal("This feature is only available in Cyrenia Professional ", LicensingContext.FormatMessage(ProFeature));
            Assert.Equal("This feature is required and available in Cyrenia Professional ", LicensingContext.FormatFeatureLicenseType(ProFeature));
        }

        [Fact]
        public void AnInvalidAlmKeyRaisesTheInvalidLicenseError()
        {
            InitializeAsTheProgramDoes();
            // This ALM service is a separate instance, not the context's service. It is
            // initialized before activation.
            var service = new AlmService();
            service.Initialize();
            var errors = new List<ActivationError>();
            // The handler is attached before activating, so the error raised during
            // ActivateLicense is captured.
            service.LicenseError += (sender, e) => errors.Add(e.Error);

            // A refused activation returns false, raises exactly one error and leaves the default
            // licence in place.
            Assert.False(service.ActivateLicense(Program.CompanyName, "0000-0000", "not-a-key"));
            Assert.Equal(ActivationError.InvalidLicense, Assert.Single(errors));
            Assert.True(service.IsDefaultLicense());
        }

        /// <summary>As ArchitectLicensing does, with the program's identification.</summary>
        private static void InitializeAsTheProgramDoes()
        {
            LicensingContext.Initialize(new WlmService(), applicationName: Program.Name, companyName: Program.CompanyName, companyShortName: Program.CompanyShortName);
        }
    }
}
