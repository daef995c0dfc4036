/*
 * Models one person in a statement's witness list, read from and written to JSON by Newtonsoft
 * through JsonProperty names. Change notification comes from Prism's BindableBase for the bound
 * fields. Display-only text, the list id, selection state and row commands sit alongside the
 * mapped fields. ContactInfoWithCode is built on each read from ContactInfo and
 * ContactInfoISOCode, and only for third-party entries.
 */
using Newtonsoft.Json;
using Prism.Mvvm;
using SafetyProduct.Utilities;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class StatementWitnessesProperties : BindableBase
    {
        /// <summary>
        /// maps from json
        /// </summary>
        [JsonProperty("EmployeeName")]
        public string EmployeeName { get; set; }

        /// <summary>
        /// Kept as a string, not a bool, as it arrives in the JSON.
        /// </summary>
        string _isWitness;
        [JsonProperty("IsWitness")]
        public string IsWitness
        {
            get => _isWitness;
            set => SetProperty(ref _isWitness, value);              
        }
        string _isEmployee;
        [JsonProperty("IsEmployee")]
        public string IsEmployee
        {
            get => _isEmployee;
            set => SetProperty(ref _isEmployee, value);
        }
        string _isWitnessForDisplay; 
        public string IsWitnessForDisplay
        {
            get => _isWitnessForDisplay;
            set => SetProperty(ref _isWitnessForDisplay, value);
        }

        string _isEmployeeForDisplay; 
        public string IsEmployeeForDisplay
        {
            get => _isEmployeeForDisplay;
            set => SetProperty(ref _isEmployeeForDisplay, value);
        }
        [JsonProperty("EmployeeId")]
        public int? EmployeeId { get; set; }

        string _contactInfoISOCode;
        [JsonProperty("ContactInfoISOCode")]
        public string ContactInfoISOCode 
        {
            get => _contactInfoISOCode;
            set => SetProperty(ref _contactInfoISOCode, value);
        }

        /// <summary>
        /// used to uniquely select item from listview
        /// </summary>
        int _personListId;
        [JsonIgnore]
        public int PersonListId 
        {
            get => _personListId;
            // Plain assignment with no change notification, since the id only tells rows apart.
            set => _personListId = value;
        }

        string _personName;
        [JsonProperty("PersonName")]
        public string PersonName
        {
            get => _personName;
            set => SetProperty(ref _personName, value);
        }

        [JsonProperty("ContactInfo")]
        public string ContactInfo
        {
            get => _contactInfo;
            set => SetProperty(ref _contactInfo, value);
        }

        /// <summary>
        /// Starts empty rather than null, so an object built in code without JSON has an empty
        /// contact.
        /// </summary>
        string _contactInfo = string.Empty;

        string _contactInfoWithCode;
        public string ContactInfoWithCode
        {
            // Rebuilt on every read: the field is reset to empty, then filled only when IsEmployee
            // is "Third party" or "ThirdParty"; an employee entry always reads as empty.
            get
            {
                _contactInfoWithCode = string.Empty ;
                if (IsEmployee == "Third party" || IsEmployee == "ThirdParty")
                {
                    _contactInfoWithCode = CountryUtils.GetFormattedParsedPhoneNumberWithCode(ContactInfo, ContactInfoISOCode); 
                }
               
                return _contactInfoWithCode;
            }
            // Raises a change notification, but the stored value is overwritten on the next read
            // by the getter.
            set => SetProperty(ref _contactInfoWithCode, value);
        }

        [JsonIgnore]
        bool _isSelected;
        [JsonIgnore]
        public bool IsSelected 
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }


        /// <summary>
        /// The commands are assigned from outside and are left out of the JSON; their setters raise
        /// no notification, so they should be set before binding.
        /// </summary>
        [JsonIgnore]
        Command _deletePersonCommand;
        [JsonIgnore]
        public Command DeletePersonCommand 
        {
            get => _deletePersonCommand;
            set => _deletePersonCommand = value;
        }

        [JsonIgnore]
        Command _tapOnPersonCommand;
        [JsonIgnore]
        public Command TapOnPersonCommand
        {
            get => _tapOnPersonCommand;
            set => _tapOnPersonCommand = value;
        }

    }//end of class
}
