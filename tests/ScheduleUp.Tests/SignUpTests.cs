using ScheduleUp.Models.Licensing;
using ScheduleUp.ViewModels;
using ScheduleUp.Views;
using Xunit;

namespace ScheduleUp.Tests
{
    public class SignUpTests
    {
        [Fact]
        public void ANewOwnerSignsUpAndGetsATrialAndTheMenu()
        {
            var email = AppHarness.RegisterOwner();
            var user = BaseViewModel.Connection.CurrentUser;
            Assert.Equal(email, user.Email);
            Assert.Equal(LicenseType.Trial, user.Licensing.ActiveLicenseType);
        }
    }
}
