using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace App.Views {

    /// <summary>
    /// Interaction logic for ScheduleDialog.xaml
    /// </summary>
    internal sealed partial class ScheduleDialog : ModernDialog
    {
        /// <summary>
        /// Both times start at DateTime.MinValue and are only filled in by GetDateTime when the
        /// "later" mode is chosen; with ModeBox at index 0 they keep their previous values.
        /// </summary>
        public DateTime StartTime = new DateTime();
        public DateTime EndTime = new DateTime();
        private ReleaseChannel m_Destination;
        public ScheduleDialog()
        {
            InitializeComponent();

            // The OK button runs Upload, which validates first and closes the dialog only after
            // the user confirms; the stock Cancel button is kept alongside it.
            List<Button> sButtons = new List<Button>();

            Button okButton = new Button();
            okButton.Content = ResourceStrings.blv(739782147);
            okButton.Command = new RelayCommand(o =>
            {
                Upload();
            }, o => true);

            sButtons.Add(okButton);
            sButtons.Add(CancelButton);

            Buttons = sButtons;

            // The separator follows the current culture so the hour and minute boxes read like a
            // normal time for the operator.
            StartSeparator.Text = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
            EndSeparator.Text = DateTimeFormatInfo.CurrentInfo.TimeSeparator;
        }

        public ReleaseChannel GetChannel()
        {
            return m_Destination;
        }

        private void SetDestination(ReleaseChannel dest)
        {
            m_Destination = dest;
        }

        /// <summary>
        /// Each invalid state shows its own error and leaves the dialog open; only a confirmed
        /// question sets FinalResult to true and closes it.
        /// </summary>
        private void Upload()
        {
            ScheduleStatus tCheck = GetDateTime();
            switch (tCheck)
            {
                case ScheduleStatus.Not_All_Set:
                    {
                        ShellApplication.Messages.ncg(ResourceStrings.blv(739791304), MessageBoxImage.Error);
                        break;
                    }
                case ScheduleStatus.Not_Complete:
                    {
                        ShellApplication.Messages.ncg(ResourceStrings.blv(739782194), MessageBoxImage.Error);
                        break;
                    }
                case ScheduleStatus.End_Time_Too_Short:
                    {
                        ShellApplication.Messages.ncg(ResourceStrings.blv(739791333), MessageBoxImage.Error);
                        break;
                    }
                default:
                    {
                        bool cont = ShellApplication.Messages.nci(Title, ResourceStrings.blv(739791288), MessageBoxImage.Question);
                        FinalResult = cont;
                        if (cont)
                        {
                            Close();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Any typed text matching the pattern is swallowed, because Handled stops it reaching the
        /// box. Only the start boxes are wired to this in the markup.
        /// </summary>
        private void PreviewTextInput1(object sender,TextCompositionEventArgs e)
        {
            Regex regex = new Regex(ResourceStrings.blv(739791207));
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// The end defaults to thirty minutes after now, which is exactly the shortest window
        /// GetDateTime accepts.
        /// </summary>
        public void ResetToNow(bool UseDate)
        {
            var now = DateTime.Now;
            StartDatePicker.SelectedDate = now;
            StartHourBox.Text = now.Hour.ToString();
            StartMinuteBox.Text = now.Minute.ToString();
            var endDate = now.Add(new TimeSpan(0, 30, 0));
            EndDatePicker.SelectedDate = endDate;
            EndHourBox.Text = endDate.Hour.ToString();
            EndMinuteBox.Text = endDate.Minute.ToString();
            // A non-empty AM designator is taken as the sign of a 12-hour culture; the same test
            // is repeated in GetDateTime, so both must change together.
            if (DateTimeFormatInfo.CurrentInfo.AMDesignator.Length != 0)
            {
                EndPeriodBox.Visibility = Visibility.Visible;
                StartPeriodBox.Visibility = Visibility.Visible;
                if (now.ToString(ResourceStrings.blv(739791121)) == DateTimeFormatInfo.CurrentInfo.AMDesignator)
                {
                    StartPeriodBox.SelectedIndex = 0;
                }
                else
                {
                    StartPeriodBox.SelectedIndex = 1;
                    // Hours are shown as 1 to 12 in PM. For example 15:40 shows as 3 with PM
                    // selected, and 12:10 stays 12.
                    if (now.Hour > 12)
                    {
                        StartHourBox.Text = (now.Hour - 12).ToString();
                    }
                }
                if (endDate.ToString(ResourceStrings.blv(739791121)) == DateTimeFormatInfo.CurrentInfo.AMDesignator)
                {
                    EndPeriodBox.SelectedIndex = 0;
                }
                else
                {
                    EndPeriodBox.SelectedIndex = 1;
                    if (endDate.Hour > 12)
                    {
                        EndHourBox.Text = (endDate.Hour - 12).ToString();
                    }
                }
            }
            else
            {
                EndPeriodBox.Visibility = Visibility.Hidden;
                StartPeriodBox.Visibility = Visibility.Hidden;
            }

            // When UseDate is false the "now" item of ModeBox is disabled and the "later" one is
            // selected, so the update has to be scheduled.
            if (UseDate)
            {
                NowItem.IsEnabled = true;
                NowItem.IsSelected = true;
            }
            else
            {
                NowItem.IsEnabled = false;
                LaterItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Index 0 of ModeBox skips every check. Otherwise the order matters: dates, start fields,
        /// end fields, then the thirty-minute length, and the first failure decides the status and
        /// focused box.
        /// </summary>
        private ScheduleStatus GetDateTime()
        {
            if (ModeBox.SelectedIndex == 0)
            {
                return ScheduleStatus.All_Good;
            }

            if (StartDatePicker.SelectedDate == null || EndDatePicker.SelectedDate == null)
            {
                return ScheduleStatus.Not_All_Set;
            }

            // This compares dates only; a same-day end before the start is caught later by the
            // length check.
            if (EndDatePicker.SelectedDate < StartDatePicker.SelectedDate)
            {
                return ScheduleStatus.Not_Complete;
            }

            var date = StartDatePicker.SelectedDate.Value;
            var hour = 0;
            var min = 0;

            try
            {
                hour = Int32.Parse(StartHourBox.Text);
            }
            catch
            {
                StartHourBox.Focus();
                return ScheduleStatus.Not_All_Set;
            }

            try
            {
                min = Int32.Parse(StartMinuteBox.Text);
            }
            catch
            {
                StartMinuteBox.Focus();
                return ScheduleStatus.Not_All_Set;
            }

            var is12hour = DateTimeFormatInfo.CurrentInfo.AMDesignator.Length != 0;

            if (is12hour)
            {
                // In 12-hour mode an AM hour must be 0 to 11 and any hour at most 12. A PM hour
                // below 12 gets 12 added, so 3 PM becomes 15 and 12 PM stays 12.
                if (StartPeriodBox.SelectedIndex == 0 && hour > 11)
                {
                    StartHourBox.Focus();
                    return ScheduleStatus.Not_All_Set;
                }
                if (hour > 12)
                {
                    StartHourBox.Focus();
                    return ScheduleStatus.Not_All_Set;
                }
                if (StartPeriodBox.SelectedIndex == 1 && hour < 12)
                {
                    hour += 12;
                }
            }

            // The DateTime constructor throws on an out-of-range hour or minute, such as minute
            // 75; that lands here and is reported as not set.
            try
            {
                StartTime = new DateTime(date.Year, date.Month, date.Day, hour, min, 0, 0);
            }
            catch
            {
                StartHourBox.Focus();
                return ScheduleStatus.Not_All_Set;
            }

            date = EndDatePicker.SelectedDate.Value;

            try
            {
                hour = Int32.Parse(EndHourBox.Text);
            }
            catch
            {
                EndHourBox.Focus();
                return ScheduleStatus.Not_All_Set;
            }

            try
            {
                min = Int32.Parse(EndMinuteBox.Text);
            }
            catch
            {
                EndMinuteBox.Focus();
                return ScheduleStatus.Not_All_Set;
            }

            if (is12hour)
            {
                if (EndPeriodBox.SelectedIndex == 0 && hour > 11)
                {
                    EndHourBox.Focus();
                    return ScheduleStatus.Not_All_Set;
                }
                if (hour > 12)
                {
                    EndHourBox.Focus();
                    return ScheduleStatus.Not_All_Set;
                }
                if (EndPeriodBox.SelectedIndex == 1 && hour < 12)
                {
                    hour += 12;
                }
            }

            try
            {
                EndTime = new DateTime(date.Year, date.Month, date.Day, hour, min, 0, 0);
            }
            catch
            {
                EndHourBox.Focus();
                return ScheduleStatus.Not_All_Set;
            }

            // Windows shorter than thirty minutes are refused. For example 10:00 to 10:29 gives 29
            // minutes and fails, while 10:00 to 10:30 passes.
            if (EndTime.Subtract(StartTime).TotalMinutes < 30)
            {
                return ScheduleStatus.End_Time_Too_Short;
            }

            return ScheduleStatus.All_Good;
        }

        /// <summary>
        /// Index 0 maps to Stable, 1 to Beta, and anything else, including -1 with no selection, to
        /// Certified.
        /// </summary>
        private void DestComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ChannelBox.SelectedIndex == 0)
            {
                SetDestination(ReleaseChannel.Stable);
            }
            else if (ChannelBox.SelectedIndex == 1)
            {
                SetDestination(ReleaseChannel.Beta);
            }
            else
            {
                SetDestination(ReleaseChannel.Certified);
            }
        }

        private enum ScheduleStatus
        {
            All_Good = 0,
            End_Time_Too_Short = 1,
            Not_All_Set = 2,
            Not_Complete = 3
        }
    }
}
