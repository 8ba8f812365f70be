/*
 * Checks that a licence's active type and limits follow its expiry date: ten days ahead the stored
 * corporate values apply, while one day past they drop to basic with one company and one employee,
 * although DatabaseLicenseNumberOfCompanies still reports the stored 5.
 */
using System;
using ScheduleUp.Models.Licensing;
using Xunit;

namespace ScheduleUp.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void ExpiredLicenseFallsToBasicLimits()
        {
            var licence = new LicensingInfo { DatabaseLicenseType = LicenseType.Corporate, NumberOfCompanies = 5, NumberOfEmployees = 20 };

            licence.ExpiryDate = DateTime.Now.AddDays(10);
            Assert.Equal(LicenseType.Corporate, licence.ActiveLicenseType);
            Assert.Equal(5, licence.NumberOfCompanies);
            Assert.Equal(20, licence.NumberOfEmployees);

            licence.ExpiryDate = DateTime.Now.AddDays(-1);
            Assert.Equal(LicenseType.Basic, licence.ActiveLicenseType);
            Assert.Equal(1, licence.NumberOfCompanies);
            Assert.Equal(1, licence.NumberOfEmployees);
            Assert.Equal(5, licence.DatabaseLicenseNumberOfCompanies);
        }
    }
}
