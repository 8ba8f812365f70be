/*
 * Checks that a start without a saved sign-in shows the login page.
 */
using ScheduleUp.Views;
using Xunit;

namespace ScheduleUp.Tests
{
    public class StartTests
    {
        [Fact]
        public void WithNoSavedSignInTheAppShowsTheLoginPage()
        {
            AppHarness.Start();
            AppHarness.CurrentPage<LoginPage>();
        }
    }
}
