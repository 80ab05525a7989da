-- Installation_schema_sqlserver: written for PostgreSQL 15, which takes SQL Server's place where none runs; statements are split on lines holding only go.
-- Ids are Guids stored as the 16 bytes of Guid.ToByteArray (bytea); names are stored in lower case.
create table meta_version (major int not null, minor int not null)
go
insert into meta_version (major, minor) values (3, 3)
go
create table meta_options (option_name varchar(64) primary key, int_value int)
go
insert into meta_options (option_name, int_value) values ('RECYCLE_BIN', 0)
go
create table meta_dbms_features (feature_name varchar(64) primary key, is_enabled smallint not null)
go
insert into meta_dbms_features (feature_name, is_enabled) values ('COLUMN_RENAMING', 1)
go
create table meta_users (
	user_name varchar(64) primary key,
	display_name varchar(256),
	can_login int not null default 1,
	can_change_schema int not null default 0,
	can_change_security int not null default 0)
go
create table meta_roles (role_name varchar(64) primary key, display_name varchar(256))
go
create table meta_units (unit_id bytea primary key, unit_name varchar(64) not null unique, display_name varchar(256))
go
create table meta_user_roles (
	user_name varchar(64) not null references meta_users on delete cascade,
	container_role_name varchar(64) not null references meta_roles on delete cascade,
	primary key (user_name, container_role_name))
go
create table meta_role_roles (
	role_name varchar(64) not null references meta_roles on delete cascade,
	container_role_name varchar(64) not null references meta_roles on delete cascade,
	primary key (role_name, container_role_name))
go
create table meta_unit_parents (
	unit_id bytea not null references meta_units on delete cascade,
	parent_unit_id bytea not null references meta_units on delete cascade,
	primary key (unit_id, parent_unit_id))
go
create table meta_user_units (
	user_name varchar(64) not null references meta_users on delete cascade,
	unit_id bytea not null references meta_units on delete cascade,
	primary key (user_name, unit_id))
go
-- The row of the login that is connected (session_user); the console updates its display_name.
create view meta_current_user as select * from meta_users where user_name = session_user
go
create view meta_user_names as select user_name, display_name from meta_users
go
create view meta_principals as
	select user_name as principal_name, 'user' as principal_type, display_name from meta_users
	union all
	select role_name, 'role', display_name from meta_roles
go
-- Every unit inside a unit, at any depth, the unit itself included (child_unit_id = unit_id).
create view meta_unit_all_children as
	with recursive c (unit_id, child_unit_id) as (
		select unit_id, unit_id from meta_units
		union
		select c.unit_id, p.unit_id from c join meta_unit_parents p on p.parent_unit_id = c.child_unit_id)
	select unit_id, child_unit_id from c
go
-- Every login of this database reads the metadata; changes go through the meta_* functions.
grant select on meta_version, meta_options, meta_dbms_features, meta_users, meta_roles, meta_units,
	meta_user_roles, meta_role_roles, meta_unit_parents, meta_user_units, meta_current_user,
	meta_user_names, meta_principals, meta_unit_all_children to public
go
-- Display names (and unit names) are written by the core with plain updates; a trigger checks the right.
grant update (display_name) on meta_users, meta_roles, meta_current_user to public
go
grant update (unit_name, display_name) on meta_units to public
go
-- == tables, columns, indexes and permissions ==
go
create table meta_tables (
	table_id bytea primary key,
	table_name varchar(128) not null unique,
	display_name varchar(256),
	description text,
	unit_level_security integer not null default 0
)
go
-- every column kind table inherits these columns; column_type in meta_table_columns is the kind table's name
create table meta_columns (
	column_id bytea not null,
	table_id bytea not null,
	column_name varchar(128) not null,
	display_name varchar(256),
	description text,
	order_index integer not null default 0,
	is_not_null integer not null default 0,
	customization_level integer not null default 1
)
go
create table meta_string_columns (default_value varchar(2000), max_length integer, primary key (column_id)) inherits (meta_columns)
go
create table meta_ref_columns (default_value bytea, ref_checking integer not null default 1, primary key (column_id)) inherits (meta_columns)
go
create table meta_big_int_columns (default_value bigint, maximum bigint, minimum bigint, primary key (column_id)) inherits (meta_columns)
go
create table meta_binary_columns (primary key (column_id)) inherits (meta_columns)
go
create table meta_bool_columns (default_value integer, primary key (column_id)) inherits (meta_columns)
go
create table meta_datetime_columns (default_value timestamp, maximum timestamp, minimum timestamp, primary key (column_id)) inherits (meta_columns)
go
create table meta_enum_columns (default_value integer, value_checking integer not null default 1, primary key (column_id)) inherits (meta_columns)
go
create table meta_int_columns (default_value integer, maximum integer, minimum integer, primary key (column_id)) inherits (meta_columns)
go
create table meta_decimal_columns (default_value numeric, maximum numeric, minimum numeric, precision integer, scale integer, primary key (column_id)) inherits (meta_columns)
go
create table meta_small_int_columns (default_value smallint, maximum smallint, minimum smallint, primary key (column_id)) inherits (meta_columns)
go
create table meta_guid_columns (default_value bytea, primary key (column_id)) inherits (meta_columns)
go
create table meta_text_columns (primary key (column_id)) inherits (meta_columns)
go
create table meta_enum_members (
	column_id bytea not null references meta_enum_columns (column_id) on delete cascade,
	value integer not null,
	display_name varchar(256),
	primary key (column_id, value)
)
go
create table meta_ref_targets (
	column_id bytea not null references meta_ref_columns (column_id) on delete cascade,
	ref_table_id bytea not null references meta_tables (table_id) on delete cascade,
	cascade_delete integer not null default 0,
	primary key (column_id, ref_table_id)
)
go
create table meta_indexes (
	index_id bytea primary key,
	table_id bytea not null references meta_tables (table_id) on delete cascade,
	column_id_list bytea not null,
	is_unique integer not null default 0
)
go
create table meta_table_acl (
	table_id bytea not null references meta_tables (table_id) on delete cascade,
	principal_name varchar(128) not null,
	access_type integer not null,
	access_level integer not null,
	primary key (table_id, principal_name, access_type)
)
go
create view meta_table_columns as
	select c.table_id, t.table_name, c.column_id, c.column_name, c.display_name, c.description,
		c.is_not_null, c.order_index, c.customization_level, k.relname::varchar as column_type
	from meta_columns c
	join pg_class k on k.oid = c.tableoid
	join meta_tables t on t.table_id = c.table_id
go
-- each user with itself and every role it is in, directly or through roles inside roles
create view meta_principal_members as
	with recursive m (user_name, principal_name) as (
		select user_name, user_name from meta_users
		union
		select user_name, container_role_name from meta_user_roles
		union
		select m.user_name, r.container_role_name from m join meta_role_roles r on r.role_name = m.principal_name
	)
	select user_name, principal_name from m
go
create view meta_table_acl_full_access as
	select distinct a.table_id, m.user_name, a.access_type
	from meta_table_acl a join meta_principal_members m on m.principal_name = a.principal_name
	where a.access_level = 6
go
create view meta_table_acl_own_rows as
	select distinct a.table_id, m.user_name, a.access_type
	from meta_table_acl a join meta_principal_members m on m.principal_name = a.principal_name
	where a.access_level = 1
go
-- levels 2 Unit, 3 ChildUnits, 4 ParentUnits, 5 ChildAndParentUnits: the units whose members' rows the user reaches
create view meta_table_acl_unit_access as
	select distinct a.table_id, m.user_name, t.child_unit_id as unit_id, a.access_type
	from meta_table_acl a
	join meta_principal_members m on m.principal_name = a.principal_name
	join meta_user_units u on u.user_name = m.user_name
	join meta_unit_all_children t on (t.unit_id = u.unit_id and (t.child_unit_id = u.unit_id or a.access_level in (3, 5)))
	where a.access_level between 2 and 5
	union
	select distinct a.table_id, m.user_name, t.unit_id, a.access_type
	from meta_table_acl a
	join meta_principal_members m on m.principal_name = a.principal_name
	join meta_user_units u on u.user_name = m.user_name
	join meta_unit_all_children t on t.child_unit_id = u.unit_id
	where a.access_level in (4, 5)
go
create view meta_user_acl_full_access as
	select table_id, access_type from meta_table_acl_full_access where user_name = session_user
go
create view meta_user_acl_own_rows as
	select table_id, access_type from meta_table_acl_own_rows where user_name = session_user
go
create view meta_user_acl_unit_access as
	select table_id, unit_id, access_type from meta_table_acl_unit_access where user_name = session_user
go
grant select on meta_tables, meta_columns, meta_string_columns, meta_ref_columns, meta_big_int_columns, meta_binary_columns,
	meta_bool_columns, meta_datetime_columns, meta_enum_columns, meta_int_columns, meta_decimal_columns, meta_small_int_columns,
	meta_guid_columns, meta_text_columns, meta_enum_members, meta_ref_targets, meta_indexes, meta_table_acl, meta_table_columns,
	meta_principal_members, meta_table_acl_full_access, meta_table_acl_own_rows, meta_table_acl_unit_access,
	meta_user_acl_full_access, meta_user_acl_own_rows, meta_user_acl_unit_access to public
go
-- captions, order and cascade_delete are written directly by the core; a trigger in the logic script checks CanChangeSchema
grant update (display_name, description) on meta_tables to public
go
grant update (display_name, description, order_index) on meta_columns, meta_string_columns, meta_ref_columns, meta_big_int_columns,
	meta_binary_columns, meta_bool_columns, meta_datetime_columns, meta_enum_columns, meta_int_columns, meta_decimal_columns,
	meta_small_int_columns, meta_guid_columns, meta_text_columns to public
go
grant update (display_name) on meta_enum_members to public
go
grant update (cascade_delete) on meta_ref_targets to public
go
