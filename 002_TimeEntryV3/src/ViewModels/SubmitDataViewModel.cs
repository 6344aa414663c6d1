/*
 * Uploads the device's Ready time cards, their time details and its Ready crew time cards for the
 * current company, then marks the cards Submitted locally. SubmitData first requires internet
 * access and a server record for the session user whose Status is true. It then hands each batch
 * to SubmitToCloud, which wraps the post in two activity log entries and throws when the server
 * refuses the batch. A throw stops the run and its message becomes SubmitResultPhase, so any batch
 * not yet reached stays Ready.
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
using System.Threading.Tasks;

namespace TimeEntryV3.ViewModels
{
    class SubmitDataViewModel : BaseViewModel
    {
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
        public bool IsSubmitted { get; set; }
        public string SubmitResultPhase { get; set; }

        private void SubmitTimeCards()
        {

        }

        public Command SubmitDataCommand
        {
            get
            {
                return new Command(SubmitData);
            }
        }

        /// <summary>
        /// Runs SubmitData through Task.Factory.StartNew and returns its result message.
        /// </summary>
        public Task<string> SubmitDataTask()
        {
            return Task.Factory.StartNew(() =>
            {
                SubmitData();
                return SubmitResultPhase;
            });
        }

        /// <summary>
        /// IsSubmitted starts false, so every early return or exception leaves it false; only a run
        /// that reaches the end reports Success.
        /// </summary>
        public void SubmitData()
        {
            IsSubmitted = false;
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    SubmitResultPhase = "No Internet Connection";
                    IsSubmitted = false;
                    return;
                }
                HttpPackage.Consume consume = new HttpPackage.Consume(ApiConstants.BaseURL, true)
                {
                    Scheme = ApiConstants.Scheme,
                    UserName = ApiConstants.UserName,
                    Password = ApiConstants.Password,
                    BaseAPI = ApiConstants.BaseAPI
                };
                // Asks the server for the RegisterUser record keyed by the session's user ID. If
                // the reply holds no record, value stays false and the user is refused.
                string result = consume.GetByID(typeof(RegisterUser).Name, Session.UserID, out string errorMessage);
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                bool value = false;
                var model = JsonConvert.DeserializeObject<RegisterUser>(result, settings);
                if (model != null)
                {
                    value = model.Status;
                }
                if (value == false)
                {
                    IsSubmitted = false;
                    SubmitResultPhase = "This user is not authorized to Submit Data, Please contact the Admin";
                    return;
                }
                DatabaseRepositary<TimeCard> databaseRepositary = new DatabaseRepositary<TimeCard>();
                List<TimeCard> timeCards = databaseRepositary.GetAllContactsData();
                DatabaseRepositary<CrewTimeCard> databaseRepositaryCrew;
                List<CrewTimeCard> crewtimeCards;
                if (timeCards != null)
                {
                    // Only rows with the session's company and a status of exactly "Ready" are
                    // taken; an empty selection is still passed to SubmitToCloud.
                    List<TimeCard> timeCardList = timeCards.Where(x => x.Company == Session.Company && x.TimeCardStatus == "Ready").Cast<TimeCard>().ToList();
                    if (timeCardList != null)
                    {
                        // The ID query is evaluated lazily when the details filter below reads it;
                        // that filter picks details by company and parent card ID.
                        IEnumerable<int> timeCardIDs = timeCardList.Select(x => x.TimeCardID);
                        SubmitToCloud<TimeCard>(nameof(TimeCard), timeCardList);


                        DatabaseRepositary<TimeDetails> databaseRepositaryTimeDetails;
                        databaseRepositaryTimeDetails = new DatabaseRepositary<TimeDetails>();
                        List<TimeDetails> timeDetails = databaseRepositaryTimeDetails.GetAllContactsData().Where(x => x.Company == Session.Company && timeCardIDs.Contains(x.TimeCardID)).Cast<TimeDetails>().ToList();
                        SubmitToCloud<TimeDetails>(nameof(TimeDetails), timeDetails);

                        // Cards are marked Submitted only after both the card post and the detail
                        // post return, so a thrown post leaves every card in this batch Ready
                        // locally.
                        foreach (TimeCard timeCard in timeCardList)
                        {
                            timeCard.TimeCardStatus = "Submitted";
                            databaseRepositary.UpdateContact(timeCard);
                        }
                    }
                }

                databaseRepositaryCrew = new DatabaseRepositary<CrewTimeCard>();
                crewtimeCards = databaseRepositaryCrew.GetAllContactsData();
                if (crewtimeCards != null)
                {
                    // Crew cards are sent as one batch using the same company and Ready filter;
                    // this method posts no crew details.
                    List<CrewTimeCard> crewtimeCardList = crewtimeCards.Where(x => x.Company == Session.Company && x.TimeCardStatus == "Ready").Cast<CrewTimeCard>().ToList();
                    SubmitToCloud<CrewTimeCard>(nameof(CrewTimeCard), crewtimeCardList);

                    foreach (CrewTimeCard crewtimeCard in crewtimeCardList)
                    {
                        crewtimeCard.TimeCardStatus = "Submitted";
                        databaseRepositaryCrew.UpdateContact(crewtimeCard);
                    }
                }
                IsSubmitted = true;
                SubmitResultPhase = "Success";
            }
            catch (Exception ex)
            {
                IsSubmitted = false;
                SubmitResultPhase = ex.Message;
            }

        }
        public void SubmitToCloud<T>(string ModelName, List<T> list) where T : class, new()
        {
            try
            {
                HttpPackage.Consume consume = new HttpPackage.Consume(ApiConstants.BaseURL, true)
                {
                    Scheme = ApiConstants.Scheme,
                    UserName = ApiConstants.UserName,
                    Password = ApiConstants.Password,
                    BaseAPI = ApiConstants.BaseAPI
                };

                // One timestamp serves as both start and end of the opening log entry; the closing
                // entry keeps that start and sets the end to the finish time.
                DateTime dateTime = DateTime.Now;
                ActivityLog activityLog = new ActivityLog()
                {
                    UserID = Session.UserID,
                    Activity = "Process Started",
                    ActivityStartDate = dateTime,
                    ActivityEndDate = dateTime,
                    ContentType = ModelName,
                    ActivityType = "Submit",
                    ActivityStatus = "Incomplete"
                };
                // The outcome of the opening log post is not checked, and result is then reused
                // for the list post's message.
                consume.Post(activityLog, "ActivityLog", out string result);
                // A refused post stops the submit, so nothing is marked Submitted.
                if (!consume.Post(list, ModelName, out result))
                    throw new Exception(result);
                activityLog.ActivityStartDate = dateTime;
                activityLog.ActivityEndDate = DateTime.Now;
                activityLog.ActivityStatus = "Process Completed";
                consume.Post(activityLog, "ActivityLog", out result);
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so SubmitData's catch reports its message.
                throw;
            }
        }
    }

}
