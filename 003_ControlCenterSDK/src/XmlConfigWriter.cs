/*
 * Builds one XML document in memory through a series of Add calls, then writes it either to a new
 * file with Save or to a string with ToXmlString. The constructor creates the root and an account
 * element, and every Add method puts its elements beneath that root, so construction must come
 * first and sections appear in call order. Most sections may be added only once: ContainsChild
 * looks for an existing copy before each append, and an ApplicationException stops a second one.
 * Three network methods share one lazily created section held in networkSection, and each guards
 * its own child inside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

internal sealed partial class XmlConfigWriter
{
    /// <summary>
    /// Owns every node this writer creates; Save and ToXmlString serialize it whole.
    /// </summary>
    private XmlDocument document;
    /// <summary>
    /// Document element created once in the constructor; every section is appended beneath it.
    /// </summary>
    private XmlElement root;
    /// <summary>
    /// Shared parent for the output of AddAddressList, AddAddressEntry and AddPortRule. It stays
    /// null until the first of them runs and is then reused, so all three children land in one
    /// section instead of three.
    /// </summary>
    private XmlElement networkSection;

    /// <summary>
    /// The secret is not stored as given: it passes through AppInfo.cen and that result through
    /// AppInfo.cec, the same chain AddSetting uses.
    /// </summary>
    public XmlConfigWriter(string name, string secret)
    {
        document = new XmlDocument();
        root = (XmlElement)document.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400929934)));
        XmlElement account = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400930028)));
        account.SetAttribute(StringDecoder.DecodeString(1400915808), name);
        account.SetAttribute(StringDecoder.DecodeString(1400930008), AppInfo.cec(AppInfo.cen(secret)));
    }

    /// <summary>
    /// Has no duplicate check, so each call appends one more entry element with the value as its
    /// only attribute.
    /// </summary>
    public void AddEntry(string value)
    {
        var entry = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400929995)));
        entry.SetAttribute(StringDecoder.DecodeString(1400929844), value);
    }

    public void AddFlags(bool firstFlag, bool secondFlag, bool thirdFlag)
    {
        // Creates a wrapper under root and a list inside it; the items below go into the inner
        // list. With all three flags false the empty wrapper and list are still written, and
        // repeated calls add repeated wrappers.
        XmlElement list = (XmlElement)(((XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400929831)))).AppendChild(document.CreateElement(StringDecoder.DecodeString(1400929815))));
        // Each flag adds an item with the same attribute key and its own fixed value, in the order
        // first, second, third. For example true, false, true yields two items holding the first
        // and third values.
        if (firstFlag)
        {
            XmlElement item = document.CreateElement(StringDecoder.DecodeString(1400929798));
            item.SetAttribute(StringDecoder.DecodeString(1400929904), StringDecoder.DecodeString(1400929888));
            list.AppendChild(item);
        }

        if (secondFlag)
        {
            XmlElement item = document.CreateElement(StringDecoder.DecodeString(1400929798));
            item.SetAttribute(StringDecoder.DecodeString(1400929904), StringDecoder.DecodeString(1400911712));
            list.AppendChild(item);
        }

        if (thirdFlag)
        {
            XmlElement item = document.CreateElement(StringDecoder.DecodeString(1400929798));
            item.SetAttribute(StringDecoder.DecodeString(1400929904), StringDecoder.DecodeString(1400911738));
            list.AppendChild(item);
        }
    }

    public void AddTimeZone(bool useCustom, string customValue, TimeZoneInfo timeZone, bool includeFlags, bool firstFlag, bool secondFlag, bool thirdFlag)
    {
        // Appended on every call; there is no duplicate check here.
        XmlElement zone = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400929900)));
        // Both custom attributes are written only when useCustom is true; customValue is ignored
        // otherwise.
        if (useCustom)
        {
            zone.SetAttribute(StringDecoder.DecodeString(1400929887), StringDecoder.DecodeString(1400899105));
            zone.SetAttribute(StringDecoder.DecodeString(1400929866), customValue);
        }

        // Always written, so timeZone must not be null: reading Id from a null reference throws
        // NullReferenceException after the zone element has already been appended.
        zone.SetAttribute(StringDecoder.DecodeString(1400928699), timeZone.Id.ToString());
        // Without flags the zone carries only its attributes, and the three flag arguments are
        // ignored.
        if (!includeFlags)
        {
            return;
        }

        // Builds the same wrapper-and-list shape and items as AddFlags, but nested under this zone
        // instead of the root, with its own wrapper element name.
        XmlElement list = (XmlElement)((XmlElement)(zone.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928682)))).AppendChild(document.CreateElement(StringDecoder.DecodeString(1400929815))));
        if (firstFlag)
        {
            XmlElement first = document.CreateElement(StringDecoder.DecodeString(1400929798));
            first.SetAttribute(StringDecoder.DecodeString(1400929904), StringDecoder.DecodeString(1400929888));
            list.AppendChild(first);
        }

        if (secondFlag)
        {
            XmlElement second = document.CreateElement(StringDecoder.DecodeString(1400929798));
            second.SetAttribute(StringDecoder.DecodeString(1400929904), StringDecoder.DecodeString(1400911712));
            list.AppendChild(second);
        }

        if (thirdFlag)
        {
            XmlElement third = document.CreateElement(StringDecoder.DecodeString(1400929798));
            third.SetAttribute(StringDecoder.DecodeString(1400929904), StringDecoder.DecodeString(1400911738));
            list.AppendChild(third);
        }
    }

    public void AddAddressList(bool enabled, List<NetworkSettings> settings)
    {
        // Fails when the shared network section already holds this method's child, so the list can
        // be added once per document. Before the first network call the section does not exist yet
        // and the check passes.
        if (ContainsChild(root, StringDecoder.DecodeString(1400928666), StringDecoder.DecodeString(1400911738)))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400928644));
        }

        // Lazy creation shared with AddAddressEntry and AddPortRule; whichever runs first creates
        // the section.
        if (networkSection == null)
        {
            networkSection = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928666)));
        }

        // Appends this method's child to the shared section and a config element under it. The
        // config gets the enabled flag and three attributes left empty, where AddAddressEntry
        // fills them from its arguments.
        XmlElement config = (XmlElement)((XmlElement)(networkSection.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400911738)))).AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928727))));
        config.SetAttribute(StringDecoder.DecodeString(1400928706), enabled ? StringDecoder.DecodeString(1400928568) : StringDecoder.DecodeString(1400928716));
        config.SetAttribute(StringDecoder.DecodeString(1400928551), string.Empty);
        config.SetAttribute(StringDecoder.DecodeString(1400928529), string.Empty);
        config.SetAttribute(StringDecoder.DecodeString(1400928540), string.Empty);
        XmlElement addresses = (XmlElement)config.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928523)));
        // One address element per setting, in list order; an empty list leaves the addresses
        // element empty.
        foreach (NetworkSettings setting in settings)
        {
            XmlElement address = (XmlElement)addresses.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928639)));
            address.SetAttribute(StringDecoder.DecodeString(1400918966), setting.IpAddress);
            address.SetAttribute(StringDecoder.DecodeString(1400899212), setting.SubnetMask);
        }
    }

    public void AddAddressEntry(bool enabled, string first, string second, string third, string ipAddress, string subnetMask)
    {
        // Guards a different child of the shared section than AddAddressList, so both can coexist
        // but neither can appear twice.
        if (ContainsChild(root, StringDecoder.DecodeString(1400928666), StringDecoder.DecodeString(1400911712)))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400928621));
        }

        if (networkSection == null)
        {
            networkSection = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928666)));
        }

        // Same config layout as AddAddressList, but the three middle attributes take first, second
        // and third, and exactly one address is written.
        XmlElement config = (XmlElement)((XmlElement)(networkSection.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400911712)))).AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928727))));
        config.SetAttribute(StringDecoder.DecodeString(1400928706), enabled ? StringDecoder.DecodeString(1400928568) : StringDecoder.DecodeString(1400928716));
        config.SetAttribute(StringDecoder.DecodeString(1400928551), first);
        config.SetAttribute(StringDecoder.DecodeString(1400928529), second);
        config.SetAttribute(StringDecoder.DecodeString(1400928540), third);
        XmlElement address = (XmlElement)((XmlElement)(config.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928523)))).AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928639))));
        address.SetAttribute(StringDecoder.DecodeString(1400918966), ipAddress);
        address.SetAttribute(StringDecoder.DecodeString(1400899212), subnetMask);
    }

    public void AddPortRule(RuleKind kind, string userName, RuleTarget target, string password, string targetValue, string manualPassword, bool enabled, string first, string second, string third, string ipAddress, string subnetMask, bool addMarker)
    {
        // Only one rule per document; a second call throws before anything is appended.
        if (ContainsChild(root, StringDecoder.DecodeString(1400928666), StringDecoder.DecodeString(1400928444)))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400928427));
        }

        if (networkSection == null)
        {
            networkSection = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928666)));
        }

        XmlElement rule = (XmlElement)networkSection.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928444)));
        // The enum's numeric value is stored, not its name.
        rule.SetAttribute(StringDecoder.DecodeString(1400929887), ((int)kind).ToString());
        // Kind zero writes only the numeric type. Every other kind writes the user name, and Dhcp
        // and Manual each add a digest on top; a nonzero kind that is neither gets the user name
        // alone.
        if (kind != 0)
        {
            // A new SaltedHasher per call; both digest branches below use this instance.
            var hasher = new SaltedHasher();
            rule.SetAttribute(StringDecoder.DecodeString(1400928504), userName);
            // Dhcp stores the target's numeric value and the digest of userName with password.
            // targetValue is written only when target is RuleTarget.Manual and is ignored for any
            // other target.
            if (kind == RuleKind.Dhcp)
            {
                rule.SetAttribute(StringDecoder.DecodeString(1400928487), ((int)target).ToString());
                rule.SetAttribute(StringDecoder.DecodeString(1400928474), hasher.ComputeDigest(userName, password));
                if (target == RuleTarget.Manual)
                {
                    rule.SetAttribute(StringDecoder.DecodeString(1400928456), targetValue);
                }
            }

            // Manual hashes manualPassword instead of password, under its own attribute key.
            if (kind == RuleKind.Manual)
            {
                rule.SetAttribute(StringDecoder.DecodeString(1400928291), hasher.ComputeDigest(userName, manualPassword));
            }
        }

        // The config and its single address are written for every kind, including kind zero.
        XmlElement config = (XmlElement)rule.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928727)));
        config.SetAttribute(StringDecoder.DecodeString(1400928706), enabled ? StringDecoder.DecodeString(1400928568) : StringDecoder.DecodeString(1400928716));
        config.SetAttribute(StringDecoder.DecodeString(1400928551), first);
        config.SetAttribute(StringDecoder.DecodeString(1400928529), second);
        config.SetAttribute(StringDecoder.DecodeString(1400928540), third);
        XmlElement address = (XmlElement)((XmlElement)(config.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928523)))).AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928639))));
        address.SetAttribute(StringDecoder.DecodeString(1400918966), ipAddress);
        address.SetAttribute(StringDecoder.DecodeString(1400899212), subnetMask);
        // The marker is written only when both conditions hold, so addMarker has no effect for
        // other kinds. It reuses the item key and the value AddFlags writes for thirdFlag.
        if (kind == RuleKind.Manual && addMarker)
        {
            ((XmlElement)((XmlElement)(rule.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928281)))).AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928263))))).SetAttribute(StringDecoder.DecodeString(1400929904), StringDecoder.DecodeString(1400911738));
        }
    }

    /// <summary>
    /// Only year, month and day are used, so the time of day and the Kind of both DateTime values
    /// are ignored. Nothing checks that start precedes end.
    /// </summary>
    public void AddDateRange(DateTime start, DateTime end)
    {
        if (ContainsChild(root, StringDecoder.DecodeString(1400928373), string.Empty))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400928338));
        }

        XmlElement range = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928373)));
        // Both dates use the same format string, with year, month and day as arguments 0, 1 and 2.
        // The last attribute below joins the two results through a second format string.
        string startText = string.Format(StringDecoder.DecodeString(1400929171), start.Year, start.Month, start.Day);
        string endText = string.Format(StringDecoder.DecodeString(1400929171), end.Year, end.Month, end.Day);
        range.SetAttribute(StringDecoder.DecodeString(1400929153), StringDecoder.DecodeString(1400929277));
        range.SetAttribute(StringDecoder.DecodeString(1400929257), StringDecoder.DecodeString(1400929218));
        range.SetAttribute(StringDecoder.DecodeString(1400929225), LocalizationResources.AppResources.ProductName);
        range.SetAttribute(StringDecoder.DecodeString(1400929059), StringDecoder.DecodeString(1400929050));
        range.SetAttribute(StringDecoder.DecodeString(1400929120), StringDecoder.DecodeString(1400929107));
        range.SetAttribute(StringDecoder.DecodeString(1400928950), string.Format(StringDecoder.DecodeString(1400928934), startText, endText));
    }

    public void AddItemList(bool enabled, List<NetworkRange> ranges)
    {
        if (ContainsChild(root, StringDecoder.DecodeString(1400929014), string.Empty))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400929000));
        }

        // Appended only after the check above, so the item list is written at most once.
        XmlElement section = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400929014)));
        section.SetAttribute(StringDecoder.DecodeString(1400928827), enabled ? StringDecoder.DecodeString(1400928568) : StringDecoder.DecodeString(1400928716));
        XmlElement items = (XmlElement)section.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928805)));
        string text = string.Empty;
        // Each range contributes address, label and mask, each followed by the separator. For
        // ranges R1 and R2 the text is A1 S L1 S M1 S A2 S L2 S M2 S, ending with one separator
        // too many.
        foreach (NetworkRange range in ranges)
        {
            text = text + range.Address + StringDecoder.DecodeString(1400898164) + range.Label + StringDecoder.DecodeString(1400898164) + range.Mask + StringDecoder.DecodeString(1400898164);
        }

        // Drops the final character to strip that trailing separator, which relies on the
        // separator being a single character. With no ranges the text stays empty and the check
        // skips Substring, which would otherwise receive length -1.
        if (text.Length > 0)
        {
            text = text.Substring(0, text.Length - 1);
        }

        items.InnerText = text;
    }

    public void AddValueList(bool enabled, bool secondOption, bool thirdOption, List<string> values)
    {
        if (ContainsChild(root, StringDecoder.DecodeString(1400928794), string.Empty))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400928780));
        }

        // The three flags map to the same two strings that every enabled flag in this class uses.
        XmlElement section = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400928794)));
        section.SetAttribute(StringDecoder.DecodeString(1400928827), enabled ? StringDecoder.DecodeString(1400928568) : StringDecoder.DecodeString(1400928716));
        section.SetAttribute(StringDecoder.DecodeString(1400928840), secondOption ? StringDecoder.DecodeString(1400928568) : StringDecoder.DecodeString(1400928716));
        section.SetAttribute(StringDecoder.DecodeString(1400931774), thirdOption ? StringDecoder.DecodeString(1400928568) : StringDecoder.DecodeString(1400928716));
        XmlElement list = (XmlElement)section.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931757)));
        string text = string.Empty;
        // The first value is appended as is, and each later one through a format string with the
        // value as argument 0. For a, b, c the text is a + Format(f, b) + Format(f, c). Because
        // the test is on text length, an empty first value leaves text empty and the next value is
        // also appended raw.
        foreach (string value in values)
        {
            if (text.Length == 0)
            {
                text += value;
            }
            else
            {
                text += string.Format(StringDecoder.DecodeString(1400931741), value);
            }
        }

        list.InnerText = text;
    }

    /// <summary>
    /// Writes a schedule section with two children and then a separate kind element. Only the
    /// schedule is guarded, but the throw comes first, so a second call adds neither.
    /// </summary>
    public void AddSchedule(int mode, string value, int target, string address, string detail, string userName, string password, int kind)
    {
        XmlElement element;
        if (ContainsChild(root, StringDecoder.DecodeString(1400931720), string.Empty))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400931837));
        }

        XmlElement schedule = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931720)));
        element = (XmlElement)schedule.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931790)));
        // Modes 0 to 3 each pick a fixed value; any other mode falls back to the mode-0 value, so
        // 7 is written exactly like 0.
        if (mode == 0)
        {
            element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400931630));
        }
        else if (mode == 1)
        {
            element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400931609));
        }
        else if (mode == 2)
        {
            element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400931592));
        }
        else if (mode == 3)
        {
            element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400931702));
        }
        else
        {
            element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400931630));
        }

        element = (XmlElement)schedule.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931682)));
        element.SetAttribute(StringDecoder.DecodeString(1400931666), value);
        element = (XmlElement)schedule.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931679)));
        // Targets 1 and 2 pick their own values. Target 0 and every other number get a third
        // value, the same string AddRoute and AddPortMappings write for true.
        if (target == 1)
        {
            element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400931659));
        }
        else if (target == 2)
        {
            element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400931507));
        }
        else
        {
            element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400899105));
        }

        // These four attributes are written for every target, and password is stored as passed,
        // not through the AppInfo chain the constructor uses.
        element.SetAttribute(StringDecoder.DecodeString(1400918966), address);
        element.SetAttribute(StringDecoder.DecodeString(1400931515), detail);
        element.SetAttribute(StringDecoder.DecodeString(1400915808), userName);
        element.SetAttribute(StringDecoder.DecodeString(1400930008), password);
        // Appended to root, not to the schedule element, so it sits beside the schedule section.
        XmlElement kindElement = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931494)));
        // Kinds 1 and 2 have their own values; 0 and any other kind share one value.
        if (kind == 0)
        {
            kindElement.SetAttribute(StringDecoder.DecodeString(1400929887), StringDecoder.DecodeString(1400931477));
        }
        else if (kind == 1)
        {
            kindElement.SetAttribute(StringDecoder.DecodeString(1400929887), StringDecoder.DecodeString(1400931456));
        }
        else if (kind == 2)
        {
            kindElement.SetAttribute(StringDecoder.DecodeString(1400929887), StringDecoder.DecodeString(1400931570));
        }
        else
        {
            kindElement.SetAttribute(StringDecoder.DecodeString(1400929887), StringDecoder.DecodeString(1400931477));
        }
    }

    public void AddNetworkInterfaces(bool enabled, List<NetworkConfig> interfaces)
    {
        if (ContainsChild(root, StringDecoder.DecodeString(1400931554), string.Empty))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400931537));
        }

        XmlElement section = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931554)));
        section.SetAttribute(StringDecoder.DecodeString(1400928827), enabled ? StringDecoder.DecodeString(1400928568) : StringDecoder.DecodeString(1400928716));
        foreach (NetworkConfig config in interfaces)
        {
            XmlElement item = (XmlElement)section.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931364)));
            // The interface name comes from the NetworkConfig.KindNames lookup keyed by
            // config.NetworkInterface; address and mask are copied as given.
            item.SetAttribute(StringDecoder.DecodeString(1400929904), NetworkConfig.KindNames[config.NetworkInterface]);
            item.SetAttribute(StringDecoder.DecodeString(1400931344), config.IpAddress);
            item.SetAttribute(StringDecoder.DecodeString(1400921791), config.SubnetMask);
        }
    }

    public void AddPortMappings(List<PortForwardRule> rules)
    {
        if (ContainsChild(root, StringDecoder.DecodeString(1400899294), string.Empty))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400931328));
        }

        // Written once per document; each rule becomes one item, in list order.
        XmlElement section = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400899294)));
        foreach (PortForwardRule rule in rules)
        {
            XmlElement item = (XmlElement)section.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400899278)));
            item.SetAttribute(StringDecoder.DecodeString(1400898683), rule.Name);
            // Both adapters are turned into labels through PortForwardRule.GetAdapterLabel, and
            // the protocol through the ProtocolNames lookup, rather than being written as raw
            // values.
            item.SetAttribute(StringDecoder.DecodeString(1400899372), PortForwardRule.GetAdapterLabel(rule.ExternalAdapter));
            item.SetAttribute(StringDecoder.DecodeString(1400899334), rule.ExternalPort);
            item.SetAttribute(StringDecoder.DecodeString(1400899428), PortForwardRule.GetAdapterLabel(rule.InternalAdapter));
            item.SetAttribute(StringDecoder.DecodeString(1400899422), rule.InternalIp);
            item.SetAttribute(StringDecoder.DecodeString(1400899407), rule.InternalPort);
            item.SetAttribute(StringDecoder.DecodeString(1400899445), PortForwardRule.ProtocolNames[rule.Protocol]);
            string translateKey = StringDecoder.DecodeString(1400899323);
            string translateValue;
            // TranslateSource and Enable map to the same two strings AddRoute uses for its
            // booleans.
            if (rule.TranslateSource)
            {
                translateValue = StringDecoder.DecodeString(1400899105);
            }
            else
            {
                translateValue = StringDecoder.DecodeString(1400899129);
            }

            item.SetAttribute(translateKey, translateValue);
            item.SetAttribute(StringDecoder.DecodeString(1400899309), rule.Enable ? StringDecoder.DecodeString(1400899105) : StringDecoder.DecodeString(1400899129));
        }
    }

    public void AddRoute(string name, bool active, string userName, string password, string first, string second, string third, bool firstOption, bool secondOption, string extra)
    {
        if (ContainsChild(root, StringDecoder.DecodeString(1400931418), string.Empty))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400931400));
        }

        // Credentials are stored exactly as passed, with no AppInfo transform.
        XmlElement route = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931418)));
        route.SetAttribute(StringDecoder.DecodeString(1400932249), name);
        string activeKey = StringDecoder.DecodeString(1400932231);
        string activeValue;
        // active, firstOption and secondOption all share the same pair of true and false strings.
        if (active)
        {
            activeValue = StringDecoder.DecodeString(1400899105);
        }
        else
        {
            activeValue = StringDecoder.DecodeString(1400899129);
        }

        route.SetAttribute(activeKey, activeValue);
        route.SetAttribute(StringDecoder.DecodeString(1400915808), userName);
        route.SetAttribute(StringDecoder.DecodeString(1400930008), password);
        route.SetAttribute(StringDecoder.DecodeString(1400932327), first);
        route.SetAttribute(StringDecoder.DecodeString(1400932304), second);
        route.SetAttribute(StringDecoder.DecodeString(1400932294), third);
        route.SetAttribute(StringDecoder.DecodeString(1400932300), firstOption ? StringDecoder.DecodeString(1400899105) : StringDecoder.DecodeString(1400899129));
        route.SetAttribute(StringDecoder.DecodeString(1400932130), secondOption ? StringDecoder.DecodeString(1400899105) : StringDecoder.DecodeString(1400899129));
        route.SetAttribute(StringDecoder.DecodeString(1400932117), extra);
    }

    public void AddMode(int mode, string first, string second)
    {
        if (ContainsChild(root, StringDecoder.DecodeString(1400932105), string.Empty))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400932223));
        }

        // A single mode element is nested under the new section; its name attribute is a fixed
        // string.
        XmlElement element = (XmlElement)((XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400932105)))).AppendChild(document.CreateElement(StringDecoder.DecodeString(1400932022)));
        element.SetAttribute(StringDecoder.DecodeString(1400898683), StringDecoder.DecodeString(1400923845));
        // Modes 0 to 2 set only the type, and mode 3 also stores first and second. Any other mode
        // matches no case and leaves the element with just its name attribute; first and second
        // are ignored outside mode 3.
        switch (mode)
        {
            case 0:
                element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400932007));
                break;

            case 1:
                element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400931984));
                break;

            case 2:
                element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400931996));
                break;

            case 3:
                element.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400931976));
                element.SetAttribute(StringDecoder.DecodeString(1400932086), first);
                element.SetAttribute(StringDecoder.DecodeString(1400932071), second);
                break;
        }
    }

    public void AddSetting(string name, string secret)
    {
        if (ContainsChild(root, StringDecoder.DecodeString(1400932048), string.Empty))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400932060));
        }

        var setting = (XmlElement)((XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400932048)))).AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931856)));
        setting.SetAttribute(StringDecoder.DecodeString(1400915808), name);
        // Same AppInfo.cen then AppInfo.cec chain as the constructor applies to its secret.
        setting.SetAttribute(StringDecoder.DecodeString(1400930008), AppInfo.cec(AppInfo.cen(secret)));
    }

    public void AddBinaryData(byte[] data, string label, string firstAddress, string secondAddress, bool attachFile)
    {
        if (ContainsChild(root, StringDecoder.DecodeString(1400931871), string.Empty))
        {
            throw new ApplicationException(StringDecoder.DecodeString(1400931963));
        }

        XmlElement section = (XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400931871)));
        section.SetAttribute(StringDecoder.DecodeString(1400931619), StringDecoder.DecodeString(1400932327));
        // Only AppInfo.cec is applied here, without the AppInfo.cen step used for secrets.
        section.SetAttribute(StringDecoder.DecodeString(1400930743), AppInfo.cec(data));
        section.SetAttribute(StringDecoder.DecodeString(1400930722), label);
        XmlElement list = (XmlElement)section.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400930704)));
        ((XmlElement)list.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400930701)))).SetAttribute(StringDecoder.DecodeString(1400918966), firstAddress);
        ((XmlElement)list.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400930701)))).SetAttribute(StringDecoder.DecodeString(1400918966), secondAddress);
        // The file content is appended as a separate root section after this one; a missing file
        // adds nothing and raises no error.
        if (attachFile)
        {
            AppendAttachedFile();
        }
    }

    public void Save(string path)
    {
        // FileMode.CreateNew throws IOException if the path already exists, so Save never
        // overwrites a file.
        using (FileStream stream = new FileStream(path, FileMode.CreateNew))
        {
            // Because the XmlWriter writes through a StreamWriter, the output encoding and the
            // declaration follow that StreamWriter, which defaults to UTF-8, rather than the
            // Encoding setting.
            using (XmlWriter writer = XmlWriter.Create(new StreamWriter(stream), CreateWriterSettings()))
            {
                document.Save(writer);
                writer.Flush();
                writer.Close();
            }
        }
    }

    /// <summary>
    /// Returns the same serialization as Save, but as a string.
    /// </summary>
    public string ToXmlString()
    {
        string result;
        // Utf8StringWriter makes the declaration name UTF-8; a plain StringWriter reports UTF-16,
        // and the XmlWriter takes the declared encoding from the TextWriter.
        using (var stringWriter = new Utf8StringWriter())
        {
            using (XmlWriter writer = XmlWriter.Create(stringWriter, CreateWriterSettings()))
            {
                document.Save(writer);
                writer.Flush();
                writer.Close();
            }

            // Read after the XmlWriter is closed, so every buffered character has reached the
            // StringWriter.
            string text = stringWriter.ToString();
            result = text;
        }

        return result;
    }

    private void AppendAttachedFile()
    {
        // The folder comes from AppEnvironment.dql().dqo(); the file name is fixed.
        string path = Path.Combine(AppEnvironment.dql().dqo(), StringDecoder.DecodeString(1400907017));
        if (!File.Exists(path))
        {
            return;
        }

        // Read as ASCII, so any byte above 127 becomes a question mark in the stored text.
        string content = File.ReadAllText(path, Encoding.ASCII);
        XmlElement file = (XmlElement)((XmlElement)root.AppendChild(document.CreateElement(StringDecoder.DecodeString(1400930795)))).AppendChild(document.CreateElement(StringDecoder.DecodeString(1400930779)));
        // Records only the file name, not the full path.
        file.SetAttribute(StringDecoder.DecodeString(1400929120), Path.GetFileName(path));
        file.InnerText = content;
    }

    /// <summary>
    /// Reports whether parent has a child element called name and, when childName is non-empty,
    /// whether that child has a direct child called childName.
    /// </summary>
    private static bool ContainsChild(XmlElement parent, string name, string childName)
    {
        // The foreach casts every child to XmlElement, so parent must hold only elements; root
        // only ever receives elements here. The loop returns at the first child named name, so
        // only that one is inspected for childName.
        foreach (XmlElement child in parent.ChildNodes)
        {
            if (child.Name != name)
            {
                continue;
            }

            if (string.IsNullOrEmpty(childName))
            {
                const bool found = true;
                return found;
            }

            // Recurses one level with an empty childName, so the inner call is a plain name test.
            // ContainsChild(root, S, C) is true only if root's first S element has a direct child
            // C.
            bool result = ContainsChild(child, childName, string.Empty);
            return result;
        }

        return false;
    }

    private static XmlWriterSettings CreateWriterSettings()
    {
        // Shared by Save and ToXmlString so both produce the same layout: indented, with an XML
        // declaration, and with line breaks from the decoded NewLineChars string.
        return new XmlWriterSettings
        {
            Indent = true,
            NewLineChars = StringDecoder.DecodeString(1400903304),
            OmitXmlDeclaration = false,
            Encoding = Encoding.UTF8
        };
    }

    /// <summary>
    /// Overrides only Encoding, which the XmlWriter copies into the declaration.
    /// </summary>
    private sealed class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding => Encoding.UTF8;
    }
}
