/*
 * Wraps a ComponentInfo as a bindable tree node, copying its Id, Name and IsInstaller once at
 * construction; only IsSelected and IsExpanded raise PropertyChanged, and selection has effect
 * only on installer nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace App.Network
{
    internal sealed class ComponentNode : INotifyPropertyChanged {
        private Guid id;
        private string name;
        private bool isInstaller;

        private bool isExpanded;
        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Created once and never replaced, so callers build the tree by adding to this same list;
        /// as a plain List it raises no change events when items are added or removed.
        /// </summary>
        readonly List<ComponentNode> children = new List<ComponentNode>();

        public ComponentNode(ComponentInfo info) {
            ID = info.Id;
            Name = info.Name;
            IsInstaller = info.IsInstaller;
        }

        public Guid ID {
            get { return id; }
            set { id = value; }
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Chosen from IsInstaller on every read, so it has no backing field of its own.
        /// </summary>
        public string ImagePath {
            get {
                if (IsInstaller)
                    return "/Resources/arrow.png";
                return "/Resources/icon.ico";
            }
        }

        public List<ComponentNode> Children {
            get { return children; }
        }

        public bool IsInstaller {
            get { return isInstaller; }
            set { isInstaller = value; }
        }

        /// <summary>
        /// Non-installer nodes always read as unselected and ignore writes without notifying; an
        /// installer node raises the event only when the value actually changes.
        /// </summary>
        public bool IsSelected {
            get {
                if (IsInstaller)
                    return isSelected;
                return false;
            }
            set {
                if (IsInstaller && value != isSelected) {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public bool IsExpanded {
            get {
                return isExpanded;
            }
            set {
                if (isExpanded != value) {
                    isExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                }
            }
        }

    }
}
