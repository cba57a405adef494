// The names the shell's pages and their view models give to types that are built under another name.
// The kinds of the requests they send (RequestKind) are the SDK's message kinds (003's MessageType, which
// the hub names MessageKind). The handler they hand the hub for the server's messages (ActionHandler) is
// the hub's MessageHandler, which its dispatcher calls with each message it passes on; a date and its
// offset on the wire (RequestContext) is the SDK's TimeWithOffset, which Serializer reads and writes.
// The e-mail checks (EmailValidator) are 003's Utilities. The recovery dialog's actions (UserMessageType)
// are App.Views.AccountRecoveryType, and the two-factor state (TwoFactorStatus) is App.Views.ActivationState.
global using RequestKind = MessageType;
global using ActionHandler = MessageHandler;
global using RequestContext = TimeWithOffset;
global using EmailValidator = Utilities;
global using UserMessageType = App.Views.AccountRecoveryType;
global using TwoFactorStatus = App.Views.ActivationState;
