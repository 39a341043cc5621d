/*
 * Holds the profile fields exchanged with the signup flow, plus a replaceable static rule for
 * which fields are required and a tolerant JSON reader. Every field starts null, which marks it as
 * unset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

namespace MidaVel.Plugin.SignupWizard
{
    public class UserProfile
    {
        public string name = null;
        public string birthday = null;
        public int? gender = null;
        public string phone_number = null;

        public string country = null;
        public string zip = null;

        public UserProfile() { }

        /// <summary>
        /// Checks required user data with the HasRequiredUserDataValidator func. Should contain at least
        /// all the user properties that PVBackend's UserData component reports as mandatory.
        /// </summary>
        public bool HasRequiredUserData()
        {
            // Returns false when the validator has been set to null, so a missing rule counts as
            // missing data.
            return HasRequiredUserDataValidator != null ? HasRequiredUserDataValidator(this) : false;
        }

        // To be used by casino integrations who cannot use a standard way of deseralizing an object with unity.JsonUtility
        public static UserProfile FromJson( string json )
        {
            UserProfile profile = new UserProfile();
            // Keys with null values are skipped and unknown keys are ignored, leaving those fields
            // null.
            var data = JsonMapper.ToObject<Dictionary<string,object>>( json );
            foreach( var datum in data )
            {
                if( datum.Value == null )
                {
                    continue;
                }
                // Each key is parsed inside its own try, so one bad value is logged and the
                // remaining keys still load.
                try
                {
                    switch( datum.Key )
                    {
                        case "name":
                            profile.name = datum.Value.ToString();
                            break;
                        case "birthday":
                            profile.birthday = datum.Value.ToString();
                            break;
                        case "gender":
                            // This is an unboxing cast: it succeeds only if the mapper produced a
                            // boxed int; otherwise it throws and gender stays null.
                            profile.gender = (int)datum.Value;
                            break;
                        case "phone_number":
                            profile.phone_number = datum.Value.ToString();
                            break;
                        case "country":
                            profile.country = datum.Value.ToString();
                            break;
                        case "zip":
                            profile.zip = datum.Value.ToString();
                            break;
                        default:
                            break;
                    }
                }
                catch( Exception e )
                {
                    Debug.Log( "Error when parsing user profile " + datum.Key + ". " + e.Message );
                }
            }
            return profile;
        }

        /// <summary>
        /// Static and shared by all instances, so replacing it changes the rule for every
        /// HasRequiredUserData call. By default only a non-empty name is required.
        /// </summary>
        public static Func<UserProfile, bool> HasRequiredUserDataValidator = new Func<UserProfile, bool>((UserProfile profile) => 
        {
            return !string.IsNullOrEmpty(profile.name);
        });
    }
}
