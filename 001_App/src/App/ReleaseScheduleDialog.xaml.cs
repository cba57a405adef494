/*
 * Collects a release channel and either an immediate or a scheduled patch window through a modal
 * dialog. LoadSchedule fills the date pickers, hour and minute boxes and period combos from the
 * current local time, with the end set 30 minutes later. The OK button runs CloseWindow, which
 * calls GetReleaseWindowAllocationValid to rebuild StartTime and EndTime from those controls and
 * turns its result into a confirmation or an error message. The channel follows the channel
 * combo's selected index and is read through GetChannel.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App
{
    /// <summary>
    /// Interaction logic for ReleaseScheduleDialog.xaml
    /// </summary>
    internal sealed partial class ReleaseScheduleDialog : ModernDialog
    {
        /// <summary>
        /// Public fields that only GetReleaseWindowAllocationValid writes. They keep their default
        /// values in immediate mode, and StartTime can already be set when the end fields later
        /// fail validation.
        /// </summary>
        public DateTime StartTime;
        public DateTime EndTime;
        private ReleaseChannel channel;

        public ReleaseScheduleDialog()
        {
            InitializeComponent();

            var buttons = new List<Button>();
            var closeButton = new Button()
            {
                Content = "OK"
            };
            // The command can always execute, so whether the dialog closes is decided inside
            // CloseWindow after validation.
            closeButton.Command = new RelayCommand(param => CloseWindow(), param => true);

            buttons.Add(closeButton);

            // The base dialog's cancel button is kept next to the custom OK button, so Buttons
            // holds exactly these two.
            buttons.Add(this.CancelButton);
            this.Buttons = buttons;

            // Both separators use the current culture's time separator, so the hour and minute
            // boxes read like a local time, for example ":" in en-US.
            StartSeparatorText.Text = EndSeparatorText.Text = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
        }

        public ReleaseChannel GetChannel()
        {
            return channel;
        }

        private void SetChannel(ReleaseChannel value)
        {
            channel = value;
        }

        private void ChannelCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 maps to Stable and 1 to Beta. Every other index, including -1 when nothing
            // is selected, falls through to Certified.
            if (ChannelCombo.SelectedIndex == 0)
            {
                SetChannel(ReleaseChannel.Stable);
                return;
            }

            if (ChannelCombo.SelectedIndex == 1)
            {
                SetChannel(ReleaseChannel.Beta);
                return;
            }

            SetChannel(ReleaseChannel.Certified);
        }

        private void CloseWindow()
        {
            // Only the Valid result can close the window: FinalResult takes the user's answer and
            // Close runs only when the answer is yes. The error results show a message and leave
            // the dialog open for correction.
            switch (GetReleaseWindowAllocationValid())
            {
                case ValidationResult.Valid:
                    {
                        bool result = MessageBoxes.Confirm(
                            this.Title, "Patch with provided schedule already exists.",
                            System.Windows.MessageBoxImage.Question);
                        this.FinalResult = result;
                        if (result)
                        {
                            this.Close();
                        }
                        break;
                    }
                case ValidationResult.InValidDatetime:
                    MessageBoxes.Show("Invalid datetime format. Please provide proper date and time.", System.Windows.MessageBoxImage.Error);
                    break;
                case ValidationResult.InValidEndDateRange:
                    MessageBoxes.Show("Patch End time must be later than the patch start time.", System.Windows.MessageBoxImage.Error);
                    break;
                case ValidationResult.InValidTimeWindow:
                    MessageBoxes.Show("Patch start and end time window must be at least 30 minutes apart.", System.Windows.MessageBoxImage.Error);
                    break;
                default:
                    break;
            }
        }

        private void PreviewTextBox(object sender, TextCompositionEventArgs e)
        {
            // Typed text that contains any non-digit is marked handled and so never reaches the
            // box. Empty or oversized entries are still possible, and the int.Parse calls in
            // validation catch them.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        public void LoadSchedule(bool isSchedulingPatch)
        {
            DateTime now = DateTime.Now;
            this.StartDatePicker.SelectedDate = now;
            this.StartHourBox.Text = now.Hour.ToString();
            this.StartMinuteBox.Text = now.Minute.ToString();

            // The default end equals the minimum allowed window. AddMinutes can roll past
            // midnight, for example 23:45 becomes 00:15, and EndDatePicker then gets the next day.
            DateTime patchReleaseEndDateTime = now.AddMinutes(30);
            this.EndDatePicker.SelectedDate = patchReleaseEndDateTime;
            this.EndHourBox.Text = patchReleaseEndDateTime.Hour.ToString();
            this.EndMinuteBox.Text = patchReleaseEndDateTime.Minute.ToString();


            // When the culture defines an AM designator, the period combos are shown and hours are
            // displayed in 12-hour form. For example, 14:05 selects index 1 and shows "2". Only
            // hours above 12 are reduced, so midnight shows "0" and noon shows "12".
            if (CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator.Length > 0)
            {
                this.EndPeriodCombo.Visibility = this.StartPeriodCombo.Visibility = Visibility.Visible;

                // The formatted "tt" designator is compared with the culture's AM text to choose
                // index 0 for AM or 1 for PM.
                if (now.ToString("tt") == CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator)
                {
                    this.StartPeriodCombo.SelectedIndex = 0;
                }
                else
                {
                    this.StartPeriodCombo.SelectedIndex = 1;

                    if (now.Hour > 12)
                    {
                        this.StartHourBox.Text = (now.Hour - 12).ToString();
                    }
                }

                if (patchReleaseEndDateTime.ToString("tt") == CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator)
                {
                    this.EndPeriodCombo.SelectedIndex = 0;
                }
                else
                {
                    this.EndPeriodCombo.SelectedIndex = 1;
                    if (patchReleaseEndDateTime.Hour > 12)
                    {
                        this.EndHourBox.Text = (patchReleaseEndDateTime.Hour - 12).ToString();
                    }
                }
            }
            else
            {
                this.EndPeriodCombo.Visibility =
                this.StartPeriodCombo.Visibility = Visibility.Hidden;
            }

            // When isSchedulingPatch is false, the schedule option is disabled and immediate mode
            // is forced.
            if (isSchedulingPatch)
            {
                ScheduleItem.IsEnabled = true;
                ScheduleItem.IsSelected = true;
            }
            else
            {
                ScheduleItem.IsEnabled = false;
                ImmediateItem.IsSelected = true;
            }
        }

        private ValidationResult GetReleaseWindowAllocationValid()
        {
            // Index 0 skips every time check and returns Valid, leaving StartTime and EndTime
            // untouched.
            if (ScheduleModeCombo.SelectedIndex == 0)
            {
                return ValidationResult.Valid;
            }

            if (!(this.StartDatePicker.SelectedDate != null && this.EndDatePicker.SelectedDate != null))
            {
                return ValidationResult.InValidDatetime;
            }

            DateTime releaseEndDate = this.EndDatePicker.SelectedDate.Value;
            DateTime releaseDate = this.StartDatePicker.SelectedDate.Value;

            // This compares only the picker values. Ordering of times within the window is left to
            // the 30-minute check at the end.
            if (releaseEndDate < releaseDate)
            {
                return ValidationResult.InValidEndDateRange;
            }

            DateTime currentDateTime = this.StartDatePicker.SelectedDate.Value;

            int hour = 0, minutes = 0;

            try
            {
                // int.Parse throws on empty, non-numeric or overflowing text. Each failure moves
                // focus to the offending box before returning.
                hour = int.Parse(this.StartHourBox.Text);
            }
            catch
            {
                this.StartHourBox.Focus();
                return ValidationResult.InValidDatetime;
            }

            try
            {
                minutes = int.Parse(this.StartMinuteBox.Text);
            }
            catch
            {
                this.StartMinuteBox.Focus();
                return ValidationResult.InValidDatetime;
            }

            // True when the culture has an AM designator, meaning the hour boxes hold 12-hour
            // values that still need converting.
            bool AM = CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator.Length > 0;
            if (AM)
            {
                // Trace: AM with 12 is rejected, so midnight must be entered as 0. PM with 12
                // stays 12 for noon, PM with 3 becomes 15, and any hour over 12 is rejected in
                // either period.
                if (this.StartPeriodCombo.SelectedIndex == 0 && hour > 11)
                {
                    this.StartHourBox.Focus();
                    return ValidationResult.InValidDatetime;
                }
                if (hour > 12)
                {
                    this.StartHourBox.Focus();
                    return ValidationResult.InValidDatetime;
                }

                if (this.StartPeriodCombo.SelectedIndex == 1 && hour < 12)
                {
                    hour += 12;
                }
            }

            try
            {
                // The DateTime constructor throws for an hour of 24 or more or minutes of 60 or
                // more, such as "75" minutes. That is reported as an invalid datetime, with focus
                // on the hour box.
                StartTime = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, hour, minutes, 0);
            }
            catch
            {
                this.StartHourBox.Focus();
                return ValidationResult.InValidDatetime;
            }

            // The end time is parsed and converted with the same rules as the start, using the end
            // controls.
            currentDateTime = this.EndDatePicker.SelectedDate.Value;
            hour = 0;
            minutes = 0;

            try
            {
                hour = int.Parse(this.EndHourBox.Text);
            }
            catch
            {
                this.EndHourBox.Focus();
                return ValidationResult.InValidDatetime;
            }

            try
            {
                minutes = int.Parse(this.EndMinuteBox.Text);
            }
            catch
            {
                this.EndMinuteBox.Focus();
                return ValidationResult.InValidDatetime;
            }
            if (AM)
            {
                if (this.EndPeriodCombo.SelectedIndex == 0 && hour > 11)
                {
                    this.EndHourBox.Focus();
                    return ValidationResult.InValidDatetime;
                }
                if (hour > 12)
                {
                    this.EndHourBox.Focus();
                    return ValidationResult.InValidDatetime;
                }

                if (this.EndPeriodCombo.SelectedIndex == 1 && hour < 12)
                {
                    hour += 12;
                }
            }

            try
            {
                EndTime = new DateTime(currentDateTime.Year, currentDateTime.Month, currentDateTime.Day, hour, minutes, 0);
            }
            catch
            {
                this.EndHourBox.Focus();
                return ValidationResult.InValidDatetime;
            }

            // This uses full date-times, so it catches both end-before-start on the same day and
            // short windows across midnight. For example, 23:50 to 00:15 the next day is 25
            // minutes and fails.
            if (EndTime.Subtract(StartTime).TotalMinutes < 30)
            {
                return ValidationResult.InValidTimeWindow;
            }

            return ValidationResult.Valid;

        }


        /// <summary>
        /// The numeric values are not in declaration order. CloseWindow switches on the names only,
        /// so the numbers carry no meaning here.
        /// </summary>
        private enum ValidationResult
        {
            Valid = 0,
            InValidDatetime = 2,
            InValidEndDateRange = 3,
            InValidTimeWindow = 1,
        }
    }
}
