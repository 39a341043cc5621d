/*
 * Plays the account flows through GameRun, whose Play runs a script of wait, tap, type, drag and
 * screen lines against the game and returns the printed screens, while run.Server holds the
 * accounts, consents, recovery codes and tokens that the asserts read back. AddAccount seeds an
 * e-mail account before play, Login is the shared opening script for that account, and StoredToken
 * reads the token the game saved in the run's data folder. Two tests skip the game and drive
 * SignupController directly with a small IIdentity, recording the states and errors it reports
 * into one list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MidaVel.Plugin.Backend;
using MidaVel.Plugin.SignupWizard;
using MidaVel.Server;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>Part 3 of shared/JOBS.md, the account, played through the host and the sign-up wizard.</summary>
    public class AccountTests
    {
        static readonly string[] Login = { "wait 5", "tap LoginButton", "wait 1", "tap EmailButton", "type EmailInput bo@mail.dk", "tap SubmitButton", "wait 1" };

        /// <summary>An e-mail account with a profile and its consent given, as the sign-in servers hold it.</summary>
        static string AddAccount(GameRun run, string name = "Bo", int consent = 1)
        {
            // A fresh id per call, 32 hex digits because "N" drops the hyphens, so accounts added
            // in one run never share an id.
            string id = Guid.NewGuid().ToString("N");
            run.Server.Accounts[id] = new Account { UserId = id, Email = "bo@mail.dk", Password = "hemmelig", Name = name };
            // Only terms_conditions takes the consent argument; the other flags stay 1. A consent
            // of 0 gives the player whose terms count as updated, and a null name leaves the
            // profile to the wizard, as the tests below rely on.
            run.Server.Consents[id] = new List<Consent> { new Consent { legal_package_id = 13, policy = 1, terms_conditions = consent, consent_form = 1, application_id = 6 } };
            return id;
        }

        static UserToken StoredToken(GameRun run)
        {
            // Reads the token the game saved under JalviVik.AuthToken in prefs.json of the current
            // DataFolder; File.ReadAllText throws if the game has not written that file yet.
            return UserToken.Create((string)JObject.Parse(File.ReadAllText(Path.Combine(run.DataFolder, "prefs.json")))["JalviVik.AuthToken"]);
        }

        [Fact]
        public void AnEmailSignupKeepsItsProgressAcrossRestartsAndASecondPhoneLogsInWithThePassword()
        {
            // serverKeepsState is set because the account made in the first part must still be on
            // the server after RestartServer below.
            using var run = new GameRun(serverKeepsState: true);
            // The first password, abc, is too short and leaves the form waiting. The profile typed
            // next turns day 3, month 4, year 1990 into the birthday 1990-04-03, all terms are
            // accepted, and the drags play the first level, so the player later opens on Bane 2.
            string signup = run.Play("wait 5", "tap CreateProfileButton", "wait 1", "tap EmailButton", "type EmailInput anna@mail.dk", "tap SubmitButton", "wait 1",
                "type PasswordInput abc", "screen", "type PasswordInput hemmelig", "tap SubmitButton", "wait 1",
                "type FirstName Anna", "type Surname Hansen", "type Day 3", "type Month 4", "type Year 1990", "type Country Sverige", "tap SubmitButton", "wait 1",
                "tap AllToggle", "tap AcceptButton", "wait 1", "tap BackToGameButton", "wait 1",
                "tap PlayButton", "wait 3", "drag Letter(Clone)#2 Letter(Clone)#3", "drag Letter(Clone)#1 Letter(Clone)#2 Letter(Clone)#3", "wait 4", "tap NextButton", "wait 3");
            Assert.DoesNotContain("SubmitButton", signup);   // a password under 6 letters is not sent
            Account account = run.Server.Accounts.Values.Single();
            Assert.Equal(("Anna Hansen", "1990-04-03", "Sverige"), (account.Name, account.Birthday, account.Country));
            Assert.Equal(1, run.Server.Consents[account.UserId].Single().terms_conditions);
            Assert.Contains("Notification dispatched: LoginStatusChanged", run.Log);

            run.RestartServer();
            // The same data folder still holds the token after the restart, so the game opens
            // logged in, with no pre-signup popup and with the next level.
            string again = run.Play("wait 3", "screen", "tap PlayButton", "wait 3", "screen");
            Assert.DoesNotContain("PreSignupPopup", again);
            Assert.Contains("\"Bane 2\"", again);

            // A new data folder has no saved token or prefs, so the game starts as on a second
            // phone while the server keeps the account.
            run.DataFolder += "2";
            // A wrong password must first show the WrongPassword text; the right one then logs in
            // to the same account with its progress.
            string other = run.Play("wait 5", "tap LoginButton", "wait 1", "tap EmailButton", "type EmailInput anna@mail.dk", "tap SubmitButton", "wait 1",
                "type PasswordInput forkert", "tap SubmitButton", "wait 1", "screen",
                "type PasswordInput hemmelig", "tap SubmitButton", "wait 2", "tap PlayButton", "wait 3", "screen");
            Assert.Contains("WrongPassword  \"Forkert adgangskode\"", other);
            Assert.Contains("\"Bane 2\"", other);
            // The token saved in the new folder belongs to the account made on the first phone.
            Assert.Equal(account.UserId, StoredToken(run).Id);
        }

        [Fact]
        public void AForgottenPasswordIsReplacedWithTheCodeSentByMail()
        {
            using var run = new GameRun();
            string id = AddAccount(run);
            // The code line is a Func, so the recovery code is looked up only when the lambda is
            // called and not when the array is built, before any code exists; indexing
            // RecoveryCodes then would throw KeyNotFoundException.
            run.Play(Login.Concat(new object[] { "tap ForgotPasswordButton", "type EmailInput bo@mail.dk", "tap SubmitButton", "wait 1",
                (Func<string>)(() => "type CodeInput " + run.Server.RecoveryCodes["bo@mail.dk"]), "tap SubmitButton", "wait 1",
                "type PasswordInput nyhemmelig", "tap SubmitButton", "wait 2" }).ToArray());
            // The new password replaced the old one on the server, and the saved token is for the
            // same account.
            Assert.Equal("nyhemmelig", run.Server.Accounts[id].Password);
            Assert.Equal(id, StoredToken(run).Id);
        }

        [Fact]
        public void AFacebookLoginFillsTheProfileAndStoresTheFacebookIdOnThePlayer()
        {
            using var run = new GameRun();
            // No account is seeded: the Facebook log-in creates one, and its name, birthday and
            // gender come from the Facebook profile.
            run.Play("wait 5", "tap LoginButton", "wait 1", "tap FacebookButton", "wait 2", "tap AllToggle", "tap AcceptButton", "wait 1", "tap BackToGameButton", "wait 2");
            Account account = run.Server.Accounts.Values.Single();
            Assert.Equal(("Test Testesen", "1990-05-17", 0), (account.Name, account.Birthday, account.Gender));
            Assert.Equal("100000000000001", (string)run.StoredPlayer()["facebookId"]);
            Assert.True(StoredToken(run).HasPVUser);
        }

        [Theory]
        [InlineData("AcceptButton", 1)]
        [InlineData("PermissionStep/CloseButton", -1)]
        public void UpdatedTermsAreAcceptedOrClosingThemLogsOutToAFreshDevicePlayer(string button, int flag)
        {
            using var run = new GameRun();
            string id = AddAccount(run, consent: 0);
            // A saved token plus progress 5 makes a returning player who opens on Bane 6 while
            // still logged in. AcceptButton must set all three consent flags to 1 and keep that
            // token. Closing the permission step must set them to -1 and drop to a fresh device
            // player on Bane 1.
            run.StorePlayer(run.Server.IssueToken(id, "email"), new JObject { ["progress"] = 5 });
            string screen = run.Play("wait 3", "screen", "tap AllToggle", "tap " + button, "wait 3", "tap PlayButton", "wait 3", "screen");
            Assert.Contains("TermsUpdatedText", screen);
            Consent consent = run.Server.Consents[id].Single();
            Assert.Equal((flag, flag, flag), (consent.terms_conditions, consent.policy, consent.consent_form));
            Assert.Equal(flag == 1, StoredToken(run).HasPVUser);
            Assert.Contains(flag == 1 ? "\"Bane 6\"" : "\"Bane 1\"", screen);
        }

        [Fact]
        public void AProfileUnder16ShowsTheAgeErrorAndLaterSkipsIt()
        {
            using var run = new GameRun();
            // A null name sends the player through the profile step after the password.
            string id = AddAccount(run, name: null);
            // Born on 1 January fifteen years back, the player is 15 on every day of this year, so
            // always under 16.
            string screen = run.Play(Login.Concat(new[] { "type PasswordInput hemmelig", "tap SubmitButton", "wait 1", "type FirstName Ung", "type Surname Person",
                "type Day 1", "type Month 1", "type Year " + (DateTime.Now.Year - 15), "tap SubmitButton", "screen", "tap LaterButton", "wait 1", "screen" }).ToArray());
            Assert.Contains("AgeError  \"Du skal være mindst 16 år\"", screen);
            // The profile of a player under 16 is not saved, so the name stays null.
            Assert.Null(run.Server.Accounts[id].Name);
            // Only the text from the last "Splash (scene)" on is searched, which holds the screen
            // printed after LaterButton; LastIndexOf gives -1 and Substring throws if that text is
            // missing.
            Assert.DoesNotContain("SignupPopup", screen.Substring(screen.LastIndexOf("Splash (scene)")));
        }

        [Theory]
        [InlineData(SigninOrCreateResults.SignUp, "CreatePassword")]
        [InlineData(SigninOrCreateResults.EnterPassword, "EnterPassword")]
        [InlineData(SigninOrCreateResults.Error, "EmailNotValid")]
        public void AnEmailLeadsToANewPasswordTheOldOneOrItsError(SigninOrCreateResults result, string next)
        {
            var seen = new List<string>();
            // The state and the error callbacks add to one list, so the assert checks their order:
            // the Email state from Begin, then the state or error the answer leads to.
            var controller = new SignupController(s => seen.Add(s.ToString()), e => seen.Add(e.ToString()), new EmailCheck(result), SignupController.FlowState.Email);
            controller.Begin();
            controller.SigninOrCreateUser("bo@mail.dk");
            Assert.Equal(new[] { "Email", next }, seen);
        }

        /// <summary>A sign-in server that only answers whether an e-mail is known.</summary>
        class EmailCheck : IIdentity
        {
            readonly SigninOrCreateResults result;
            public EmailCheck(SigninOrCreateResults result) { this.result = result; }
            /// <summary>
            /// Answers at once, inside the call, so the controller has acted on the result before
            /// SigninOrCreateUser returns.
            /// </summary>
            public void DoesUserExist(string email, Action<SigninOrCreateResults> callback) { callback(result); }
            /// <summary>
            /// Every other member throws NotSupportedException, so a test fails if the controller
            /// goes past the e-mail check.
            /// </summary>
            public void CreateUser(string email, string password, CreateUserResult callback) { throw new NotSupportedException(); }
            public void RecoverPassword(string email, Action<bool> callback) { throw new NotSupportedException(); }
            public void Login(string email, string password, Action<bool> callback) { throw new NotSupportedException(); }
            public void CheckMissingUserData(UserProfile profile, HasMissingUserDataResult callback) { throw new NotSupportedException(); }
            public void GetProfileData(Action<UserProfile> callback) { throw new NotSupportedException(); }
            public void SetProfileData(UserProfile profile, Action callback) { throw new NotSupportedException(); }
            public void VerifyForgotPasswordCode(string code, string email, Action<bool> callback) { throw new NotSupportedException(); }
            public void ConnectWithFacebook(ConnectedToFacebook callback) { throw new NotSupportedException(); }
            public void GetFacebookProfileData(GotProfileData callback) { throw new NotSupportedException(); }
            public void HasTermsBeenUpdated(HasTermsBeenUpdatedResult callback) { throw new NotSupportedException(); }
            public void GiveConsent(Permission permission, Action callback) { throw new NotSupportedException(); }
            public void SubmitNewPassword(string email, string password, Action<bool> callback) { throw new NotSupportedException(); }
        }

        [Fact]
        public void TheAgeErrorGoesWhenTheBirthdayIsChangedTo16YearsAgoOrMore()
        {
            using var run = new GameRun();
            AddAccount(run, name: null);
            string screen = run.Play(Login.Concat(new[] { "type PasswordInput hemmelig", "tap SubmitButton", "wait 1", "type FirstName Ung", "type Surname Person",
                "type Day 1", "type Month 1", "type Year " + (DateTime.Now.Year - 15), "tap SubmitButton", "screen", "type Year 1990", "screen" }).ToArray());
            // The output is split at the last "Splash (scene)". The age error must appear in the
            // part printed after the under-16 submit, and be gone from the last screen, printed
            // after only the year was retyped, with no second submit.
            int second = screen.LastIndexOf("Splash (scene)");
            Assert.Contains("AgeError", screen.Substring(0, second));
            Assert.DoesNotContain("AgeError", screen.Substring(second));
        }

        [Fact]
        public void AFailedPasswordRecoveryShowsAnErrorAndTheCodeCanBeAskedForAgain()
        {
            using var run = new GameRun();
            AddAccount(run);
            // An unknown address comes first: its error shows and the button still reads Send
            // kode, so a code can be asked for again. The known address then gets a code and the
            // confirmation text.
            string screen = run.Play(Login.Concat(new[] { "tap ForgotPasswordButton", "type EmailInput ukendt@mail.dk", "tap SubmitButton", "wait 1", "screen",
                "type EmailInput bo@mail.dk", "tap SubmitButton", "wait 1", "screen" }).ToArray());
            int second = screen.LastIndexOf("Splash (scene)");
            Assert.Contains("EnterValidEmail", screen.Substring(0, second));
            Assert.Contains("SubmitButton [button]  \"Send kode\"", screen.Substring(0, second));
            Assert.True(run.Server.RecoveryCodes.ContainsKey("bo@mail.dk"));
            Assert.Contains("Vi har sendt en kode til bo@mail.dk", screen.Substring(second));
        }

        [Fact]
        public void AFailedFacebookProfileFetchReportsTheFacebookLoginError()
        {
            var seen = new List<string>();
            var controller = new SignupController(s => seen.Add(s.ToString()), e => seen.Add(e.ToString()), new FacebookWithoutProfile(), SignupController.FlowState.Intro);
            // With attemptFBLogin set, ConnectwithFacebook must lead to the Facebook state and
            // then the FacebookLoginFailed error.
            controller.Begin(attemptFBLogin: true);
            controller.ConnectwithFacebook();
            Assert.Equal(new[] { "Facebook", "FacebookLoginFailed" }, seen);
        }

        /// <summary>A sign-in server whose Facebook log-in succeeds while the Graph profile request fails.</summary>
        sealed class FacebookWithoutProfile : EmailCheck, IIdentity
        {
            public FacebookWithoutProfile() : base(SigninOrCreateResults.SignUp) { }
            /// <summary>
            /// Listing IIdentity again on this class maps the interface to these new methods;
            /// without it, calls made through IIdentity would still reach EmailCheck's throwing
            /// ones.
            /// </summary>
            public new void ConnectWithFacebook(ConnectedToFacebook callback) { callback(true, true, string.Empty); }
            public new void GetFacebookProfileData(GotProfileData callback) { callback(false, null, "Graph request failed"); }
        }
    }
}
