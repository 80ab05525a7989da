using System.Collections.Generic;
using System.Linq;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    internal class OptionsWindowVM : ViewModelBase
    {
        private readonly List<IOptionsPage> _optionsPages;

        public OptionsWindowVM()
        {
            // Each page loads its stored values when the window opens.
            _optionsPages = IoC.Default.GetAll<IOptionsPage>().OrderBy(p => p.OrderIndex).ToList();
            _optionsPages.ForEach(p => p.InitializePage());
        }

        #region Public: Properties

        public IEnumerable<object> OptionsPages
        {
            // The pages are elements themselves, so the list shows stand-ins with their name and
            // UI; a page shown in the list could not also be shown beside it.
            get { return _optionsPages.Select(p => new { p.DisplayName, p.UI }).ToList(); }
        }

        #endregion

        #region Public: Methods

        public void Save()
        {
            _optionsPages.ForEach(p => p.Save());
        }

        #endregion
    }
}
