/*
 * Models one user account as a node in an account tree: each editable field is held twice, once as
 * the server-side "Current" value and once as the value being edited in the view. LoadFromUserInfo
 * sets both copies from a UserInfo. The setters raise change notifications only when a value
 * really changes. EditUserApplyEnable and ApplyEditUser compare each pair, and ApplyEditUser sends
 * a UserChangeRequest that flags only the differing fields. Commands are built on first use;
 * delete and domain preview are queued on the UI dispatcher. CmdPreviewDomain keeps a
 * SelectionDialog in a field while it is shown so that SetSelectionItems can fill it, and
 * UpdateGroups links this user with GroupItem nodes that are found or created under the tree root.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// 用户数据模型类
    /// </summary>
    internal sealed class UserItem : TreeItem
    {
        /// <summary>
        /// The base gets userInfo.Id as the node ID. The group list starts empty and only
        /// UpdateGroups fills it. LoadFromUserInfo sets every Current value and its edited twin to
        /// the same value, so a new item has no pending edits.
        /// </summary>
        public UserItem(UserInfo userInfo, UserCollectionItem parent)
            : base(userInfo.Id, parent)
        {
            groups = new ObservableCollection<GroupItem>();
            LoadFromUserInfo(userInfo);
        }

        /// <summary>
        /// Each command is created on the first read of its property and then reused.
        /// </summary>
        RelayCommand deleteCommand;
        RelayCommand renameCommand;
        RelayCommand previewDomainCommand;
        RelayCommand editUserCommand;

        /// <summary>
        /// Only stored and returned here; nothing in this class reads it.
        /// </summary>
        bool isReference;
        ObservableCollection<GroupItem> groups;

        /// <summary>
        /// Never loaded from the server. ApplyEditUser sends it only when both this and
        /// confirmPassword are non-empty.
        /// </summary>
        string password = string.Empty;
        string confirmPassword = string.Empty;

        /// <summary>
        /// Fields with the "current" prefix mirror the server; their unprefixed twins hold the
        /// user's edits. The pairs are compared field by field in EditUserApplyEnable and
        /// ApplyEditUser.
        /// </summary>
        bool currentMustChangePasswordNextLogin;
        bool mustChangePasswordNextLogin;

        /// <summary>
        /// This is the backing store of CurrentExpirationTime. Writing it directly skips the
        /// DateTime.MinValue-to-null normalization and the change notifications that the property
        /// setter performs.
        /// </summary>
        public DateTime? CurrentExpirationTimeValue;
        /// <summary>
        /// Null stands for no expiry. The setter turns DateTime.MinValue into null, so this field
        /// never holds MinValue when it is set through ExpirationTime.
        /// </summary>
        DateTime? expirationTime;

        string currentEmail = string.Empty;
        string email = string.Empty;
        /// <summary>
        /// Has no edited twin and is not part of the change request.
        /// </summary>
        bool isEmailActivated;

        /// <summary>
        /// The name fields start as null, while the email fields and currentPhone start as empty
        /// strings; LoadFromUserInfo overwrites all of them.
        /// </summary>
        string currentFirstName;
        string firstName;
        string currentLastName;
        string lastName;

        string currentPhone = string.Empty;
        string phone;

        /// <summary>
        /// The boolean pairs default to false until LoadFromUserInfo copies the server values.
        /// </summary>
        bool currentForceTwoFactorActivation;
        bool forceTwoFactorActivation;
        bool currentCanReceiveAssistanceRequest;
        bool canReceiveAssistanceRequest;

        /// <summary>
        /// 当前是否允许查看域操作日志的标识
        /// </summary>
        public bool IsAdministratorViewDomainOperationLogs { get { return AppContext.Manager.IsAdministratorViewDomainOperationLogs; } }

        /// <summary>
        /// The command can always execute; every check happens when it runs. If AccountID is 0, the
        /// self-delete check is skipped. Without write permission the command returns silently.
        /// Otherwise CmdDelete is only queued on the UI dispatcher, and it asks for confirmation
        /// before deleting.
        /// </summary>
        public override ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new RelayCommand(arg =>
                        {
                            // 当前账户不能删除自己
                            if (AppContext.Manager.AccountID != 0 && AppContext.Manager.AccountID == ID)
                            {
                                // Only a warning is shown; nothing is queued.
                                AppContext.MainWindow.ShowWarning(ResourceStrings.Get(-2062165230));
                                return;
                            }

                            // 如果当前访问者没有写权限，则不执行
                            if (!IsAdministratorWriteUsers) return;

                            // 删除操作必须发给主线程主线程执行，否则在后台线程中执行此操作有可能导致指定目标服务器上的操作超时出错
                            UiDispatcher.GetDispatcher().BeginInvoke(new Action(() => CmdDelete()));
                        },
                        arg => { return(true); });
                }

                return(deleteCommand);
            }
        }

        /// <summary>
        /// Unlike delete, this runs synchronously in the command handler. The prompt starts with
        /// the current Name. Only the rename request is sent; Name on this item is not changed
        /// here.
        /// </summary>
        public override ICommand RenameCommand
        {
            get
            {
                if (renameCommand == null)
                {
                    renameCommand = new RelayCommand(arg =>
                    {
                        // 如果当前访问者没有写权限，则不执行
                        if (!IsAdministratorWriteUsers) return;

                        // 弹出修改名称窗口
                        FlagLabel dialog = InputDialogs.PromptText(Name, 90);
                        // A dialog that is not enabled, e.g. one that was cancelled, sends
                        // nothing.
                        if (dialog.IsEnabled())
                        {
                            // 发送重命名账户操作
                            AppContext.Manager.RenameUser(ID, dialog.GetLabel());
                        }
                    },
                     arg => { return (true); });
                }

                return(renameCommand);
            }
        }

        /// <summary>
        /// 此命令为预览域命令，包括指定账户的上级目录（同级账户、组，子目录，子账户、组等）
        /// </summary>
        public ICommand PreviewDomainCommand
        {
            // There is no permission check. BeginInvoke queues CmdPreviewDomain, so the dialog
            // opens only after the current command handler returns.
            get
            {
                if (previewDomainCommand == null)
                {
                    previewDomainCommand = new RelayCommand(arg =>
                    {
                        UiDispatcher.GetDispatcher().BeginInvoke(new Action(() => CmdPreviewDomain()));
                    },
                     arg => { return (true); });
                }

                return(previewDomainCommand);
            }
        }

        /// <summary>
        /// 当前用户数据是否为引用模式标识
        /// </summary>
        public bool IsReference { get { return(isReference); } set { isReference = value; } }

        /// <summary>
        /// 此用户所有支持的组集合，一个账户可以属于多个组
        /// </summary>
        public ObservableCollection<GroupItem> Groups { get { return(groups); } }

        /// <summary>
        /// CanExecute is always true. Validation happens inside ApplyEditUser, which shows a
        /// message and returns on bad input. EditUserApplyEnable exposes the same rules for
        /// bindings.
        /// </summary>
        public ICommand EditUserCommand
        {
            get
            {
                if (editUserCommand == null)
                {
                    editUserCommand = new RelayCommand(arg =>
                        {
                            ApplyEditUser(arg);
                        },
                        arg => { return (true); });
                }

                return(editUserCommand);
            }
        }

        /// <summary>
        /// Builds one request from the differences between edited and Current values. The local
        /// variables password and expirationTime hide the fields of the same name. A null password
        /// means "do not change the password". If only one of Password and ConfirmPassword is
        /// filled, the password part is skipped and the other changes are still sent.
        /// </summary>
        void ApplyEditUser()
        {
            // 检查密码
            string password = null;
            // DateTime.MinValue is what gets sent for "no expiry". Example: edited ExpirationTime
            // is null and CurrentExpirationTime holds a date, so ChangeExpirationTime is true and
            // ExpirationTime is sent as MinValue.
            DateTime expirationTime = DateTime.MinValue;

            // Both fields must be non-empty before the confirmation check runs.
            if (!String.IsNullOrEmpty(Password) && !String.IsNullOrEmpty(ConfirmPassword))
            {
                // 如果密码不一致，给出提示
                if (InputValidator.IsPasswordConfirmed(Password, ConfirmPassword) == false)
                {
                    // Returns before anything is sent; the edits stay as they are.
                    AppContext.MainWindow.ShowMessage(ResourceStrings.Get(-2062165275), MessageBoxImage.Error);
                    return;
                }
                else
                {
                    // From here on, a non-null password makes ChangePassword true.
                    password = Password;
                }
            }

            // 密码有效期时间
            bool isNeedUpdateExpirationTimeField = false;
            // Both sides have been normalized by their setters, so "no expiry" is null on each
            // side and compares equal.
            if (ExpirationTime != CurrentExpirationTime)
            {
                // A null edit is turned back into MinValue for the request.
                expirationTime = ExpirationTime ?? DateTime.MinValue;

                isNeedUpdateExpirationTimeField = true;
            }

            // EMail 是否更改过，并且合法，否则弹出错误信息
            if (EMail != CurrentEmail && InputValidator.IsValidEmail(EMail) == false)
            {
                // The email is validated only when it differs from CurrentEmail, so an unchanged
                // value is never rejected. Returns before sending.
                AppContext.MainWindow.ShowMessage(ResourceStrings.Get(-2062218732), MessageBoxImage.Error);
                return;
            }

            // 调整账户的某些属性
            UserChangeRequest modifyAccountData = new UserChangeRequest()
            {
                AccountId                               = ID,
                IsGroupAccount                          = false,

                // 不管是否更改，都要传入名字，因为服务端需要依据名称查找定位要修改的账户！
                AccountName                             = Name,

                // 是否修改密码
                ChangePassword                          = (password != null ? true : false ),
                Password                                = password,

                // 是否修改密码到期时间
                ChangeExpirationTime                    = (isNeedUpdateExpirationTimeField ? true : false),
                ExpirationTime                          = expirationTime,

                // 是否变更了 EMail
                ChangeEmail                             = EMail != CurrentEmail,
                Email                                   = EMail,
                
                // 是否修改姓
                ChangeFirstName                         = (FirstName != CurrentFirstName ? true : false),
                FirstName                               = FirstName,

                // 是否修改名
                ChangeLastName                          = (LastName != CurrentLastName ? true : false),
                LastName                                = LastName,

                // 是否修改电话
                ChangePhone                             = (Phone != CurrentPhone ? true : false),
                Phone                                   = Phone,

                // 是否修改为下次登录前必须修改密码，这个信息是公用的，无论客户端还是其他渠道（服务端等）登陆，都需要验证这个选项
                ChangeMustChangePasswordNextLogin       = (MustChangePasswordNextLogin == CurrentMustChangePasswordNextLogin ? false : true ),
                MustChangePasswordNextLogin             = MustChangePasswordNextLogin,

                // 是否修改为下次登录前必须激活双因子认证，这个信息是公用的，无论客户端还是其他渠道（服务端等）登陆，都需要验证这个选项
                ChangeForceTwoFactorActivation          = (ForceTwoFactorActivation == CurrentForceTwoFactorActivation ? false : true),
                ForceTwoFactorActivation                = ForceTwoFactorActivation,

                // 是否修改永远不能接受远程协助请求，这个信息是公用的，无论客户端还是其他渠道（服务端等）登陆，都需要验证这个选项
                ChangeCanReceiveAssistanceRequest       = (CanReceiveAssistanceRequest == CurrentCanReceiveAssistanceRequest ? false : true),
                CanReceiveAssistanceRequest             = (CanReceiveAssistanceRequest == true ? true : false)
            };

            // This sends the request but does not copy the edited values into the Current
            // properties or clear Password. The item keeps showing pending edits until
            // LoadFromUserInfo or the Current setters receive new server values.
            AppContext.Manager.InvokeCommand(RequestKind.Modify_Domain_Account, modifyAccountData);
        }

        /// <summary>
        /// 密码字段内容
        /// </summary>
        public string Password { get { return(password); }
                                 // The setter raises two notifications. The second key is the same
                                 // one every paired Current and edited setter raises, so a binding
                                 // on it is re-evaluated after any edit.
                                 set
                                 {
                                     if (password != value)
                                     {
                                         password = value;
                                         // 通知命令改变检验
                                         OnPropertyChanged(ResourceStrings.Get(-2062203819));
                                         OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                     }
                                 }
        }

        /// <summary>
        /// 确认密码字段内容
        /// </summary>
        public string ConfirmPassword { get { return(confirmPassword); }
                                        // Mirrors the Password setter, including the shared second
                                        // key, so the apply state is re-evaluated whichever box
                                        // the user types in.
                                        set
                                        {
                                            if (confirmPassword != value)
                                            {
                                                confirmPassword = value;
                                                // 通知命令改变检验
                                                OnPropertyChanged(ResourceStrings.Get(-2062165322));
                                                OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                            }
                                        }
        }

        /// <summary>
        /// 远程客户端服务器端设置的当前值，客户端无法直接改变形参值，必须请求服务器端修改
        /// </summary>
        public bool CurrentMustChangePasswordNextLogin { get { return(currentMustChangePasswordNextLogin); }
                                                         // Setting the same value returns without raising
                                                         // notifications. The same rule holds for every
                                                         // setter below.
                                                         set
                                                         {
                                                             if (currentMustChangePasswordNextLogin == value)
                                                                 return;

                                                             currentMustChangePasswordNextLogin = value;

                                                             // 依据当前值的状态更新当前查看器上的值，只要与服务器端的值不同，则需要用户手动应用，才会标识为真值
                                                             OnPropertyChanged(ResourceStrings.Get(-2062165412));
                                                             OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                                         }
        }

        /// <summary>
        /// 用户界面查看器上的当前值，应用于服务器则必须成功更新才会修改当前值
        /// </summary>
        public bool MustChangePasswordNextLogin { get { return(mustChangePasswordNextLogin); }
                                                  // The user's edit. ApplyEditUser flags a change only
                                                  // when it differs from
                                                  // CurrentMustChangePasswordNextLogin.
                                                  set
                                                  {
                                                      // 判断是否与当前服务器端的值想同，如果不同以服务器端为准
                                                      if (mustChangePasswordNextLogin == value)
                                                          return;

                                                      mustChangePasswordNextLogin = value;

                                                      // 从服务器端给出的值开始只要改变则意味需要用户应用的操作
                                                      OnPropertyChanged(ResourceStrings.Get(-2062165387));
                                                      OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                                  }
        }

        /// <summary>
        /// 远程客户端服务器端设置的当前值，客户端无法直接改变形参值，必须请求服务器端修改
        /// </summary>
        public DateTime? CurrentExpirationTime { get { return(CurrentExpirationTimeValue); }
                                                 // The equality check runs before normalization.
                                                 // After it, null and DateTime.MinValue are both
                                                 // stored as null. Example: the server reports
                                                 // MinValue, so null is stored, and an edited null
                                                 // then compares equal and flags no change.
                                                 set
                                                 {
                                                     if (CurrentExpirationTimeValue == value)
                                                     {
                                                         return;
                                                     }

                                                     // 目前账户的当前值与之对比是判断是不是无限期限时间
                                                     DateTime neverExpirationTime = DateTime.MinValue;

                                                     // The HasValue test inside the second condition is
                                                     // redundant with the first test, but the two
                                                     // together map both null and MinValue to null.
                                                     CurrentExpirationTimeValue = (value.HasValue == false || (value.HasValue && value.GetValueOrDefault() == neverExpirationTime) ? null : value);

                                                     // 依据当前值的状态更新当前查看器上的值，只要与服务器端的值不同，则需要用户手动应用，才会标识为真值
                                                     OnPropertyChanged(ResourceStrings.Get(-2062165481));
                                                     OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                                 }
        }

        /// <summary>
        /// 用户界面查看器上的当前值，应用于服务器则必须成功更新才会修改当前值
        /// </summary>
        public DateTime? ExpirationTime { get { return(expirationTime); }
                                          // Uses the same normalization as CurrentExpirationTime,
                                          // so the two compare equal when both mean "no expiry".
                                          set
                                          {
                                              if (expirationTime == value)
                                              {
                                                  return;
                                              }

                                              // 目前账户的当前值与之对比是判断是不是无限期限时间
                                              DateTime neverExpirationTime = DateTime.MinValue;

                                              // 判断是否与当前服务器端的值想同，如果不同以服务器端为准
                                              expirationTime = (value.HasValue == false || (value.HasValue && value.GetValueOrDefault() == neverExpirationTime) ? null : value);

                                              // 从服务器端给出的值开始只要改变则意味需要用户应用的操作
                                              OnPropertyChanged(ResourceStrings.Get(-2062165445));
                                              OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                          }
        }

        /// <summary>
        /// 远程客户端服务器端设置的当前值，客户端无法直接改变形参值，必须请求服务器端修改
        /// </summary>
        public string CurrentEmail { get { return(currentEmail); }
                                     // Strings compare by value, so setting an equal text raises
                                     // no notification.
                                     set
                                     {
                                         if (currentEmail != value)
                                         {
                                             currentEmail = value;

                                             // 依据当前值的状态更新当前查看器上的值，只要与服务器端的值不同，则需要用户手动应用，才会标识为真值
                                             OnPropertyChanged(ResourceStrings.Get(-2062165472));
                                             OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                         }
                                     }
        }

        /// <summary>
        /// 用户界面查看器上的当前值，应用于服务器则必须成功更新才会修改当前值
        /// </summary>
        public string EMail { get { return(email); }
                              // Raises four notifications, more than any other setter. The third
                              // key is the shared key raised by the paired setters.
                              set
                              {
                                  if (email != value)
                                  {
                                      // 判断是否与当前服务器端的值想同，如果不同以服务器端为准
                                      email = value;

                                      // 从服务器端给出的值开始只要改变则意味需要用户应用的操作
                                      OnPropertyChanged(ResourceStrings.Get(-2062203743));
                                      // These keys are not raised by CurrentEmail's setter.
                                      OnPropertyChanged(ResourceStrings.Get(-2062215933));
                                      OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                      OnPropertyChanged(ResourceStrings.Get(-2062215911));
                                  }
                              }
        }

        /// <summary>
        /// 用户的邮箱是否与账户不同
        /// </summary>
        public bool IsEmailChanged { get { return(EMail != CurrentEmail); } }

        /// <summary>
        /// 远程客户端服务器端设置的当前值，客户端无法直接改变形参值，必须请求服务器端修改
        /// </summary>
        public bool IsEmailActivated { get { return(isEmailActivated); }
                                       // Its only notification is not the shared key, and neither
                                       // EditUserApplyEnable nor ApplyEditUser reads this value.
                                       set
                                       {
                                           if (isEmailActivated != value)
                                           {
                                               isEmailActivated = value;

                                               // 依据当前值的状态更新当前查看器上的值，只要与服务器端的值不同，则需要用户手动应用，才会标识为真值
                                               OnPropertyChanged(ResourceStrings.Get(-2062218516));
                                           }
                                       }
        }

        /// <summary>
        /// 远程客户端服务器端设置的当前值，客户端无法直接改变形参值，必须请求服务器端修改
        /// </summary>
        public string CurrentFirstName { get { return(currentFirstName); }
                                         // The second notification key is also raised by
                                         // CurrentLastName's setter.
                                         set
                                         {
                                             if (currentFirstName == value)
                                                 return;

                                             currentFirstName = value;

                                             // 依据当前值的状态更新当前查看器上的值，只要与服务器端的值不同，则需要用户手动应用，才会标识为真值
                                             OnPropertyChanged(ResourceStrings.Get(-2062218597));
                                             OnPropertyChanged(ResourceStrings.Get(-2062218622));
                                             OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                         }
        }

        /// <summary>
        /// 用户界面查看器上的当前值，应用于服务器则必须成功更新才会修改当前值
        /// </summary>
        public string FirstName { get { return(firstName); }
                                  // Compared with CurrentFirstName to set ChangeFirstName in the
                                  // request.
                                  set
                                  {
                                      if (firstName != value)
                                      {
                                          // 判断是否与当前服务器端的值想同，如果不同以服务器端为准
                                          firstName = value;

                                          // 从服务器端给出的值开始只要改变则意味需要用户应用的操作
                                          OnPropertyChanged(ResourceStrings.Get(-2062218584));
                                          OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                      }
                                  }
        }

        /// <summary>
        /// 远程客户端服务器端设置的当前值，客户端无法直接改变形参值，必须请求服务器端修改
        /// </summary>
        public string CurrentLastName { get { return(currentLastName); }
                                        set
                                        {
                                            if (currentLastName == value)
                                                return;

                                            currentLastName = value;

                                            // 依据当前值的状态更新当前查看器上的值，只要与服务器端的值不同，则需要用户手动应用，才会标识为真值
                                            OnPropertyChanged(ResourceStrings.Get(-2062218664));
                                            OnPropertyChanged(ResourceStrings.Get(-2062218622));
                                            OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                        }
        }

        /// <summary>
        /// 用户界面查看器上的当前值，应用于服务器则必须成功更新才会修改当前值
        /// </summary>
        public string LastName { get { return(lastName); }
                                 set
                                 {
                                     if (lastName != value)
                                     {
                                         // 判断是否与当前服务器端的值想同，如果不同以服务器端为准
                                         lastName = value;

                                         // 从服务器端给出的值开始只要改变则意味需要用户应用的操作
                                         OnPropertyChanged(ResourceStrings.Get(-2062218682));
                                         OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                     }
                                 }
        }

        /// <summary>
        /// 返回当前用户的显示字符串
        /// </summary>
        public string UserDisplayName
        {
            // The result is built from the Current values, not the edits. If both names are null
            // or whitespace, it falls back to Name. Otherwise the names are joined with a resource
            // separator, and a null part concatenates as empty. Example: first "X", last null
            // gives "X" followed by the separator.
            get
            {
                return(String.IsNullOrWhiteSpace(CurrentFirstName) &&
                       String.IsNullOrWhiteSpace(CurrentLastName)
                             ? Name
                             : CurrentFirstName + ResourceStrings.Get(-2062190150) + CurrentLastName);
            }
        }

        /// <summary>
        /// 远程客户端服务器端设置的当前值，客户端无法直接改变形参值，必须请求服务器端修改
        /// </summary>
        public string CurrentPhone { get { return(currentPhone); }
                                     // Compared with Phone to set ChangePhone in the request.
                                     set
                                     {
                                         if (currentPhone == value)
                                             return;

                                         currentPhone = value;

                                         // 依据当前值的状态更新当前查看器上的值，只要与服务器端的值不同，则需要用户手动应用，才会标识为真值
                                         OnPropertyChanged(ResourceStrings.Get(-2062218635));
                                         OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                     }
        }

        /// <summary>
        /// 用户界面查看器上的当前值，应用于服务器则必须成功更新才会修改当前值
        /// </summary>
        public string Phone { get { return(phone); }
                              // Compared with CurrentPhone to decide whether the phone change is
                              // sent.
                              set
                              {
                                  // 判断是否与当前服务器端的值想同，如果不同以服务器端为准
                                  if (phone != value)
                                  {
                                      phone = value;

                                      // 从服务器端给出的值开始只要改变则意味需要用户应用的操作
                                      OnPropertyChanged(ResourceStrings.Get(-2062218656));
                                      OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                  }
                              }
        }

        /// <summary>
        /// 远程客户端服务器端设置的当前值，客户端无法直接改变形参值，必须请求服务器端修改
        /// </summary>
        public bool CurrentForceTwoFactorActivation { get { return(currentForceTwoFactorActivation); }
                                                      // The server-side value of the forced two-factor
                                                      // flag.
                                                      set
                                                      {
                                                            if (currentForceTwoFactorActivation == value)
                                                                return;

                                                            currentForceTwoFactorActivation = value;

                                                            // 依据当前值的状态更新当前查看器上的值，只要与服务器端的值不同，则需要用户手动应用，才会标识为真值
                                                            OnPropertyChanged(ResourceStrings.Get(-2062165037));
                                                            OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                                      }
        }

        /// <summary>
        /// 用户界面查看器上的当前值，应用于服务器则必须成功更新才会修改当前值
        /// </summary>
        public bool ForceTwoFactorActivation { get { return(forceTwoFactorActivation); }
                                               // Compared with CurrentForceTwoFactorActivation to
                                               // set ChangeForceTwoFactorActivation.
                                               set
                                               {
                                                   // 判断是否与当前服务器端的值想同，如果不同以服务器端为准
                                                   if (forceTwoFactorActivation == value)
                                                       return;

                                                   forceTwoFactorActivation = value;

                                                   // 从服务器端给出的值开始只要改变则意味需要用户应用的操作
                                                   OnPropertyChanged(ResourceStrings.Get(-2062165015));
                                                   OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                               }
        }

        /// <summary>
        /// 远程客户端服务器端设置的当前值，客户端无法直接改变形参值，必须请求服务器端修改
        /// </summary>
        public bool CurrentCanReceiveAssistanceRequest { get { return(currentCanReceiveAssistanceRequest); }
                                                         // The server-side value of the assistance-request
                                                         // flag.
                                                         set
                                                         {
                                                             if (currentCanReceiveAssistanceRequest == value)
                                                                 return;

                                                             currentCanReceiveAssistanceRequest = value;

                                                             // 依据当前值的状态更新当前查看器上的值，只要与服务器端的值不同，则需要用户手动应用，才会标识为真值
                                                             OnPropertyChanged(ResourceStrings.Get(-2062165112));
                                                             OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                                         }
        }

        /// <summary>
        /// 用户界面查看器上的当前值，应用于服务器则必须成功更新才会修改当前值
        /// </summary>
        public bool CanReceiveAssistanceRequest { get { return(canReceiveAssistanceRequest); }
                                                  // Compared with CurrentCanReceiveAssistanceRequest
                                                  // to set ChangeCanReceiveAssistanceRequest.
                                                  set
                                                  {
                                                      // 判断是否与当前服务器端的值想同，如果不同以服务器端为准
                                                      if (canReceiveAssistanceRequest == value)
                                                          return;

                                                      canReceiveAssistanceRequest = value;

                                                      // 从服务器端给出的值开始只要改变则意味需要用户应用的操作
                                                      OnPropertyChanged(ResourceStrings.Get(-2062165087));
                                                      OnPropertyChanged(ResourceStrings.Get(-2062165364));
                                                  }
        }

        /// <summary>
        /// 是否为合法的邮箱地址
        /// </summary>
        public bool IsValidEmailAddress { get { return(InputValidator.IsValidEmail(EMail)); } }

        /// <summary>
        /// Applies the same rules as ApplyEditUser without sending anything. Example: only Phone is
        /// edited, so both password fields are empty, EMail equals CurrentEmail, and isChanged is
        /// true, giving true. Editing Phone and then typing the old value back gives false. Name
        /// and IsEmailActivated are not considered.
        /// </summary>
        public bool EditUserApplyEnable
        {
            get
            {
                // 是否为密码
                bool isPasswordEnable           = (String.IsNullOrEmpty(Password) && String.IsNullOrEmpty(ConfirmPassword)) || InputValidator.IsPasswordConfirmed(Password, ConfirmPassword);

                // 邮箱
                bool isEmailEnable              = (EMail == CurrentEmail || InputValidator.IsValidEmail(EMail));

                // 是否有任何字段被修改过，全部未修改时不可应用
                bool isChanged                  = !String.IsNullOrEmpty(Password) ||
                                                  !String.IsNullOrEmpty(ConfirmPassword) ||
                                                  EMail != CurrentEmail ||
                                                  // 账户过期时间是否改变过
                                                  ExpirationTime != CurrentExpirationTime ||
                                                  // 账户名是否改变过
                                                  FirstName != CurrentFirstName ||
                                                  LastName != CurrentLastName ||
                                                  Phone != CurrentPhone ||
                                                  // 密码到期是否改变过
                                                  MustChangePasswordNextLogin != CurrentMustChangePasswordNextLogin ||
                                                  // 双因子验证是否改变过
                                                  ForceTwoFactorActivation != CurrentForceTwoFactorActivation ||
                                                  // 远程协助请求是否改变过
                                                  CanReceiveAssistanceRequest != CurrentCanReceiveAssistanceRequest;

                // All three conditions must hold. Any text in a password box counts as a change
                // even when nothing else differs.
                return (isPasswordEnable &&
                        isEmailEnable &&
                        isChanged);
            }
        }

        /// <summary>
        /// 取消应用到服务器端，依据当前服务器端的值恢复对应数据模型数据
        /// </summary>
        public void ResetEdits()
        {
            // 恢复相关内容
            EMail                           = CurrentEmail;
            FirstName                       = CurrentFirstName;
            LastName                        = CurrentLastName;
            Phone                           = CurrentPhone;

            // Restores the expiration and the three flags from their Current values. Password and
            // ConfirmPassword are not cleared, so typed passwords still count as a change in
            // EditUserApplyEnable.
            ExpirationTime                  = CurrentExpirationTime;
            MustChangePasswordNextLogin     = CurrentMustChangePasswordNextLogin;
            ForceTwoFactorActivation        = CurrentForceTwoFactorActivation;
            CanReceiveAssistanceRequest     = CurrentCanReceiveAssistanceRequest;
        }

        /// <summary>
        /// 显示初始化后的数据
        /// </summary>
        public override void DeleteUser()
        {
            // Uses the same notification key that LoadFromUserInfo raises at its end. Both reloads
            // run only with write permission, member data first and then this user's groups.
            OnPropertyChanged(ResourceStrings.Get(-2062220243));

            if (IsAdministratorWriteUsers)
            {
                AppContext.Manager.ReloadMembers(ID);

                // 重新采集此账户下所属的组集合
                AppContext.Manager.ReloadUserGroups(ID);
            }
        }

        /// <summary>
        /// 当前访问者对账户对象的写入权限的反馈，以此确定是否可修改账户操作
        /// </summary>
        public bool IsAdministratorWriteUsers
        {
            // Without a parent folder the answer is false. This disables delete, rename and the
            // reloads in DeleteUser.
            get
            {
                FolderItem parent = ParentFolder;

                if (parent == null)
                    return false;

                return parent.IsAdministratorWriteUsers;
            }
        }

        /// <summary>
        /// 返回此账户的上级目录
        /// </summary>
        /// <returns>上级目录对象</returns>
        public FolderItem ParentFolder
        {
            get
            {
                // A folder is found only when the direct parent is a UserCollectionItem; any other
                // parent yields null.
                if (Parent is UserCollectionItem)
                    return (Parent as UserCollectionItem).ParentFolder;
                else
                    return (null);
            }
        }

        /// <summary>
        /// 返回此使用者图标路径
        /// </summary>
        public string ImagePath
        {
            get
            {
                // The icon is chosen only by write permission.
                if (IsAdministratorWriteUsers)
                    return (ResourceStrings.Get(-2062165181));
                else
                    return (ResourceStrings.Get(-2062165144));
            }
        }

        /// <summary>
        /// Overwrites any pending edits with the server values. Each chained assignment stores
        /// userInfo's value in the Current property first and then in the edited one. Password and
        /// ConfirmPassword are left untouched.
        /// </summary>
        public void LoadFromUserInfo(UserInfo userInfo)
        {
            Name                            = userInfo.Name;
            CurrentExpirationTime           = userInfo.ExpirationTime;
            // Copies from the property rather than from userInfo, so the edit receives the
            // normalized value (null for MinValue) and compares equal.
            ExpirationTime                  = CurrentExpirationTime;
            EMail                           = CurrentEmail = userInfo.Email;
            IsEmailActivated                = userInfo.IsEmailActivated;
            FirstName                       = CurrentFirstName = userInfo.FirstName;
            LastName                        = CurrentLastName = userInfo.LastName;
            Phone                           = CurrentPhone = userInfo.Phone;
            CurrentMustChangePasswordNextLogin
                                            = MustChangePasswordNextLogin = userInfo.MustChangePasswordNextLogin;
            CurrentForceTwoFactorActivation = ForceTwoFactorActivation = userInfo.ForceTwoFactorActivation;
            CurrentCanReceiveAssistanceRequest
                                            = CanReceiveAssistanceRequest = userInfo.CanReceiveAssistanceRequest;

            // Raised after all fields are set, so a binding on this key sees the complete state.
            OnPropertyChanged(ResourceStrings.Get(-2062220243));
        }

        /// <summary>
        /// Rebuilds this user's group list. The parameter hides the field of the same name, so the
        /// field is reached only through Groups. Each membership is resolved by GroupId in the
        /// tree; a missing group is created under its parent folder. If that folder is missing too,
        /// a full reload is requested and the loop stops, leaving Groups with only the memberships
        /// handled so far.
        /// </summary>
        public void UpdateGroups(List<MembershipInfo> groups)
        {
            Groups.Clear();

            // Groups was already cleared, so a missing root leaves this user with no groups.
            FolderItem root = GetRoot() as FolderItem;

            if (root == null)
                return;

            GroupItem group;
            FolderItem parentAccountGroup;

            foreach (var g in groups)
            {
                group = root.FindItem<GroupItem>(g.GroupId);

                if (group == null)
                {
                    parentAccountGroup = root.FindItem<FolderItem>(g.ParentId);

                    if (parentAccountGroup == null)
                    {
                        // Returns at once without adding the remaining memberships; the full
                        // reload is expected to rebuild them.
                        AppContext.Manager.ReloadAllMembers(0);
                        return;
                    }

                    group                       = new GroupItem(g, parentAccountGroup.IsWritable);

                    // 将新组添加到上级目录中
                    parentAccountGroup.AddGroup(group);
                }
                else
                    group.ReInitializeSpecialMemberCount(g);

                // If the same GroupId appears twice in the input, it is added twice here. The
                // Users check below keeps this user from being added to a group twice.
                Groups.Add(group); //At present, I add new group to the end

                // 将此账户添加到指定组对象中
                if (group.Users.IndexOf(this) < 0)
                    group.Users.Add(this);
            }
        }

        /// <summary>
        /// Works only while CmdPreviewDomain holds a dialog. Results that arrive before or after
        /// that are dropped. ItemsSource is set before IsReady.
        /// </summary>
        public void SetSelectionItems(ObservableCollection<TreeItem> items)
        {
            if (selectionDialog == null)
                return;

            selectionDialog.ItemsSource = items;
            selectionDialog.IsReady     = true;
        }

        /// <summary>
        /// Runs on the UI dispatcher. Only a true answer from Confirm sends the delete; false or no
        /// answer cancels.
        /// </summary>
        void CmdDelete()
        {
            if (AppContext.MainWindow.Confirm(ResourceStrings.Get(-2062165197), ResourceStrings.Get(-2062165795), MessageBoxImage.Question) == true)
            {
                AppContext.Manager.DeleteAccount(ID);
            }
        }

        /// <summary>
        /// Shows the preview of this account's surroundings in the domain, then selects the chosen
        /// object in the local tree.
        /// </summary>
        void CmdPreviewDomain()
        {
            bool? result = null;

            // The field is set before the request is sent, so SetSelectionItems can fill this
            // dialog while it is shown.
            selectionDialog              = new SelectionDialog();

            AppContext.Manager.ServerProtocol.RequestPreviewDomain(ID);

            selectionDialog.Title        = string.Format(ResourceStrings.Get(-2062165859), Name);
            // FinalResult is read only after ShowDialog returns.
            selectionDialog.ShowDialog();
            result                       = selectionDialog.FinalResult;

            // Nothing happens unless the result is true and an item was selected.
            if (result == true &&
                selectionDialog.SelectedItem != null)
            {
                // The match is made by type and ID inside the local tree, not by using the object
                // picked in the dialog.
                TreeItem                        currentLocalMachineFolder = GetRoot() as TreeItem; if (currentLocalMachineFolder == null) return;

                TreeItem                        selectedObject  = selectionDialog.SelectedItem;

                TreeItem                        select = null;

                // Picking a user collection is ignored without a message.
                if (selectedObject is UserCollectionItem)
                    return;

                // 目录
                if (selectedObject is FolderItem)
                {
                    // The checks run in this order; the first matching type decides which lookup
                    // is used.
                    select      = currentLocalMachineFolder.FindItem<FolderItem>(selectedObject.ID);
                }
                // 域管理员默认账户
                else if (selectedObject is AdminAccountItem)
                {
                    select      = currentLocalMachineFolder.FindItem<AdminAccountItem>(selectedObject.ID);
                }
                // 用户
                else if (selectedObject is UserItem)
                {
                    select      = currentLocalMachineFolder.FindItem<UserItem>(selectedObject.ID);
                }
                // 账户组
                else if (selectedObject is GroupItem)
                {
                    select      = currentLocalMachineFolder.FindItem<GroupItem>(selectedObject.ID);
                }
                // 域管理员移动远程组账户
                else if (selectedObject is ServerItem)
                {
                    select      = currentLocalMachineFolder.FindItem<ServerItem>(selectedObject.ID);
                }

                // 没有找到，给出提示
                if (select == null)
                {
                    // A type outside the checked branches also leaves select null and shows this
                    // message.
                    AppContext.MainWindow.ShowMessage(ResourceStrings.Get(-2062165881), MessageBoxImage.Asterisk);
                }
                // 扩展显示到选中对象位置
                else
                {
                    // The domain page is activated before the node is expanded and selected.
                    AppContext.MainWindow.DomainPage.Activate();

                    select.IsExpanded = true;
                    select.IsSelected = true;
                }
            }

            // Cleared so that late SetSelectionItems calls are ignored.
            selectionDialog              = null;
        }

        /// <summary>
        /// 账户参考信息跳转到关联组账户
        /// </summary>
        SelectionDialog selectionDialog;

        /// <summary>
        /// The command parameter is ignored; this only forwards to the parameterless overload.
        /// </summary>
        void ApplyEditUser(object arg)
        {
            ApplyEditUser();
        }
    }
}
