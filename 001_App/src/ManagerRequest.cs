/// <summary>
/// A domain licence request the domain pages send (DomainSettingsViewModel, RequestKind.DomainLicense):
/// the text the user entered for it and, when a licence is renewed, the licence's identifier.
/// </summary>
[BinaryContract]
internal struct ManagerRequest
{
    [FieldId(0)]
    public string Payload;
    [FieldId(1)]
    public string Identifier;
}
