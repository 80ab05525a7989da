/*
 * Wraps the principal permissions view as a document designer for one principal in one domain. The
 * constructor rejects null arguments and builds the UI right away, so Initialize has nothing left
 * to do. The designer exposes a fixed designer id, the principal's name as its title, and a
 * document hash built from the database name, schema name and principal name.
 */
using System;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    internal class PrincipalPermissionsDesigner : DocumentDesignerBase
    {
        private readonly System.Windows.Controls.UserControl _designerUI;
        private readonly Lormevex.Core.Domain _domain;

        /// <summary>
        /// This id is the same for every instance; DocumentHashCode is what tells one principal's
        /// designer from another.
        /// </summary>
        public readonly Guid DesignerIdValue = new Guid("A2D01452-8849-4DDA-ACD7-5134499741CE");

        public PrincipalPermissionsDesigner(Lormevex.Core.Domain domain, Lormevex.Core.IPrincipal principal)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");
            if (principal == null)
                throw new ArgumentNullException("principal");

            TargetPrincipal = principal;

            _domain = domain;
            // The UI, and with it the view model that loads the table permissions, is created here
            // in the constructor.
            _designerUI = new PrincipalPermissionsDesignerUI(domain, principal);
        }

        public Lormevex.Core.IPrincipal TargetPrincipal { get; private set; }

        public override Guid DesignerId
        {
            get { return DesignerIdValue; }
        }

        public override Lormevex.Core.Domain AttachedDomain
        {
            get { return _domain; }
        }

        public override string DisplayName
        {
            get { return string.Format(TargetPrincipal.Name); }
        }

        public override int DocumentHashCode
        {
            get
            {
                // A null schema name counts as empty. For example, database "A", no schema, and
                // principal "bob" hash the string "Abob", so two designers with the same database,
                // schema and principal name share a value.
                return (_domain.DbName + (_domain.DbSchemaName ?? string.Empty) + TargetPrincipal.Name).GetHashCode();
            }
        }

        public override string IconPath
        {
            get
            {
                return "pack://application:,,,/Lormevex.Management.Manager.SecurityAdminModule;component/Images/security.png";
            }
        }

        public override System.Windows.FrameworkElement DesignerUI
        {
            get { return _designerUI; }
        }

        /// <summary>
        /// All setup happens in the constructor, so this override is intentionally empty.
        /// </summary>
        public override void Initialize()
        {
            // Do nothing here
        }
    }
}
