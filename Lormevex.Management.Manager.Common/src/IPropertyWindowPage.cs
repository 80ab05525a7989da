using System;
using System.Windows;
namespace Lormevex.Management.Manager.Common
{
    /// <summary>
    /// A page contributed to the property window; pages sharing an ObjectCategoryId are grouped
    /// together and sorted by OrderIndex.
    /// </summary>
    public interface IPropertyWindowPage
    {
        /// <summary>
        /// Identifier for the pages in this category.
        /// </summary>
        Guid ObjectCategoryId { get; }

        /// <summary>
        /// The page name visible in the property view.
        /// </summary>
        string PageHeader { get; }

        /// <summary>
        /// The sort order for the pages for a desired object category.
        /// </summary>
        double OrderIndex { get; }

        /// <summary>
        /// Content of the page
        /// </summary>
        FrameworkElement UI { get; }
        
        /// <summary>
        /// Lower bounds on the page size. The width member keeps its doubled name as it stands, so
        /// implementers must match that exact spelling.
        /// </summary>
        double MinPagePageWidth { get; }
        double MinPageHeight { get; }

        /// <summary>
        /// Checks if the user has the required permissions to view the content.
        /// </summary>
        /// <param name="dataContext">The object/configuration for which it's checked permissions</param>
        bool HasReadPermissions(object dataContext);

        /// <summary>
        /// Checks if the user has the required permissions to edit the content.
        /// </summary>
        /// <param name="dataContext">The object/configuration for which it's checked permissions</param>
        bool HasWritePermissions(object dataContext);

        /// <summary>
        /// Initializes the page for the given object/configuration.
        /// </summary>
        void Initialize(Object dataContext);

        /// <summary>
        /// Applies the user's edits to the object given to Initialize, so it assumes Initialize has
        /// already been called for that object.
        /// </summary>
        void SaveChanges();
    }
}
