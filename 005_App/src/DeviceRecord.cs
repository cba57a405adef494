/*
 * Holds descriptive data about one device as a mutable record: identity, name, operating system
 * and hardware details, location, network and firewall settings, support request state, session
 * times and version. Every property reads and writes its own backing field with no checks,
 * conversion or notification. Values are therefore returned exactly as assigned, and fields never
 * assigned keep their type defaults.
 */
using System;
using System.Collections.Generic;

public sealed partial class DeviceRecord
{
    /// <summary>
    /// Left unset, this is Guid.Empty, since nothing here generates an identifier.
    /// </summary>
    private Guid id;

    private string name;

    /// <summary>
    /// Held and returned exactly as assigned; nothing in this class transforms or clears it.
    /// </summary>
    private string anonymousPassword;

    /// <summary>
    /// Nullable, so readers must check for a value before using it; the same holds for the other
    /// DateTimeOffset? fields.
    /// </summary>
    private DateTimeOffset? domainRegistrationTime;

    /// <summary>
    /// Kept separately from systemFamily; nothing here keeps the number and the text consistent
    /// with each other.
    /// </summary>
    private int systemFamilyId;

    private string systemFamily;

    private string oem;

    private string os;

    /// <summary>
    /// Typed as OsPlatform, while os holds free text; the two are set independently.
    /// </summary>
    private OsPlatform osPlatformId;

    private string cpuArchitecture;

    private string notes;

    /// <summary>
    /// A plain int with no unit or range check; whatever the caller assigns is returned unchanged.
    /// </summary>
    private int timezoneOffset;

    /// <summary>
    /// Latitude and longitude are separate nullables, so one may be set while the other stays null.
    /// No range is enforced on either.
    /// </summary>
    private double? latitude;

    private double? longitude;

    private string address;

    /// <summary>
    /// Reference-typed fields such as this one start as null, so readers must handle a missing
    /// value.
    /// </summary>
    private SupportRequest assistanceRequest;

    private NetworkInformation networkInformation;

    private FirewallSettings firewallOptions;

    /// <summary>
    /// The setter stores the reference it is given without copying. Later changes to the caller's
    /// collection show through the getter, and the value may be null.
    /// </summary>
    private IEnumerable<string> allowedOperations;

    /// <summary>
    /// Stored by reference, like allowedOperations, and null until assigned.
    /// </summary>
    private IEnumerable<string> systemCapabilities;

    private DateTimeOffset? lastLoginTime;

    private DateTimeOffset? lastLogOffTime;

    private VersionInfo versionInfo;

    /// <summary>
    /// Booleans default to false until set.
    /// </summary>
    private bool runtimeRequireUserAuthorization;

    private bool canRequestAssistance;

    /// <summary>
    /// A DateTime? rather than a DateTimeOffset?, so it carries no offset; comparing it with the
    /// other time fields needs an explicit conversion.
    /// </summary>
    private DateTime? requestAssistanceExpirationDate;

    /// <summary>
    /// Plain text; no fixed set of values is enforced here.
    /// </summary>
    private string updateStatus;

    public Guid Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public string AnonymousPassword
    {
        get
        {
            return anonymousPassword;
        }
        set
        {
            anonymousPassword = value;
        }
    }

    public DateTimeOffset? DomainRegistrationTime
    {
        get
        {
            return domainRegistrationTime;
        }
        set
        {
            domainRegistrationTime = value;
        }
    }

    public int SystemFamilyId
    {
        get
        {
            return systemFamilyId;
        }
        set
        {
            systemFamilyId = value;
        }
    }

    public string SystemFamily
    {
        get
        {
            return systemFamily;
        }
        set
        {
            systemFamily = value;
        }
    }

    public string OEM
    {
        get
        {
            return oem;
        }
        set
        {
            oem = value;
        }
    }

    public string OS
    {
        get
        {
            return os;
        }
        set
        {
            os = value;
        }
    }

    public OsPlatform OSPlatformID
    {
        get
        {
            return osPlatformId;
        }
        set
        {
            osPlatformId = value;
        }
    }

    public string CPUArchitecture
    {
        get
        {
            return cpuArchitecture;
        }
        set
        {
            cpuArchitecture = value;
        }
    }

    public string Notes
    {
        get
        {
            return notes;
        }
        set
        {
            notes = value;
        }
    }

    public int TimezoneOffset
    {
        get
        {
            return timezoneOffset;
        }
        set
        {
            timezoneOffset = value;
        }
    }

    public double? Latitude
    {
        get
        {
            return latitude;
        }
        set
        {
            latitude = value;
        }
    }

    public double? Longitude
    {
        get
        {
            return longitude;
        }
        set
        {
            longitude = value;
        }
    }

    public string Address
    {
        get
        {
            return address;
        }
        set
        {
            address = value;
        }
    }

    public SupportRequest AssistanceRequest
    {
        get
        {
            return assistanceRequest;
        }
        set
        {
            assistanceRequest = value;
        }
    }

    public NetworkInformation NetworkInformation
    {
        get
        {
            return networkInformation;
        }
        set
        {
            networkInformation = value;
        }
    }

    public FirewallSettings FirewallOptions
    {
        get
        {
            return firewallOptions;
        }
        set
        {
            firewallOptions = value;
        }
    }

    public IEnumerable<string> AllowedOperations
    {
        get
        {
            return allowedOperations;
        }
        set
        {
            allowedOperations = value;
        }
    }

    public IEnumerable<string> SystemCapabilities
    {
        get
        {
            return systemCapabilities;
        }
        set
        {
            systemCapabilities = value;
        }
    }

    public DateTimeOffset? LastLoginTime
    {
        get
        {
            return lastLoginTime;
        }
        set
        {
            lastLoginTime = value;
        }
    }

    public DateTimeOffset? LastLogOffTime
    {
        get
        {
            return lastLogOffTime;
        }
        set
        {
            lastLogOffTime = value;
        }
    }

    public VersionInfo VersionInfo
    {
        get
        {
            return versionInfo;
        }
        set
        {
            versionInfo = value;
        }
    }

    public bool RuntimeRequireUserAuthorization
    {
        get
        {
            return runtimeRequireUserAuthorization;
        }
        set
        {
            runtimeRequireUserAuthorization = value;
        }
    }

    public bool CanRequestAssistance
    {
        get
        {
            return canRequestAssistance;
        }
        set
        {
            canRequestAssistance = value;
        }
    }

    public DateTime? RequestAssistanceExpirationDate
    {
        get
        {
            return requestAssistanceExpirationDate;
        }
        set
        {
            requestAssistanceExpirationDate = value;
        }
    }

    public string UpdateStatus
    {
        get
        {
            return updateStatus;
        }
        set
        {
            updateStatus = value;
        }
    }
}
