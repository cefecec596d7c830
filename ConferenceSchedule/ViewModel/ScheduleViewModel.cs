/*
 * Backs the schedule page. It exposes the conference days and the current event name read from a
 * ScheduleModel, opens a session page for a tapped item, and lets the user switch events through
 * an action sheet. A successful switch, and each "Download after change Complete" message,
 * replaces the ScheduleModel with a new instance and raises a change notice so bindings read it
 * again. Storage and download work goes through App.DataStorage, and failures end in a "Connection
 * Error" toast posted to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ConferenceSchedule.Helper;
using ConferenceSchedule.Interface;
using ConferenceSchedule.Model;
using Xamarin.Forms;

namespace ConferenceSchedule.ViewModel
{
    public class ScheduleViewModel : BindableObject
    {
        /// <summary>
        /// This model is replaced as a whole rather than updated, and Schedule and EventName read
        /// through to whichever instance is current.
        /// </summary>
        ScheduleModel scheduleModel { get; set; }

        public INavigation Navigation { get; set; }

        public ScheduleViewModel()
        {
            scheduleModel = new ScheduleModel();

            TappedItemCommand = new Command(HandleTappedItem);

            ChangeEventCommand = new Command(HandleChangeEvent);

            MessagingCenter.Subscribe<Object>(this, "Download after change Complete", (a) => UpdateSchedule());
        }

        public ObservableCollection<ConDay> Schedule
        {
            get { return scheduleModel.Schedule; }
            // The setter raises no change notice; only UpdateSchedule and HandleChangeEvent
            // notify.
            set { scheduleModel.Schedule = value; }
        }

        private void HandleTappedItem(object obj)
        {
            // The command parameter must be the ListView, and its selected item must be a
            // SessionModel.
            var listView = (ListView)obj;

            Navigation.PushAsync(new View.SessionView((SessionModel)listView.SelectedItem));
        }

        public string EventName
        {
            get { return scheduleModel.EventName; }
            set { scheduleModel.EventName = value; }
        }

        public ICommand TappedItemCommand { get; set; }

        public ICommand ChangeEventCommand { get; set; }

        public void UpdateSchedule()
        {
            // Only Schedule is notified here, so bindings on EventName are not told to refresh.
            scheduleModel = new ScheduleModel();

            OnPropertyChanged("Schedule");
        }

        /// <summary>
        /// Because the method is async void, no exception can reach the caller, so every failure is
        /// caught below and shown as a toast.
        /// </summary>
        async void HandleChangeEvent()
        {
            try
            {
                var events = await App.DataStorage.GetEvents();

                // With no stored events, they are downloaded and the list is read again; if it
                // is still empty, the error toast below is shown.
                if (events.Count == 0)
                {
                    await App.DataStorage.DownloadData(true);
                    events = await App.DataStorage.GetEvents();
                }

                // The lazy Select is enumerated once by Count() and again by ToArray().
                IEnumerable<string> eventNames = events.Select(x => x.WORKTITLE);

                if (eventNames.Count() != 0)
                {
                    var result = await Application.Current.MainPage.DisplayActionSheet(
                        "Events", "Cancel", null, eventNames.ToArray());

                    // Both "Cancel" and null mean no event was chosen. Otherwise the chosen title
                    // is what identifies the event for ChangeCurrentEvent.
                    if (result != "Cancel" && result != null)
                    {
                        // The continuation reads a.Exception, so a failed change neither throws
                        // here nor reaches the outer catch. It shows the toast instead, posted to
                        // the main thread because the continuation may run on another thread.
                        await App.DataStorage.ChangeCurrentEvent(result)
                            .ContinueWith(a =>
                            {
                                if (a.Exception == null)
                                {
                                    scheduleModel = new ScheduleModel();
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                {
                                    DependencyService.Get<IToast>().MakeToastLong("Connection Error");
                                });
                                }
                            });
                        // These notices are raised whether or not the change succeeded. After a
                        // failure, bindings read the unchanged model.
                        OnPropertyChanged("Schedule");
                        OnPropertyChanged("EventName");
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DependencyService.Get<IToast>().MakeToastLong("Connection Error");
                    });
                }
            }
            catch (Exception)
            {
                Device.BeginInvokeOnMainThread(() => DependencyService.Get<IToast>().MakeToastLong("Connection Error"));
            }

        }
    }
}
