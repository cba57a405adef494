/*
 * Turns a multi-value binding into one status string. CreateResult checks the bound values,
 * returns null if any is still unset or the set has the wrong shape, and otherwise fills a
 * ConverterResult with flags and three texts. The converter parameter chooses which text set is
 * used and whether the license rule runs. Convert then picks one text by a fixed priority.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

internal sealed class AccountStatusConverter : IMultiValueConverter
{
    /// <summary>
    /// The six texts are resolved once per type: the first three serve the PrimaryStatus parameter,
    /// the last three serve any other parameter.
    /// </summary>
    private static readonly string PrimaryActiveText = ResourceStrings.GetString(739787789);
    private static readonly string PrimaryCurrentUserText = ResourceStrings.GetString(739788763);
    private static readonly string PrimaryFallbackText = ResourceStrings.GetString(739788768);
    private static readonly string OtherActiveText = ResourceStrings.GetString(739788726);
    private static readonly string OtherCurrentUserText = ResourceStrings.GetString(739788635);
    private static readonly string OtherFallbackText = ResourceStrings.GetString(739788671);

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // A null result leaves the binding without a value until all sources have loaded.
        ConverterResult status = CreateResult(values, parameter);
        if (status is null)
        {
            return null;
        }
        else
        {
            // Priority is active, then current user, then restricted, then fallback: with active
            // true and current user true the primary text wins, and restricted only shows when
            // neither earlier flag is set.
            if (status.IsActive())
                return status.GetPrimaryText();
            else if (status.IsCurrentUser())
                return status.GetSecondaryText();
            else if (status.IsRestricted())
                return status.MissingLicenseMessage;
            else
                return status.GetFallbackMessage();
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        // The binding is one-way; writing back always throws.
        throw new NotSupportedException();
    }

    private static ConverterResult CreateResult(object[] values, object parameter)
    {
        // A non-string parameter throws InvalidCastException here.
        string str = (string)parameter;

        // If true then something is still loading so do not update
        if (values.Any((object o) => o == DependencyProperty.UnsetValue) || !HasExpectedValues(values))
            return null;

        ConverterResult result = new ConverterResult();
        result.SetIsActive((bool)values[0]);
        // Plain string equality, so the name must match case and all.
        result.SetIsCurrentUser((string)values[1] == App.Views.ShellApplication.Manager.UserName);
        // Starts false; only the LicensedStatus branch below can turn it on.
        result.SetIsRestricted(false);

        if (str == App.Views.BindNames.PrimaryStatus)
        {
            result.SetPrimaryText(PrimaryActiveText);
            result.SetSecondaryText(PrimaryCurrentUserText);
            result.SetFallbackMessage(PrimaryFallbackText);
        }
        else
        {
            result.SetPrimaryText(OtherActiveText);
            result.SetSecondaryText(OtherCurrentUserText);
            result.SetFallbackMessage(OtherFallbackText);
        }

        if (str == App.Views.BindNames.LicensedStatus)
        {
            // Indices 2 to 4 exist only in the five-value shape, so the LicensedStatus parameter
            // needs a five-value binding; with two values the read of values[2] throws
            // IndexOutOfRangeException.
            bool SettingsLoaded = (bool)values[2];
            bool LicenseValid = (bool)values[3];

            // Example: active false, settings loaded false, license valid true gives restricted,
            // so Convert returns the message from values[4], unless the current-user check matched
            // first.
            result.SetIsRestricted(!result.IsActive() &&!SettingsLoaded && LicenseValid);
            result.MissingLicenseMessage = (string)values[4];
        }

        return result;
    }

    private static bool HasExpectedValues(object[] values)
    {
        // Accepts exactly two shapes: (bool, string) or (bool, string, bool, bool, string); a null
        // item fails the is test and rejects the whole set.
        return values.Length == 2 && values[0] is bool && values[1] is string ||
                   values.Length == 5 && values[0] is bool && values[1] is string && values[2] is bool && values[3] is bool && values[4] is string;
    }

    /// <summary>
    /// Mutable holder that CreateResult fills and Convert reads once; it is not kept between calls.
    /// </summary>
    private sealed class ConverterResult
    {
        private bool isActive;
        private bool isCurrentUser;
        private bool isRestricted;
        private string primaryText;
        private string secondaryText;
        private string missingLicenseMessage;
        private string fallbackMessage;

        public bool IsActive()
        {
            return this.isActive;
        }

        public void SetIsActive(bool value)
        {
            this.isActive = value;
        }

        public bool IsCurrentUser()
        {
            return this.isCurrentUser;
        }

        public void SetIsCurrentUser(bool value)
        {
            this.isCurrentUser = value;
        }

        public bool IsRestricted()
        {
            return this.isRestricted;
        }

        public void SetIsRestricted(bool value)
        {
            this.isRestricted = value;
        }

        public string GetPrimaryText()
        {
            return this.primaryText;
        }

        public void SetPrimaryText(string value)
        {
            this.primaryText = value;
        }

        public string GetSecondaryText()
        {
            return this.secondaryText;
        }

        public void SetSecondaryText(string value)
        {
            this.secondaryText = value;
        }

        public string MissingLicenseMessage
        {
            get
            {
                return this.missingLicenseMessage;
            }
            set
            {
                this.missingLicenseMessage = value;
            }
        }

        public string GetFallbackMessage()
        {
            return this.fallbackMessage;
        }

        public void SetFallbackMessage(string value)
        {
            this.fallbackMessage = value;
        }
    }
}
