namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The shell's tabbed area of open designers.
    /// </summary>
    public interface IDesignerContainer
    {
        /// <summary>
        /// Shows the designer and makes it current; a designer with the same DocumentHashCode that
        /// is already open is brought forward instead.
        /// </summary>
        void OpenDesigner(IDocumentDesigner designer);
        void CloseDesigner(IDocumentDesigner designer);
        void CloseAllDesigners();
        void CloseAllButThisDesigner(IDocumentDesigner designer);

        /// <summary>
        /// The designer of the selected tab, or null when none is open.
        /// </summary>
        IDocumentDesigner CurrentDesigner { get; }
        event EventHandler CurrentDesignerChanged;
        IEnumerable<IDocumentDesigner> Designers { get; }
    }
}
