internal sealed partial class XmlDocumentBuilder
{
    /// <summary>
    /// The single XmlDocument that every Add method appends into and that SaveToFile and
    /// ToXmlString serialize. The constructor creates it once, so one builder instance yields one
    /// document.
    /// </summary>
    private System.Xml.XmlDocument document;

    /// <summary>
    /// Top-level element created in the constructor. Most sections are appended directly under it,
    /// and ContainsElement inspects its children to refuse a second copy of a section.
    /// </summary>
    private System.Xml.XmlElement root;

    /// <summary>
    /// Shared container for the elements added by AddHostAddresses, AddEndpoint and AddPolicyRule.
    /// It stays null until the first of those three runs. After that it is reused, so all three
    /// place their children under one element instead of each creating its own.
    /// </summary>
    private System.Xml.XmlElement networkSection;

    /// <summary>
    /// Builds the root and a header child before any Add method can run; every Add method
    /// dereferences root, so this setup is what makes them usable. The name is stored as given,
    /// while value is transformed first.
    /// </summary>
    public XmlDocumentBuilder(string name, string value)
    {
        document = new System.Xml.XmlDocument();
        // AppendChild returns the node it appended, so the cast yields the newly created root,
        // which also becomes the document element.
        root = (System.Xml.XmlElement)document.AppendChild(document.CreateElement(ResourceStrings.blv(739895498)));
        System.Xml.XmlElement header = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739773268)));
        header.SetAttribute(ResourceStrings.blv(739823740), name);
        // Value is not written as passed: Clock.dvn is applied first, its result goes to
        // Clock.dvc, and that string becomes the attribute. AddEncodedValue uses the same pair of
        // calls.
        header.SetAttribute(ResourceStrings.blv(739823643), Clock.dvc(Clock.dvn(value)));
    }

    public void AddTextEntry(string text)
    {
        // There is no duplicate check here, so each call adds one more entry under root. The text
        // goes into an attribute, and XmlDocument escapes markup characters in it on save.
        System.Xml.XmlElement entry = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739895528)));
        entry.SetAttribute(ResourceStrings.blv(739895445), text);
    }

    /// <summary>
    /// Appends a wrapper element holding a container, then one child per true flag. There is no
    /// duplicate check, so repeated calls add repeated wrappers. If all three flags are false, the
    /// empty container is still written.
    /// </summary>
    public void AddFlagElements(bool first, bool second, bool third)
    {
        // The inner container created here has the same element name as the one AddFlaggedEntry
        // nests under its entry.
        System.Xml.XmlElement flags = (System.Xml.XmlElement)((System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739895428)))).AppendChild(document.CreateElement(ResourceStrings.blv(739895476)));
        // All three flag children share one element name and one attribute name; only the
        // attribute value tells them apart. They are appended in first, second, third order.
        if (first)
        {
            System.Xml.XmlElement firstFlag = document.CreateElement(ResourceStrings.blv(739895463));
            firstFlag.SetAttribute(ResourceStrings.blv(739895377), ResourceStrings.blv(739895361));
            flags.AppendChild(firstFlag);
        }
        if (second)
        {
            System.Xml.XmlElement secondFlag = document.CreateElement(ResourceStrings.blv(739895463));
            secondFlag.SetAttribute(ResourceStrings.blv(739895377), ResourceStrings.blv(739830175));
            flags.AppendChild(secondFlag);
        }
        if (third)
        {
            System.Xml.XmlElement thirdFlag = document.CreateElement(ResourceStrings.blv(739895463));
            thirdFlag.SetAttribute(ResourceStrings.blv(739895377), ResourceStrings.blv(739830161));
            flags.AppendChild(thirdFlag);
        }
    }

    /// <summary>
    /// Adds a repeatable entry under root. The name attributes appear only when hasName is true.
    /// The numeric flag value is always written, and the nested flag block, built like
    /// AddFlagElements but under the entry, is added only when includeFlags is true.
    /// </summary>
    public void AddFlaggedEntry(bool hasName, string name, FlagSet flagSet, bool includeFlags, bool first, bool second, bool third)
    {
        System.Xml.XmlElement entry = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739895373)));
        if (hasName)
        {
            // A fixed marker attribute is written alongside the name, so both appear together or
            // neither appears.
            entry.SetAttribute(ResourceStrings.blv(739885697), ResourceStrings.blv(739809775));
            entry.SetAttribute(ResourceStrings.blv(739895420), name);
        }
        int flagValue = flagSet.dje_zAVTJZ2Q2_ejd;
        // The int is written with ToString, so for example 5 becomes the text 5.
        entry.SetAttribute(ResourceStrings.blv(739895405), flagValue.ToString());
        // When includeFlags is false, the method returns here and first, second and third are
        // ignored even if they are true.
        if (!includeFlags)
        {
            return;
        }
        System.Xml.XmlElement flags = (System.Xml.XmlElement)((System.Xml.XmlElement)entry.AppendChild(document.CreateElement(ResourceStrings.blv(739895324)))).AppendChild(document.CreateElement(ResourceStrings.blv(739895476)));
        if (first)
        {
            System.Xml.XmlElement firstFlag = document.CreateElement(ResourceStrings.blv(739895463));
            firstFlag.SetAttribute(ResourceStrings.blv(739895377), ResourceStrings.blv(739895361));
            flags.AppendChild(firstFlag);
        }
        if (second)
        {
            System.Xml.XmlElement secondFlag = document.CreateElement(ResourceStrings.blv(739895463));
            secondFlag.SetAttribute(ResourceStrings.blv(739895377), ResourceStrings.blv(739830175));
            flags.AppendChild(secondFlag);
        }
        if (third)
        {
            System.Xml.XmlElement thirdFlag = document.CreateElement(ResourceStrings.blv(739895463));
            thirdFlag.SetAttribute(ResourceStrings.blv(739895377), ResourceStrings.blv(739830161));
            flags.AppendChild(thirdFlag);
        }
    }

    /// <summary>
    /// Adds the host-address block under the shared network container. It throws if that block
    /// already exists, so it can succeed only once per builder. The addresses argument must not be
    /// null, because foreach would throw on it.
    /// </summary>
    public void AddHostAddresses(bool enabled, System.Collections.Generic.List<HostAddress> addresses)
    {
        // ContainsElement looks for the network container under root and then for this method's
        // child inside it. The element checked for has the same name as the one appended below,
        // which is what makes a second call throw.
        if (ContainsElement(root, ResourceStrings.blv(739895308), ResourceStrings.blv(739830161)))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739895358));
        }
        // The network container is created lazily; whichever of the three network methods runs
        // first creates it.
        if (networkSection == null)
        {
            networkSection = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739895308)));
        }
        System.Xml.XmlElement settings = (System.Xml.XmlElement)((System.Xml.XmlElement)networkSection.AppendChild(document.CreateElement(ResourceStrings.blv(739830161)))).AppendChild(document.CreateElement(ResourceStrings.blv(739896265)));
        // The enabled flag picks one of two resource strings. The same pair is used for every
        // enabled-style attribute in the settings and section elements of this class.
        settings.SetAttribute(ResourceStrings.blv(739896308), enabled ? ResourceStrings.blv(739896210) : ResourceStrings.blv(739896294));
        // These three attributes are always empty here. AddEndpoint and AddPolicyRule fill the
        // same attribute names from their first, second and third parameters.
        settings.SetAttribute(ResourceStrings.blv(739896217), string.Empty);
        settings.SetAttribute(ResourceStrings.blv(739896203), string.Empty);
        settings.SetAttribute(ResourceStrings.blv(739896246), string.Empty);
        System.Xml.XmlElement list = (System.Xml.XmlElement)settings.AppendChild(document.CreateElement(ResourceStrings.blv(739896253)));
        // Each address gets one item in list order. An empty list leaves the list element with no
        // children.
        foreach (HostAddress address in addresses)
        {
            System.Xml.XmlElement item = (System.Xml.XmlElement)list.AppendChild(document.CreateElement(ResourceStrings.blv(739896145)));
            item.SetAttribute(ResourceStrings.blv(739832056), address.IpAddress);
            item.SetAttribute(ResourceStrings.blv(739808826), address.SubnetMask);
        }
    }

    /// <summary>
    /// Same shape as AddHostAddresses, but under a different child name and with exactly one item
    /// built from ipAddress and subnetMask. The three setting attributes come from the parameters
    /// instead of being empty.
    /// </summary>
    public void AddEndpoint(bool enabled, string first, string second, string third, string ipAddress, string subnetMask)
    {
        // The guard uses this method's own child name, so AddEndpoint and AddHostAddresses can
        // both succeed once each and share the network container.
        if (ContainsElement(root, ResourceStrings.blv(739895308), ResourceStrings.blv(739830175)))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739896135));
        }
        if (networkSection == null)
        {
            networkSection = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739895308)));
        }
        System.Xml.XmlElement settings = (System.Xml.XmlElement)((System.Xml.XmlElement)networkSection.AppendChild(document.CreateElement(ResourceStrings.blv(739830175)))).AppendChild(document.CreateElement(ResourceStrings.blv(739896265)));
        settings.SetAttribute(ResourceStrings.blv(739896308), enabled ? ResourceStrings.blv(739896210) : ResourceStrings.blv(739896294));
        settings.SetAttribute(ResourceStrings.blv(739896217), first);
        settings.SetAttribute(ResourceStrings.blv(739896203), second);
        settings.SetAttribute(ResourceStrings.blv(739896246), third);
        System.Xml.XmlElement item = (System.Xml.XmlElement)((System.Xml.XmlElement)settings.AppendChild(document.CreateElement(ResourceStrings.blv(739896253)))).AppendChild(document.CreateElement(ResourceStrings.blv(739896145)));
        item.SetAttribute(ResourceStrings.blv(739832056), ipAddress);
        item.SetAttribute(ResourceStrings.blv(739808826), subnetMask);
    }

    /// <summary>
    /// Adds a policy element to the network container and throws if one already exists. The mode
    /// decides which credential attributes are written. After that come a settings block and one
    /// address item, built the same way as in AddEndpoint, plus an optional extra element.
    /// </summary>
    public void AddPolicyRule(SecurityMode mode, string key, CredentialMode credentialMode, string secret, string user, string password, bool enabled, string first, string second, string third, string ipAddress, string subnetMask, bool includeExtra)
    {
        if (ContainsElement(root, ResourceStrings.blv(739895308), ResourceStrings.blv(739896086)))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739896093));
        }
        if (networkSection == null)
        {
            networkSection = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739895308)));
        }
        System.Xml.XmlElement rule = (System.Xml.XmlElement)networkSection.AppendChild(document.CreateElement(ResourceStrings.blv(739896086)));
        // The enum is written as its integer value, not its name.
        rule.SetAttribute(ResourceStrings.blv(739885697), ((int)mode).ToString());
        // When mode is None, no key or credential attributes are written, and the PathHasher is
        // never created.
        if (mode != SecurityMode.None)
        {
            PathHasher hasher = new PathHasher();
            rule.SetAttribute(ResourceStrings.blv(739896018), key);
            // SharedSecret and Password are tested separately. Any other mode that is not None
            // writes only the mode and the key.
            if (mode == SecurityMode.SharedSecret)
            {
                rule.SetAttribute(ResourceStrings.blv(739896025), ((int)credentialMode).ToString());
                // The secret itself is not written. The attribute holds the string returned by
                // ComputeKeyedHex, with key as its first argument and secret as its second.
                rule.SetAttribute(ResourceStrings.blv(739896012), hasher.ComputeKeyedHex(key, secret));
                // The user attribute is added only for SharedSecret with CredentialMode.WithUser.
                // Under Password mode the user argument is ignored.
                if (credentialMode == CredentialMode.WithUser)
                {
                    rule.SetAttribute(ResourceStrings.blv(739896034), user);
                }
            }
            if (mode == SecurityMode.Password)
            {
                // As with the shared secret, only the ComputeKeyedHex result for key and password
                // is stored.
                rule.SetAttribute(ResourceStrings.blv(739895957), hasher.ComputeKeyedHex(key, password));
            }
        }
        System.Xml.XmlElement settings = (System.Xml.XmlElement)rule.AppendChild(document.CreateElement(ResourceStrings.blv(739896265)));
        settings.SetAttribute(ResourceStrings.blv(739896308), enabled ? ResourceStrings.blv(739896210) : ResourceStrings.blv(739896294));
        settings.SetAttribute(ResourceStrings.blv(739896217), first);
        settings.SetAttribute(ResourceStrings.blv(739896203), second);
        settings.SetAttribute(ResourceStrings.blv(739896246), third);
        System.Xml.XmlElement item = (System.Xml.XmlElement)((System.Xml.XmlElement)settings.AppendChild(document.CreateElement(ResourceStrings.blv(739896253)))).AppendChild(document.CreateElement(ResourceStrings.blv(739896145)));
        item.SetAttribute(ResourceStrings.blv(739832056), ipAddress);
        item.SetAttribute(ResourceStrings.blv(739808826), subnetMask);
        // The single & on two bools evaluates both operands; with these side-effect-free operands
        // the result equals &&. The extra nested element is added only for Password mode with
        // includeExtra true.
        if (mode == SecurityMode.Password & includeExtra)
        {
            ((System.Xml.XmlElement)((System.Xml.XmlElement)rule.AppendChild(document.CreateElement(ResourceStrings.blv(739895987)))).AppendChild(document.CreateElement(ResourceStrings.blv(739895993)))).SetAttribute(ResourceStrings.blv(739895377), ResourceStrings.blv(739830161));
        }
    }

    /// <summary>
    /// Adds a date-range element once, throwing on a second call. Only the year, month and day of
    /// start and end are used, so time of day and DateTimeKind have no effect.
    /// </summary>
    public void AddDateRange(System.DateTime start, System.DateTime end)
    {
        // An empty childName makes ContainsElement test only for the element directly under root.
        if (ContainsElement(root, ResourceStrings.blv(739895983), string.Empty))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739895876));
        }
        System.Xml.XmlElement range = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739895983)));
        // The Year, Month and Day integers are passed separately to one format string, and the
        // same format is applied to end, so both texts share a layout.
        string startText = string.Format(ResourceStrings.blv(739895813), start.Year, start.Month, start.Day);
        string endText = string.Format(ResourceStrings.blv(739895813), end.Year, end.Month, end.Day);
        range.SetAttribute(ResourceStrings.blv(739895867), ResourceStrings.blv(739896791));
        range.SetAttribute(ResourceStrings.blv(739896771), ResourceStrings.blv(739896820));
        // This attribute takes the localized product name from the app resources rather than a
        // ResourceStrings entry, so it can vary with the current UI culture.
        range.SetAttribute(ResourceStrings.blv(739896803), LocalizationResources.AppResources.ProductName);
        range.SetAttribute(ResourceStrings.blv(739896725), ResourceStrings.blv(739896716));
        range.SetAttribute(ResourceStrings.blv(739896666), ResourceStrings.blv(739896645));
        // The last attribute combines the two formatted dates through a second format string,
        // start first and end second.
        range.SetAttribute(ResourceStrings.blv(739896680), string.Format(ResourceStrings.blv(739896600), startText, endText));
    }

    /// <summary>
    /// Adds a section once, with an enabled attribute and a content element whose inner text joins
    /// every route's Destination, Source and Mask. The routes argument must not be null.
    /// </summary>
    public void AddParameterEntries(bool enabled, System.Collections.Generic.List<RouteEntry> routes)
    {
        if (ContainsElement(root, ResourceStrings.blv(739896616), string.Empty))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739896514));
        }
        System.Xml.XmlElement section = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739896616)));
        section.SetAttribute(ResourceStrings.blv(739896557), enabled ? ResourceStrings.blv(739896210) : ResourceStrings.blv(739896294));
        System.Xml.XmlElement content = (System.Xml.XmlElement)section.AppendChild(document.CreateElement(ResourceStrings.blv(739896479)));
        string text = string.Empty;
        foreach (RouteEntry route in routes)
        {
            // Each route contributes its three fields, each followed by the same separator. For
            // two routes the text is D1, sep, S1, sep, M1, sep, D2, sep, S2, sep, M2, sep.
            text = text + route.Destination + ResourceStrings.blv(739810722) + route.Source + ResourceStrings.blv(739810722) + route.Mask + ResourceStrings.blv(739810722);
        }
        // The Length check keeps Substring from being called with length -1 when routes is empty;
        // in that case the content element gets empty text.
        if (text.Length > 0)
        {
            // Removes the last character of the accumulated text, which is where the loop appended
            // the separator after the final mask.
            text = text.Substring(0, text.Length - 1);
        }
        content.InnerText = text;
    }

    /// <summary>
    /// Adds a section once with three boolean attributes, using the same true/false string pair as
    /// the other enabled attributes, and joins values into one text node.
    /// </summary>
    public void AddStringList(bool enabled, bool first, bool second, System.Collections.Generic.List<string> values)
    {
        if (ContainsElement(root, ResourceStrings.blv(739896460), string.Empty))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739896486));
        }
        System.Xml.XmlElement section = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739896460)));
        section.SetAttribute(ResourceStrings.blv(739896557), enabled ? ResourceStrings.blv(739896210) : ResourceStrings.blv(739896294));
        section.SetAttribute(ResourceStrings.blv(739898982), first ? ResourceStrings.blv(739896210) : ResourceStrings.blv(739896294));
        section.SetAttribute(ResourceStrings.blv(739896418), second ? ResourceStrings.blv(739896210) : ResourceStrings.blv(739896294));
        System.Xml.XmlElement content = (System.Xml.XmlElement)section.AppendChild(document.CreateElement(ResourceStrings.blv(739896337)));
        string text = string.Empty;
        foreach (string value in values)
        {
            // The test is on the accumulated text length, not on the loop position. So if the
            // first value is an empty string, the next value is also appended raw. For example,
            // values of an empty string followed by a yield the text a with no formatting applied.
            if (text.Length == 0)
            {
                text += value;
            }
            else
            {
                // Every later value goes through the format string, with the value as argument 0,
                // before it is appended.
                text += string.Format(ResourceStrings.blv(739896321), value);
            }
        }
        content.InnerText = text;
    }

    /// <summary>
    /// Adds a service element once, with three children: type, value and address. It then adds a
    /// separate mode element. The integer codes are mapped to fixed strings, and unknown codes fall
    /// back to a default.
    /// </summary>
    public void AddServiceEntry(int serviceType, string serviceValue, int addressType, string ipAddress, string port, string name, string value, int mode)
    {
        if (ContainsElement(root, ResourceStrings.blv(739896332), string.Empty))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739896353));
        }
        System.Xml.XmlElement service = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739896332)));
        System.Xml.XmlElement typeElement = (System.Xml.XmlElement)service.AppendChild(document.CreateElement(ResourceStrings.blv(739894561)));
        // serviceType 0 to 3 each select a string. Any other value, including a negative one,
        // writes the same string as 0.
        if (serviceType == 0)
        {
            typeElement.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739897337));
        }
        else if (serviceType == 1)
        {
            typeElement.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739897320));
        }
        else if (serviceType == 2)
        {
            typeElement.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739895160));
        }
        else if (serviceType == 3)
        {
            typeElement.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739897243));
        }
        else
        {
            typeElement.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739897337));
        }
        System.Xml.XmlElement valueElement = (System.Xml.XmlElement)service.AppendChild(document.CreateElement(ResourceStrings.blv(739800939)));
        valueElement.SetAttribute(ResourceStrings.blv(739897223), serviceValue);
        System.Xml.XmlElement addressElement = (System.Xml.XmlElement)service.AppendChild(document.CreateElement(ResourceStrings.blv(739897264)));
        // addressType 1 and 2 select their own strings. Every other value, 0 included, uses the
        // string written for the true case of the port-forward flags.
        if (addressType == 1)
        {
            addressElement.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739827015));
        }
        else if (addressType == 2)
        {
            addressElement.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739827039));
        }
        else
        {
            addressElement.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739809775));
        }
        addressElement.SetAttribute(ResourceStrings.blv(739832056), ipAddress);
        addressElement.SetAttribute(ResourceStrings.blv(739897276), port);
        // The name and value attribute names match those on the constructor's header. Here,
        // though, value is written unchanged, without the Clock transform.
        addressElement.SetAttribute(ResourceStrings.blv(739823740), name);
        addressElement.SetAttribute(ResourceStrings.blv(739823643), value);
        // The mode element is appended to root, not to service, so it becomes a sibling after the
        // service element. A second call never reaches this line because the guard above throws
        // first.
        System.Xml.XmlElement modeElement = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739897259)));
        // Mode 0 to 2 select strings. Any other value writes the same string as 0.
        if (mode == 0)
        {
            modeElement.SetAttribute(ResourceStrings.blv(739885697), ResourceStrings.blv(739801439));
            return;
        }
        if (mode == 1)
        {
            modeElement.SetAttribute(ResourceStrings.blv(739885697), ResourceStrings.blv(739897182));
            return;
        }
        if (mode == 2)
        {
            modeElement.SetAttribute(ResourceStrings.blv(739885697), ResourceStrings.blv(739897160));
            return;
        }
        modeElement.SetAttribute(ResourceStrings.blv(739885697), ResourceStrings.blv(739801439));
    }

    /// <summary>
    /// Adds a section once with an enabled attribute and one item per interface, in list order.
    /// </summary>
    public void AddInterfaceAddresses(bool enabled, System.Collections.Generic.List<App.Views.NetworkSettings> interfaces)
    {
        if (ContainsElement(root, ResourceStrings.blv(739897208), string.Empty))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739897199));
        }
        System.Xml.XmlElement section = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739897208)));
        section.SetAttribute(ResourceStrings.blv(739896557), enabled ? ResourceStrings.blv(739896210) : ResourceStrings.blv(739896294));
        foreach (App.Views.NetworkSettings settings in interfaces)
        {
            System.Xml.XmlElement item = (System.Xml.XmlElement)section.AppendChild(document.CreateElement(ResourceStrings.blv(739897122)));
            // The attribute holds the label found in the static InterfaceLabels table under the
            // NetworkInterface value, not that value itself.
            item.SetAttribute(ResourceStrings.blv(739895377), App.Views.NetworkSettings.InterfaceLabels[settings.NetworkInterface]);
            item.SetAttribute(ResourceStrings.blv(739897134), settings.IpAddress);
            item.SetAttribute(ResourceStrings.blv(739789227), settings.SubnetMask);
        }
    }

    /// <summary>
    /// Adds a section once, with one item per rule in list order. This section has no enabled
    /// attribute; each rule carries its own.
    /// </summary>
    public void AddPortForwards(System.Collections.Generic.List<App.Views.PortMappingRule> rules)
    {
        if (ContainsElement(root, ResourceStrings.blv(739809732), string.Empty))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739897054));
        }
        System.Xml.XmlElement section = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739809732)));
        foreach (App.Views.PortMappingRule rule in rules)
        {
            System.Xml.XmlElement item = (System.Xml.XmlElement)section.AppendChild(document.CreateElement(ResourceStrings.blv(739809780)));
            item.SetAttribute(ResourceStrings.blv(739809185), rule.Name);
            // Both adapter fields are converted through GetAdapterLabel, and the protocol goes
            // through the ProtocolNames table, so the XML holds labels rather than the raw values.
            item.SetAttribute(ResourceStrings.blv(739808922), App.Views.PortMappingRule.GetAdapterLabel(rule.ExternalAdapter));
            item.SetAttribute(ResourceStrings.blv(739808908), rule.ExternalPort);
            item.SetAttribute(ResourceStrings.blv(739808850), App.Views.PortMappingRule.GetAdapterLabel(rule.InternalAdapter));
            item.SetAttribute(ResourceStrings.blv(739808836), rule.InternalIp);
            item.SetAttribute(ResourceStrings.blv(739808885), rule.InternalPort);
            item.SetAttribute(ResourceStrings.blv(739808931), App.Views.PortMappingRule.ProtocolNames[rule.Protocol]);
            // These booleans use a different pair of true/false strings from the enabled
            // attributes elsewhere in the class. Changing one pair does not change the other.
            item.SetAttribute(ResourceStrings.blv(739808801), rule.TranslateSource ? ResourceStrings.blv(739809775) : ResourceStrings.blv(739809767));
            item.SetAttribute(ResourceStrings.blv(739809755), rule.Enable ? ResourceStrings.blv(739809775) : ResourceStrings.blv(739809767));
        }
    }

    /// <summary>
    /// Adds a single flat element once, holding every argument as an attribute. The three booleans
    /// use the same true/false pair as the port-forward flags.
    /// </summary>
    public void AddRecord(string recordId, bool enabled, string name, string value, string kind, string primary, string secondary, bool firstFlag, bool secondFlag, string note)
    {
        if (ContainsElement(root, ResourceStrings.blv(739896976), string.Empty))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739896966));
        }
        System.Xml.XmlElement record = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739896976)));
        record.SetAttribute(ResourceStrings.blv(739899877), recordId);
        record.SetAttribute(ResourceStrings.blv(739899777), enabled ? ResourceStrings.blv(739809775) : ResourceStrings.blv(739809767));
        record.SetAttribute(ResourceStrings.blv(739823740), name);
        record.SetAttribute(ResourceStrings.blv(739823643), value);
        record.SetAttribute(ResourceStrings.blv(739819821), kind);
        record.SetAttribute(ResourceStrings.blv(739899795), primary);
        record.SetAttribute(ResourceStrings.blv(739899809), secondary);
        record.SetAttribute(ResourceStrings.blv(739899823), firstFlag ? ResourceStrings.blv(739809775) : ResourceStrings.blv(739809767));
        record.SetAttribute(ResourceStrings.blv(739896919), secondFlag ? ResourceStrings.blv(739809775) : ResourceStrings.blv(739809767));
        record.SetAttribute(ResourceStrings.blv(739899764), note);
    }

    /// <summary>
    /// Adds a wrapper and an entry once. The entry always gets a constant name attribute. Its type
    /// attribute depends on entryType, and first and second are written only when entryType is 3.
    /// </summary>
    public void AddTypedEntry(int entryType, string first, string second)
    {
        if (ContainsElement(root, ResourceStrings.blv(739896910), string.Empty))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739896956));
        }
        System.Xml.XmlElement entry = (System.Xml.XmlElement)((System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739896910)))).AppendChild(document.CreateElement(ResourceStrings.blv(739896887)));
        entry.SetAttribute(ResourceStrings.blv(739809185), ResourceStrings.blv(739882691));
        switch (entryType)
        {
            // For an entryType outside 0 to 3, the entry keeps only its name attribute and no
            // type.
            default:
                return;
            case 0:
                entry.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739896868));
                return;
            case 1:
                entry.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739840465));
                return;
            case 2:
                entry.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739840477));
                return;
            case 3:
                entry.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739840457));
                entry.SetAttribute(ResourceStrings.blv(739894440), first);
                entry.SetAttribute(ResourceStrings.blv(739894361), second);
                return;
        }
    }

    /// <summary>
    /// Adds a wrapper and an entry once. The entry's value passes through the same Clock.dvn then
    /// Clock.dvc steps as the header value in the constructor.
    /// </summary>
    public void AddEncodedValue(string name, string value)
    {
        if (ContainsElement(root, ResourceStrings.blv(739773720), string.Empty))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739840503));
        }
        System.Xml.XmlElement entry = (System.Xml.XmlElement)((System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739773720)))).AppendChild(document.CreateElement(ResourceStrings.blv(739819677)));
        entry.SetAttribute(ResourceStrings.blv(739823740), name);
        entry.SetAttribute(ResourceStrings.blv(739823643), Clock.dvc(Clock.dvn(value)));
    }

    /// <summary>
    /// Adds a blob element once, with the byte data transformed by Clock.dvc, a name, and two
    /// address children that share one element name. The local-file section is optional.
    /// </summary>
    public void AddBinaryBlob(byte[] data, string name, string firstAddress, string secondAddress, bool includeLocalFile)
    {
        if (ContainsElement(root, ResourceStrings.blv(739840395), string.Empty))
        {
            throw new System.ApplicationException(ResourceStrings.blv(739840423));
        }
        System.Xml.XmlElement blob = (System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739840395)));
        blob.SetAttribute(ResourceStrings.blv(739897330), ResourceStrings.blv(739819821));
        // The byte array goes straight to Clock.dvc; Clock.dvn is not applied here as it is to the
        // string values.
        blob.SetAttribute(ResourceStrings.blv(739840355), Clock.dvc(data));
        blob.SetAttribute(ResourceStrings.blv(739840366), name);
        System.Xml.XmlElement addresses = (System.Xml.XmlElement)blob.AppendChild(document.CreateElement(ResourceStrings.blv(739840284)));
        ((System.Xml.XmlElement)addresses.AppendChild(document.CreateElement(ResourceStrings.blv(739840313)))).SetAttribute(ResourceStrings.blv(739832056), firstAddress);
        ((System.Xml.XmlElement)addresses.AppendChild(document.CreateElement(ResourceStrings.blv(739840313)))).SetAttribute(ResourceStrings.blv(739832056), secondAddress);
        // AppendLocalFile adds its own section under root, not inside the blob. Because of the
        // guard above, this path can run only once per builder.
        if (includeLocalFile)
        {
            AppendLocalFile();
        }
    }

    /// <summary>
    /// FileMode.CreateNew throws an IOException if the file already exists, so an existing file at
    /// path is never overwritten.
    /// </summary>
    public void SaveToFile(string path)
    {
        using (System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.CreateNew))
        {
            // When an XmlWriter targets a TextWriter, the encoding named in the declaration comes
            // from that TextWriter. Here that is the StreamWriter's default UTF-8, not the
            // settings object.
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(new System.IO.StreamWriter(stream), CreateWriterSettings()))
            {
                document.Save(writer);
                writer.Flush();
                writer.Close();
            }
        }
    }

    /// <summary>
    /// Serializes the same document into a string instead of a file. The document can be serialized
    /// repeatedly, and Add calls made in between show up in later output.
    /// </summary>
    public string ToXmlString()
    {
        // Utf8StringWriter makes the declaration say UTF-8. A plain StringWriter reports UTF-16,
        // and the declaration would name that encoding instead.
        using (Utf8StringWriter stringWriter = new Utf8StringWriter())
        {
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stringWriter, CreateWriterSettings()))
            {
                document.Save(writer);
                writer.Flush();
                writer.Close();
            }
            return stringWriter.ToString();
        }
    }

    /// <summary>
    /// Reads a fixed-name file from the LocalStore folder and embeds its text under a new wrapper
    /// element. If the file does not exist, nothing is added.
    /// </summary>
    private void AppendLocalFile()
    {
        string path = System.IO.Path.Combine(LocalStore.GetInstance().GetFolderPath(), ResourceStrings.blv(739817121));
        if (!System.IO.File.Exists(path))
        {
            return;
        }
        // The file is decoded as ASCII, so any byte above 127 becomes a question mark in the
        // resulting string.
        string content = System.IO.File.ReadAllText(path, System.Text.Encoding.ASCII);
        System.Xml.XmlElement fileElement = (System.Xml.XmlElement)((System.Xml.XmlElement)root.AppendChild(document.CreateElement(ResourceStrings.blv(739840215)))).AppendChild(document.CreateElement(ResourceStrings.blv(739840199)));
        // Only the file name, not the full folder path, is stored as an attribute. The content
        // goes into the element text and is escaped on save.
        fileElement.SetAttribute(ResourceStrings.blv(739896666), System.IO.Path.GetFileName(path));
        fileElement.InnerText = content;
    }

    /// <summary>
    /// Finds the first child of parent named name. With an empty childName, that match alone
    /// returns true. Otherwise the method recurses once into that child to look for childName.
    /// Later siblings with the same name are never examined; for example, ContainsElement(root,
    /// network, policy) inspects only the first network element under root.
    /// </summary>
    private static bool ContainsElement(System.Xml.XmlElement parent, string name, string childName)
    {
        foreach (System.Xml.XmlElement child in parent.ChildNodes)
        {
            if (!(child.Name == name))
            {
                continue;
            }
            if (string.IsNullOrEmpty(childName))
            {
                return true;
            }
            // This returns after the first name match, whether or not the inner search succeeds.
            // The recursion passes an empty childName, so it goes no deeper than grandchildren.
            return ContainsElement(child, childName, string.Empty);
        }
        return false;
    }

    /// <summary>
    /// Both serializers share these settings: indented output, a newline string from resources, and
    /// an XML declaration. Encoding UTF8 applies only when the writer targets a Stream; both
    /// callers pass a TextWriter, whose own Encoding is used.
    /// </summary>
    private static System.Xml.XmlWriterSettings CreateWriterSettings()
    {
        return new System.Xml.XmlWriterSettings()
        {
            Indent = true,
            NewLineChars = ResourceStrings.blv(739805216),
            OmitXmlDeclaration = false,
            Encoding = System.Text.Encoding.UTF8
        };
    }

    /// <summary>
    /// StringWriter that reports UTF-8 as its Encoding. Only the encoding named in the XML
    /// declaration changes; the returned string is still an ordinary .NET string.
    /// </summary>
    private sealed class Utf8StringWriter : System.IO.StringWriter
    {
        public override System.Text.Encoding Encoding
        {
            get
            {
                return System.Text.Encoding.UTF8;
            }
        }
    }
}
