/*
 * Models one node in a tree of domain components, with a three-state check (true, false, or null
 * for mixed) and an expand flag. Nodes are linked through AddChildComponent, which also sets the
 * child's parent link. Setting IsChecked to true or false pushes that value down to every
 * descendant. It then recomputes each ancestor, which takes the value if its whole subtree matches
 * and becomes null otherwise. GetIncludedComponents walks the tree and ORs together the component
 * flags of the checked nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.BackupRestoreModule
{
    internal class DomainComponentVM : ViewModelBase
    {
        private readonly List<DomainComponentVM> _children = new List<DomainComponentVM>();
        /// <summary>
        /// New nodes start checked and expanded.
        /// </summary>
        private bool? _isChecked = true;
        private bool _isExpanded = true;
        private readonly DomainComponents _domainComponent;

        public DomainComponentVM(DomainComponents domainComponent)
        {
            _domainComponent = domainComponent;
        }

        public DomainComponentVM ParentDomainComponent { get; private set; }

        public IEnumerable<DomainComponentVM> Children
        {
            get { return _children; }
        }

        public bool? IsChecked
        {
            get { return _isChecked; }
            // Setting null (mixed) only stores the value and notifies; only true or false cascade
            // to the children and the ancestors.
            set
            {
                if (_isChecked == value)
                    return;

                _isChecked = value;
                RaisePropertyChanged("IsChecked");

                // all children should be set to this state
                if (value.HasValue)
                {
                    SetAllChildrenTo(this, value.Value);
                    TryToSetParentNodeTo(this, value.Value);
                }
            }
        }

        /// <summary>
        /// Writes the parent's backing field rather than its IsChecked property, because the setter
        /// would push the value into all of the parent's children and overwrite their siblings.
        /// Example: a parent has children A and B, both true; unchecking A leaves B true, so the
        /// parent becomes null, and every ancestor above it becomes null too, since that parent no
        /// longer equals false.
        /// </summary>
        private void TryToSetParentNodeTo(DomainComponentVM currentNode, bool value)
        {
            // it can be that the parent should also be set to this state
            if (currentNode.ParentDomainComponent != null)
            {
                // if all children of the parent are equal to this state, this state should be
                // applied to the parent of the parent as well (and so on, recursively)
                if (AllChildrenAreEqual(currentNode.ParentDomainComponent, value))
                    currentNode.ParentDomainComponent._isChecked = value;
                else
                    currentNode.ParentDomainComponent._isChecked = null;

                // The recursion runs before this parent's notification, so the topmost ancestor
                // raises IsChecked first and the nearest parent raises it last.
                TryToSetParentNodeTo(currentNode.ParentDomainComponent, value);
                currentNode.ParentDomainComponent.RaisePropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// True only when every descendant, not just each direct child, equals the value; a node
        /// with no children returns true.
        /// </summary>
        private bool AllChildrenAreEqual(DomainComponentVM currentNode, bool value)
        {
            // check if all children of this node are equal to this state
            if (!currentNode.Children.All(c => c.IsChecked == value))
                return false;

            // Check if every child also has all children equal to this state.
            return currentNode.Children.All(c => AllChildrenAreEqual(c, value));
        }

        private void SetAllChildrenTo(DomainComponentVM currentNode, bool value)
        {
            foreach (var child in currentNode.Children)
            {
                // Sets the field directly so the child does not restart the downward cascade or
                // walk back up to its ancestors, which the caller already handles.
                child._isChecked = value;
                SetAllChildrenTo(child, value);
                child.RaisePropertyChanged("IsChecked");
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;

                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
        
        public string DisplayName
        {
            get
            {
                // Any value not matched by a case gives an empty string.
                switch (_domainComponent)
                {
                    case DomainComponents.Data: return "Data";
                    case DomainComponents.DeletedRows: return "Deleted rows";
                    case DomainComponents.DomainOptions: return "Domain options";
                    case DomainComponents.Roles: return "Roles";
                    case DomainComponents.Rows: return "Active rows";
                    case DomainComponents.Schema: return "Schema";
                    case DomainComponents.Security: return "Security";
                    case DomainComponents.SystemColumns: return "System columns";
                    case DomainComponents.TablePermissions: return "Table permissions";
                    case DomainComponents.Units: return "Units";
                    case DomainComponents.Users: return "Users";
                    case DomainComponents.Metadata: return "Metadata";
                    case DomainComponents.All: return "All";
                }

                return string.Empty;
            }
        }

        public void AddChildComponent(DomainComponentVM childComponent)
        {
            if (childComponent == null)
                throw new ArgumentNullException("childComponent");

            // Adding the same child twice is ignored, so a child is never listed twice under one
            // parent.
            if (_children.Contains(childComponent)) 
                return;
            
            childComponent.ParentDomainComponent = this;
            _children.Add(childComponent);
        }

        public void RemoveChildDomainComponent(DomainComponentVM childComponent)
        {
            if (childComponent == null)
                throw new ArgumentNullException("childComponent");

            // Removing a child that is not listed is ignored; otherwise its parent link is cleared
            // along with its removal from the list.
            if (!_children.Contains(childComponent))
                return;
            
            childComponent.ParentDomainComponent = null;
            _children.Remove(childComponent);
        }

        public DomainComponents GetIncludedComponents()
        {
            // Starts with no flags, then ORs in this node's component only when IsChecked is true
            // (not null) and adds whatever each child reports. Checked children therefore still
            // count under an unchecked or mixed parent. Example: a null parent with a checked Data
            // child and an unchecked Schema child gives only Data.
            DomainComponents result = 0;
            
            if (IsChecked == true)
                result |= _domainComponent;

            // add the children
            foreach (var child in Children)
                result |= child.GetIncludedComponents();

            return result;
        }
    }
}
