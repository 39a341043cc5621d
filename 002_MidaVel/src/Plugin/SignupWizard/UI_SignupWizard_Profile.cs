/*
 * Collects a user's profile (name, birthday, gender, phone, country and zip) from optional UI
 * fields, validates it and hands it to the signup controller. Awake wires live per-field checks
 * that tint validation images white or red. OnOpened fills the fields from the controller's
 * prefilled data and re-enables submit. On submit, a one-character day or month is padded,
 * everything is checked, and then either error markers are shown or a UserProfile is filled and
 * passed to SetUserProfile. The birth date is parsed as exact yyyy-MM-dd and must be at least 16
 * years ago.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Globalization;
using System.Linq;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard_Profile : UI_SignupWizardStep
    {
        [Header("Name")]
        [SerializeField] InputField nameInput;
        [SerializeField] InputField firstNameInput;
        [SerializeField] InputField surnameInput;

        [Header("Birthday")]
        [SerializeField] InputField dayInput;
        [SerializeField] InputField monthInput;
        [SerializeField] InputField yearInput;
        [SerializeField] TextMeshProUGUI AgeValid;

        [Header("Other")]
        [SerializeField] Dropdown genderInput;
        [SerializeField] InputField phoneInput;
        [SerializeField] Dropdown countryInput;
        [SerializeField] InputField zipInput;

        [Header("Buttons")]
        [SerializeField] Button submitButton;
        [SerializeField] Button laterButton;

        [Header("Validation")]
        [SerializeField] Image firstNameValidation;
        [SerializeField] Image surnameValidation;
        [SerializeField] Image dayValidation;
        [SerializeField] Image monthValidation;
        [SerializeField] Image yearValidation;

        /// <summary>
        /// Country names from the Lists/Countries text resource, one per line; set only when
        /// countryInput is assigned.
        /// </summary>
        List<string> countries;
        /// <summary>
        /// One profile instance is reused across submissions, and each submit overwrites only the
        /// fields whose inputs are assigned.
        /// </summary>
        UserProfile user = new UserProfile();

        void Awake()
        {
            // The age error starts hidden; ShowError reveals it and ValidateBirthdayForInput hides
            // it again once the age passes.
            AgeValid.gameObject.SetActive(false);

            submitButton.onClick.AddListener(OnButtonClick);
            laterButton.onClick.AddListener(() => { controller.DoProfileLater(); });
            if (countryInput)
            {
                var countryList = Resources.Load<TextAsset>("Lists/Countries").text;
                // Each line of the resource becomes a dropdown option in file order, so option
                // indexes follow the countries list.
                countries = new List<string>(countryList.Split('\n'));
                countryInput.AddOptions(countries);
            }
            // Live checks are attached only when both the input and its marker image exist,
            // because the handlers write to the image without a check.
            if (firstNameInput && firstNameValidation)
            {
                firstNameInput.onValueChanged.AddListener(a => { FirstNameFieldValidation(); });
            }
            if (surnameInput && surnameValidation)
            {
                surnameInput.onValueChanged.AddListener(a => { LastnameFieldValidation(); });
            }
            // Each birthday field gets two listeners: one recolors its own marker, and the other
            // may clear the age error as the date changes.
            if (dayInput && dayValidation)
            {
                dayInput.onValueChanged.AddListener(a => { DayfieldValidation(); });
                dayInput.onValueChanged.AddListener(a => { ValidateBirthdayForInput(); });
            }
            if (monthInput && monthValidation)
            {
                monthInput.onValueChanged.AddListener(a => { MonthFieldValidation(); });
                monthInput.onValueChanged.AddListener(a => { ValidateBirthdayForInput(); });

            }
            if (yearInput && yearValidation)
            {
                yearInput.onValueChanged.AddListener(a => { YearFieldValidation(); });
                yearInput.onValueChanged.AddListener(a => { ValidateBirthdayForInput(); });
            }

        }

    /// <summary>
    /// Each validity property returns true when its input is not assigned, so absent fields never
    /// block submission.
    /// </summary>
    bool FirstNameValid
    {
        get
        {
            if(!firstNameInput) return true; return !string.IsNullOrEmpty(firstNameInput.text);            
        }
    }
    bool LastNameValid
    {
        get
        {
            if(!surnameInput) return true; return !string.IsNullOrEmpty(surnameInput.text);           
        }
    }
    bool DayValid
    {
        get
        {
            if (!dayInput) return true; return !(string.IsNullOrEmpty(dayInput.text) || dayInput.text.Length < 1);
        }
    }
    bool MonthValid
    {
        get
        {
            if (!monthInput) return true; return !(string.IsNullOrEmpty(monthInput.text) || monthInput.text.Length < 1);
        }
    }
    bool YearValid
    {
        get
        {
            // The year needs at least four characters, while day and month only need to be
            // non-empty.
            if (!yearInput) return true; return !(string.IsNullOrEmpty(yearInput.text) || yearInput.text.Length < 4);
        }
    }

    void FirstNameFieldValidation()
    {
        firstNameValidation.color = FirstNameValid ? UnityEngine.Color.white : UnityEngine.Color.red;
    }
    void LastnameFieldValidation()
    {
        surnameValidation.color = LastNameValid ? UnityEngine.Color.white : UnityEngine.Color.red;
    }
    void DayfieldValidation()
    {
        dayValidation.color = DayValid ? UnityEngine.Color.white : UnityEngine.Color.red;
    }
    void MonthFieldValidation()
    {
        monthValidation.color = MonthValid ? UnityEngine.Color.white : UnityEngine.Color.red;
    }
    void YearFieldValidation()
    {
        yearValidation.color = YearValid ? UnityEngine.Color.white : UnityEngine.Color.red;
    }

    /// <summary>
    /// Only ever hides the age error: it is deactivated if it is visible and ValidAge has become
    /// true. ValidAge reads the text as typed, before OnButtonClick pads day and month.
    /// </summary>
    void ValidateBirthdayForInput()
    {
        if (AgeValid.gameObject.activeSelf) AgeValid.gameObject.SetActive(!ValidAge);
    }

        public override void OnOpened()
        {
            // Prefill is optional; with null data the fields keep whatever they hold.
            var prefilledData = controller.GetPrefilledData();
            if( prefilledData != null )
            {
                PrefillData( prefilledData );
            }
            // Re-enables submit, which OnButtonClick disables after handing the profile over.
            submitButton.interactable = true;
        }

        void OnButtonClick()
        {
            // Pads a single-digit day or month to two characters, e.g. day "7" becomes "07", to
            // match the dd and MM parts of the exact format in GetBirthDate. The padded text stays
            // in the fields.
            if(dayInput.text.Length == 1) dayInput.text = "0" + dayInput.text;
            if(monthInput.text.Length == 1) monthInput.text = "0" + monthInput.text;

            // On failure every marker is refreshed, not just the failing ones, and nothing is
            // sent.
            if(!CheckInputValid())
            {
                FirstNameFieldValidation();
                LastnameFieldValidation();
                DayfieldValidation();
                MonthFieldValidation();
                YearFieldValidation();

                // An unparseable date marks all three date fields red even when each is non-empty;
                // the age error appears only for a parseable date less than 16 years ago.
                if(!ValidBirthday)
                {
                    dayValidation.color = UnityEngine.Color.red;
                    monthValidation.color = UnityEngine.Color.red;
                    yearValidation.color = UnityEngine.Color.red;                    
                }
                else if(!ValidAge)
                {
                    ShowError( SignupController.ErrorCode.DateIsWrongFormat );
                }
                return;
            }

            if (nameInput)
            {
                user.name = nameInput.text;
            }

            // When separate first and last name fields both exist, their space-joined value
            // replaces any name taken from nameInput.
            if (firstNameInput && surnameInput)
            {
                user.name = firstNameInput.text + " " + surnameInput.text;
            }

            if (dayInput && monthInput && yearInput)
            {
                // The arguments are day, month, year, but the format puts them year-month-day,
                // giving the same string GetBirthDate validates and PrefillData parses.
                user.birthday = String.Format("{2}-{1}-{0}", dayInput.text, monthInput.text, yearInput.text);
            }

            if (genderInput)
            {
                // Gender is stored as the selected dropdown index, not its label.
                user.gender = genderInput.value;
            }

            if (phoneInput)
            {
                user.phone_number = phoneInput.text;
            }

            if (countryInput)
            {
                // Country is the selected option's text, which PrefillData later matches by exact
                // text.
                user.country = countryInput.options[countryInput.value].text;
            }

            if (zipInput)
            {
                user.zip = zipInput.text;
            }

            // Stays disabled until OnOpened runs again.
            submitButton.interactable = false;
            controller.SetUserProfile( user );
        }

        /// <summary>
        /// Every check is evaluated with &amp;= rather than stopping at the first failure;
        /// ValidBirthday and ValidAge each parse the date again.
        /// </summary>
        bool CheckInputValid()
        {
            bool isValid = true;
            isValid &= FirstNameValid;
            isValid &= LastNameValid;
            isValid &= DayValid;
            isValid &= MonthValid;
            isValid &= YearValid;
            isValid &= ValidBirthday;
            isValid &= ValidAge;
            return isValid;
        }

        bool ValidBirthday
        {
            get
            {   DateTime outBirth;
                return GetBirthDate(out outBirth);            
            }
        }
        /// <summary>
        /// True only when the date parses and the birthday plus 16 years is not later than the
        /// current local time: someone turning 16 today passes, and someone one day short fails.
        /// </summary>
        bool ValidAge
{
        get
        {
                DateTime userBirthday;
            if( GetBirthDate(out userBirthday))
            {
                if (userBirthday.AddYears(16) <= DateTime.Now)
                {
                    return true;      
                }
            }

            return false;  
        }
    }
    /// <summary>
    /// Builds year-month-day from the three fields and parses it with invariant culture and no
    /// extra styles, so surrounding whitespace fails. An impossible date such as month 13 also
    /// returns false.
    /// </summary>
    bool GetBirthDate(out DateTime birthday)
    {
                var birthdate = String.Format("{2}-{1}-{0}", dayInput.text, monthInput.text, yearInput.text);
                return DateTime.TryParseExact(birthdate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday);    
    }

        /// <summary>
        /// Only DateIsWrongFormat has a visible effect; any other code is ignored.
        /// </summary>
        public override void ShowError( SignupController.ErrorCode errorCode )
        {
            switch( errorCode )
            {
                case SignupController.ErrorCode.DateIsWrongFormat:
                    AgeValid.gameObject.SetActive(true);
                    break;
            }
        }

        void PrefillData( UserProfile profile )
        {
            if( !string.IsNullOrEmpty( profile.name ) )
            {
                if( nameInput )
                {
                    nameInput.text = profile.name;
                }

                if( firstNameInput && surnameInput )
                {
                    // Splits at the first space: "A B C" gives first name "A" and surname "B C". A
                    // name with no space fills only the first-name field.
                    int indexOfSpace = profile.name.IndexOf( " " );
                    if( indexOfSpace >= 0 )
                    {
                        firstNameInput.text = profile.name.Substring( 0, indexOfSpace );
                        surnameInput.text = profile.name.Substring( indexOfSpace + 1 );
                    }
                    else
                    {
                        firstNameInput.text = profile.name;
                    }
                }
            }

            if( !string.IsNullOrEmpty( profile.birthday ) && dayInput &&  monthInput && yearInput )
            {
                DateTime result;
                if( DateTime.TryParseExact( profile.birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out result ) )
                {
                    // Prefilled day and month are written unpadded, e.g. 7 rather than 07;
                    // OnButtonClick pads them on submit.
                    dayInput.text = result.Day.ToString();
                    monthInput.text = result.Month.ToString();
                    yearInput.text = result.Year.ToString();
                }
                else
                {
                    Debug.Log( "Could not parse birthday from " + profile.birthday );
                }
            }

            // The stored gender is used directly as the dropdown index, mirroring how
            // OnButtonClick saves it.
            if( genderInput != null && profile.gender.HasValue )
            {
                genderInput.value = profile.gender.Value;
            }

            if( phoneInput != null && !string.IsNullOrEmpty( profile.phone_number ) )
            {
                phoneInput.text = profile.phone_number;
            }

            // A country is selected only if some option's text matches exactly; otherwise the
            // dropdown keeps its current value.
            if( countryInput != null && !string.IsNullOrEmpty( profile.country ) && countryInput.options.Any(x => x.text == profile.country) )
            {
                countryInput.value = countryInput.options.FindIndex( x => x.text == profile.country );
            }

            if( zipInput != null && !string.IsNullOrEmpty( profile.zip ) )
            {
                zipInput.text = profile.zip;
            }
        }
    }
}
