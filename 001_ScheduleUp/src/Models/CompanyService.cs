/*
 * Bindable service offered by a company, with a description, duration and price plus display texts
 * derived from them. Setting Description, TimePeriod or Price announces the matching derived
 * property. The abbreviation drops the prepositions listed in ApplicationMessages before taking
 * initials.
 */
using ScheduleUp.Utils;
using System;
using System.Collections.Generic;

namespace ScheduleUp.Models
{
    public class CompanyService: ViewModels.BaseModel
    {
        public string Id { get; set; }

        private string _description;
        public string Description { get => _description;
            set
            {
                this.SetProperty(ref this._description, value);
                RaisePropertyChanged(nameof(this.Abbreviation));
            }
        }

        public string ServiceDescriptionTruncated {
			get 
			{
				// Descriptions under 30 characters are shown whole; longer ones keep 29 characters
				// and gain "...", so a 40-character text becomes 32 characters.
				if (this.Description.Length < 30)
					return this.Description;
				return this.Description.Substring(0, 29) + "...";
			}
		}

		public string Abbreviation
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Description) || Description.Length == 0)
                    return "?";
                string updatedDescription = Description;
                var Prepositions = ApplicationMessages.Model_CompanyServie_Prepositions;
                // Each listed preposition is replaced by a space wherever it occurs as a
                // substring; the text is then split on spaces and empty pieces are removed.
                foreach (var p in Prepositions)
                {
                    updatedDescription = updatedDescription.Replace(p, " ");
                }
                List<string> words = new List<string>(updatedDescription.Split(' '));
                words.RemoveAll(str => str.Length == 0);
                // Two or more words give the upper-cased first letters of the first two, so "hair
                // cut" gives "HC"; a single word gives its first letter with case unchanged.
                if (words.Count > 1)
                    return words[0].Substring(0, 1).ToUpper() + words[1].Substring(0, 1).ToUpper();
                return words[0].Substring(0, 1);
            }
        }

        public string AbbreviationKey
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Abbreviation) || Abbreviation.Length == 0)
                    return "?";
                return this.Abbreviation[0].ToString().ToUpper(); 
            }
        }

        private TimeSpan _timePeriod;
        public TimeSpan TimePeriod
        {
            get => _timePeriod;
            set
            {
                this.SetProperty(ref this._timePeriod, value);
                RaisePropertyChanged(nameof(this.TimePeriodAsString));
            }
        }

        private string _price;
        public string Price
        {
            get => _price;
            set
            {
                this.SetProperty(ref this._price, value);
                RaisePropertyChanged(nameof(this.PriceInCurrency));
            }
        }
        public string PriceInCurrency
        {
            get => StringUtils.getPriceInCurrency(this.Price);
        }

        /// <summary>
        /// Only the Hours and Minutes components are used, so whole days in the TimeSpan do not
        /// appear.
        /// </summary>
        public string TimePeriodAsString => StringUtils.formatHoursOrMinutes(TimePeriod.Hours) + StringUtils.formatHoursOrMinutes(TimePeriod.Minutes);

        public bool IsMultipleServiceSelected { get; set; }

        private bool _isCheckboxVisible;
        public bool IsCheckboxVisible
        {
            get => _isCheckboxVisible;
            set => SetProperty(ref this._isCheckboxVisible, value);
        }
    }
}
