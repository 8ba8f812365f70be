/*
 * Prices a new license or an extension from three counts (employees per company, companies,
 * months) and exposes the totals, validation flags and messages for data binding. The constructors
 * set the counts and the date the new months start from, then create the commands. Each command
 * first asks CanExecute, which enforces the limits and may show a dialog, and only then changes a
 * count property. Every count setter calls UpdateTotals and raises change notifications for the
 * totals, flags and messages that depend on it. Prices from Connection.Parameters are multiplied
 * by the conversion rate for display, and the MaximumLicenseValue cap is converted the same way so
 * both compare in one currency.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using ScheduleUp.Models;
using ScheduleUp.Models.Licensing;
using ScheduleUp.Utils;

namespace ScheduleUp.ViewModels
{
    public class LicenseCalculatorViewModel : BaseViewModel
    {
        /// <summary>
        /// One operation per command checked by CanExecute; UpdateEmployee also receives the typed
        /// text.
        /// </summary>
        private enum LicenseOperation
        {
            AddEmployee,
            SubtractEmployee,
            UpdateEmployee,
            AddCompany,
            SubtractCompany,
            AddMonth,
            SubtractMonth,
        }

        /// <summary>
        /// Per-purchase cap on months, taken from the constructor argument; AddMonth compares
        /// NumberOfMonths against it.
        /// </summary>
        private int _maxNumberOfMonths;
        private int _numberOfEmployeesPerCompany;
        private int _numberOfCompanies;
        private int _numberOfMonths = 1;
        /// <summary>
        /// The shown totals start at 20 and keep that value until a count setter runs UpdateTotals,
        /// because the constructors write the count fields directly.
        /// </summary>
        private decimal _totalWithoutDiscount = 20;
        private decimal _discount;
        private decimal _totalToPay = 20;
        /// <summary>
        /// Multiplier applied to every price from Connection.Parameters before display; it also
        /// scales _maxLicenseValue.
        /// </summary>
        private decimal _conversionRate;
        private string _currencyCode;
        /// <summary>
        /// Date the purchased months are added to, both for NewExpiryDate and for the month cap in
        /// CanExecute.
        /// </summary>
        private DateTime _expiryDate;
        private decimal _maxLicenseValue;
        /// <summary>
        /// True only when built from licensing info; it locks the count editors and selects the
        /// title and the month-limit wording.
        /// </summary>
        private bool _extendingLicense;
        private LicenseType _licenseType;
        /// <summary>
        /// Text as typed or as written by the commands; the int count is derived from it by the
        /// NumberOfEmployeesPerCompanyRaw setter.
        /// </summary>
        private string _numberOfEmployeesPerCompanyRaw;

        public LicenseCalculatorViewModel()
        {

        }

        /// <summary>
        /// Shared by both public constructors: stores the currency and converts the maximum license
        /// value, so LicenseTooExpensive compares it with the converted TotalToPay.
        /// </summary>
        private LicenseCalculatorViewModel(string currencyCode, decimal currencyRate)
        {
            _currencyCode = currencyCode;
            _conversionRate = currencyRate;
            _maxLicenseValue = Connection.Parameters.MaximumLicenseValue * _conversionRate;
        }

        /// <summary>
        /// New purchase of the given type, starting at that type's minimum employees and companies.
        /// </summary>
        public LicenseCalculatorViewModel(LicenseType licenseType, int maxNumberOfMonthsAvailableToBuy, string currencyCode, decimal currencyRate) : this(currencyCode, currencyRate)
        {
            _licenseType = licenseType;
            // Only the text is set here; the int count field keeps 0 until the
            // NumberOfEmployeesPerCompanyRaw setter runs.
            _numberOfEmployeesPerCompanyRaw = MinimunNumberOfEmployeesPerCompany.ToString();
            _numberOfCompanies = MinimunNumberOfCompanies;
            _extendingLicense = false;
            _maxNumberOfMonths = maxNumberOfMonthsAvailableToBuy;
            // Months bought for the type the user already has, if it has not yet expired, extend
            // from its current expiry; every other case starts from today.
            if (Connection.CurrentUser.Licensing.ActiveLicenseType == _licenseType &&
                Connection.CurrentUser.Licensing.ExpiryDate > DateTime.Now)
            {
                _expiryDate = Connection.CurrentUser.Licensing.ExpiryDate;
            }
            else
            {
                _expiryDate = DateTime.Today;
            }

            InitCommandHandlers();
        }

        /// <summary>
        /// Extension of existing licensing: the type and counts come from the licensing info, and
        /// the edit flags stay off because _extendingLicense is true.
        /// </summary>
        public LicenseCalculatorViewModel(LicensingInfo licensingInfo, int maxNumberOfMonthsAvailableToBuy, string currencyCode, decimal currencyRate) : this(currencyCode, currencyRate)
        {
            _extendingLicense = true;
            _maxNumberOfMonths = maxNumberOfMonthsAvailableToBuy;
            _expiryDate = licensingInfo.ExpiryDate.Date;
            // A paid active license keeps its own type and database counts.
            if (licensingInfo.ActiveLicenseType != LicenseType.Basic && licensingInfo.ActiveLicenseType != LicenseType.Trial)
            {
                _licenseType = licensingInfo.ActiveLicenseType;
                _numberOfEmployeesPerCompanyRaw = licensingInfo.DatabaseLicenseNumberOfEmployees.ToString();
                _numberOfCompanies = licensingInfo.DatabaseLicenseNumberOfCompanies;
            }
            else if (licensingInfo.ActiveLicenseType == LicenseType.Trial)
            {
                _licenseType = LicenseType.Company;
                _numberOfEmployeesPerCompanyRaw = "20";
                _numberOfCompanies = 1;
            }
            else if (licensingInfo.ActiveLicenseType == LicenseType.Basic)
            {
                if (licensingInfo.DatabaseLicenseType == LicenseType.Trial)
                {
                    _licenseType = LicenseType.Company;
                    _numberOfEmployeesPerCompanyRaw = "20";
                    _numberOfCompanies = 1;
                }
                else
                {
                    _licenseType = licensingInfo.DatabaseLicenseType;
                    _numberOfEmployeesPerCompanyRaw = licensingInfo.DatabaseLicenseNumberOfEmployees.ToString();
                    _numberOfCompanies = licensingInfo.DatabaseLicenseNumberOfCompanies;
                }
            }
            InitCommandHandlers();
        }

        #region Init handlers

        /// <summary>
        /// Creates all seven commands; each constructor calls this last, after the fields the
        /// checks read are set.
        /// </summary>
        public void InitCommandHandlers()
        {
            AddEmployeeCommand = new Command(() =>
            {
                // When the text is not an integer, CanExecute resets it to the minimum and returns
                // false, so that tap only restores a valid value.
                if (CanExecute(LicenseOperation.AddEmployee))
                {
                    // Setting the count runs UpdateTotals; the text is then written back so the
                    // entry shows the new number, and its setter parses the same value again.
                    NumberOfEmployeesPerCompany = NumberOfEmployeesPerCompany + 1; int newNumber = NumberOfEmployeesPerCompany;
                    NumberOfEmployeesPerCompanyRaw = newNumber.ToString();
                }
            });
            SubtractEmployeeCommand = new Command(() =>
            {
                if (CanExecute(LicenseOperation.SubtractEmployee))
                {
                    NumberOfEmployeesPerCompany = NumberOfEmployeesPerCompany - 1;
                    int newNumber = NumberOfEmployeesPerCompany;
                    NumberOfEmployeesPerCompanyRaw = newNumber.ToString();
                }
            });
            // Checks the typed text; the only effect here is the dialog CanExecute shows when the
            // text is not an integer.
            UpdateEmployeeCommand = new Command<string>((value) =>
            {
                var canUpdate = CanExecute(LicenseOperation.UpdateEmployee, value);
                if (!canUpdate)
                {
                    return;
                }
            });
            AddMonthCommand = new Command(() =>
            {
                if (CanExecute(LicenseOperation.AddMonth))
                {
                    NumberOfMonths++;
                }
            });
            SubstractMonthCommand = new Command(() =>
            {
                if (CanExecute(LicenseOperation.SubtractMonth))
                {
                    NumberOfMonths--;
                }
            });
            AddCompanyCommand = new Command(() =>
            {
                if (CanExecute(LicenseOperation.AddCompany))
                {
                    NumberOfCompanies++;
                }
            });
            SubtractCompanyCommand = new Command(() =>
            {
                if (CanExecute(LicenseOperation.SubtractCompany))
                {
                    NumberOfCompanies--;
                }
            });
        }

        public ICommand AddEmployeeCommand { get; private set; }
        public ICommand SubtractEmployeeCommand { get; private set; }
        public ICommand UpdateEmployeeCommand { get; private set; }
        public ICommand AddMonthCommand { get; private set; }
        public ICommand SubstractMonthCommand { get; private set; }
        public ICommand AddCompanyCommand { get; private set; }
        public ICommand SubtractCompanyCommand { get; private set; }

        #endregion


        #region Bindable properties

        public bool ExtendingLicense { get { return _extendingLicense; } }

        /// <summary>
        /// Changing the type refreshes the two minimums but does not recompute the totals or the
        /// validation flags.
        /// </summary>
        public LicenseType NewDatabaseLicenseType
        {
            get { return _licenseType; }
            set
            {
                _licenseType = value;
                RaisePropertyChanged(nameof(MinimunNumberOfEmployeesPerCompany));
                RaisePropertyChanged(nameof(MinimunNumberOfCompanies));
            }
        }

        public DateTime NewExpiryDateOfTheLicense { get { return _expiryDate; } }

        /// <summary>
        /// Adds NumberOfMonths to the start date, then formats it with the culture's month-day
        /// pattern followed by the year.
        /// </summary>
        public string NewExpiryDate { get { return $"{ _expiryDate.AddMonths(NumberOfMonths).ToString("M")}, {_expiryDate.AddMonths(NumberOfMonths).Year}"; } }

        public string NumberOfEmployeesPerCompanyRaw
        {
            get { return _numberOfEmployeesPerCompanyRaw; }
            // Text that does not parse, including empty or null, sets the count to 0;
            // NumberOfEmployeesNotAnInt then reports the error while TooFew and TooMany stay
            // false.
            set
            {
                SetProperty(ref _numberOfEmployeesPerCompanyRaw, value);
                if (int.TryParse(value, out int nrEmployees))
                {
                    NumberOfEmployeesPerCompany = nrEmployees;
                }
                else
                {
                    NumberOfEmployeesPerCompany = 0;
                }
            }
        }

        public int NumberOfEmployeesPerCompany 
        { 
            get { return _numberOfEmployeesPerCompany; }
            set
            {
                // Recomputes the totals and raises every flag that depends on the employee count.
                SetProperty(ref _numberOfEmployeesPerCompany, value);
                UpdateTotals();
                RaisePropertyChanged(nameof(TooFewEmployees));
                RaisePropertyChanged(nameof(TooManyEmployees));
                RaisePropertyChanged(nameof(NumberOfEmployeesNotAnInt));
                RaisePropertyChanged(nameof(LicenseInvalid));
                RaisePropertyChanged(nameof(LicenseInvalidDescription));
            }
        }
        /// <summary>
        /// Company licenses need at least 2 employees; all other types need 1.
        /// </summary>
        public int MinimunNumberOfEmployeesPerCompany { get => NewDatabaseLicenseType == LicenseType.Company ? 2 : 1;   }
        public int NumberOfCompanies 
        { 
            get { return _numberOfCompanies; }
            set
            {
                SetProperty(ref _numberOfCompanies, value);
                UpdateTotals(); 
                RaisePropertyChanged(nameof(LicenseInvalid));
                RaisePropertyChanged(nameof(LicenseInvalidDescription));
            }
        }

        /// <summary>
        /// Corporate licenses need at least 2 companies; all other types need 1.
        /// </summary>
        public int MinimunNumberOfCompanies { get => NewDatabaseLicenseType == LicenseType.Corporate ? 2 : 1; }

        public int NumberOfMonths 
        { 
            get { return _numberOfMonths; }
            set
            {
                // NewExpiryDate is raised as well because it is built from the month count.
                SetProperty(ref _numberOfMonths, value);
                UpdateTotals();
                RaisePropertyChanged(nameof(LicenseInvalid));
                RaisePropertyChanged(nameof(LicenseInvalidDescription));
                RaisePropertyChanged(nameof(NewExpiryDate));
            }
        }

        public decimal TotalWithoutDiscount
        {
            get { return _totalWithoutDiscount; }
            set
            {
                SetProperty(ref _totalWithoutDiscount, value);
                RaisePropertyChanged(nameof(TotalWithoutDiscountInCurrency));
            }
        }

        public decimal Discount
        {
            get { return _discount; }
            set 
            {
                SetProperty(ref _discount, value);
                RaisePropertyChanged(nameof(DiscountInCurrency));
            }
        }

        public decimal TotalToPay
        {
            get { return _totalToPay; }
            // UpdateTotals sets this last, so LicenseTooExpensive and the invalid flags are
            // evaluated against the fully updated price.
            set 
            {
                SetProperty(ref _totalToPay, value);
                RaisePropertyChanged(nameof(LicenseTooExpensive));
                RaisePropertyChanged(nameof(TotalToPayInCurrency));
                RaisePropertyChanged(nameof(LicenseInvalid));
                RaisePropertyChanged(nameof(LicenseInvalidDescription));
            }
        }

        /// <summary>
        /// Total after discount and before conversion, set by UpdateTotals; its setter raises no
        /// change notification.
        /// </summary>
        public decimal TotalToPayInRON { get; set; }

        public string CurrencyCode { get { return _currencyCode; } }
        /// <summary>
        /// Non-zero amounts get a "~" prefix; each amount is formatted by "F" with two decimals and
        /// passed with the currency code to StringUtils.getPriceInCurrency.
        /// </summary>
        public string TotalWithoutDiscountInCurrency { get { return (TotalWithoutDiscount != 0 ? "~" : "") + StringUtils.getPriceInCurrency(TotalWithoutDiscount.ToString("F"), _currencyCode); } }
        public string DiscountInCurrency { get { return (Discount != 0 ? "~" : "") + StringUtils.getPriceInCurrency(Discount.ToString("F"), _currencyCode); } }
        public string TotalToPayInCurrency { get { return (TotalToPay != 0 ? "~" : "") + StringUtils.getPriceInCurrency(TotalToPay.ToString("F"), _currencyCode); } }

        /// <summary>
        /// The employee count can be edited only for new purchases that are not SingleUser;
        /// ShowNumberOfEmployeesAsLabel is exactly the opposite condition.
        /// </summary>
        public bool CanEditNumberOfEmployees { get { return _licenseType != LicenseType.SingleUser && !_extendingLicense;  } }

        public bool ShowNumberOfEmployeesAsLabel { get { return _licenseType == LicenseType.SingleUser || _extendingLicense; } }

        /// <summary>
        /// Only new Corporate purchases may change the company count.
        /// </summary>
        public bool CanEditNumberOfCompanies { get { return _licenseType == LicenseType.Corporate && !_extendingLicense; } }

        /// <summary>
        /// Both sides are in the display currency, because TotalToPay and _maxLicenseValue were
        /// each multiplied by the conversion rate.
        /// </summary>
        public bool LicenseTooExpensive { get { return TotalToPay > _maxLicenseValue; } }

        /// <summary>
        /// Above 80 is out of range; both range flags are suppressed when the text is not an
        /// integer, so only that one error applies.
        /// </summary>
        public bool TooManyEmployees { get { return NumberOfEmployeesPerCompany > 80 && !NumberOfEmployeesNotAnInt; } }
        public bool TooFewEmployees { get { return NumberOfEmployeesPerCompany < MinimunNumberOfEmployeesPerCompany && !NumberOfEmployeesNotAnInt; } }
        public bool NumberOfEmployeesNotAnInt { get { return !int.TryParse(NumberOfEmployeesPerCompanyRaw, out int nr); } }
        /// <summary>
        /// The company count is not part of this check; the add and subtract commands keep it
        /// between its minimum and 5.
        /// </summary>
        public bool LicenseInvalid { get => (TooFewEmployees || TooManyEmployees || NumberOfEmployeesNotAnInt || LicenseTooExpensive); }


        #endregion

        #region Check limits

        /// <summary>
        /// Returns whether an operation may run and shows a dialog when a limit is hit; for
        /// UpdateEmployee, value is the typed text.
        /// </summary>
        private bool CanExecute(LicenseOperation operation, object value = null)
        {
            switch (operation)
            {
                case LicenseOperation.AddEmployee:
                    // At 80 or more a dialog is shown and the final return gives false; below 80
                    // with non-integer text, the text is reset to the minimum instead.
                    if (NumberOfEmployeesPerCompany >= 80)
                    {

                        DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.Screen_LicenseCalculator_DialogTitle,
                                                                              $"{ApplicationMessages.Screen_LicenseCalculator_ForLicenses} {ApplicationMessages.Screen_LicenseCalculator_Over80Employees} {ApplicationMessages.Screen_LicenseCalculator_ContactUsAt}",
                                                                              ApplicationMessages.DialogReponse_OK);
                    }
                    else if (NumberOfEmployeesNotAnInt)
                    {
                        NumberOfEmployeesPerCompanyRaw = MinimunNumberOfEmployeesPerCompany.ToString();
                        return false;
                    }
                    return NumberOfEmployeesPerCompany < 80;
                case LicenseOperation.SubtractEmployee:
                    // At the minimum with valid text, a dialog explains the floor; for example, a
                    // Company license at 2 employees returns false.
                    if (NumberOfEmployeesPerCompany <= MinimunNumberOfEmployeesPerCompany && !NumberOfEmployeesNotAnInt)
                    {
                        DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.Screen_LicenseCalculator_DialogTitle,
                                                                              TooFewEmployeesMessage(),
                                                                              ApplicationMessages.DialogReponse_OK);
                    } else if (NumberOfEmployeesNotAnInt)
                    {
                        NumberOfEmployeesPerCompanyRaw = MinimunNumberOfEmployeesPerCompany.ToString();
                        return false;
                    }
                    return NumberOfEmployeesPerCompany > MinimunNumberOfEmployeesPerCompany;
                case LicenseOperation.UpdateEmployee:
                    // Only a string that parses as an int and lies between the minimum and 80 is
                    // accepted.
                    if (value is string && int.TryParse(value as string, out int updatedEmployees))
                    {
                        return EmployeeNumberInRange(updatedEmployees);
                    }
                    else
                    {
                        DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.Screen_LicenseCalculator_DialogTitle,
                                                                              ApplicationMessages.Screen_LicenseCalculator_PleasEnterAnIntegerNumebrOfEmployees,
                                                                              ApplicationMessages.DialogReponse_OK);
                        return false;
                    }
                case LicenseOperation.AddCompany:
                    // At most 5 companies.
                    if (NumberOfCompanies >= 5)
                    {
                        DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.Screen_LicenseCalculator_DialogTitle,
                                                                              ApplicationMessages.Screen_LicenseCalculator_ContactUsForMoreCompanies,
                                                                              ApplicationMessages.DialogReponse_OK);
                    }
                    return NumberOfCompanies < 5;
                case LicenseOperation.SubtractCompany:
                    // The floor is MinimunNumberOfCompanies, so a Corporate license cannot go
                    // below 2.
                    if (NumberOfCompanies <= MinimunNumberOfCompanies)
                    {
                        DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.Screen_LicenseCalculator_DialogTitle,
                                                                              ApplicationMessages.Screen_LicenseCalculator_CantHaveLessThan2Companies,
                                                                              ApplicationMessages.DialogReponse_OK);
                    }
                    return NumberOfCompanies > MinimunNumberOfCompanies;
                case LicenseOperation.AddMonth:
                    // There are two limits: the per-purchase cap _maxNumberOfMonths, and a date
                    // cap of today plus Connection.Parameters.MaxNumberOfMonths. At the purchase
                    // cap, while one more month would still end before the date cap, the period
                    // message is shown and false is returned. If one more month would end after
                    // the date cap, the extension message is shown instead. Otherwise the month is
                    // allowed.
                    if ((NumberOfMonths >= _maxNumberOfMonths) && _expiryDate.AddMonths(NumberOfMonths + 1) < DateTime.Today.AddMonths(Connection.Parameters.MaxNumberOfMonths))
                    {
                        ShowMaximumLicensePeriodReachedMessage();
                        return NumberOfMonths < _maxNumberOfMonths;
                    }
                    else if (_expiryDate.AddMonths(NumberOfMonths + 1) > DateTime.Today.AddMonths(Connection.Parameters.MaxNumberOfMonths))
                    {
                        ShowUnableToExtendLicenseMoreThanMaximumNumberOfMonths();
                        return false;
                    }
                    return true;
                case LicenseOperation.SubtractMonth:
                    // No message is shown; one month is the minimum.
                    return NumberOfMonths > 1;
            }
            return false;
        }

        private void ShowUnableToExtendLicenseMoreThanMaximumNumberOfMonths()
        {
            DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.Screen_MyAccount_RenewLicense,
                                                                  string.Format(ApplicationMessages.Screen_LicenseCalculator_Cannot_Extend_For_Over_x_Months, Connection.Parameters.MaxNumberOfMonths),
                                                                  ApplicationMessages.DialogReponse_OK);
        }

        /// <summary>
        /// The wording depends on whether a license is being extended or bought; both versions
        /// include the parameter maximum.
        /// </summary>
        private void ShowMaximumLicensePeriodReachedMessage()
        {
            var message = ExtendingLicense ? string.Format(ApplicationMessages.Screen_LicenseCalculator_CannotExtendIfOverMaximumNumberOfMonths, Connection.Parameters.MaxNumberOfMonths)
                                           : string.Format(ApplicationMessages.Screen_LicenseCalculator_LongestLicensePlanInMonths, Connection.Parameters.MaxNumberOfMonths);
            DisplayInformationMessageFromViewModelOnUserInterface(ApplicationMessages.Screen_LicenseCalculator_DialogTitle,
                                                                  message,
                                                                  ApplicationMessages.DialogReponse_OK);
        }

        /// <summary>
        /// Inclusive range: 2 to 80 for Company, 1 to 80 for other types.
        /// </summary>
        private bool EmployeeNumberInRange(int updatedEmployees)
        {
            return MinimunNumberOfEmployeesPerCompany <= updatedEmployees && updatedEmployees <= 80;
        }

        #endregion

        #region Calculations

        /// <summary>
        /// The discount comes from the first tier, from 12 months down to 3, whose amount is
        /// non-zero, using integer division of the months. For 7 months: 7/12 and 7/9 are 0 and 7/6
        /// is 1, so the discount is 1 × total employees × Months_6_Discount. For 25 months it is 2
        /// × total employees × Months_12_Discount; under 3 months there is none.
        /// </summary>
        private void UpdateTotals()
        {
            // Employees are counted across all companies; for example, 10 per company × 3
            // companies = 30.
            int totalEmployees = NumberOfEmployeesPerCompany*NumberOfCompanies;
            decimal totalProduct = Math.Max(0,totalEmployees * NumberOfMonths * Connection.Parameters.MonthlyPrice);
            decimal discount = Math.Max(0, (NumberOfMonths / 12) * totalEmployees * Connection.Parameters.Months_12_Discount);
            if (discount == 0) discount = Math.Max(0,(NumberOfMonths / 9) * totalEmployees * Connection.Parameters.Months_9_Discount);
            if (discount == 0) discount = Math.Max(0,(NumberOfMonths / 6) * totalEmployees * Connection.Parameters.Months_6_Discount);
            if (discount == 0) discount = Math.Max(0, (NumberOfMonths / 3) * totalEmployees * Connection.Parameters.Months_3_Discount);

            // Floored at 0, so a discount larger than the product cannot make the price negative.
            var totalRON = Math.Max(0, totalProduct - discount);
            // Stored before conversion; the three displayed amounts below are multiplied by
            // _conversionRate.
            TotalToPayInRON = totalRON;
            TotalWithoutDiscount = totalProduct * _conversionRate;
            Discount = discount * _conversionRate;
            TotalToPay = totalRON * _conversionRate;
        }

        #endregion

        #region ApplicationMessages

        /// <summary>
        /// Picks the wording that matches the current minimum of 1 or 2 employees.
        /// </summary>
        private string TooFewEmployeesMessage() => MinimunNumberOfEmployeesPerCompany == 1 ? ApplicationMessages.Screen_LicenseCalculator_CantHaveLessThan1Employee : ApplicationMessages.Screen_LicenseCalculator_CantHaveLessThan2Employees;

        /// <summary>
        /// Extending uses the plain title; a new purchase uses the step-two title.
        /// </summary>
        public string ScreenTitle { get { return _extendingLicense ? ApplicationMessages.Screen_LicenseCalculator_Title : ApplicationMessages.Screen_LicenseCalculator_Title_Step2; } }
        public string TotalWithoutDiscountDescription { get => ApplicationMessages.Screen_LicenseCalculator_TotalWithoutDiscountDescription; }
        public string DiscountDescription { get => ApplicationMessages.Screen_LicenseCalculator_DiscountDescription; }
        public string TotalToPayDescription { get => ApplicationMessages.Screen_LicenseCalculator_TotalToPayDescription; }
        public string NumberOfEmployeesPerCompanyDescription { get => ApplicationMessages.Screen_LicenseCalculator_NumberOEmployeesDescription; }
        public string NumberOfMonthsDescription { get => ApplicationMessages.Screen_LicenseCalculator_NumberOfMonthsDescription; }
        public string NumberOfCompaniesDescription { get => ApplicationMessages.Screen_LicenseCalculator_NumberOCompanieDescription; }
        public string GetLicense { get => ApplicationMessages.Screen_LicenseCalculator_GetLicense; }
        public string LicenseExpiresOn { get => ApplicationMessages.Screen_ExtendLicense_LicenseExpiresOn; }
        public string SubscriptionExpiryDateMessage { get => ApplicationMessages.Screen_MyAccount_Subscription_Expiry; }

        /// <summary>
        /// Returns the first applicable error prefixed with "*", in this order: too few, not an
        /// integer, over the price cap together with over 80, price cap alone, over 80 alone. It
        /// returns empty when none applies.
        /// </summary>
        public string LicenseInvalidDescription
        {
            get
            {
                if (TooFewEmployees)
                {
                    return $"*{TooFewEmployeesMessage()}";
                }
                else if (NumberOfEmployeesNotAnInt)
                {
                    return $"*{ApplicationMessages.Screen_LicenseCalculator_PleasEnterAnIntegerNumebrOfEmployees}";
                }
                else if (LicenseTooExpensive && TooManyEmployees)
                {
                    // The limit shown is _maxLicenseValue in the display currency, inserted into
                    // the Screen_LicenseCalculator_Over1600 format string.
                    return $"*{ApplicationMessages.Screen_LicenseCalculator_ForLicenses} {string.Format(ApplicationMessages.Screen_LicenseCalculator_Over1600, StringUtils.getPriceInCurrency(_maxLicenseValue.ToString("F"),_currencyCode))} {ApplicationMessages.LoginPage_OR.ToLower()} {ApplicationMessages.Screen_LicenseCalculator_Over80Employees} {ApplicationMessages.Screen_LicenseCalculator_ContactUsAt}";
                }
                else if (LicenseTooExpensive)
                {
                    return $"*{ApplicationMessages.Screen_LicenseCalculator_ForLicenses} {string.Format(ApplicationMessages.Screen_LicenseCalculator_Over1600, StringUtils.getPriceInCurrency(_maxLicenseValue.ToString("F"), _currencyCode))} {ApplicationMessages.Screen_LicenseCalculator_ContactUsAt}";
                }
                else if (TooManyEmployees)
                {
                    return $"*{ApplicationMessages.Screen_LicenseCalculator_ForLicenses} {ApplicationMessages.Screen_LicenseCalculator_Over80Employees} {ApplicationMessages.Screen_LicenseCalculator_ContactUsAt}";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        #endregion
    }
}
