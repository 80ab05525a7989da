/*
 * Builds a readable alias for a domain's database from its provider name plus the host, port,
 * database and schema found in its connection string.
 */
using System;
using Lormevex.Core;

namespace Lormevex.Mananagement.Manager.ConnectionComponent
{
  public static class ConnectionAliasHelper
  {
    public static string GetDefaultAlias(this DomainConfiguration domainConfig)
    {
      if (domainConfig == null)
      {
        throw new ArgumentNullException("domainConfig");
      }

      ConnectionStringBuilder builder = ConnectionStringBuilders.GetBuilder(domainConfig.DbProviderName);
      // A provider with no builder gets an empty alias instead of an exception.
      if (builder == null )
      {
        return String.Empty;
      }
      
      string dbalias = domainConfig.DbProviderName + " ";
      builder.Parse(domainConfig.DbConnectionString);

      if (!String.IsNullOrEmpty(builder.Host))
      {
        dbalias += builder.Host;
      }

      if (builder.PortNumber != 0)
      {
        dbalias += ":" + builder.PortNumber;
      }

      if (!String.IsNullOrEmpty(builder.DbName))
      {
        // For example, provider P, host db1, port 5432, database sales and schema main give "P
        // db1:5432\sales.main"; empty parts and a zero port are left out.
        dbalias = dbalias + @"\" + builder.DbName;
      }

      if (!String.IsNullOrEmpty(domainConfig.DbSchemaName))
      {
        dbalias = dbalias + "." + domainConfig.DbSchemaName;
      }
      
      return dbalias; 
    }

  }
}
