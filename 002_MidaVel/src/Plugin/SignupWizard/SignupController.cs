/*
 * Runs the login and signup wizard as a state machine. Each public method checks that the current
 * FlowState allows it, then either moves straight to a new state or calls the IIdentity backend
 * and moves when the backend's callback answers. Every state change goes through the flowState
 * setter, which records currentFlowState and then invokes the onFlowStateUpdated delegate so a
 * view can show the matching step. Backend failures go to the onError delegate instead and leave
 * the state where it was. The email, authMethod and userProfile values are kept between steps so
 * that later calls can reuse them.
 */
using System;
using MidaVel.Interface;
using MidaVel.Plugin.Backend;

namespace MidaVel.Plugin.SignupWizard
{
    public class SignupController
    {
        /// <summary>
        /// Steps of the wizard, numbered 0 to 12 in declaration order from Email to Close. None has
        /// the explicit value 100, and the view leaves out panels tagged None when it builds its
        /// lookup.
        /// </summary>
        public enum FlowState
        {
            Email,
            Facebook,
            CreatePassword,
            Profile,
            SignupDone, // Shows post login screen
            EnterPassword,
            ForgotPassword,
            ForgotPasswordConfirmCode,
            ForgotPasswordConfirmNewPassword,
            Intro,
            Phone,
            UpdatedConsent,
            Close,
            None = 100
        }

        /// <summary>
        /// Reasons passed to onError. The view forwards each one to the ShowError method of the
        /// panel that is open.
        /// </summary>
        public enum ErrorCode
        {
            EmailNotValid,
            WrongPassword,
            DuplicateUser,
            AuthenticationCodeIsWrong,
            DateIsWrongFormat,
            RecoverPasswordRequestFailed,
            NoEmailPermissionFromFacebook,
            FacebookLoginFailed
        }

        public static class EventIds
        {
            public const string ConsentUpdated = "ConsentUpdated";
        }

        private IIdentity         model;
        /// <summary>
        /// Receives each new state right after currentFlowState is assigned. It is invoked without
        /// a null check, so it must be set before any state change.
        /// </summary>
        private Action<FlowState> OnFlowStateUpdated;
        private Action<ErrorCode> OnError;
        /// <summary>
        /// Profile from the last backend or Facebook fetch. GetPrefilledData returns it as is, and
        /// it is null until one of those callbacks has set it.
        /// </summary>
        private UserProfile       userProfile;
        /// <summary>
        /// Set to NewUser, ExistingUser or LoginAborted as a run proceeds. The view sends it with
        /// its closed notification, and BackToGame reads it to decide on UserCreated.
        /// </summary>
        public  AuthenticationMethod authMethod;
        private FlowState initialFlowState;

        public bool IsNewUser => authMethod == AuthenticationMethod.NewUser;

        /// <summary>
        /// Stored by SigninOrCreateUser and SubmitEmailForgottenPassword before their backend
        /// calls. The password and code steps reuse it because they take no address of their own.
        /// </summary>
        public string email { get; private set; }

        /// <summary>
        /// Holds the register flag from the latest Begin call.
        /// </summary>
        public bool registerNewUser;

        public bool UsePhone { get; set; }

        /// <summary>
        /// Step the current run began on, set by Begin or BeginSignupAtSpecificStep.
        /// CheckIfTermsUpdatedOrClose compares it with UpdatedConsent.
        /// </summary>
        private FlowState flowStateStartedOn;


        /// <summary>
        /// Write-only property through which every transition passes. It stores the value before
        /// notifying, so a handler that reads the state or calls back into the controller sees the
        /// new step. Assigning the same state again still notifies.
        /// </summary>
        private FlowState flowState
        {
            set
            {
                currentFlowState = value;
                OnFlowStateUpdated(currentFlowState);
            }
        }

        /// <summary>
        /// Value read by all the state guards. Before any transition it holds Email, the enum's
        /// zero value, and the view has not yet been notified.
        /// </summary>
        FlowState currentFlowState;

        /// <summary>
        /// Only stores its arguments and raises no state change; the first notification comes from
        /// Begin or BeginSignupAtSpecificStep. initialFlowState is where a Begin without Facebook
        /// starts.
        /// </summary>
        public SignupController(Action<FlowState> onFlowStateUpdated, Action<ErrorCode> onError
            , IIdentity identityBackend, FlowState initialFlowState = FlowState.Email)
        {
            OnFlowStateUpdated = onFlowStateUpdated;
            OnError = onError;
            model = identityBackend;
            this.initialFlowState = initialFlowState;
        }

        /// <summary>
        /// Starts or restarts the flow. With attemptFBLogin true it goes to Facebook whatever
        /// initialFlowState is; otherwise a view configured with Intro, for example, starts at
        /// Intro. Called with no arguments, as the code panel's back button does, it returns to
        /// initialFlowState and clears registerNewUser.
        /// </summary>
        public void Begin(bool attemptFBLogin = false, bool register = false)
        {
            registerNewUser = register;
            flowState = attemptFBLogin ? FlowState.Facebook : initialFlowState;
            flowStateStartedOn = attemptFBLogin ? FlowState.Facebook : initialFlowState;
        }

        /// <summary>
        /// Enters any step directly, with no guard, for example UpdatedConsent when only the terms
        /// need confirming. That step also becomes flowStateStartedOn.
        /// </summary>
        public void BeginSignupAtSpecificStep(FlowState state)
        {
            flowState = state;
            flowStateStartedOn = state;
        }

        /// <summary>
        /// Leaves Intro straight for Close. authMethod is not touched, so it keeps whatever value
        /// it already had.
        /// </summary>
        public void SkipLogin()
        {
            if (currentFlowState != FlowState.Intro)
            {
                throw new InvalidOperationException("We are not in the Intro state right now.");
            }

            flowState = FlowState.Close;
        }

        /// <summary>
        /// Looks up the address and branches on the backend's answer. SignUp leads to
        /// CreatePassword. Error reports EmailNotValid and stays on Email. Any other result leads
        /// to EnterPassword.
        /// </summary>
        public void SigninOrCreateUser(string email)
        {
            if (currentFlowState != FlowState.Email)
            {
                throw new InvalidOperationException("We are not in the EnterEmail state right now.");
            }

            // Stored before the lookup so that SetPassword has the address once the next step
            // opens; it is kept even if the lookup reports an error.
            this.email = email;

            model.DoesUserExist(email, emailCheckResult =>
                                       {
                                           if (emailCheckResult == SigninOrCreateResults.Error)
                                           {
                                               OnError(ErrorCode.EmailNotValid);
                                               return;
                                           }

                                           flowState = emailCheckResult == SigninOrCreateResults.SignUp
                                                           ? FlowState.CreatePassword
                                                           : FlowState.EnterPassword;
                                       });
        }

        /// <summary>
        /// Requires ForgotPassword. The address replaces any earlier one and is the one
        /// SetRecoverAuthenticationCode and SetPassword use afterwards.
        /// </summary>
        public void SubmitEmailForgottenPassword(string email)
        {
            if (currentFlowState != FlowState.ForgotPassword)
            {
                throw new InvalidOperationException("We are not in the ForgotPassword state right now.");
            }

            this.email = email;

            // Success moves to the code step. Failure stays on ForgotPassword and reports
            // RecoverPasswordRequestFailed.
            model.RecoverPassword(email, (success) =>
            {
                if (success)
                    flowState = FlowState.ForgotPasswordConfirmCode;
                else
                    OnError(ErrorCode.RecoverPasswordRequestFailed);
            });
        }

        /// <summary>
        /// The recovery branch can be opened only from EnterPassword.
        /// </summary>
        public void ForgotPassword()
        {
            if (currentFlowState != FlowState.EnterPassword)
            {
                throw new InvalidOperationException(
                        "We are not in Enter Password state right now - how did you get here?");
            }

            flowState = FlowState.ForgotPassword;
        }

        /// <summary>
        /// Moves to the code step without a backend call. SubmitEmailForgottenPassword reaches the
        /// same step only after a successful recovery request.
        /// </summary>
        public void ForgotPasswordConfirmCode()
        {
            if (currentFlowState != FlowState.ForgotPassword)
            {
                throw new InvalidOperationException(
                        "We are not in Forgot Password state right now - how did you get here?");
            }

            flowState = FlowState.ForgotPasswordConfirmCode;
        }

        /// <summary>
        /// Moves past the code step without a backend call; SetRecoverAuthenticationCode reaches
        /// the same step only after the backend accepts the code.
        /// </summary>
        public void ForgotPasswordConfirmNewPassword()
        {
            if (currentFlowState != FlowState.ForgotPasswordConfirmCode)
            {
                throw new InvalidOperationException(
                        "We are not in Forgot Password Confirm Code state right now - how did you get here?");
            }

            flowState = FlowState.ForgotPasswordConfirmNewPassword;
        }

        /// <summary>
        /// Returns from ForgotPassword to EnterPassword and keeps the stored email.
        /// </summary>
        public void BackToPasswordPanel()
        {
            if (currentFlowState != FlowState.ForgotPassword)
            {
                throw new InvalidOperationException("We are not in Forgot Password state right now - how did you get here? ");
            }

            flowState = FlowState.EnterPassword;
        }

        /// <summary>
        /// Checks the code together with the stored email. A wrong code stays on the code step and
        /// reports AuthenticationCodeIsWrong, which the code panel shows by clearing its input.
        /// </summary>
        public void SetRecoverAuthenticationCode(string code)
        {
            if (currentFlowState != FlowState.ForgotPasswordConfirmCode)
            {
                throw new InvalidOperationException("We are not in the Authenticode state right now.");
            }

            model.VerifyForgotPasswordCode(code, email,
                                           success =>
                                           {
                                               if (success)
                                               {
                                                   flowState = FlowState.ForgotPasswordConfirmNewPassword;
                                               }
                                               else
                                               {
                                                   OnError(ErrorCode.AuthenticationCodeIsWrong);
                                               }
                                           });
        }

        /// <summary>
        /// Allowed from Profile as well as Phone, and moves on to UpdatedConsent through
        /// GoToConsent.
        /// </summary>
        public void RequestSMS(string phone, Action<bool> callback)
        {
            if (currentFlowState != FlowState.Profile && currentFlowState != FlowState.Phone)
            {
                throw new InvalidOperationException("We are not in the Phone state right now.");
            }


            GoToConsent();
        }

        /// <summary>
        /// Valid only in Phone, and goes straight to Close.
        /// </summary>
        public void SetPhoneVerificationCode(string phone, string code, Action<bool> callback)
        {
            if (currentFlowState != FlowState.Phone)
            {
                throw new InvalidOperationException("We are not in the Phone state right now.");
            }

            flowState = FlowState.Close;
        }

        /// <summary>
        /// Phone's other exit, which leads to UpdatedConsent instead of Close.
        /// </summary>
        public void FinishPhoneVerification()
        {
            if (currentFlowState != FlowState.Phone)
            {
                throw new InvalidOperationException("We are not in the Phone state right now.");
            }

            GoToConsent();
        }

        /// <summary>
        /// Has no state guard, so it closes the flow from any step and leaves authMethod as it is.
        /// </summary>
        public void SkipValidation()
        {
            flowState = FlowState.Close;
        }

        /// <summary>
        /// Serves three steps and picks the backend call from the current one. CreatePassword
        /// creates the account and marks NewUser. ForgotPasswordConfirmNewPassword submits the new
        /// password and marks ExistingUser. EnterPassword logs in and marks ExistingUser. Each
        /// success continues into CheckUserProfile, and each failure stays on the step and reports
        /// through onError.
        /// </summary>
        public void SetPassword(string password)
        {
            if (currentFlowState != FlowState.CreatePassword && currentFlowState != FlowState.EnterPassword &&
                currentFlowState != FlowState.ForgotPasswordConfirmNewPassword)
            {
                throw new InvalidOperationException("We are not in the Password state right now.");
            }

            if (currentFlowState == FlowState.CreatePassword)
            {
                model.CreateUser(email, password, (result) =>
                                   {
                                       if (result == CreateUserResults.OK)
                                       {
                                           // Set before the profile check so that it is already
                                           // correct when the resulting state change reaches the
                                           // view.
                                           authMethod = AuthenticationMethod.NewUser;
                                           CheckUserProfile(FlowState.SignupDone);
                                       }
                                       else
                                       {
                                           // Only DuplicateUser has its own code; every other
                                           // failed result is reported as WrongPassword.
                                           OnError(result == CreateUserResults.DuplicateUser
                                                       ? ErrorCode.DuplicateUser
                                                       : ErrorCode.WrongPassword);
                                       }
                                   });
            }
            else if (currentFlowState == FlowState.ForgotPasswordConfirmNewPassword)
            {
                model.SubmitNewPassword(email, password, success =>
                                                         {
                                                             if (success)
                                                             {
                                                                 authMethod = AuthenticationMethod.ExistingUser;
                                                                 CheckUserProfile(FlowState.SignupDone);
                                                             }
                                                             else
                                                             {
                                                                 OnError(ErrorCode.WrongPassword);
                                                             }
                                                         });
            }
            else
            {
                model.Login(email, password, loggedIn =>
                                             {
                                                 if (loggedIn)
                                                 {
                                                     authMethod = AuthenticationMethod.ExistingUser;
                                                     CheckUserProfile(FlowState.Close);
                                                 }
                                                 else
                                                 {
                                                     OnError(ErrorCode.WrongPassword);
                                                 }
                                             });
            }
        }

        /// <summary>
        /// Fetches the profile and keeps it for GetPrefilledData, then asks the backend whether any
        /// data is missing. A true answer opens Profile and a false one opens UpdatedConsent.
        /// Nothing changes until both callbacks have answered.
        /// </summary>
        private void CheckUserProfile(FlowState stateAfterTerms)
        {
            model.GetProfileData(up =>
                                 {
                                     userProfile = up;
                                     model.CheckMissingUserData(userProfile,
                                                          missingData => { flowState = missingData ? FlowState.Profile : FlowState.UpdatedConsent; });
                                 });
        }

        /// <summary>
        /// Only from Profile. The save is sent first, and the move to UpdatedConsent happens in its
        /// completion callback, so the step stays on Profile while the save is pending.
        /// </summary>
        public void SetUserProfile(UserProfile profile)
        {
            if (currentFlowState != FlowState.Profile)
            {
                throw new InvalidOperationException("We are not in the Profile state right now.");
            }

            model.SetProfileData(profile, () =>
                                          {
                                              GoToConsent();
                                          });
        }

        /// <summary>
        /// Has no state guard, and moves to UpdatedConsent without saving anything.
        /// </summary>
        public void DoProfileLater()
        {
            GoToConsent();
        }

        /// <summary>
        /// Opens Profile from SignupDone; SetUserProfile or DoProfileLater then lead back to
        /// UpdatedConsent.
        /// </summary>
        public void GoToMyAccount()
        {
            if (currentFlowState != FlowState.SignupDone)
            {
                throw new InvalidOperationException("We are not in the Done state right now.");
            }

            flowState = FlowState.Profile;
        }


        /// <summary>
        /// Closes from SignupDone. If the view has no panel for Close, its closed notifications are
        /// dispatched before UserCreated, because Close is set first. UserCreated is sent only when
        /// the account was created in this run through CreatePassword.
        /// </summary>
        public void BackToGame()
        {
            if (currentFlowState != FlowState.SignupDone)
            {
                throw new InvalidOperationException("We are not in the Done state right now.");
            }

            flowState = FlowState.Close;
            if (authMethod == AuthenticationMethod.NewUser)
            {
                Notifications.Instance.Dispatch("UserCreated", null);
            }
        }

        /// <summary>
        /// The email branch of Intro. It opens Email, the only state SigninOrCreateUser accepts.
        /// </summary>
        public void LoginWithEmail()
        {
            if (currentFlowState != FlowState.Intro)
            {
                throw new InvalidOperationException("We are not in the Intro state right now.");
            }

            flowState = FlowState.Email;
        }

        /// <summary>
        /// Logs before checking the state, so the message appears even when the guard throws. The
        /// method only switches to Facebook; the connection itself starts in ConnectwithFacebook.
        /// </summary>
        public void LoginWithFB()
        {
            UnityEngine.Debug.Log("login with FB NOW!");
            if (currentFlowState != FlowState.Intro)
            {
                throw new InvalidOperationException("We are not in the Intro state right now.");
            }

            flowState = FlowState.Facebook;
        }

        /// <summary>
        /// Has no state guard. It connects, fetches the Facebook profile, stores it with the
        /// backend, then runs the same missing-data check as CheckUserProfile to choose between
        /// Profile and UpdatedConsent.
        /// </summary>
        public void ConnectwithFacebook()
        {
            model.ConnectWithFacebook((success, grantedPermissions, error) =>
                                      {
                                          if (success)
                                          {
                                              model.GetFacebookProfileData((profileSuccess, data, e) =>
                                                                              {
                                                                                  PVLog.Log("Got Profile Data;",UnityEngine.Color.blue);
                                                                                  if (profileSuccess)
                                                                                  {
                                                                                      // Kept before the save so that GetPrefilledData
                                                                                      // returns the Facebook data while a following
                                                                                      // Profile step is open.
                                                                                      userProfile = data;
                                                                                      model.SetProfileData(data, () =>
                                                                                      {
                                                                                          model.CheckMissingUserData(userProfile,
                                                                                                               missingData => { flowState = missingData ? FlowState.Profile : FlowState.UpdatedConsent; });
                                                                                      });
                                                                                  }
                                                                                  else
                                                                                  {
                                                                                      UnityEngine.Debug.Log(e);
                                                                                      OnError(SignupController.ErrorCode.FacebookLoginFailed);
                                                                                  }
                                                                              });
                                          }
                                          else
                                          {
                                              // A failed connect with grantedPermissions false is
                                              // read as a refused email permission; any other
                                              // failure is reported as FacebookLoginFailed.
                                              if (grantedPermissions == false)
                                              {
                                                  OnError(SignupController.ErrorCode.NoEmailPermissionFromFacebook);
                                              }
                                              else
                                              {
                                                  UnityEngine.Debug.Log(error);
                                                  OnError(SignupController.ErrorCode.FacebookLoginFailed);
                                              }
                                          }
                                      });
        }

        public UserProfile GetPrefilledData()
        {
            return userProfile;
        }

        public void AcceptNewConsent(Permission permission)
        {
            // Passes null as the completion callback, so no state change follows from here;
            // AcceptedAllConsent is what moves the flow on.
            model.GiveConsent(permission, null);
        }

        /// <summary>
        /// Has no guard, and moves to SignupDone from any step, including a run begun at
        /// UpdatedConsent alone.
        /// </summary>
        public void AcceptedAllConsent()
        {
            flowState = FlowState.SignupDone;
        }

        /// <summary>
        /// Marks the run LoginAborted before closing, so the view's closed notification carries
        /// that value.
        /// </summary>
        public void CloseLoginFlowAbort()
        {
            authMethod = AuthenticationMethod.LoginAborted;
            flowState = FlowState.Close;
        }

        private void GoToConsent()
        {
            flowState = FlowState.UpdatedConsent;
        }

        /// <summary>
        /// If the terms were not updated, the flow closes and the callback is never called. If they
        /// were, the callback receives the new permissions, with the flag true only when this run
        /// began at UpdatedConsent. For example, a run begun at Email gets (false, permissions).
        /// </summary>
        public void CheckIfTermsUpdatedOrClose(Action<bool, Permission[]> callback)
        {
            model.HasTermsBeenUpdated((updated, newPermissions) =>
            {
                PVLog.Log("Terms updated? " + updated);
                if (updated)
                {
                    if (flowStateStartedOn != FlowState.UpdatedConsent)
                        callback(false, newPermissions);
                    else
                        callback(updated, newPermissions);
                }
                else
                {
                    flowState = FlowState.Close;
                }
            });
        }
    }
}
