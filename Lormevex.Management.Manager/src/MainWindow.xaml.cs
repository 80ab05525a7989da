using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// The shell: main menu, toolbar, database explorer and the tabs of the open designers.
    /// </summary>
    public partial class MainWindow : Window, IShell, IDesignerContainer
    {
        private readonly ObservableCollection<IDocumentDesigner> _designers = new ObservableCollection<IDocumentDesigner>();

        public MainWindow()
        {
            // Set first: the menu items and the toolbar buttons reach the shell through IoC while
            // they initialize.
            Default = this;

            InitializeComponent();

            tcDesigners.ItemsSource = _designers;

            // The toolbar holds the bound buttons in OrderIndex order.
            foreach (var button in IoC.Default.GetAll<IToolbarButton>().OrderBy(b => b.OrderIndex))
            {
                button.Initialize();
                var toolbarButton = button;
                var command = new RelayCommand(toolbarButton.Execute, () => toolbarButton.CanExecute);
                toolbarButton.CanExecuteChanged += (o, e) => command.RefreshCanExecute();
                tbToolbar.Items.Add(new Button { Content = toolbarButton.Content, ToolTip = toolbarButton.Tooltip, Command = command });
            }

            // Keys go to the current designer before the focused control handles them.
            PreviewKeyDown += (o, e) =>
            {
                if (CurrentDesigner != null)
                    CurrentDesigner.HandleKeyInput(e);
            };
        }

        /// <summary>
        /// Gets the shell window; set when it is created.
        /// </summary>
        public static MainWindow Default { get; private set; }

        #region IShell implementation

        public void AddKeyBinding(KeyGesture gesture, ICommand command)
        {
            InputBindings.Add(new KeyBinding(command, gesture));
        }

        public Window OwnerForDialogWindows
        {
            get { return this; }
        }

        public IDesignerContainer DesignerContainer
        {
            get { return this; }
        }

        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        #endregion

        #region IDesignerContainer implementation

        public void OpenDesigner(IDocumentDesigner designer)
        {
            var openDesigner = _designers.FirstOrDefault(d => d.DesignerId == designer.DesignerId && d.DocumentHashCode == designer.DocumentHashCode);
            if (openDesigner == null)
            {
                designer.Initialize();
                _designers.Add(designer);
                openDesigner = designer;
            }
            tcDesigners.SelectedItem = openDesigner;
        }

        public void CloseDesigner(IDocumentDesigner designer)
        {
            _designers.Remove(designer);
        }

        public void CloseAllDesigners()
        {
            _designers.Clear();
        }

        public void CloseAllButThisDesigner(IDocumentDesigner designer)
        {
            foreach (var otherDesigner in _designers.Where(d => d != designer).ToList())
                _designers.Remove(otherDesigner);
        }

        public IDocumentDesigner CurrentDesigner
        {
            get { return tcDesigners.SelectedItem as IDocumentDesigner; }
        }

        public event EventHandler CurrentDesignerChanged;

        public IEnumerable<IDocumentDesigner> Designers
        {
            get { return _designers; }
        }

        private void HandleCurrentDesignerChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of the lists inside the designers bubble up to here as well.
            if (e.OriginalSource == tcDesigners && CurrentDesignerChanged != null)
                CurrentDesignerChanged(this, EventArgs.Empty);
        }

        #endregion
    }
}
