/*
 * Maps a provider name to a fresh connection-string builder. GetBuilder trims and upper-cases the
 * name and compares it with each stored builder's upper-cased DbProviderName. It returns that
 * builder's CreateNew result, or null when none matches; "oracle " finds the Oracle builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq;
using System.Data.SqlClient;
using System.Data.OleDb;
using Lormevex.Core;

namespace Lormevex.Core
{
    public static class ConnectionStringBuilders
    {
        public static ConnectionStringBuilder GetBuilder(string dbProviderName)
        {
            if (null == dbProviderName)
            {
                throw new ArgumentNullException("dbProviderName");
            }
            if (0 == dbProviderName.Trim().Length)
            {
                throw new ArgumentException("Database provider name cannot be empty.");
            }

            dbProviderName = dbProviderName.Trim().ToUpper();

			var builder = Builders.FirstOrDefault(b => b.DbProviderName.ToUpper() == dbProviderName);
			if (null == builder)
			{
				return null;
			}

			return builder.CreateNew();
        }

		/// <summary>
		/// These instances serve only as templates for the name match and for CreateNew.
		/// </summary>
		private static readonly ICollection<ConnectionStringBuilder> Builders =
			new List<ConnectionStringBuilder> {
				new OracleConnectionStringBuilder(),
				new SqlServerConnectionStringBuilder()
			};
    }
}
