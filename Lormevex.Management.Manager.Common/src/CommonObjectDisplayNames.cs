/*
 * Builds a short, comma-separated display string from an index's column names, running the lookup
 * inside ErrorHandler.TryExecuteDbAction with the index's Domain.
 */
namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Text;
    using Lormevex.Core;

    public static class CommonObjectDisplayNames
    {
        /// <summary>
        /// Gets a light representation of the index. Takes the columns list representation.
        /// </summary>
        public static string GetIndexDisplayName(this Index index)
        {
            if (index == null)
            {
                throw new ArgumentNullException("index");
            }
            // Filled inside the action, so an index with columns Id and Name yields "Id, Name",
            // and an index for which Exists() returns false yields "?".
            var resultStr = new StringBuilder();
            ErrorHandler.TryExecuteDbAction(() =>
            {
                if (index.Exists())
                {
                    foreach (var col in index.Columns)
                    {
                        // The separator goes before every name except the first.
                        if (resultStr.Length != 0)
                        {
                            resultStr.Append(", ");
                        }
                        resultStr.Append(col.Name);
                    }
                }
                else
                {
                    resultStr.Append("?");
                }
            }, index.Domain);
            return resultStr.ToString();
        }
    }
}
