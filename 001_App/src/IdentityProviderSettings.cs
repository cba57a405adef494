using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using App.Views;
using ControlCenter.ExternalAuthentication;
using Newtonsoft.Json;

internal struct IdentityProviderSettings
{
	private string clientId;

	private string audience;

	private string authorizationEndpoint;

	private string tokenEndpoint;

	private string tokenRevokationEndpoint;

	private string redirectUri;

	private string codeChallengeMethod;

	private string scope;

	private string displayName;

	private Guid? domainId;

	private AuthorizationParameter[] additionalParameters;

	public IdentityProviderSettings(IdentityProviderInfo info, string name)
		: this()
	{
		SetClientId(info.ClientID);
		SetAudience(info.Audience);
		SetAuthorizationEndpoint(info.AuthorizationEndpoint);
		SetTokenEndpoint(info.TokenEndpoint);
		SetTokenRevokationEndpoint(info.TokenRevokationEndpoint);
		SetRedirectUri(info.RedirectURI);
		SetCodeChallengeMethod(info.CodeChallengeMethod);
		SetScope(info.Scope);
		SetDisplayName(name);
		SetDomainId(info.DomainID);
		SetAdditionalParameters(info.AdditionalAuthorizationParameters);
	}

	public string ClientId()
	{
		return clientId;
	}

	private void SetClientId(string value)
	{
		clientId = value;
	}

	public string Audience()
	{
		return audience;
	}

	private void SetAudience(string value)
	{
		audience = value;
	}

	public string AuthorizationEndpoint()
	{
		return authorizationEndpoint;
	}

	private void SetAuthorizationEndpoint(string value)
	{
		authorizationEndpoint = value;
	}

	public string TokenEndpoint()
	{
		return tokenEndpoint;
	}

	private void SetTokenEndpoint(string value)
	{
		tokenEndpoint = value;
	}

	public string TokenRevokationEndpoint()
	{
		return tokenRevokationEndpoint;
	}

	private void SetTokenRevokationEndpoint(string value)
	{
		tokenRevokationEndpoint = value;
	}

	public string RedirectUri()
	{
		return redirectUri;
	}

	private void SetRedirectUri(string value)
	{
		redirectUri = value;
	}

	public string CodeChallengeMethod()
	{
		return codeChallengeMethod;
	}

	private void SetCodeChallengeMethod(string value)
	{
		codeChallengeMethod = value;
	}

	public string Scope()
	{
		return scope;
	}

	private void SetScope(string value)
	{
		scope = value;
	}

	public string DisplayName()
	{
		return displayName;
	}

	private void SetDisplayName(string value)
	{
		displayName = value;
	}

	public Guid? DomainId()
	{
		return domainId;
	}

	private void SetDomainId(Guid? value)
	{
		domainId = value;
	}

	public AuthorizationParameter[] AdditionalParameters()
	{
		return additionalParameters;
	}

	private void SetAdditionalParameters(AuthorizationParameter[] value)
	{
		additionalParameters = value;
	}

	public void RemoveRequiredScope()
	{
		// Removes every occurrence of the substring, including inside longer scope names, then
		// trims only the ends; inner double spaces can remain, e.g. "a openid b" becomes "a  b".
		SetScope(Scope().Replace("openid", string.Empty).Trim());
	}

	public void EnsureRequiredScope()
	{
		// Substring test, so any scope containing "openid" inside another word also counts as
		// present and nothing is appended.
		if (Scope().Contains("openid"))
		{
			return;
		}
		// A leading space is added even when the scope is empty, giving " openid".
		SetScope(Scope() + " openid");
	}
}
