/*
 * Callback-based identity operations for the signup wizard, with the result enums and delegates
 * those callbacks use. Every method reports through its callback rather than a return value.
 * Existence checks, account creation, login, password recovery, profile read and write, Facebook
 * connection, terms checks and consent all follow this pattern.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using MidaVel.Plugin.Backend;
using MidaVel.Interface;

namespace MidaVel.Plugin.SignupWizard
{
    public enum SigninOrCreateResults
    {
        EnterPassword,
        SignUp,
        Error
    }

    public enum CreateUserResults
    {
        OK,
        DuplicateUser,
        Error
    }

    public delegate void HasMissingUserDataResult(bool missingData);

    public delegate void CreateUserResult(CreateUserResults result);
    /// <summary>
    /// The optional error string defaults to empty, so callers may omit it on success.
    /// </summary>
    public delegate void ConnectedToFacebook( bool success, bool GrantedAllPermissions, string error = "");
    public delegate void GotProfileData( bool success, UserProfile Data, string error = "" );
    public delegate void HasTermsBeenUpdatedResult( bool updated, Permission[] permissionsThatNeedUpdating = null );


    public interface IIdentity
    {
        /// <summary>
        /// The result tells the caller whether to ask for a password or start sign-up, or that the
        /// check failed.
        /// </summary>
        void DoesUserExist(string email, Action<SigninOrCreateResults> callback);
        void CreateUser(string email, string password, CreateUserResult callback);

        void RecoverPassword(string email, Action<bool> callback);

        void Login(string email, string password, Action<bool> callback);
        void CheckMissingUserData( UserProfile profile, HasMissingUserDataResult callback );
        void GetProfileData( Action<UserProfile> callback );
        void SetProfileData( UserProfile profile, Action callback );

        void VerifyForgotPasswordCode( string code, string email, Action<bool> callback );

        void ConnectWithFacebook( ConnectedToFacebook callback );
        void GetFacebookProfileData( GotProfileData callback );


        void HasTermsBeenUpdated( HasTermsBeenUpdatedResult callback );

        void GiveConsent( Permission permission, Action callback );

        void SubmitNewPassword( string email, string password, Action<bool> callback );
    }
}
