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

internal sealed class ManagedAuthorizationConverter : IMultiValueConverter
{
	public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		// Exactly two values are required and the first must be a bool; anything else throws on
		// the cast or returns false.
		if (values == null || values.Length != 2 || !(bool)values[0])
		{
			return false;
		}
		// A missing or non-AuthorizationInfo second value is treated as not managed externally, so
		// it yields true.
		if (values[1] == null || !(values[1] is AuthorizationInfo))
		{
			return true;
		}
		return !((AuthorizationInfo)values[1]).IsAuthorizationManagedExternally;
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}

[ValueConversion(typeof(int), typeof(Visibility))]
public sealed class EnumVisibilityConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value == null || parameter == null)
		{
			return Visibility.Collapsed;
		}
		if (!(value is Enum))
		{
			return Visibility.Collapsed;
		}
		// Matches by enum member name text, so the parameter must spell the member name exactly,
		// case included.
		return value.ToString().Equals(parameter.ToString()) ? Visibility.Visible : Visibility.Collapsed;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}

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

internal partial class TreeNodeViewModel : INotifyPropertyChanged
{
	private readonly ObservableCollection<TreeNodeViewModel> children;

	private readonly ListCollectionView childrenView;

	private TreeNodeViewModel parent;

	private bool isExpanded;

	private bool wasExpandedBeforeFiltered;

	private bool isClearing;

	private bool isSelected;

	private string contentText;

	private TreeItem.DeviceFilterFlags contentKind;

	private bool tag;

	private PropertyChangedEventHandler propertyChanged;

	protected TreeNodeViewModel(TreeNodeViewModel parent, bool addDummyChild)
	{
		this.parent = parent;
		children = new ObservableCollection<TreeNodeViewModel>();
		childrenView = new ListCollectionView(children);
		if (addDummyChild)
		{
			children.Add(DummyChild);
		}
	}

	/// <summary>
	/// One shared placeholder instance for all nodes; HasDummyChild compares by reference, so a
	/// lone child counts as the placeholder only when it is this object.
	/// </summary>
	private static readonly TreeNodeViewModel DummyChild = new TreeNodeViewModel();

	public bool Tag
	{
		get
		{
			return tag;
		}
		set
		{
			tag = value;
		}
	}

	public void SetContent(string text, TreeItem.DeviceFilterFlags kind)
	{
		contentText = text;
		contentKind = kind;
		OnContentChanged(text, kind);
	}

	public virtual bool IsSpecial()
	{
		return false;
	}

	protected virtual void OnContentChanged(string text, TreeItem.DeviceFilterFlags kind)
	{
	}

	public void Clear()
	{
		contentText = string.Empty;
		// Clearing resets both fields so HasContent is false, and isClearing stops IsExpanded
		// changes made in OnCleared from being recorded as the pre-filter state.
		contentKind = (TreeItem.DeviceFilterFlags)0;
		isClearing = true;
		OnCleared();
		isClearing = false;
	}

	protected virtual void OnCleared()
	{
	}

	public bool HasContent()
	{
		// Any nonzero kind counts as content even when the text is blank.
		if ((int)contentKind != 0)
		{
			return true;
		}
		return !string.IsNullOrWhiteSpace(contentText);
	}

	public virtual string GetDisplayText()
	{
		return contentText;
	}

	public virtual TreeItem.DeviceFilterFlags GetKind()
	{
		return contentKind;
	}

	public TreeNodeViewModel Root()
	{
		TreeNodeViewModel node = this;
		for (; node.Parent != null; node = node.Parent)
		{
		}
		return node;
	}

	public ObservableCollection<TreeNodeViewModel> Children
	{
		get
		{
			return children;
		}
	}

	public ListCollectionView ChildrenView
	{
		get
		{
			return childrenView;
		}
	}

	public bool HasDummyChild
	{
		get
		{
			if (Children.Count == 1)
			{
				return Children[0] == DummyChild;
			}
			return false;
		}
	}

	public void RemoveDummyChild()
	{
		if (HasDummyChild)
		{
			Children.Remove(DummyChild);
		}
	}

	public bool WasExpandedBeforeFiltered
	{
		get
		{
			return wasExpandedBeforeFiltered;
		}
		set
		{
			if (value != wasExpandedBeforeFiltered)
			{
				wasExpandedBeforeFiltered = value;
				this.OnPropertyChanged("WasExpandedBeforeFiltered");
			}
		}
	}

	public bool IsExpanded
	{
		get
		{
			return isExpanded;
		}
		set
		{
			if (value != isExpanded)
			{
				isExpanded = value;
				// Only while no filter content is set, and not during Clear, is the user's
				// expansion recorded, so a filter's forced expansion never overwrites the state to
				// restore later.
				if (!HasContent() && !isClearing)
				{
					WasExpandedBeforeFiltered = isExpanded;
				}
				this.OnPropertyChanged("IsExpanded");
			}
			// Expanding a node expands every ancestor in turn, so the node becomes visible;
			// collapsing does not propagate upward.
			if (isExpanded && parent != null)
			{
				parent.IsExpanded = true;
			}
			// The placeholder child makes the expander show before children are loaded; removing
			// it before OnLoadingChildren lets the load add real children to an empty list, and it
			// happens only once because HasDummyChild is then false.
			if (HasDummyChild)
			{
				Children.Remove(DummyChild);
				OnLoadingChildren();
			}
		}
	}

	public virtual void ExpandDescendants()
	{
		isExpanded = true;
		this.OnPropertyChanged("IsExpanded");
		foreach (TreeNodeViewModel child in Children)
		{
			child.ExpandDescendants();
		}
	}

	/// <summary>
	/// Walks ChildrenView, so only children passing the current view filter are expanded, unlike
	/// ExpandDescendants, which walks every child.
	/// </summary>
	public void ExpandAll()
	{
		isExpanded = true;
		this.OnPropertyChanged("IsExpanded");
		foreach (object item in ChildrenView)
		{
			if (item is TreeNodeViewModel node)
			{
				node.ExpandAll();
			}
		}
	}

	public void CollapseAll()
	{
		isExpanded = false;
		this.OnPropertyChanged("IsExpanded");
		foreach (TreeNodeViewModel child in Children)
		{
			child.CollapseAll();
		}
	}

	public bool IsSelected
	{
		get
		{
			return isSelected;
		}
		set
		{
			if (value != isSelected)
			{
				isSelected = value;
				if (value)
				{
					OnSelected();
				}
				this.OnPropertyChanged("IsSelected");
			}
			// Selecting drops the placeholder without calling OnLoadingChildren, so children are
			// loaded only by expansion.
			if (HasDummyChild)
			{
				Children.Remove(DummyChild);
			}
		}
	}

	public virtual void OnSelected()
	{
	}

	public virtual void OnLoadingChildren()
	{
	}

	public TreeNodeViewModel Parent
	{
		get
		{
			return parent;
		}
		set
		{
			if (parent != value)
			{
				parent = value;
				this.OnPropertyChanged("Parent");
			}
		}
	}

	public event PropertyChangedEventHandler PropertyChanged
	{
		add
		{
			// Lock-free add: retries the combine until no other thread changed the delegate in
			// between.
			PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
			}
			while (propertyChangedEventHandler != propertyChangedEventHandler2);
		}
		remove
		{
			// Lock-free remove, mirroring the add loop.
			PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
			PropertyChangedEventHandler propertyChangedEventHandler2;
			do
			{
				propertyChangedEventHandler2 = propertyChangedEventHandler;
				PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
				propertyChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, value2, propertyChangedEventHandler2);
			}
			while (propertyChangedEventHandler != propertyChangedEventHandler2);
		}
	}

	protected virtual void OnPropertyChanged(string prop)
	{
		// Copying to a local keeps the null check and the call on the same delegate even if a
		// handler is removed concurrently.
		PropertyChangedEventHandler handler = this.propertyChanged;
		if (handler != null)
		{
			handler(this, new PropertyChangedEventArgs(prop));
		}
	}
}

internal static class PathHelper
{
	public static string GetDirectoryName(string path)
	{
		return Path.GetDirectoryName(path);
	}

	public static string GetFileName(string path)
	{
		return Path.GetFileName(path);
	}

	public static string Combine(string[] parts)
	{
		// Needs at least one part; an empty array throws on parts[0].
		string text = parts[0];
		for (int i = 1; i < parts.Length; i++)
		{
			text = Path.Combine(text, parts[i]);
		}
		return text;
	}
}

public sealed class AllTrueVisibilityConverter : IMultiValueConverter
{
	public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
	{
		// Non-bool values are ignored, and an empty set counts as all true, so hiding is the
		// result when no bool is bound.
		if (value.OfType<bool>().All((bool v) => v))
		{
			// Only the exact parameter "NotGeneric" keeps layout space by returning Hidden; any
			// other or missing parameter collapses.
			if (parameter == null || (string)parameter != "NotGeneric")
			{
				return Visibility.Collapsed;
			}
			return Visibility.Hidden;
		}
		return Visibility.Visible;
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}

internal sealed class ArrowAdorner : act
{
	private static Pen pen;

	private static PathGeometry arrowGeometry;

	static ArrowAdorner()
	{
		// Frozen resources can be shared across renders and threads without copying.
		pen = new Pen(Brushes.Gray, 2.0);
		pen.Freeze();
		LineSegment lineSegment = new LineSegment(new Point(0.0, -3.0), isStroked: false);
		lineSegment.Freeze();
		LineSegment lineSegment2 = new LineSegment(new Point(0.0, 3.0), isStroked: false);
		lineSegment2.Freeze();
		PathFigure pathFigure = new PathFigure
		{
			StartPoint = new Point(3.0, 0.0)
		};
		pathFigure.Segments.Add(lineSegment);
		pathFigure.Segments.Add(lineSegment2);
		pathFigure.Freeze();
		arrowGeometry = new PathGeometry();
		arrowGeometry.Figures.Add(pathFigure);
		arrowGeometry.Freeze();
	}

	protected override void OnRender(DrawingContext dc)
	{
		ItemsControl itemsControl = hiv().__n76a60ba2bbb18feff4f017af() as ItemsControl;
		if (itemsControl != null)
		{
			ItemsControl itemsControl2 = ((hiv().__n7b32cf69c88a6e7da16b1c5b() == null) ? itemsControl : ItemsControl.ItemsControlFromItemContainer(hiv().__n7b32cf69c88a6e7da16b1c5b()));
			// Clamped to the last item, because the drop index can be one past the end; an empty
			// list gives index -1 and no container, so nothing is drawn.
			UIElement uIElement = (UIElement)itemsControl2.ItemContainerGenerator.ContainerFromIndex(Math.Min(hiv().__n652aace5788254617e43a9c5(), itemsControl2.Items.Count - 1));
			if (uIElement != null)
			{
				Rect rect = new Rect(uIElement.TranslatePoint(default(Point), base.AdornedElement), uIElement.RenderSize);
				double num = 0.0;
				Point point;
				Point p;
				if (hiv().__n6b9a4782ebf8849c067c9a78() == Orientation.Vertical)
				{
					// Index one past the last item means the drop goes after the final item, so
					// the marker moves to that container's far edge; the clamp above keeps
					// ContainerFromIndex within range.
					if (hiv().__n652aace5788254617e43a9c5() == itemsControl2.Items.Count)
					{
						rect.Y += uIElement.RenderSize.Height;
					}
					point = new Point(rect.X, rect.Y);
					p = new Point(rect.Right, rect.Y);
				}
				else
				{
					if (hiv().__n652aace5788254617e43a9c5() == itemsControl2.Items.Count)
					{
						rect.X += uIElement.RenderSize.Width;
					}
					point = new Point(rect.X, rect.Y);
					p = new Point(rect.X, rect.Bottom);
					// In horizontal layout the marker is vertical, so both arrowheads turn by 90
					// degrees.
					num = 90.0;
				}
				dc.DrawLine(pen, point, p);
				DrawArrowHead(dc, point, num);
				// The second head is turned by 180 degrees so the two point toward each other
				// across the line.
				DrawArrowHead(dc, p, 180.0 + num);
			}
		}
	}

	private void DrawArrowHead(DrawingContext dc, Point position, double angle)
	{
		dc.PushTransform(new TranslateTransform(position.X, position.Y));
		dc.PushTransform(new RotateTransform(angle));
		dc.DrawGeometry(pen.Brush, null, arrowGeometry);
		dc.Pop();
		dc.Pop();
	}
}

internal sealed class FlagsConverter : IMultiValueConverter
{
	private sealed class FlagState
	{
		private bool hidden;

		private bool collapsed;

		public bool IsHidden()
		{
			return hidden;
		}

		public void SetHidden(bool value)
		{
			hidden = value;
		}

		public bool IsCollapsed()
		{
			return collapsed;
		}

		public void SetCollapsed(bool value)
		{
			collapsed = value;
		}
	}

	public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		FlagState state = ExtractState(values, 3);
		if (state == null)
		{
			return false;
		}
		if (state.IsHidden())
		{
			return false;
		}
		// The first value overrides: when it is true the result is false whatever the capabilities
		// are.
		return state.IsCollapsed();
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}

	private static FlagState ExtractState(object[] values, int count)
	{
		// All three bindings must have resolved to the expected types; an unset value or a wrong
		// type yields null, which Convert turns into false.
		if (values.Length == count && !values.Any((object v) => v == DependencyProperty.UnsetValue) && values[0] is bool && values[1] is BrowserCapabilities && values[2] is BrowserCapabilities)
		{
			bool num = (bool)values[0];
			BrowserCapabilities browserCapabilities = (BrowserCapabilities)values[1];
			BrowserCapabilities caps = (BrowserCapabilities)values[2];
			FlagState obj = new FlagState();
			obj.SetHidden(num);
			// Collapsed is true when the two capability sets share no flag, e.g. 0b01 and 0b10
			// give None.
			obj.SetCollapsed((browserCapabilities & caps) == BrowserCapabilities.None);
			return obj;
		}
		return null;
	}
}

internal sealed class HttpApiClient : ComponentHost, va
{
	private readonly CommandHost commandHost;

	private readonly string name;

	private string url;

	public Action UrlResolved;

	[DllImport("ControlCenter0.dll", EntryPoint = "HttpGet", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	private static extern bool HttpGet(int protocol, string host, int port, string path, string userName, string password, int timeout, string headers, string contentType, out int statusCode, [MarshalAs(UnmanagedType.BStr)] out string response);

	[DllImport("ControlCenter0.dll", EntryPoint = "HttpPost", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	private static extern bool HttpPost(int protocol, string host, int port, string path, string userName, string password, int timeout, string headers, string contentType, string body, out int statusCode, [MarshalAs(UnmanagedType.BStr)] out string response);

	private AutoResetEvent urlReceived = new AutoResetEvent(false);

	private object urlLock = new object();

	public HttpApiClient(CommandHost commandHost, string name)
	{
		this.commandHost = commandHost;
		this.name = name;
	}

	private string GetUrl()
	{
		// The lock makes concurrent callers wait for a single lookup; only the first issues
		// RequestUrl, the rest then see the stored address.
		lock (urlLock)
		{
			if (!string.IsNullOrWhiteSpace(url))
			{
				return url;
			}
			RequestUrl();
			// Blocks without a timeout until OnUrlReceived signals; if the reply never comes, this
			// thread and every caller queued on the lock wait forever.
			urlReceived.WaitOne();
			return url;
		}
	}

	private void OnUrlReceived(string value)
	{
		// An empty reply keeps the previous address but still releases the waiter, so GetUrl can
		// return null or empty and CheckConnection then rejects it.
		SetUrl(value);
		urlReceived.Set();
		UrlResolved?.Invoke();
	}

	private void SetUrl(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return;
		}
		url = value;
	}

	private ValidationResult<T> CreateResult<T>(bool success, int statusCode, string response)
	{
		// Both the native call result and a 2xx status are needed before the body is parsed as
		// JSON; otherwise the raw response is kept as the error text.
		if (success && IsSuccessStatusCode(statusCode))
		{
			ValidationResult<T> result = new ValidationResult<T>();
			result.SetValid(true);
			result.SetValue(JsonConvert.DeserializeObject<T>(response));
			return result;
		}
		ValidationResult<T> failure = new ValidationResult<T>();
		failure.SetValid(false);
		failure.ErrorMessage = response;
		return failure;
	}

	/// <summary>
	/// Accepts 200 through 299 inclusive.
	/// </summary>
	private bool IsSuccessStatusCode(int statusCode)
	{
		if (statusCode < 200)
		{
			return false;
		}
		return statusCode <= 299;
	}

	private void RequestUrl()
	{
		commandHost.__nc45b9fb27dc291860eb2f1ac();
	}

	private bool CheckConnection(string path)
	{
		// Each GetUrl call below reads the stored address again; after the first lookup succeeds
		// they do not block.
		if (string.IsNullOrWhiteSpace(GetUrl()))
		{
			Logger.fif(ResourceStrings.blv(739814456));
			return false;
		}
		if (!GetUrl().StartsWith(ResourceStrings.blv(739815387), StringComparison.InvariantCultureIgnoreCase))
		{
			Logger.fif(ResourceStrings.blv(739815370) + GetUrl().TrimEnd('/') + ResourceStrings.blv(739815401) + path + ResourceStrings.blv(739815313));
			return false;
		}
		IPHostEntry hostEntry = null;
		Uri uri = null;
		try
		{
			uri = new Uri(GetUrl());
			hostEntry = HostResolver.ResolveHost(uri.Host);
		}
		catch (Exception ex)
		{
			// A null host entry means the failure came from parsing the address or resolving the
			// host, so the host or raw address is logged rather than the exception text.
			if (hostEntry == null)
			{
				Logger.fif(ResourceStrings.blv(739815305) + (uri != null ? uri.Host : GetUrl()));
			}
			else
			{
				Logger.fif(ex.Message);
			}
			return false;
		}
		return true;
	}
}
