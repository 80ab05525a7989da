using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace Lormevex.Core
{
	/// <summary>
	/// Represents an organisational unit: encapsulates its id and name, its users, and the units
	/// it contains or is contained in.
	/// </summary>
	public sealed class Unit : IRemovable, IIdentifiedById, IRefreshable
	{
		private readonly Domain _domain;
		private readonly Guid _unitId;
		private string _unitName;

		/// <summary>
		/// Lazily loaded cache for DisplayName. Refresh clears it.
		/// </summary>
		private string _displayname;

		/// <summary>
		/// Unit objects are created only by this assembly. Callers reach them through the domain.
		/// </summary>
		internal Unit(Guid unitId, string unitName, Domain domain)
		{
			if (domain == null)
				throw new ArgumentNullException("domain");

			_unitId = unitId;
			_unitName = unitName;
			_domain = domain;
		}

		/// <summary>
		/// Gets the domain this unit belongs to.
		/// </summary>
		public Domain Domain
		{
			get { return _domain; }
		}

		public Guid Id
		{
			get { return _unitId; }
		}

		public byte[] GetRawId()
		{
			return _unitId.ToByteArray();
		}

		/// <summary>
		/// Gets or sets the unit name; names are stored trimmed and lower-cased, as AddUnit does.
		/// </summary>
		public string Name
		{
			get { return _unitName; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				value = value.Trim().ToLower();
				DbRule.TestIdentifier(value);

				WriteProperty(Db.Tables.UnitList.Col.UnitName, value, OdbcType.NVarChar);
				_unitName = value;
			}
		}

		/// <summary>
		/// Gets or sets the optional display name property.
		/// </summary>
		public string DisplayName
		{
			get { return _displayname ?? (_displayname = DbValue.GetString(ReadProperty(Db.Tables.UnitList.Col.DisplayName))); }
			set
			{
				if (value != null) value = value.Trim();

				if (!string.IsNullOrEmpty(_displayname) && _displayname == value)
					return;

				WriteProperty(Db.Tables.UnitList.Col.DisplayName, value, OdbcType.NVarChar);
				_displayname = value;
			}
		}

		/// <summary>
		/// Gets the users that are members of this unit. Each get runs a fresh query.
		/// </summary>
		public ICollection<User> Users
		{
			get
			{
				var resultList = new List<User>();

				Domain.DbAccess.ExecuteReader(
					cmd =>
					{
						cmd.CommandText = string.Format(
							"select {0} from {1} where {2}=?",
							Db.Tables.UserUnitList.Col.UserName,
							Domain.GetObjectFullName(Db.Tables.UserUnitList.Name),
							Db.Tables.UserUnitList.Col.UnitId);
						cmd.Parameters.Add(Domain.DbAccess.CreateParameter(Db.Tables.UserUnitList.Col.UnitId, OdbcType.Binary, GetRawId()));
					},
					reader => resultList.Add(new User(DbValue.GetString(reader, Db.Tables.UserUnitList.Col.UserName), Domain)));

				return resultList;
			}
		}

		/// <summary>
		/// Gets the units that this unit contains.
		/// </summary>
		public ICollection<Unit> ChildUnits
		{
			get { return ReadRelatedUnits(Db.Tables.UnitParentList.Col.UnitId, Db.Tables.UnitParentList.Col.ParentUnitId); }
		}

		/// <summary>
		/// Gets the units that contain this unit.
		/// </summary>
		public ICollection<Unit> Parents
		{
			get { return ReadRelatedUnits(Db.Tables.UnitParentList.Col.ParentUnitId, Db.Tables.UnitParentList.Col.UnitId); }
		}

		/// <summary>
		/// Deletes meta-entry for this unit.
		/// </summary>
		public void Delete()
		{
			Domain.DbAccess.ExecuteNonQuery(
				cmd =>
				{
					cmd.CommandText = string.Format("{{call {0}(?)}}", Domain.GetObjectFullName(Db.Procedures.DeleteUnit));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_unit_id", OdbcType.Binary, GetRawId()));
				});
			Domain.DeleteUnitFromCache(this);
		}

		/// <summary>
		/// Checks that meta-entry for this unit exists.
		/// </summary>
		public bool Exists()
		{
			var wasFound = false;

			Domain.DbAccess.ExecuteScalar(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"select count(*) from {0} where {1}=?",
						Domain.GetObjectFullName(Db.Tables.UnitList.Name),
						Db.Tables.UnitList.Col.UnitId);
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(Db.Tables.UnitList.Col.UnitId, OdbcType.Binary, GetRawId()));
				},
				result => wasFound = DbValue.GetInteger(result).GetValueOrDefault() != 0);

			return wasFound;
		}

		/// <summary>
		/// Places an existing unit inside this unit.
		/// </summary>
		public void AddUnit(Unit childUnit)
		{
			if (childUnit == null)
				throw new ArgumentNullException("childUnit");

			// The member unit comes first and the container (this unit) second.
			CallWithTwoParameters(Db.Procedures.AddUnitParent, "a_unit_id", OdbcType.Binary, childUnit.GetRawId(), "a_parent_unit_id", GetRawId());
		}

		/// <summary>
		/// Removes a unit from this unit.
		/// </summary>
		public void RemoveUnit(Unit childUnit)
		{
			if (childUnit == null)
				throw new ArgumentNullException("childUnit");

			CallWithTwoParameters(Db.Procedures.DeleteUnitParent, "a_unit_id", OdbcType.Binary, childUnit.GetRawId(), "a_parent_unit_id", GetRawId());
		}

		/// <summary>
		/// Checks that a unit is a direct member of this unit.
		/// </summary>
		public bool ContainsUnit(Unit childUnit)
		{
			if (childUnit == null)
				throw new ArgumentNullException("childUnit");

			return LinkExists(Db.Tables.UnitParentList.Name, Db.Tables.UnitParentList.Col.UnitId, OdbcType.Binary, childUnit.GetRawId(), Db.Tables.UnitParentList.Col.ParentUnitId);
		}

		/// <summary>
		/// Adds an existing user to this unit.
		/// </summary>
		public void AddUser(IUser user)
		{
			if (user == null)
				throw new ArgumentNullException("user");

			// The user comes first and the unit second.
			CallWithTwoParameters(Db.Procedures.AddUserUnit, "a_user_name", OdbcType.NVarChar, user.Name, "a_unit_id", GetRawId());
		}

		/// <summary>
		/// Removes a user from this unit.
		/// </summary>
		public void RemoveUser(IUser user)
		{
			if (user == null)
				throw new ArgumentNullException("user");

			CallWithTwoParameters(Db.Procedures.DeleteUserUnit, "a_user_name", OdbcType.NVarChar, user.Name, "a_unit_id", GetRawId());
		}

		/// <summary>
		/// Checks that a user is a member of this unit.
		/// </summary>
		public bool ContainsUser(IUser user)
		{
			if (user == null)
				throw new ArgumentNullException("user");

			return LinkExists(Db.Tables.UserUnitList.Name, Db.Tables.UserUnitList.Col.UserName, OdbcType.NVarChar, user.Name, Db.Tables.UserUnitList.Col.UnitId);
		}

		private ICollection<Unit> ReadRelatedUnits(string resultColumn, string filterColumn)
		{
			var resultList = new List<Unit>();

			Domain.DbAccess.ExecuteReader(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"select u.{0}, u.{1} from {2} u join {3} p on p.{4}=u.{0} where p.{5}=?",
						Db.Tables.UnitList.Col.UnitId,
						Db.Tables.UnitList.Col.UnitName,
						Domain.GetObjectFullName(Db.Tables.UnitList.Name),
						Domain.GetObjectFullName(Db.Tables.UnitParentList.Name),
						resultColumn,
						filterColumn);
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(filterColumn, OdbcType.Binary, GetRawId()));
				},
				reader => resultList.Add(new Unit(
					DbValue.GetGuid(reader, Db.Tables.UnitList.Col.UnitId).GetValueOrDefault(),
					DbValue.GetString(reader, Db.Tables.UnitList.Col.UnitName),
					Domain)));

			return resultList;
		}

		private bool LinkExists(string tableName, string memberColumn, OdbcType memberType, object member, string unitColumn)
		{
			var wasFound = false;

			Domain.DbAccess.ExecuteScalar(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"select count(*) from {0} where {1}=? and {2}=?",
						Domain.GetObjectFullName(tableName), memberColumn, unitColumn);
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(memberColumn, memberType, member));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(unitColumn, OdbcType.Binary, GetRawId()));
				},
				result => wasFound = DbValue.GetInteger(result).GetValueOrDefault() != 0);

			return wasFound;
		}

		private void CallWithTwoParameters(string procedure, string firstName, OdbcType firstType, object firstValue, string secondName, byte[] unitId)
		{
			Domain.DbAccess.ExecuteNonQuery(
				cmd =>
				{
					cmd.CommandText = string.Format("{{call {0}(?,?)}}", Domain.GetObjectFullName(procedure));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(firstName, firstType, firstValue));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(secondName, OdbcType.Binary, unitId));
				});
		}

		/// <summary>
		/// propertyName is placed directly into the SQL text; callers pass only column-name
		/// constants.
		/// </summary>
		private object ReadProperty(string propertyName)
		{
			object propertyValue = null;

			Domain.DbAccess.ExecuteScalar(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"select {0} from {1} where {2}=?",
						propertyName,
						Domain.GetObjectFullName(Db.Tables.UnitList.Name),
						Db.Tables.UnitList.Col.UnitId);
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(Db.Tables.UnitList.Col.UnitId, OdbcType.Binary, GetRawId()));
				},
				result => propertyValue = result);

			return propertyValue;
		}

		/// <summary>
		/// Throws DbOperationException when no row is updated.
		/// </summary>
		private void WriteProperty(string propertyName, object propertyValue, OdbcType propertyType)
		{
			var rowsUpdated = Domain.DbAccess.ExecuteNonQuery(
				cmd =>
				{
					cmd.CommandText = string.Format(
						"update {0} set {1}=? where {2}=?",
						Domain.GetObjectFullName(Db.Tables.UnitList.Name),
						propertyName,
						Db.Tables.UnitList.Col.UnitId);
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter("value", propertyType, DbValue.GetDbValue(propertyValue)));
					cmd.Parameters.Add(Domain.DbAccess.CreateParameter(Db.Tables.UnitList.Col.UnitId, OdbcType.Binary, GetRawId()));
				});

			if (rowsUpdated < 1)
				throw new DbOperationException();
		}

		#region IRefreshable Members

		public void Refresh()
		{
			_displayname = null;
		}

		#endregion
	}
}
