/*
 * Defines an options page: display name, sort order, WPF element, and initialize and save hooks.
 */
using System.Windows;

namespace Lormevex.Management.Manager.Common {
	public interface IOptionsPage {
		string DisplayName { get; }
		int OrderIndex { get; }
		FrameworkElement UI { get; }

		void InitializePage();
		void Save();
	}
}
