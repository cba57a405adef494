/*
 * Keeps one user in the device tree as an editable view model. LoadUser copies a UserInfo into
 * paired fields: each Current* field keeps the loaded value, and its unprefixed partner holds the
 * edit in progress. EditUserApplyEnable compares the pairs to decide whether a save is possible,
 * SaveUser turns the differences into a UserUpdate with one changed-flag per field and sends it
 * through MessageService.Manager, and ResetChanges copies the loaded values back. Delete, rename,
 * edit and preview commands are built on first access and share always-true predicates cached in
 * PredicateCache. ApplyGroups links the node and its UserGroup objects in both directions, and the
 * preview dialog flow finds the picked item in the main tree by ID.
 */
namespace App.Devices {
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Windows;
	using System;
	using System.Windows.Input;
	using System.Windows.Threading;

internal sealed class UserNode : TreeItem
{
  private RelayCommand deleteCommand;
  private RelayCommand renameCommand;
  /// <summary>
  /// Non-null only while ShowPreviewDialog runs, so BindDialogItems can reach the dialog that is
  /// open at the moment.
  /// </summary>
  private dje_qEXZMCKMMWR2ERLLWLV8A3Z2UMTMLD6VV3UDUB54T5F3X44YASSWQ_ejd previewDialog;
  private RelayCommand previewDomainCommand;
  private bool isReference;
  private ObservableCollection<UserGroup> groups;
  private RelayCommand editUserCommand;
  private bool currentMustChangePasswordNextLogin;
  private bool mustChangePasswordNextLogin;
  /// <summary>
  /// Public backing field for CurrentExpirationTime. Writing it directly skips that setter's
  /// DateTime.MinValue-to-null mapping and its notification calls.
  /// </summary>
  public DateTime? CurrentExpirationValue;
  private DateTime? expirationTime;
  private bool isEmailActivated;
  private string currentFirstName;
  private string firstName;
  private string currentLastName;
  private string lastName;
  private string phone;
  private bool currentForceTwoFactorActivation;
  private bool forceTwoFactorActivation;
  private bool currentCanReceiveAssistanceRequest;
  private bool canReceiveAssistanceRequest;
  /// <summary>
  /// Password and ConfirmPassword start empty, so EditUserApplyEnable and SaveUser treat untouched
  /// password boxes as no password change.
  /// </summary>
  private string password = string.Empty;
  private string confirmPassword = string.Empty;
  private string currentEmail = string.Empty;
  private string email = string.Empty;
  private string currentPhone = string.Empty;

  public UserNode(UserInfo user, dje_qQ6V9NUABHL6S8JGH8BJ2ZLQLCPS6CEFRD774AT2R28CYEDJWLZC82CSR7LF2X9FKDQNT62666HXPD_ejd parent)
      : base(user.ihg, parent)
  {
    // Groups is created before LoadUser runs, so bindings and ApplyGroups never see a null
    // collection.
    this.groups = new ObservableCollection<UserGroup>();
    this.LoadUser(user);
  }

  public bool IsAdministratorViewDomainOperationLogs
  {
    get
    {
      return MessageService.Manager.IsAdministratorViewDomainOperationLogs;
    }
  }

  public override ICommand DeleteCommand
  {
    get
    {
      // The command is created on first access and reused after that.
      if (this.deleteCommand == null)
      {
        UserNode node = this;
        Action<object> execute = (parameter) =>
        {
          // An AccountID of 0 skips the self-check. Otherwise a user cannot delete the account
          // that matches their own ID; a message is shown and nothing else happens.
          if (MessageService.Manager.AccountID != 0)
          {
            if (MessageService.Manager.AccountID == node.ID)
            {
              MessageService.lqf.ltq(ResourceStrings.hzb(1128712139));
              return;
            }
          }

          // Without write permission on the parent folder, the delete is dropped silently with no
          // message.
          if (!node.IsAdministratorWriteUsers)
          {
            return;
          }

          // BeginInvoke queues the confirmation on the dispatcher returned by AppHost.fot(), so
          // the command handler returns before the question box appears.
          AppHost.fot().BeginInvoke(new Action(node.ConfirmDelete));
        };

        // The predicate is stored in a static field, so every UserNode shares one instance.
        // AllowDelete always returns true, so the button stays enabled and the checks above do the
        // gating.
        Predicate<object> canExecute = PredicateCache.DeleteCanExecute;
        if (canExecute == null)
        {
          canExecute = new Predicate<object>(PredicateCache.Instance.AllowDelete);
          PredicateCache.DeleteCanExecute = canExecute;
        }

        node.deleteCommand = new RelayCommand(execute, canExecute);
      }

      return this.deleteCommand;
    }
  }

  public override ICommand RenameCommand
  {
    get
    {
      if (this.renameCommand == null)
      {
        UserNode node = this;
        // Rename runs its own write-permission check, because AllowRename always returns true.
        Action<object> execute = new Action<object>(this.Rename);

        Predicate<object> canExecute = PredicateCache.RenameCanExecute;
        if (canExecute == null)
        {
          canExecute = new Predicate<object>(PredicateCache.Instance.AllowRename);
          PredicateCache.RenameCanExecute = canExecute;
        }

        node.renameCommand = new RelayCommand(execute, canExecute);
      }

      return this.renameCommand;
    }
  }

  public ICommand PreviewDomainCommand
  {
    get
    {
      if (this.previewDomainCommand == null)
      {
        UserNode node = this;
        Action<object> execute = new Action<object>(this.PreviewDomain);

        // AllowPreview always returns true, so previewing is never disabled by the command.
        Predicate<object> canExecute = PredicateCache.PreviewCanExecute;
        if (canExecute == null)
        {
          canExecute = new Predicate<object>(PredicateCache.Instance.AllowPreview);
          PredicateCache.PreviewCanExecute = canExecute;
        }

        node.previewDomainCommand = new RelayCommand(execute, canExecute);
      }

      return this.previewDomainCommand;
    }
  }

  public bool IsReference
  {
    get
    {
      return this.isReference;
    }

    set
    {
      this.isReference = value;
    }
  }

  public ObservableCollection<UserGroup> Groups
  {
    get
    {
      return this.groups;
    }
  }

  public ICommand EditUserCommand
  {
    get
    {
      if (this.editUserCommand == null)
      {
        UserNode node = this;
        Action<object> execute = new Action<object>(this.EditUser);

        // The edit predicate is a lambda that always returns true. Unlike Rename and Delete, the
        // EditUser path checks no write permission.
        Predicate<object> canExecute = PredicateCache.EditCanExecute;
        if (canExecute == null)
        {
          canExecute = new Predicate<object>(parameter => true);
          PredicateCache.EditCanExecute = canExecute;
        }

        node.editUserCommand = new RelayCommand(execute, canExecute);
      }

      return this.editUserCommand;
    }
  }

  private void SaveUser()
  {
    // newPassword stays null unless both boxes are filled and ko.dnv accepts the pair. A Password
    // with an empty ConfirmPassword therefore sends no password change and shows no message.
    string newPassword = null;
    DateTime expiration = DateTime.MinValue;
    if (!string.IsNullOrEmpty(this.Password))
    {
      if (!string.IsNullOrEmpty(this.ConfirmPassword))
      {
        // If ko.dnv rejects the pair, an error box is shown and nothing is sent.
        if (!ko.dnv(this.Password, this.ConfirmPassword))
        {
          MessageService.lqf.ltr(ResourceStrings.hzb(1128710496), MessageBoxImage.Hand);
          return;
        }

        newPassword = this.Password;
      }
    }

    bool expirationChanged = false;
    DateTime? newExpiration = this.ExpirationTime;
    DateTime? currentExpiration = this.CurrentExpirationTime;
    // A change is detected when exactly one side has a value, or when both have values that
    // differ. Clearing the date (for example, current 2030-01-01 and new null) sends
    // DateTime.MinValue with egf set to true.
    if (newExpiration.HasValue != currentExpiration.HasValue || (newExpiration.HasValue && newExpiration.GetValueOrDefault() != currentExpiration.GetValueOrDefault()))
    {
      currentExpiration = this.ExpirationTime;
      expiration = (currentExpiration.HasValue ? currentExpiration.GetValueOrDefault() : DateTime.MinValue);
      expirationChanged = true;
    }

    // The address is checked only when it differs from the loaded one, so an unchanged address is
    // never rejected here.
    if (this.EMail != this.CurrentEmail && !ko.dnw(this.EMail))
    {
      MessageService.lqf.ltr(ResourceStrings.hzb(1128675124), MessageBoxImage.Hand);
      return;
    }

    // Each edited field is sent as a pair: a flag that is true when the value differs from its
    // Current* partner, plus the new value. ega is always false. SaveUser does not copy the edits
    // into the Current* fields; in this class only LoadUser sets them.
    UserUpdate update = new UserUpdate
    {
      efz = this.ID,
      ega = false,
      egb = this.Name,
      egc = newPassword != null,
      ege = newPassword,
      egf = expirationChanged,
      egg = expiration,
      egh = this.EMail != this.CurrentEmail,
      egi = this.EMail,
      egj = this.FirstName != this.CurrentFirstName,
      egk = this.FirstName,
      egl = this.LastName != this.CurrentLastName,
      egm = this.LastName,
      egn = this.Phone != this.CurrentPhone,
      ego = this.Phone,
      egq = this.MustChangePasswordNextLogin,
      egp = this.MustChangePasswordNextLogin != this.CurrentMustChangePasswordNextLogin,
      egr = this.ForceTwoFactorActivation != this.CurrentForceTwoFactorActivation,
      egs = this.ForceTwoFactorActivation,
      egt = this.CanReceiveAssistanceRequest != this.CurrentCanReceiveAssistanceRequest,
      egu = this.CanReceiveAssistanceRequest
    };
    MessageService.Manager.may(MessageCode.UpdateUser, update);
  }

  public string Password
  {
    get
    {
      return this.password;
    }

    // The setter returns early when the value is unchanged. Otherwise it calls
    // __nc50d31763d424f9429cb242e twice, and the second call passes hzb(1128710473). Every setter
    // of a value that EditUserApplyEnable reads passes that same key.
    set
    {
      if (this.password != value)
      {
        this.password = value;
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128687444));
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
      }
    }
  }

  public string ConfirmPassword
  {
    get
    {
      return this.confirmPassword;
    }

    set
    {
      if (this.confirmPassword != value)
      {
        this.confirmPassword = value;
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710447));
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
      }
    }
  }

  public bool CurrentMustChangePasswordNextLogin
  {
    get
    {
      return this.currentMustChangePasswordNextLogin;
    }

    set
    {
      if (this.currentMustChangePasswordNextLogin == value)
      {
        return;
      }

      this.currentMustChangePasswordNextLogin = value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710457));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public bool MustChangePasswordNextLogin
  {
    get
    {
      return this.mustChangePasswordNextLogin;
    }

    set
    {
      if (this.mustChangePasswordNextLogin == value)
      {
        return;
      }

      this.mustChangePasswordNextLogin = value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710416));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public DateTime? CurrentExpirationTime
  {
    get
    {
      return this.CurrentExpirationValue;
    }

    set
    {
      DateTime? current = this.CurrentExpirationValue;
      if (current.HasValue == value.HasValue && (!current.HasValue || current.GetValueOrDefault() == value.GetValueOrDefault()))
      {
        return;
      }

      // A DateTime.MinValue input is stored as null, so "no expiration" always has one form. The
      // equality test runs before this mapping: going from null to MinValue still stores null and
      // still makes both calls.
      this.CurrentExpirationValue = (value.HasValue && value.GetValueOrDefault() == DateTime.MinValue) ? null : value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128711886));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public DateTime? ExpirationTime
  {
    get
    {
      return this.expirationTime;
    }

    set
    {
      DateTime? current = this.expirationTime;
      if (current.HasValue == value.HasValue && (!current.HasValue || current.GetValueOrDefault() == value.GetValueOrDefault()))
      {
        return;
      }

      // Uses the same MinValue-to-null rule as CurrentExpirationTime, so ExpirationTime and
      // CurrentExpirationTime can be compared directly in SaveUser and EditUserApplyEnable.
      this.expirationTime = (value.HasValue && value.GetValueOrDefault() == DateTime.MinValue) ? null : value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128711890));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public string CurrentEmail
  {
    get
    {
      return this.currentEmail;
    }

    set
    {
      if (this.currentEmail == value)
      {
        return;
      }

      this.currentEmail = value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128711869));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public string EMail
  {
    get
    {
      return this.email;
    }

    // This setter makes four calls to __nc50d31763d424f9429cb242e, more than the other setters.
    // IsEmailChanged and IsValidEmailAddress are derived from EMail and are not stored.
    set
    {
      if (this.email != value)
      {
        this.email = value;
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128687424));
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128675306));
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128661931));
      }
    }
  }

  public bool IsEmailChanged
  {
    get
    {
      return this.EMail != this.CurrentEmail;
    }
  }

  /// <summary>
  /// IsEmailActivated has no edited partner and is not part of the UserUpdate. In this class it is
  /// only set by LoadUser, and its setter does not pass key 1128710473.
  /// </summary>
  public bool IsEmailActivated
  {
    get
    {
      return this.isEmailActivated;
    }

    set
    {
      if (this.isEmailActivated != value)
      {
        this.isEmailActivated = value;
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128675244));
      }
    }
  }

  public string CurrentFirstName
  {
    get
    {
      return this.currentFirstName;
    }

    set
    {
      if (this.currentFirstName == value)
      {
        return;
      }

      this.currentFirstName = value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128675253));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128675230));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public string FirstName
  {
    get
    {
      return this.firstName;
    }

    set
    {
      if (this.firstName != value)
      {
        this.firstName = value;
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128675176));
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
      }
    }
  }

  public string CurrentLastName
  {
    get
    {
      return this.currentLastName;
    }

    set
    {
      if (this.currentLastName == value)
      {
        return;
      }

      this.currentLastName = value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128675192));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128675230));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public string LastName
  {
    get
    {
      return this.lastName;
    }

    set
    {
      if (this.lastName != value)
      {
        this.lastName = value;
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128675138));
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
      }
    }
  }

  public string UserDisplayName
  {
    get
    {
      // Uses the loaded names, not the edited ones. If either name is not blank, the two are
      // joined with the resource separator; a null half becomes an empty string. For example,
      // first name "A" and last name null gives "A" plus the separator. If both are blank, the
      // method falls back to Name.
      if (!string.IsNullOrWhiteSpace(this.CurrentFirstName) || !string.IsNullOrWhiteSpace(this.CurrentLastName))
      {
        return this.CurrentFirstName + ResourceStrings.hzb(1128683913) + this.CurrentLastName;
      }

      return this.Name;
    }
  }

  public string CurrentPhone
  {
    get
    {
      return this.currentPhone;
    }

    set
    {
      if (this.currentPhone == value)
      {
        return;
      }

      this.currentPhone = value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128675155));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public string Phone
  {
    get
    {
      return this.phone;
    }

    set
    {
      if (this.phone != value)
      {
        this.phone = value;
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128675104));
        this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
      }
    }
  }

  public bool CurrentForceTwoFactorActivation
  {
    get
    {
      return this.currentForceTwoFactorActivation;
    }

    set
    {
      if (this.currentForceTwoFactorActivation == value)
      {
        return;
      }

      this.currentForceTwoFactorActivation = value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128711818));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public bool ForceTwoFactorActivation
  {
    get
    {
      return this.forceTwoFactorActivation;
    }

    set
    {
      if (this.forceTwoFactorActivation == value)
      {
        return;
      }

      this.forceTwoFactorActivation = value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128711780));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public bool CurrentCanReceiveAssistanceRequest
  {
    get
    {
      return this.currentCanReceiveAssistanceRequest;
    }

    set
    {
      if (this.currentCanReceiveAssistanceRequest == value)
      {
        return;
      }

      this.currentCanReceiveAssistanceRequest = value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128711749));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public bool CanReceiveAssistanceRequest
  {
    get
    {
      return this.canReceiveAssistanceRequest;
    }

    set
    {
      if (this.canReceiveAssistanceRequest == value)
      {
        return;
      }

      this.canReceiveAssistanceRequest = value;
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128711740));
      this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128710473));
    }
  }

  public bool IsValidEmailAddress
  {
    get
    {
      return ko.dnw(this.EMail);
    }
  }

  public bool EditUserApplyEnable
  {
    get
    {
      // Passwords pass when both boxes are empty or when ko.dnv accepts the pair.
      bool passwordValid = (string.IsNullOrEmpty(this.Password) && string.IsNullOrEmpty(this.ConfirmPassword)) || ko.dnv(this.Password, this.ConfirmPassword);
      // An unchanged address always passes; a changed one must be accepted by ko.dnw.
      bool emailValid = this.EMail == this.CurrentEmail || ko.dnw(this.EMail);
      bool changed;
      // Any password text or email change counts as a change by itself. Otherwise every other
      // edited/Current pair is compared, using the same expiration test as SaveUser.
      if (string.IsNullOrEmpty(this.Password) && string.IsNullOrEmpty(this.ConfirmPassword) && this.EMail == this.CurrentEmail)
      {
        DateTime? newExpiration = this.ExpirationTime;
        DateTime? currentExpiration = this.CurrentExpirationTime;
        bool expirationChanged = newExpiration.HasValue != currentExpiration.HasValue || (newExpiration.HasValue && newExpiration.GetValueOrDefault() != currentExpiration.GetValueOrDefault());
        changed = expirationChanged || this.FirstName != this.CurrentFirstName || this.LastName != this.CurrentLastName || this.Phone != this.CurrentPhone || this.MustChangePasswordNextLogin != this.CurrentMustChangePasswordNextLogin || this.ForceTwoFactorActivation != this.CurrentForceTwoFactorActivation || this.CanReceiveAssistanceRequest != this.CurrentCanReceiveAssistanceRequest;
      }
      else
      {
        changed = true;
      }

      // The non-short-circuit & evaluates all three values. For example, if only Phone was edited
      // and both password boxes are empty, all three are true and Apply is enabled.
      return passwordValid & emailValid & changed;
    }
  }

  /// <summary>
  /// Goes through the public setters, so each reverted field makes its notification calls. Password
  /// and ConfirmPassword are not cleared here.
  /// </summary>
  public void ResetChanges()
  {
    this.EMail = this.CurrentEmail;
    this.FirstName = this.CurrentFirstName;
    this.LastName = this.CurrentLastName;
    this.Phone = this.CurrentPhone;
    this.ExpirationTime = this.CurrentExpirationTime;
    this.MustChangePasswordNextLogin = this.CurrentMustChangePasswordNextLogin;
    this.ForceTwoFactorActivation = this.CurrentForceTwoFactorActivation;
    this.CanReceiveAssistanceRequest = this.CurrentCanReceiveAssistanceRequest;
  }

  public override void ApplyChanges()
  {
    // Makes the same call with the same key as the end of LoadUser.
    this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128669660));
    if (this.IsAdministratorWriteUsers)
    {
      // Both requests are sent only when the parent folder grants write permission.
      MessageService.Manager.mba(this.ID);
      MessageService.Manager.mbc(this.ID);
    }
  }

  public bool IsAdministratorWriteUsers
  {
    get
    {
      // Permission comes from the folder above the parent. When there is no such folder, the
      // result is false, which also disables Delete, Rename and the writable icon.
      UserFolder parentFolder = this.ParentFolder;
      if (parentFolder == null)
      {
        return false;
      }

      return parentFolder.IsAdministratorWriteUsers;
    }
  }

  public UserFolder ParentFolder
  {
    get
    {
      // ParentFolder is found only when Parent has the same type as the constructor's parent
      // argument; any other parent gives null.
      if (this.Parent is dje_qQ6V9NUABHL6S8JGH8BJ2ZLQLCPS6CEFRD774AT2R28CYEDJWLZC82CSR7LF2X9FKDQNT62666HXPD_ejd)
      {
        return (this.Parent as dje_qQ6V9NUABHL6S8JGH8BJ2ZLQLCPS6CEFRD774AT2R28CYEDJWLZC82CSR7LF2X9FKDQNT62666HXPD_ejd).ParentFolder;
      }

      return null;
    }
  }

  public string ImagePath
  {
    get
    {
      // The icon depends on write permission on the parent folder, so it follows ParentFolder.
      if (this.IsAdministratorWriteUsers)
      {
        return ResourceStrings.hzb(1128711706);
      }

      return ResourceStrings.hzb(1128712165);
    }
  }

  public void LoadUser(UserInfo user)
  {
    this.Name = user.ihi;
    // A DateTime.MinValue from the server becomes null through the CurrentExpirationTime setter.
    // ExpirationTime is then copied from that result, so both start equal.
    this.CurrentExpirationTime = new DateTime?(user.ihj);
    this.ExpirationTime = this.CurrentExpirationTime;
    // Each pair receives one value, so EditUserApplyEnable finds nothing changed right after a
    // load.
    this.EMail = (this.CurrentEmail = user.ihk);
    this.IsEmailActivated = user.ihl;
    this.FirstName = (this.CurrentFirstName = user.ihm);
    this.LastName = (this.CurrentLastName = user.ihn);
    this.Phone = (this.CurrentPhone = user.iho);
    // The order is reversed here, with the edited field set first, but both end up equal.
    this.CurrentMustChangePasswordNextLogin = (this.MustChangePasswordNextLogin = user.ihp);
    this.CurrentForceTwoFactorActivation = (this.ForceTwoFactorActivation = user.ihq);
    this.CurrentCanReceiveAssistanceRequest = (this.CanReceiveAssistanceRequest = user.ihr);
    this.__nc50d31763d424f9429cb242e(ResourceStrings.hzb(1128669660));
  }

  public void ApplyGroups(List<amc> groupInfos)
  {
    // Groups is cleared before the folder lookup, so a failed lookup leaves the node with no
    // groups.
    this.Groups.Clear();
    UserFolder folder = this.eqw() as UserFolder;
    if (folder == null)
    {
      return;
    }

    // Each entry reuses an existing UserGroup found by isi and refreshes it with jrm. If none
    // exists, a UserGroup is created in the folder found by isj and added through kfz.
    foreach (amc groupInfo in groupInfos)
    {
      UserGroup group = folder.ews<UserGroup>(groupInfo.isi);
      if (group == null)
      {
        UserFolder groupFolder = folder.ews<UserFolder>(groupInfo.isj);
        if (groupFolder != null)
        {
          group = new UserGroup(groupInfo, groupFolder.kef);
          groupFolder.kfz(group);
        }
        else
        {
          // When neither the group nor its folder is found, MessageService.Manager.lzs(0) is
          // called and the loop stops. Groups added before this entry stay in place.
          MessageService.Manager.lzs(0);
          return;
        }
      }
      else
      {
        group.jrm(groupInfo);
      }

      // Groups gets the group for every entry, so duplicate entries in groupInfos add the same
      // group twice. The IndexOf test keeps this node in group.Users only once, even across
      // repeated ApplyGroups calls.
      this.Groups.Add(group);
      if (group.Users.IndexOf(this) < 0)
      {
        group.Users.Add(this);
      }
    }
  }

  public void BindDialogItems(ObservableCollection<TreeItem> items)
  {
    // Items that arrive when no preview dialog is open are dropped.
    if (this.previewDialog == null)
    {
      return;
    }

    this.previewDialog.ItemsSource = items;
    this.previewDialog.IsReady = true;
  }

  private void ConfirmDelete()
  {
    // The ID is passed to MessageService.Manager.lyo only when lts returns true for the question
    // box.
    if (MessageService.lqf.lts(ResourceStrings.hzb(1128712106), ResourceStrings.hzb(1128712120), MessageBoxImage.Question))
    {
      MessageService.Manager.lyo(this.ID);
    }
  }

  private void Rename(object parameter)
  {
    if (!this.IsAdministratorWriteUsers)
    {
      return;
    }

    // The current Name and the number 90 are passed to rp.etg. The result of
    // __ne12db263f25566424d74c9f5 is sent with the ID only when __nfb8bea4305e266bf7eef8262
    // returns true.
    qd renameDialog = rp.etg(this.Name, 90);
    if (renameDialog.__nfb8bea4305e266bf7eef8262())
    {
      MessageService.Manager.lyv(this.ID, renameDialog.__ne12db263f25566424d74c9f5());
    }
  }

  private void PreviewDomain(object parameter)
  {
    Dispatcher dispatcher = AppHost.fot();
    UserNode node = this;
    // BeginInvoke queues ShowPreviewDialog, so the command returns before the modal dialog starts.
    DispatcherOperation dispatcherOperation = dispatcher.BeginInvoke(new Action(node.ShowPreviewDialog));
  }

  private void ShowPreviewDialog()
  {
    // The field is assigned before gix is called and before the modal ShowDialog, so
    // BindDialogItems can fill this dialog while it is open.
    this.previewDialog = new dje_qEXZMCKMMWR2ERLLWLV8A3Z2UMTMLD6VV3UDUB54T5F3X44YASSWQ_ejd();
    MessageService.Manager.ServerProtocol.gix(this.ID);
    this.previewDialog.Title = string.Format(ResourceStrings.hzb(1128712056), this.Name);
    this.previewDialog.ShowDialog();
    // Navigation happens only when FinalResult is true and an item was picked.
    if (this.previewDialog.FinalResult == true && this.previewDialog.SelectedItem != null)
    {
      TreeItem selectedItem = this.previewDialog.SelectedItem;
      TreeItem root = this.eqw() as TreeItem;
      if (root == null)
      {
        return;
      }

      TreeItem target = null;
      // A picked item of the constructor's parent type ends the method here without navigating.
      if (selectedItem is dje_qQ6V9NUABHL6S8JGH8BJ2ZLQLCPS6CEFRD774AT2R28CYEDJWLZC82CSR7LF2X9FKDQNT62666HXPD_ejd)
      {
        return;
      }

      // The picked item is looked up again by its ID and the same type in the main tree, so the
      // main tree's own object is selected rather than the dialog's copy.
      if (selectedItem is UserFolder)
      {
        target = root.ews<UserFolder>(selectedItem.ID);
      }
      else if (selectedItem is DeviceItem)
      {
        target = root.ews<DeviceItem>(selectedItem.ID);
      }
      else if (selectedItem is UserNode)
      {
        target = root.ews<UserNode>(selectedItem.ID);
      }
      else if (selectedItem is UserGroup)
      {
        target = root.ews<UserGroup>(selectedItem.ID);
      }
      else if (selectedItem is dje_q5CU87567Y56KU68FXN9RABS8T6AATE59VPEZLEN6K7Q9MD3A2JRWFAZRCLKQ9BYCYH6VTSFPME8QS_ejd)
      {
        target = root.ews<dje_q5CU87567Y56KU68FXN9RABS8T6AATE59VPEZLEN6K7Q9MD3A2JRWFAZRCLKQ9BYCYH6VTSFPME8QS_ejd>(selectedItem.ID);
      }

      if (target == null)
      {
        // If no match is found, only an information message is shown.
        MessageService.lqf.ltr(ResourceStrings.hzb(1128712030), MessageBoxImage.Asterisk);
      }
      else
      {
        // lrg.mqh() is called before the match is expanded and selected.
        MessageService.lqf.lrg.mqh();
        target.IsExpanded = true;
        target.IsSelected = true;
      }
    }

    // Cleared on the normal path so that later BindDialogItems calls do nothing.
    this.previewDialog = null;
  }

  private void EditUser(object parameter)
  {
    this.SaveUser();
  }

[Serializable]
private sealed class PredicateCache
{
  public static readonly UserNode.PredicateCache Instance = new UserNode.PredicateCache();
  public static Predicate<object> DeleteCanExecute;
  public static Predicate<object> RenameCanExecute;
  public static Predicate<object> PreviewCanExecute;
  public static Predicate<object> EditCanExecute;

  /// <summary>
  /// Always returns true, so Delete can always run; DeleteCommand's execute applies the real
  /// checks.
  /// </summary>
  internal bool AllowDelete(object parameter)
  {
    return true;
  }

  internal bool AllowRename(object parameter)
  {
    return true;
  }

  internal bool AllowPreview(object parameter)
  {
    return true;
  }
}
}
}
