/*
 * Collects a start and end date-time from date pickers and hour and minute text boxes, validates
 * them, and asks for confirmation before closing. ResetFields fills the fields with the current
 * time and an end 30 minutes later. It switches to 12-hour display when the current culture has an
 * AM designator. Pressing Apply runs checkDateTimeInputs, which writes the parsed values into
 * StartDate and EndDate. A failed check can leave StartDate updated while EndDate keeps its old
 * value, so the fields are only consistent after a successful Apply.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AdminAudit
{
    /// <summary>
    /// Interaction logic for AutoEnroll002B.xaml
    /// </summary>
    internal sealed partial class DateRangeDialog : ModernDialog
    {
        /// <summary>
        /// Written only by checkDateTimeInputs for a custom range; when RangeTypeCombo is at index
        /// 0 both keep whatever values they already had.
        /// </summary>
        public DateTime StartDate;
        public DateTime EndDate;

        public DateRangeDialog()
        {
            InitializeComponent();

            List<Button> buttons = new List<Button>();

            Button ApplyButton = new Button();
            ApplyButton.Content = "Common_Button_Apply";
            // The can-execute delegate always returns true, so Apply stays clickable and
            // validation happens only when it is clicked.
            ApplyButton.Command = new RelayCommand(o => ApplyButton_Click(), o => true);
            buttons.Add(ApplyButton);

            buttons.Add(CancelButton);
            Buttons = buttons;
            // The label between the hour and minute boxes uses the culture's own time separator.
            StartSeparator.Text = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
            EndSeparator.Text = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
        }

        private void ApplyButton_Click()
        {
            ValidationResult check = checkDateTimeInputs();

            switch (check)
            {
                case ValidationResult.OK:
                    // Only a fully valid range reaches this prompt; its boolean answer becomes
                    // FinalResult, and the dialog closes only on true, so declining leaves it open
                    // for edits.
                    bool result = MessageService.ShowConfirm(Title, "Enrollment_2_View_Message_HelpdeskTest", MessageBoxImage.Question);
                    FinalResult = result;
                    if (result)
                        Close();
                    break;
                case ValidationResult.Error_InvalidInput_Duration:
                case ValidationResult.Error_InvalidInput_Time:
                case ValidationResult.Error_InvalidInput_StartEnd:
                    // All three failure kinds share one message; for parse and hour-range
                    // failures, checkDateTimeInputs has already moved focus to the offending box.
                    MessageService.ShowError("Message_InvalidInput", MessageBoxImage.Error);
                    break;
            }
        }

        private void InputField_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marks any keystroke whose text is not exactly one digit as handled, so letters,
            // signs and separators typed into the boxes are dropped.
            Regex regex = new Regex(@"^[0-9]$");
            e.Handled = !regex.IsMatch(e.Text);
        }

        public void ResetFields(bool change)
        {
            int hour;
            int minute;

            DateTime dateTime = DateTime.Now;
            StartDatePicker.SelectedDate = dateTime;
            hour = dateTime.Hour;
            StartHourBox.Text = hour.ToString();
            minute = dateTime.Minute;
            StartMinuteBox.Text = minute.ToString();

            // The end defaults to 30 minutes after the start, the smallest duration
            // checkDateTimeInputs accepts; adding to the full DateTime carries past midnight, e.g.
            // 23:45 gives an end of 00:15 on the next day.
            DateTime endtime = dateTime.Add(new TimeSpan(0, 30, 0));
            EndDatePicker.SelectedDate = endtime;
            hour = endtime.Hour;
            EndHourBox.Text = hour.ToString();
            minute = endtime.Minute;
            EndMinuteBox.Text = minute.ToString();

            //AM PM
            if (CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator.Length > 0)
            {
                StartAmPmCombo.Visibility = Visibility.Visible;
                EndAmPmCombo.Visibility = Visibility.Visible;
                // For 12-hour cultures the 24-hour values written above are reworked: e.g. 14:45
                // selects PM (index 1) and shows 2, while 12:10 keeps 12 because only hours over
                // 12 are reduced.
                if (dateTime.ToString("tt") == CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator)
                    StartAmPmCombo.SelectedIndex = 0;
                else
                {
                    StartAmPmCombo.SelectedIndex = 1;
                    if (dateTime.Hour > 12)
                        StartHourBox.Text = (dateTime.Hour - 12).ToString();
                }

                if (endtime.ToString("tt") == CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator)
                    EndAmPmCombo.SelectedIndex = 0;
                else
                {
                    EndAmPmCombo.SelectedIndex = 1;
                    if (endtime.Hour > 12)
                        EndHourBox.Text = (endtime.Hour - 12).ToString();
                }
            }
            else
            {
                StartAmPmCombo.Visibility = Visibility.Hidden;
                EndAmPmCombo.Visibility = Visibility.Hidden;
            }

            // true enables and selects the custom range item; false disables it and selects the
            // default item instead.
            if (change)
            {
                CustomRangeItem.IsEnabled = true;
                CustomRangeItem.IsSelected = true;
            }
            else
            {
                CustomRangeItem.IsEnabled = false;
                DefaultRangeItem.IsSelected = true;
            }
        }

        private ValidationResult checkDateTimeInputs()
        {
            //0 OK
            //1 START END lessthen 30
            //2 Wrong Input
            //3 time horizon

            if (RangeTypeCombo.SelectedIndex == 0)
                return ValidationResult.OK;

            // A cleared date picker fails before any text is parsed.
            if (StartDatePicker.SelectedDate == null || EndDatePicker.SelectedDate == null)
                return ValidationResult.Error_InvalidInput_Time;

            // Compares the picked dates only; order within the same day is settled later by the
            // 30-minute check.
            if (EndDatePicker.SelectedDate.Value < StartDatePicker.SelectedDate.Value)
                return ValidationResult.Error_InvalidInput_StartEnd;

            DateTime inputDay = StartDatePicker.SelectedDate.Value;

            int hour = 0, minute = 0;
            try { hour = int.Parse(StartHourBox.Text); }
            catch { StartHourBox.Focus(); return ValidationResult.Error_InvalidInput_Time; }

            try { minute = int.Parse(StartMinuteBox.Text); }
            catch { StartMinuteBox.Focus(); return ValidationResult.Error_InvalidInput_Time; }

            bool hasAMPM = CultureInfo.CurrentCulture.DateTimeFormat.AMDesignator.Length > 0;

            if (hasAMPM)
            {
                // In AM mode the hour must be 0–11, so an AM hour of 12 is rejected; in either
                // mode anything above 12 fails; PM hours below 12 get 12 added, e.g. 3 PM becomes
                // 15 while 12 PM stays 12.
                if ((StartAmPmCombo.SelectedIndex == 0) && (hour > 11))
                {
                    StartHourBox.Focus();
                    return ValidationResult.Error_InvalidInput_Time;
                }

                if (hour > 12)
                {
                    StartHourBox.Focus();
                    return ValidationResult.Error_InvalidInput_Time;
                }

                if ((StartAmPmCombo.SelectedIndex == 1) && (hour < 12))
                    hour += 12;
            }

            // Out-of-range minutes such as 75 make the constructor throw; focus still goes to the
            // hour box.
            try { StartDate = new DateTime(inputDay.Year, inputDay.Month, inputDay.Day, hour, minute, 0, 0); }
            catch { StartHourBox.Focus(); return ValidationResult.Error_InvalidInput_Time; }

            // The end side repeats the same parsing and AM/PM rules on the end controls.
            inputDay =  EndDatePicker.SelectedDate.Value;
            hour = 0; minute = 0;
            try { hour = int.Parse(EndHourBox.Text); }
            catch { EndHourBox.Focus(); return ValidationResult.Error_InvalidInput_Time; }

            try { minute = int.Parse(EndMinuteBox.Text); }
            catch { EndMinuteBox.Focus(); return ValidationResult.Error_InvalidInput_Time; }

            if (hasAMPM)
            {
                if ((EndAmPmCombo.SelectedIndex == 0) && (hour > 11))
                {
                    EndHourBox.Focus();
                    return ValidationResult.Error_InvalidInput_Time;
                }

                if (hour > 12)
                {
                    EndHourBox.Focus();
                    return ValidationResult.Error_InvalidInput_Time; ;
                }

                if ((EndAmPmCombo.SelectedIndex == 1) && (hour < 12))
                    hour += 12;
            }

            try { EndDate = new DateTime(inputDay.Year, inputDay.Month, inputDay.Day, hour, minute, 0, 0); }
            catch { EndHourBox.Focus(); return ValidationResult.Error_InvalidInput_Time; }


            // Example: 14:00 to 14:20 is 20 minutes and fails; 14:00 to 14:30 passes because the
            // bound is inclusive.
            if (EndDate.Subtract(StartDate).TotalMinutes >= 30)
                return ValidationResult.OK;
            else
                return ValidationResult.Error_InvalidInput_Duration;
        }

        /// <summary>
        /// ApplyButton_Click matches these by name, so their numeric values do not change its
        /// behaviour.
        /// </summary>
        private enum ValidationResult
        {
             OK = 0,
             Error_InvalidInput_StartEnd = 3,
             Error_InvalidInput_Time = 2,
             Error_InvalidInput_Duration = 1
        }
    }
}
