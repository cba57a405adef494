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

	private TreeNodeViewModel() : this(null, false)
	{
	}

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

	public virtual bool HasAssistanceRequest()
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
