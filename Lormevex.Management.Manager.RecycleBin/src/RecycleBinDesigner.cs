namespace Lormevex.Management.Manager.RecycleBin
{
    #region Using Directives

    using System;
    using System.Windows;
    using Lormevex.Core;
    using Lormevex.Management.Manager.Common;

    #endregion
    
    /// <summary>
    /// This class represents 'RecycleBinDesigner'.  Inherits from <see cref="DocumentDesignerBase"/>.
    /// </summary>
    /// <seealso cref="Lormevex.Management.Manager.Common.DocumentDesignerBase"/>
    internal class RecycleBinDesigner: DocumentDesignerBase
    {
        #region Instance Fields

        /// <summary>
        /// Hold a reference to an 'RecycleBinDesignerUI' object.
        /// </summary>        
        private readonly RecycleBinDesignerUI _designerUI;

        /// <summary>
        /// Contains the value of the property <see cref="DesignerId"/>.
        /// </summary>
        public readonly Guid DesignerIdValue = new Guid("2b2a54a5-09df-421f-9bc3-863eabcc8002");

        #endregion Instance Fields

        #region Constructor

        /// <summary>
        /// Create a new instance of <see cref="RecycleBinDesigner"/> class.
        /// </summary>
        /// <param name="domain">The object representing a domain.</param>
        /// <param name="domainDisplayName">The display name of 'domain'.</param>
        /// <exception cref="System.ArgumentNullException">
        /// 'domain' is null, or 'domainDisplayName' is null.
        /// </exception>
        public RecycleBinDesigner(Domain domain, string domainDisplayName)
        {
            // Both arguments are checked before the UI is built, so a bad call never creates a
            // half-made control.
            if (domain == null)
                throw new ArgumentNullException("domain");
            if (domainDisplayName == null)
                throw new ArgumentNullException("domainDisplayName");

            // The domain is held here as well because AttachedDomain and DocumentHashCode read it
            // without touching the UI.
            this.CurrentDomain = domain;
            // The UI, and with it the view model, is created once per designer; the view model's
            // constructor already loads the table list.
            this._designerUI = new RecycleBinDesignerUI(domain, domainDisplayName);
        }

        #endregion Constructor

        #region Instance Properties

        /// <summary>
        /// Gets the current domain.
        /// </summary>
        public Domain CurrentDomain { get; private set; }

        /// <summary>
        /// Get the ID of the document designer.
        /// </summary>
        public override Guid DesignerId
        {
            // A fixed value shared by every instance, so all recycle bin documents report the same
            // designer ID whatever their domain.
            get { return this.DesignerIdValue; }
        }

        /// <summary>
        /// Get the domain attached to the document.
        /// </summary>
        public override Domain AttachedDomain
        {
            get { return this.CurrentDomain; }
        }

        /// <summary>
        /// Get the display name of the document.
        /// </summary>
        public override string DisplayName
        {
            get { return "Recycle Bin"; }
        }

        /// <summary>
        /// Get the hash code of the document.
        /// </summary>
        public override int DocumentHashCode
        {
            // Built only from the domain, so two recycle bin documents for the same domain give
            // the same hash code.
            get { return this.CurrentDomain.GetHashCode(); }
        }

        /// <summary>
        /// Get the path of the document icon
        /// </summary>
        public override string IconPath
        {
            // Pack URI into this assembly's embedded resources; it breaks if the assembly or image
            // is renamed.
            get { return @"pack://application:,,,/Lormevex.Management.Manager.RecycleBin;component/Images/recyclebin.png"; }
        }

        /// <summary>
        /// Get the UI of the document designer.
        /// </summary>
        public override FrameworkElement DesignerUI
        {
            get { return this._designerUI; }
        }

        #endregion Instance Properties

        #region Bindable Instance Methods

        /// <summary>
        /// Initialize the designer.
        /// </summary>
        public override void Initialize()
        {
        }
        
        #endregion Bindable Instance Methods
    }
}
