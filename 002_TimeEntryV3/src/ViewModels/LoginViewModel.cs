/*
 * Drives device registration and passcode login against a user service and a local Users store.
 * Registration steps share state through fields: CheckUser sets UserID, UserName, EmailAddress and
 * Session.UserID; SendOTP sets GeneratedOTP, which ValidateOTP checks; ValidatePIN sets Passcode
 * and ConfirmPasscode. Register reads all of these, so it works with null or empty values unless
 * the earlier steps ran first on the same instance. Each step reports through an Is... flag and a
 * ...ResultPhase message, and each ...Task wrapper runs its step as a background task and returns
 * that message. Login compares the PIN fields with the stored passcode.
 */
using TimeEntryV3.Models;
using TimeEntryV3.Resources;
using TimeEntryV3.Services;
using TimeEntryV3.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TimeEntryV3.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        public bool IsValidEmail { get; set; }
        public string EmailResultPhase { get; set; }
        public bool IsValidUser { get; set; }
        public string UserResultPhase { get; set; }
        public bool IsOTPSent { get; set; }
        public string OTPSentResultPhase { get; set; }
        public bool IsValidOTP { get; set; }
        public string OTPResultPhase { get; set; }
        public bool IsValidPIN { get; set; }
        public string PINResultPhase { get; set; }
        public bool IsRegistered { get; set; }
        public string RegisterResultPhase { get; set; }
        public string EmailAddress { get; set; }
        public string OPIN1 { get; set; }
        public string OPIN2 { get; set; }
        public string OPIN3 { get; set; }
        public string OPIN4 { get; set; }
        public string NPIN1 { get; set; }
        public string NPIN2 { get; set; }
        public string NPIN3 { get; set; }
        public string NPIN4 { get; set; }
        public string CPIN1 { get; set; }
        public string CPIN2 { get; set; }
        public string CPIN3 { get; set; }
        public string CPIN4 { get; set; }
        public bool IsLoginSuccess { get; set; }
        public string LoginResultPhase { get; set; }
        /// <summary>
        /// Besides PIN1 to PIN4, IsBusy is the only property here that raises PropertyChanged. The
        /// Is... flags and messages are plain properties, so callers read them after a step
        /// finishes.
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// PIN1 to PIN4 raise PropertyChanged, which lets Login clear the bound entry boxes after a
        /// wrong passcode.
        /// </summary>
        private string _pin1;

        public string PIN1
        {
            get { return _pin1; }
            set
            {
                _pin1 = value;
                OnPropertyChanged("PIN1");
            }
        }


        private string _pin2;

        public string PIN2
        {
            get { return _pin2; }
            set
            {
                _pin2 = value;
                OnPropertyChanged("PIN2");
            }
        }


        private string _pin3;

        public string PIN3
        {
            get { return _pin3; }
            set
            {
                _pin3 = value;
                OnPropertyChanged("PIN3");
            }
        }

        private string _pin4;

        public string PIN4
        {
            get { return _pin4; }
            set
            {
                _pin4 = value;
                OnPropertyChanged("PIN4");
            }
        }
        /// <summary>
        /// Each get builds a new Command around the step. Executing it runs the step directly on
        /// the caller's thread, unlike the Task wrappers.
        /// </summary>
        public Command ValidateEmailCommmand
        {
            get
            {
                return new Command(ValidateEmail);
            }
        }
        public Task<string> ValidateEmailTask()
        {
            return Task.Factory.StartNew(() => {
                ValidateEmail();
                return EmailResultPhase;
            });
        }
        /// <summary>
        /// The checks run in order and the first failure sets the message: missing address, bad
        /// format, a mismatch with the address already registered on the device, then no internet.
        /// </summary>
        private void ValidateEmail()
        {
            EmailResultPhase = "";
            if (EmailAddress == null)
            {
                EmailResultPhase = "Enter Email Address";
                IsValidEmail = false;
                return;
            }
            Regex emailRegex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");
            bool results = emailRegex.Match(EmailAddress).Success;
            if (results == false)
            {
                EmailResultPhase = "Invalid Email Address";
                IsValidEmail = false;
                return;
            }

            DatabaseRepositary<Users> database = new DatabaseRepositary<Users>();
            // Only the first stored user's UserID is compared, by exact case-sensitive match. Once
            // the device has a registered user, only that address gets through; a null or empty
            // store skips this check.
            List<Users> users = database.GetAllContactsData();
            if (users != null)
            {
                if (users.Count > 0)
                {
                    string emailID = users.Select(x => x.UserID).FirstOrDefault();
                    if (EmailAddress != emailID)
                    {
                        EmailResultPhase = "Please enter the Email Address registered with the device.";
                        IsValidEmail = false;
                        return;
                    }
                }
            }
            // The network check comes last, so format and device errors still show when the device
            // is offline.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                EmailResultPhase = "No Internet Connection";
                IsValidEmail = false;
                return;
            }
            IsValidEmail = true;
        }
        public Command CheckUserCommand
        {
            get
            {
                return new Command(CheckUser);
            }
        }
        public Task<string> CheckUserTask()
        {
            return Task.Factory.StartNew(() => {
                CheckUser();
                return UserResultPhase;
            });
        }
        EpicorUser epicorUser;
        /// <summary>
        /// CheckUser sets UserID and UserName from the server record, and RegisterInCloud and
        /// RegisterUser reuse them.
        /// </summary>
        public string UserID;
        public string UserName;
        private void CheckUser()
        {
            // The flag starts false, so every exit path other than a found user leaves it false.
            IsValidUser = false;
            try
            {
                HttpPackage.Consume consume = new HttpPackage.Consume(ApiConstants.BaseURL, true)
                {
                    Scheme = ApiConstants.Scheme,
                    UserName = ApiConstants.UserName,
                    Password = ApiConstants.Password,
                    BaseAPI = ApiConstants.BaseAPI
                };
                string result = consume.GetByID("Users", $"UserID = '{EmailAddress?.Replace("'", "''")}'", out string errorMessage);
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                // Null values and unknown JSON members are ignored. A reply that fails to parse or
                // yields no object throws here or on the next line and is handled by the catch
                // below.
                epicorUser = JsonConvert.DeserializeObject<EpicorUser>(result, settings);
                if (epicorUser.UserID != null)
                {
                    UserID = epicorUser.UserID;
                    UserName = epicorUser.FirstName;
                    // EmailAddress is replaced by the server's EmailID, so the OTP email and the
                    // registration both use the server's form of the address.
                    EmailAddress = epicorUser.EmailID;
                    Session.UserID = epicorUser.UserID;
                    Session.UserName = epicorUser.FirstName;
                    IsValidUser = true;
                    UserResultPhase = "Success";
                    return;
                }
                else
                {
                    IsValidUser = false;
                    UserResultPhase = "Email not authorized";
                    return;
                }
            }
            catch (Exception)
            {
                // Any exception, whether from the request or from reading the reply, is reported
                // with the server-down message, and IsValidUser stays false.
                UserResultPhase = MessageText.ServerDown;
                return;
            }
        }

        public Command SendOTPCommand
        {
            get
            {
                return new Command(SendOTP);
            }
        }
        public Task<string> SendOTPTask()
        {
            return Task.Factory.StartNew(() => {
                SendOTP();
                return OTPSentResultPhase;
            });
        }
        private void SendOTP()
        {
            // Each call makes a new code and replaces any earlier one, so only the most recently
            // sent code passes ValidateOTP.
            GeneratedOTP = GenerateOTP();
            SendOTPEmail(GeneratedOTP);
        }

        string GeneratedOTP;
        string DeviceUniqueID;
        private string GenerateOTP()
        {
            // GetInt32 excludes its upper bound, so the code is a cryptographically random value
            // from 1000 to 9998 and always has four digits.
            int minValue = 1000;
            int maxValueExclusive = 9999;
            int random = RandomNumberGenerator.GetInt32(minValue, maxValueExclusive);
            return Convert.ToString(random);
        }
        private void SendOTPEmail(string OTP)
        {
            IsOTPSent = false;
            try
            {
                HttpPackage.Consume consume = new HttpPackage.Consume(ApiConstants.BaseURL, true);
                consume.Scheme = ApiConstants.Scheme;
                consume.UserName = ApiConstants.UserName;
                consume.Password = ApiConstants.Password;
                consume.BaseAPI = ApiConstants.BaseAPI;

                string emailinfo = Session.UserID + '~' + EmailAddress.Replace(".", "") + '~' + GeneratedOTP;
                consume.SendEmail("RegisterUser", emailinfo, out string errorMessage);
                // Only the exact text "Success" counts as sent; any other message is passed on to
                // the user unchanged.
                if (errorMessage != "Success")
                {
                    OTPSentResultPhase = errorMessage;
                    return;
                }

                IsOTPSent = true;
                OTPSentResultPhase = "Success";
                return;
            }
            catch (Exception ex)
            {
                IsOTPSent = false;
                OTPSentResultPhase = ex.Message;
                return;
            }
        }
        public Command ValidateOTPCommand
        {
            get
            {
                return new Command(ValidateOTP);
            }
        }
        /// <summary>
        /// The four entry boxes are joined, with null boxes treated as empty text, and matched
        /// exactly against GeneratedOTP. If no code was sent, GeneratedOTP is null, and because the
        /// joined text is never null, the check fails.
        /// </summary>
        private void ValidateOTP()
        {
            AuthenticationCode = OPIN1 + OPIN2 + OPIN3 + OPIN4;
            if (AuthenticationCode != GeneratedOTP)
            {
                IsValidOTP = false;
                OTPResultPhase = "Invalid OTP";
                return;
            }
            IsValidOTP = true;
            OTPResultPhase = "Success";
        }
        string AuthenticationCode;

        public Command ValidatePINCommand
        {
            get
            {
                return new Command(ValidatePIN);
            }
        }
        public Task<string> ValidatePINTask()
        {
            return Task.Factory.StartNew(() => {
                ValidatePIN();
                return PINResultPhase;
            });
        }
        private void ValidatePIN()
        {
            // Null pieces join as empty text, so entering 1, 2, 3, 4 gives "1234". Both strings
            // are kept in fields for RegisterUser to store.
            Passcode = NPIN1 + NPIN2 + NPIN3 + NPIN4;
            ConfirmPasscode = CPIN1 + CPIN2 + CPIN3 + CPIN4;
            if (Passcode != ConfirmPasscode)
            {
                IsValidPIN = false;
                PINResultPhase = "Passcode Doesn't Match";
                return;
            }
            IsValidPIN = true;
            PINResultPhase = "Success";
        }
        string Passcode;
        string ConfirmPasscode;

        public Command RegisterCommand
        {
            get
            {
                return new Command(Register);
            }
        }
        public Task<string> RegisterTask()
        {
            return Task.Factory.StartNew(() => {
                Register();
                return RegisterResultPhase;
            });
        }
        /// <summary>
        /// The server post runs first, and the local save happens only after it succeeds, because
        /// RegisterInCloud creates the DeviceUniqueID that the local row stores.
        /// </summary>
        private void Register()
        {
            if (RegisterInCloud())
            {
                RegisterUser();
                IsRegistered = true;
                RegisterResultPhase = "Success";
                return;
            }
            IsRegistered = false;
            // RegisterResultPhase already holds the server or exception message from
            // RegisterInCloud, so that message follows the prefix.
            RegisterResultPhase = "Unable to register. " + RegisterResultPhase;
        }
        private bool RegisterInCloud()
        {
            bool results = false;
            try
            {
                RegisterUser registerUser = new RegisterUser()
                {
                    UserID = UserID,
                    Name = UserName,
                    EmailID = EmailAddress,
                    OTP = GeneratedOTP,
                    ActivatedStatus = "Activiated",
                    MobileDevice = "Mobile",
                    Status = true,
                    CreatedBy = UserID,
                    CreatedDate = DateTime.Now,
                    ModifiedBy = UserID ?? "",
                    ModifiedDate = DateTime.Now,
                };
                // A new GUID is made on every attempt, so each retry sends a different device ID.
                DeviceUniqueID = Guid.NewGuid().ToString();
                registerUser.DeviceUniqueID = DeviceUniqueID;
                HttpPackage.Consume consume = new HttpPackage.Consume(ApiConstants.BaseURL, true)
                {
                    Scheme = ApiConstants.Scheme,
                    UserName = ApiConstants.UserName,
                    Password = ApiConstants.Password,
                    BaseAPI = ApiConstants.BaseAPI
                };
                results = consume.Post(registerUser, "RegisterUser", out string errorMessage);
                // The message is stored even on success; Register then overwrites it with
                // "Success".
                RegisterResultPhase = errorMessage;

            }
            catch (Exception ex)
            { RegisterResultPhase = ex.Message; }
            return results;
        }

        private void RegisterUser()
        {
            Users user = new Users()
            {
                UserID = UserID,
                UserName = UserName,
                Email = EmailAddress,
                InActive = false,
                PassCode = Passcode,
                ConfirmPassCode = ConfirmPasscode,
                OTP = GeneratedOTP,
                DeviceUniqueID = DeviceUniqueID
            };
            // Works as an upsert: if the store already holds any row, the new record goes through
            // UpdateContact; otherwise, including when the list is null, it goes through
            // InsertContact.
            DatabaseRepositary<Users> database = new DatabaseRepositary<Users>();
            List<Users> users = database.GetAllContactsData();
            if (users != null)
            {
                if (users.Count > 0)
                {
                    database.UpdateContact(user);
                }
                else
                {
                    database.InsertContact(user);
                }
            }
            else
            {
                database.InsertContact(user);
            }
        }
        public Command Logincommand
        {
            get
            {
                return new Command(Login);
            }
        }

        /// <summary>
        /// Reads the private PIN fields directly and joins them, so digits 1, 2, 3, 4 become
        /// "1234".
        /// </summary>
        private void Login()
        {
            Passcode = this._pin1 + _pin2 + _pin3 + _pin4;
            string PassWord = "1234";
            DatabaseRepositary<Users> database = new DatabaseRepositary<Users>();
            List<Users> users = database.GetAllContactsData();
            if (users != null)
            {
                // With an empty store, FirstOrDefault gives null, and because the joined entry is
                // never null it cannot match.
                PassWord = users.FirstOrDefault()?.PassCode;
            }
            if (Passcode == PassWord)
            {
                IsLoginSuccess = true;
                LoginResultPhase = "Success";
                // On a match, the session takes the first stored user's ID, name and device ID,
                // and the app's main page is replaced.
                Session.UserID = users.FirstOrDefault().UserID;
                Session.UserName = users.FirstOrDefault().UserName;
                Session.DeviceUniqueID = users.FirstOrDefault().DeviceUniqueID;
                Application.Current.MainPage = new MasterDetailPage1();
                return;
            }
            else
            {
                IsLoginSuccess = false;
                LoginResultPhase = "Invalid Passcode";
                // Clearing goes through the setters, so PropertyChanged empties the bound entry
                // boxes.
                PIN1 = PIN2 = PIN3 = PIN4 = "";
            }
        }

        /// <summary>
        /// Returns the first failure of three checks, in this order: passcode confirmation, address
        /// format, then the entered code against GeneratedOTP. The message comes back through
        /// errorMessage.
        /// </summary>
        bool RegisterValidation(out string errorMessage)
        {
            errorMessage = "";

            if (Passcode != ConfirmPasscode)
            {
                errorMessage = "Passcode Doesn't Match";
                return false;
            }
            Regex emailRegex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");
            bool results = emailRegex.Match(EmailAddress).Success;
            if (results == false)
            {
                errorMessage = "Invalid Email Address";
                return false;
            }
            AuthenticationCode = OPIN1 + OPIN2 + OPIN3 + OPIN4;
            if (AuthenticationCode != GeneratedOTP)
            {
                errorMessage = "Invalid OTP";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the same checks and messages as ValidateEmail, without the device-address check,
        /// and reports through a bool and errorMessage instead of the shared properties.
        /// </summary>
        bool EmailValidation(out string errorMessage)
        {
            errorMessage = "";
            if (EmailAddress == null)
            {
                errorMessage = "Enter Email Address";
                return false;
            }
            Regex emailRegex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");
            bool results = emailRegex.Match(EmailAddress).Success;
            if (results == false)
            {
                errorMessage = "Invalid Email Address";
                return false;
            }
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                errorMessage = "No Internet Connection";
                return false;
            }
            return true;
        }
    }
}
