/// <summary>
/// The server's answer to the signed-in user's password change (MessageKind.ChangePasswordResult), which
/// the password change dialog App.Firewall.PasswordDialog waits for: on Ok it closes and the hub signs in
/// with the new password.
/// </summary>
[BinaryContract]
internal struct ResponseMessage
{
    [FieldId(0)]
    public ResponseCode Result;
}

/// <summary>
/// The result of a password change (ResponseMessage): the results the dialog tells apart; any other value
/// is an unknown failure.
/// </summary>
internal enum ResponseCode
{
    Ok,
    Denied,
    Error,
}
