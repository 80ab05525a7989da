/*
 * Adds read-write font size and font family settings to the user options contract.
 */
namespace Lormevex.Management.Manager.Common {
	public interface IQueryDesignerOptions : IUserOptions {
		double FontSize { get; set; }
		string FontFamily { get; set; }
	}
}
