/*
 * Builds an XML configuration document in memory and then writes it to a file or returns it as a
 * string. The constructor creates the root element and its version child, so it must run before
 * anything else. Each Add method then appends its own section under the root, so the order of
 * sections in the output follows the order of the calls. Most sections may be added only once, and
 * a repeated call throws ApplicationException. The interface-related methods share one lazily
 * created interfaces element, so their entries end up as siblings under it. SaveToFile and
 * ToXmlString use the same writer settings, so both produce the same text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using App.Network;

internal sealed partial class ConfigXmlBuilder {
		/// <summary>
		/// The owning document. Every element is created through it, because XmlDocument rejects
		/// nodes created by another document.
		/// </summary>
		private XmlDocument _config;
		/// <summary>
		/// The root element. Every section is appended directly beneath it.
		/// </summary>
		private XmlElement _pfsense;
		/// <summary>
		/// Stays null until AddIpRanges, AddIpRange or AddFilterRule first runs. Whichever runs
		/// first creates the element, and the other two reuse it, so the output has a single
		/// interfaces section.
		/// </summary>
		private XmlElement _interfaces;
		
		public ConfigXmlBuilder( string configVersion, string latestConfigVer )
		{
			this._config = new XmlDocument();
			// AppendChild returns the node it added, so casting its result gives the new root
			// without a separate lookup.
			this._pfsense = (XmlElement)this._config.AppendChild( this._config.CreateElement( "pfsense" ) );
			
			XmlElement version = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( "version" ) );
			version.SetAttribute("description", configVersion );
			// The version attribute stores the SHA-1 digest of latestConfigVer as hex text, not
			// the text itself.
			version.SetAttribute("version", NetworkHelper.ToHexString(NetworkHelper.ComputeSha1(latestConfigVer)));
		}
		
		public void AddValue(string hostname)
		{
			// Appends a new system element on every call, with no duplicate check.
			// AddPasswordEntry later reuses only the first system element it finds.
			XmlElement element = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( "system" ) );
			element.SetAttribute("name", hostname);
		}
		
		public void AddFlags( bool smartQueueEnable, bool HostIpRateLimitingEnable, bool DelayPingsEnable )
		{
			// The chained AppendChild calls create traffic and then enable inside it, and element
			// ends up pointing at the inner enable node. The traffic element is appended even when
			// all three flags are false, which leaves an empty enable child.
			XmlElement element = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( "traffic" ) ).AppendChild( this._config.CreateElement( "enable" ) );
			
			if ( smartQueueEnable )
			{
				XmlElement squeue = _config.CreateElement( "variable" );
				squeue.SetAttribute("description","smartQueue");
				element.AppendChild( squeue );
			}
			if ( HostIpRateLimitingEnable )
			{
				XmlElement rateLimiting = _config.CreateElement( "variable" );
				rateLimiting.SetAttribute("description", "HostIpRateLimiting" );
				element.AppendChild( rateLimiting );
			}
			if ( DelayPingsEnable )
			{
				XmlElement delayPings = _config.CreateElement( "variable" );
				delayPings.SetAttribute( "description", "DelayPings" );
				element.AppendChild( delayPings );
			}
		}
		
		/// <summary>
		/// When addFlags is false the method returns before reading firstFlag, secondFlag or
		/// thirdFlag, so those three values have no effect.
		/// </summary>
		public void AddRule( bool hasName, string name, RuleSettings settings, bool addFlags, bool firstFlag, bool secondFlag, bool thirdFlag )
		{
			XmlElement rule = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( StringTable.Get( -74252769 ) ) );
			if ( hasName )
			{
				// Both name-related attributes are written only when hasName is true. When it is
				// false, the rule carries only the code attribute.
				rule.SetAttribute( StringTable.Get( -74283173 ), StringTable.Get( -74259120 ) );
				rule.SetAttribute( StringTable.Get( -74252786 ), name );
			}
			rule.SetAttribute( StringTable.Get( -74252737 ), settings.Code.ToString() );
			if ( !addFlags )
				return;
			
			// As in AddFlags, the chain builds a two-level wrapper, and element is the inner node
			// that receives one child per true flag.
			XmlElement element = (XmlElement)rule.AppendChild( this._config.CreateElement( StringTable.Get( -74252754 ) ) ).AppendChild( this._config.CreateElement( StringTable.Get( -74252714 ) ) );
			if ( firstFlag )
			{
				XmlElement first = _config.CreateElement( StringTable.Get( -74252727 ) );
				first.SetAttribute( StringTable.Get( -74252677 ), StringTable.Get( -74252693 ) );
				element.AppendChild( first );
			}
			if ( secondFlag )
			{
				XmlElement second = _config.CreateElement( StringTable.Get( -74252727 ) );
				second.SetAttribute( StringTable.Get( -74252677 ), StringTable.Get( -74281764 ) );
				element.AppendChild( second );
			}
			if ( thirdFlag )
			{
				XmlElement third = _config.CreateElement( StringTable.Get( -74252727 ) );
				third.SetAttribute( StringTable.Get( -74252677 ), StringTable.Get( -74281690 ) );
				element.AppendChild( third );
			}
		}
		
		public void AddIpRanges( bool mobile, List<IpSubnetEntry> ranges )
		{
			// VerifyPeerExists finds the first interfaces child and then looks for an enc0 element
			// inside it. Because of that, a second call throws after the first call has added
			// enc0.
			if ( VerifyPeerExists( this._pfsense, "interfaces", "enc0" ) )
			{
				throw new ApplicationException( "A peer with the given IP already exists" );
			}
			
			if( this._interfaces == null )
			{
				this._interfaces = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( "interfaces" ) );
			}
			
			// The enc0 element and its config child are created in one chain, and peerElem refers
			// to config.
			XmlElement peerElem = (XmlElement)((XmlElement)this._interfaces.AppendChild( this._config.CreateElement("enc0"))).AppendChild( this._config.CreateElement("config") );
			
			peerElem.SetAttribute( "description", mobile ? "Mobile" : "Peer" );
			// These three attributes are always written as empty strings, so the output has a
			// fixed set of attributes whatever the caller passes.
			peerElem.SetAttribute( "descr", "" );
			peerElem.SetAttribute( "if", "" );
			peerElem.SetAttribute( "mtu", "" );
			
			XmlElement peer = (XmlElement)peerElem.AppendChild( this._config.CreateElement("peer") );
			// Adds one tunnel element per list entry. An empty list leaves an empty peer element,
			// and a null list throws NullReferenceException.
			foreach ( IpSubnetEntry range in ranges )
			{
				XmlElement wanPeer = (XmlElement)peer.AppendChild( this._config.CreateElement("tunnel") );
				wanPeer.SetAttribute( "description", range.IpAddress );
				wanPeer.SetAttribute( "mode", range.SubnetMask );
			}
		}
		
		public void AddIpRange( bool enabled, string descr, string ifName, string mtu, string ipAddress, string subnetMask )
		{
			// Checks inside the shared interfaces element for an existing entry with this method's
			// element name, so a second call throws.
			if ( VerifyPeerExists( this._pfsense, StringTable.Get( -74252834 ), StringTable.Get( -74281764 ) ) )
			{
				throw new ApplicationException( StringTable.Get( -74253042 ) );
			}
			
			if( this._interfaces == null )
			{
				this._interfaces = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( StringTable.Get( -74252834 ) ) );
			}
			
			XmlElement config = (XmlElement)((XmlElement)this._interfaces.AppendChild( this._config.CreateElement( StringTable.Get( -74281764 ) ) )).AppendChild( this._config.CreateElement( StringTable.Get( -74252829 ) ) );
			// The enabled flag becomes one of two looked-up strings, not the literal true or
			// false.
			config.SetAttribute( StringTable.Get( -74252906 ), enabled ? StringTable.Get( -74252868 ) : StringTable.Get( -74252920 ) );
			config.SetAttribute( StringTable.Get( -74252877 ), descr );
			config.SetAttribute( StringTable.Get( -74252891 ), ifName );
			config.SetAttribute( StringTable.Get( -74252968 ), mtu );
			
			// The range element sits two levels below config. AddFilterRule builds the same nested
			// structure with the same lookups.
			XmlElement range = (XmlElement)((XmlElement)config.AppendChild( this._config.CreateElement( StringTable.Get( -74252977 ) ) )).AppendChild( this._config.CreateElement( StringTable.Get( -74252933 ) ) );
			range.SetAttribute( StringTable.Get( -74252951 ), ipAddress );
			range.SetAttribute( StringTable.Get( -74253029 ), subnetMask );
		}
		
		public void AddFilterRule( AccessMode mode, string key, FilterScope scope, string secret, string scopeValue, string secondSecret, bool enabled,
			string descr, string ifName, string mtu, string ipAddress, string subnetMask, bool addFlag )
		{
			// Works like AddIpRange, but it checks for and appends a different element name under
			// the shared interfaces element.
			if ( VerifyPeerExists( this._pfsense, StringTable.Get( -74252834 ), StringTable.Get( -74253023 ) ) )
			{
				throw new ApplicationException( StringTable.Get( -74253100 ) );
			}
			
			if( this._interfaces == null )
			{
				this._interfaces = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( StringTable.Get( -74252834 ) ) );
			}
			
			XmlElement filter = (XmlElement)this._interfaces.AppendChild( this._config.CreateElement( StringTable.Get( -74253023 ) ) );
			// The AccessMode is stored as its integer value. AccessMode.None writes only this
			// attribute plus the config subtree that follows.
			filter.SetAttribute( StringTable.Get( -74283173 ), ((int)mode).ToString() );
			if ( mode != AccessMode.None )
			{
				ValueEncoder encoder = new ValueEncoder();
				// The key is written for every mode except None.
				filter.SetAttribute( StringTable.Get( -74253083 ), key );
				if ( mode == AccessMode.Password )
				{
					filter.SetAttribute( StringTable.Get( -74253160 ), ((int)scope).ToString() );
					// ComputeDigest combines the key with secret, so the stored value depends on
					// both.
					filter.SetAttribute( StringTable.Get( -74253177 ), encoder.ComputeDigest( key, secret ) );
					// The scope value is stored only when both the mode is Password and the scope
					// is Custom. For every other combination, scopeValue is ignored.
					if ( scope == FilterScope.Custom )
						filter.SetAttribute( StringTable.Get( -74253131 ), scopeValue );
				}
				// The Certificate mode stores a digest of key and secondSecret in its own
				// attribute instead of the scope attributes.
				if ( mode == AccessMode.Certificate )
					filter.SetAttribute( StringTable.Get( -74253220 ), encoder.ComputeDigest( key, secondSecret ) );
			}
			
			XmlElement config = (XmlElement)filter.AppendChild( this._config.CreateElement( StringTable.Get( -74252829 ) ) );
			config.SetAttribute( StringTable.Get( -74252906 ), enabled ? StringTable.Get( -74252868 ) : StringTable.Get( -74252920 ) );
			config.SetAttribute( StringTable.Get( -74252877 ), descr );
			config.SetAttribute( StringTable.Get( -74252891 ), ifName );
			config.SetAttribute( StringTable.Get( -74252968 ), mtu );
			
			XmlElement range = (XmlElement)((XmlElement)config.AppendChild( this._config.CreateElement( StringTable.Get( -74252977 ) ) )).AppendChild( this._config.CreateElement( StringTable.Get( -74252933 ) ) );
			range.SetAttribute( StringTable.Get( -74252951 ), ipAddress );
			range.SetAttribute( StringTable.Get( -74253029 ), subnetMask );
			
			// The extra variable is added only for Certificate mode. The addFlag argument is
			// ignored for every other mode.
			if ( mode == AccessMode.Certificate && addFlag )
			{
				XmlElement variable = (XmlElement)((XmlElement)filter.AppendChild( this._config.CreateElement( StringTable.Get( -74253246 ) ) )).AppendChild( this._config.CreateElement( StringTable.Get( -74253192 ) ) );
				variable.SetAttribute( StringTable.Get( -74252677 ), StringTable.Get( -74281690 ) );
			}
		}

		/// <summary>
		/// StringWriter reports UTF-16 as its encoding, and XmlWriter writes the writer's encoding
		/// into the XML declaration. Overriding Encoding makes the declaration produced by
		/// ToXmlString say UTF-8.
		/// </summary>
		private sealed class Utf8StringWriter : StringWriter
        {
            public override System.Text.Encoding Encoding
            {
                get { return System.Text.Encoding.UTF8; }
            }
        }

		public void AddPasswordEntry( string username, string password )
		{
			// Throws if the first system element already has a user child, which limits the
			// document to one user entry.
			if ( VerifyPeerExists( this._pfsense, "system", "user" ) )
			{
				throw new ApplicationException( StringTable.Get( -74254465 ) );
			}
			// Reuses the first system element, such as one added by AddValue, and creates a new
			// one only if none exists yet.
			XmlElement system = (XmlElement)this._pfsense.SelectSingleNode( "system" ) ?? (XmlElement)this._pfsense.AppendChild( this._config.CreateElement("system") );
			XmlElement user = (XmlElement)system.AppendChild( this._config.CreateElement("user") );
			user.SetAttribute("name",username);
			// Stores only the hex SHA-1 digest of the password, never the plain text.
			user.SetAttribute("password",NetworkHelper.ToHexString(NetworkHelper.ComputeSha1(password)));			
		}
		
		//P 09f2-aca write class to file
		public void SaveToFile( string filename )
		{
			// FileMode.CreateNew throws IOException if the file already exists, so an existing
			// file is never overwritten.
			using ( FileStream outStream = new FileStream( filename, FileMode.CreateNew ) )
			{
				// When XmlWriter wraps a TextWriter, it takes its encoding from that writer. A
				// StreamWriter built from a stream alone uses UTF-8, which matches the settings.
				using ( XmlWriter writer = XmlWriter.Create( new StreamWriter(outStream), GetXmlWriterSettings() ) )
				{
					_config.Save( writer );
					writer.Flush();
					writer.Close();
				}
			}
		}
		
		public string ToXmlString()
		{
			string xmlStr;
			using ( Utf8StringWriter stringWriter = new Utf8StringWriter() )
			{
				using ( XmlWriter writer = XmlWriter.Create( stringWriter, GetXmlWriterSettings() ) )
				{
					_config.Save( writer );
					writer.Flush();
					writer.Close();
				}
				// The string is read only after the XmlWriter's using block has ended, so
				// everything the writer buffered is already in stringWriter.
				xmlStr = stringWriter.ToString();
			}
			return xmlStr;
		}
		
		private void AddCertificateFile( string directory )
		{
			// The file name comes from a fixed lookup, and only the directory can vary.
			string path = Path.Combine( directory, StringTable.Get( -74283007 ) );
			// A missing file is skipped silently, with no exception, so the certificate section is
			// still written without the file.
			if ( !File.Exists( path ) )
				return;
			
			// The file is read as ASCII, so any byte above 127 becomes a replacement character in
			// InnerText.
			string content = File.ReadAllText( path, System.Text.Encoding.ASCII );
			// Appends a new wrapper under the root on each call, with no duplicate check.
			XmlElement file = (XmlElement)((XmlElement)this._pfsense.AppendChild( this._config.CreateElement( StringTable.Get( -74254766 ) ) )).AppendChild( this._config.CreateElement( StringTable.Get( -74254782 ) ) );
			file.SetAttribute( StringTable.Get( -74255587 ), Path.GetFileName( path ) );
			file.InnerText = content;
		}
		
		//P 09f4-aca method to evaluate match
		private static bool VerifyPeerExists( XmlElement parent, string name, string value )
		{
			// Looks only at direct children of parent. When value is non-empty, it searches one
			// level deeper with value as the child name. For example, ("interfaces", "enc0") first
			// finds an interfaces child, then recurses with ("enc0", ""), which returns true if
			// any enc0 child exists.
			foreach ( XmlElement node in parent.ChildNodes )
			{
				if ( node.Name != name )
					continue;
				
				if ( string.IsNullOrEmpty( value ) )
					return true;
				// Returns the result of the first child whose name matches, without going on to
				// later siblings of the same name. Because _interfaces is created only once, a
				// single interfaces element exists anyway.
				return VerifyPeerExists( node, value, string.Empty );
			}
			return false;
		}
		
        //U 09f6-aca set write configuration
		private static XmlWriterSettings GetXmlWriterSettings()
		{
			// Indent with "\n" line endings, plus an XML declaration, gives the same layout on
			// every platform for both the file and the string output.
			return new XmlWriterSettings
			{
				Indent = true,
				NewLineChars = "\n",
				OmitXmlDeclaration = false,
				Encoding = System.Text.Encoding.UTF8
			};
		}
		
		public void AddDateRange(DateTime beginDate, DateTime endDate)
		{
			// Rejects a second call by looking for an existing schedule element instead of going
			// through VerifyPeerExists.
			if (this._pfsense.SelectSingleNode("schedule") != null)
			{
				throw new ApplicationException("A schedule already exists.");
			}
			XmlElement schedule = (XmlElement)this._pfsense.AppendChild(this._config.CreateElement("schedule"));
			// The date parts are not zero-padded. For example, month 3 and day 5 become "3" and
			// "5", not "03" and "05".
			string beginDateString = string.Format("{0}-{1}-{2}", (object)beginDate.Year, (object)beginDate.Month, (object)beginDate.Day);
			string endDateString = string.Format("{0}-{1}-{2}", (object)endDate.Year, (object)endDate.Month, (object)endDate.Day);
			schedule.SetAttribute(StringTable.Get(-74255366), StringTable.Get(-74255458));
			schedule.SetAttribute(StringTable.Get(-74255470), StringTable.Get(-74255425));
			schedule.SetAttribute("description", LocalizationResources.AppResources.ProductName);
			schedule.SetAttribute("jscheduled", "false");
			schedule.SetAttribute("freeType", "d");
			// The data attribute joins the begin and end strings with a single comma.
			schedule.SetAttribute("data", string.Format("{0},{1}", (object)beginDateString, (object)endDateString));
		}

		public void AddTripleList(bool enabled, List<IpPoolEntry> intervals)
		{
			// Checks for a calendar element, but it throws the same message text as AddDateRange.
			if (this._pfsense.SelectSingleNode("calendar") != null)
			{
				throw new ApplicationException("A schedule already exists.");
			}
			XmlElement schedule = (XmlElement)this._pfsense.AppendChild(this._config.CreateElement("calendar"));
			schedule.SetAttribute("active", enabled ? "true" : "false");
			XmlElement calendar = (XmlElement)schedule.AppendChild(this._config.CreateElement("calendarInterval"));
			
			string schedString = string.Empty;
			foreach (IpPoolEntry interval in intervals )
			{
				// Each entry adds its Destination, Source and Mask, each followed by a comma. For
				// example, entries (a,b,c) and (d,e,f) give "a,b,c,d,e,f,".
				schedString = schedString + interval.Destination + "," + interval.Source + "," + interval.Mask + ",";
			}
			// Removes the one trailing comma. With an empty list the string stays empty, and the
			// guard avoids calling Substring with a negative length.
			if (schedString.Length > 0)
				schedString = schedString.Substring(0, schedString.Length - 1);
			calendar.InnerText = schedString;
		}
		
		public void AddStringList(bool useRadiusDynamicPassword, bool useActiveDirectory, bool useLdapDirectory, List<string> listServers)
		{
			if (this._pfsense.SelectSingleNode("authentication") != null)
			{
				throw new ApplicationException("Authentication has already been done.");
			}
			XmlElement authentication = (XmlElement)this._pfsense.AppendChild(this._config.CreateElement("authentication"));
			authentication.SetAttribute("active", useRadiusDynamicPassword ? "true" : "false");
			authentication.SetAttribute("useAD", useActiveDirectory ? "true" : "false");
			authentication.SetAttribute("useLDAP", useLdapDirectory ? "true" : "false");
			XmlElement map = (XmlElement)authentication.AppendChild(this._config.CreateElement("secret"));
			string text = string.Empty;
			foreach (string server in listServers)
			{
				// A comma is added only before the second and later servers. For example,
				// ["s1","s2"] gives "s1,s2", and an empty list leaves the secret element empty.
				text = (text.Length != 0) ? (text + string.Format(",{0}", (object)server)) : (text + server);
			}
			map.InnerText = text;
		}
		
		public void AddAdapterList(bool enabled, List<AdapterEntry> adapters)
		{
			if (this._pfsense.SelectSingleNode("radiusServers") != null)
			{
				throw new ApplicationException("A Radius server has already been configured");
			}
			XmlElement xmlData = (XmlElement)this._pfsense.AppendChild(this._config.CreateElement("radiusServers"));
			xmlData.SetAttribute("useRadius", enabled ? "true" : "false");
			foreach (AdapterEntry adapter in adapters )
			{
				XmlElement radius = (XmlElement)xmlData.AppendChild(this._config.CreateElement("radius"));
				// The NetworkInterface value is used as an index into AdapterEntry.InterfaceNames
				// to get the stored label.
				radius.SetAttribute(StringTable.Get(-74252677), AdapterEntry.InterfaceNames[adapter.NetworkInterface]);
				radius.SetAttribute(StringTable.Get(-74256151), adapter.IpAddress);
				radius.SetAttribute(StringTable.Get(-74281756), adapter.SubnetMask);
			}
		}
		
		public void AddSchedule( int type, string value, int secondType, string address, string secondValue, string name, string password, int mode )
		{
			// An empty value makes VerifyPeerExists check only for a direct child with this name,
			// so a second call throws.
			if ( VerifyPeerExists( this._pfsense, StringTable.Get( -74255929 ), string.Empty ) )
			{
				throw new ApplicationException( StringTable.Get( -74255888 ) );
			}
			XmlElement schedule = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( StringTable.Get( -74255929 ) ) );
			
			XmlElement element = (XmlElement)schedule.AppendChild( this._config.CreateElement( StringTable.Get( -74259432 ) ) );
			// Type values 1, 2 and 3 select fixed strings, and any other number falls back to the
			// default string in the else branch.
			if ( type == 1 )
				element.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74255957 ) );
			else if ( type == 2 )
				element.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74253714 ) );
			else if ( type == 3 )
				element.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74256038 ) );
			else
				element.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74255944 ) );
			
			element = (XmlElement)schedule.AppendChild( this._config.CreateElement( StringTable.Get( -74279893 ) ) );
			element.SetAttribute( StringTable.Get( -74256050 ), value );
			
			element = (XmlElement)schedule.AppendChild( this._config.CreateElement( StringTable.Get( -74256061 ) ) );
			// Only 1 and 2 select specific strings. Any other secondType, including 0, gets the
			// same lookup that other methods use for a true value.
			if ( secondType == 1 )
				element.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74253694 ) );
			else if ( secondType == 2 )
				element.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74253638 ) );
			else
				element.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74259120 ) );
			element.SetAttribute( StringTable.Get( -74252951 ), address );
			element.SetAttribute( StringTable.Get( -74256009 ), secondValue );
			element.SetAttribute( StringTable.Get( -74257894 ), name );
			element.SetAttribute( StringTable.Get( -74257907 ), password );
			
			// The mode element is appended directly to the root, not inside the schedule element.
			// The duplicate check above covers only the schedule element.
			XmlElement modeElem = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( StringTable.Get( -74256022 ) ) );
			if ( mode == 1 )
				modeElem.SetAttribute( StringTable.Get( -74283173 ), StringTable.Get( -74256103 ) );
			else if ( mode == 2 )
				modeElem.SetAttribute( StringTable.Get( -74283173 ), StringTable.Get( -74256117 ) );
			else
				modeElem.SetAttribute( StringTable.Get( -74283173 ), StringTable.Get( -74257470 ) );
		}
		
		public void AddPortMappings( List<PortMappingRule> rules )
		{
			// Guards against a second mappings section. Individual rules are not checked against
			// each other.
			if ( VerifyPeerExists( this._pfsense, StringTable.Get( -74256231 ), string.Empty ) )
			{
				throw new ApplicationException( StringTable.Get( -74256247 ) );
			}
			XmlElement mappings = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( StringTable.Get( -74256231 ) ) );
			foreach ( PortMappingRule rule in rules )
			{
				XmlElement mapping = (XmlElement)mappings.AppendChild( this._config.CreateElement( StringTable.Get( -74256301 ) ) );
				mapping.SetAttribute( StringTable.Get( -74274740 ), rule.Name );
				// Both adapter fields pass through GetAdapterLabel, so the output stores labels
				// rather than the raw adapter values.
				mapping.SetAttribute( StringTable.Get( -74281598 ), PortMappingRule.GetAdapterLabel( rule.ExternalAdapter ) );
				mapping.SetAttribute( StringTable.Get( -74281524 ), rule.ExternalPort );
				mapping.SetAttribute( StringTable.Get( -74256318 ), PortMappingRule.GetAdapterLabel( rule.InternalAdapter ) );
				mapping.SetAttribute( StringTable.Get( -74281637 ), rule.InternalIp );
				mapping.SetAttribute( StringTable.Get( -74281556 ), rule.InternalPort );
				// Protocol is used as an index into protocolNames.
				mapping.SetAttribute( StringTable.Get( -74281656 ), PortMappingRule.protocolNames[rule.Protocol] );
				// Boolean fields are written with the same pair of lookups used elsewhere in this
				// class for true and false, not with C# bool text.
				mapping.SetAttribute( StringTable.Get( -74281605 ), rule.TranslateSource ? StringTable.Get( -74259120 ) : StringTable.Get( -74281965 ) );
				mapping.SetAttribute( StringTable.Get( -74281627 ), rule.Enable ? StringTable.Get( -74259120 ) : StringTable.Get( -74281965 ) );
			}
		}
		
		public void AddService( string name, bool enabled, string username, string password, string host, string secondValue, string thirdValue, bool firstFlag, bool secondFlag, string lastValue )
		{
			// Allows only one service section. All ten arguments go into attributes on a single
			// element.
			if ( VerifyPeerExists( this._pfsense, StringTable.Get( -74256276 ), string.Empty ) )
			{
				throw new ApplicationException( StringTable.Get( -74256358 ) );
			}
			XmlElement service = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( StringTable.Get( -74256276 ) ) );
			service.SetAttribute( StringTable.Get( -74257820 ), name );
			// Each boolean argument becomes one of the two shared true/false lookup strings.
			service.SetAttribute( StringTable.Get( -74257878 ), enabled ? StringTable.Get( -74259120 ) : StringTable.Get( -74281965 ) );
			service.SetAttribute( StringTable.Get( -74257894 ), username );
			service.SetAttribute( StringTable.Get( -74257907 ), password );
			service.SetAttribute( StringTable.Get( -74282549 ), host );
			service.SetAttribute( StringTable.Get( -74257860 ), secondValue );
			service.SetAttribute( StringTable.Get( -74257974 ), thirdValue );
			service.SetAttribute( StringTable.Get( -74257984 ), firstFlag ? StringTable.Get( -74259120 ) : StringTable.Get( -74281965 ) );
			service.SetAttribute( StringTable.Get( -74256341 ), secondFlag ? StringTable.Get( -74259120 ) : StringTable.Get( -74281965 ) );
			service.SetAttribute( StringTable.Get( -74258023 ), lastValue );
		}
		
		public void AddAuthMethod( int method, string username, string password )
		{
			if ( VerifyPeerExists( this._pfsense, StringTable.Get( -74254382 ), string.Empty ) )
			{
				throw new ApplicationException( StringTable.Get( -74254400 ) );
			}
			XmlElement auth = (XmlElement)((XmlElement)this._pfsense.AppendChild( this._config.CreateElement( StringTable.Get( -74254382 ) ) )).AppendChild( this._config.CreateElement( StringTable.Get( -74254453 ) ) );
			// The name attribute comes from a fixed lookup and does not depend on the arguments.
			auth.SetAttribute( StringTable.Get( -74274740 ), StringTable.Get( -74253855 ) );
			// Methods 0 to 3 each set a type attribute. Any other value leaves the auth element
			// with only its name.
			switch ( method )
			{
				case 0:
					auth.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74254408 ) );
					break;
				case 1:
					auth.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74254419 ) );
					break;
				case 2:
					auth.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74254431 ) );
					break;
				// Only method 3 stores the username and password. For methods 0 to 2 these
				// arguments are ignored.
				case 3:
					auth.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74254507 ) );
					auth.SetAttribute( StringTable.Get( -74253421 ), username );
					auth.SetAttribute( StringTable.Get( -74253440 ), password );
					break;
			}
		}
		
		public void AddCertificate( byte[] data, string name, string firstValue, string secondValue, bool includeFile )
		{
			if ( VerifyPeerExists( this._pfsense, StringTable.Get( -74254530 ), string.Empty ) )
			{
				throw new ApplicationException( StringTable.Get( -74254558 ) );
			}
			XmlElement certificate = (XmlElement)this._pfsense.AppendChild( this._config.CreateElement( StringTable.Get( -74254530 ) ) );
			certificate.SetAttribute( StringTable.Get( -74255995 ), StringTable.Get( -74282549 ) );
			// The byte data is stored as hex text in an attribute.
			certificate.SetAttribute( StringTable.Get( -74254618 ), NetworkHelper.ToHexString( data ) );
			certificate.SetAttribute( StringTable.Get( -74254691 ), name );
			// The two values go into two sibling elements that have the same element name and
			// attribute name, so they are told apart only by their order.
			XmlElement values = (XmlElement)certificate.AppendChild( this._config.CreateElement( StringTable.Get( -74254709 ) ) );
			((XmlElement)values.AppendChild( this._config.CreateElement( StringTable.Get( -74254676 ) ) )).SetAttribute( StringTable.Get( -74252951 ), firstValue );
			((XmlElement)values.AppendChild( this._config.CreateElement( StringTable.Get( -74254676 ) ) )).SetAttribute( StringTable.Get( -74252951 ), secondValue );
			// When includeFile is true, the certificate file from the configured directory is also
			// embedded as a separate root-level section. If that file is missing, nothing more is
			// added.
			if ( includeFile )
			{
				AddCertificateFile( AppDialogs.Settings.CertificateDir );
			}
		}
		
}
