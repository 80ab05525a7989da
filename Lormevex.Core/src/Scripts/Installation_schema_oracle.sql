-- Installation_schema_oracle: Oracle SQL and PL/SQL; statements are split on markers of two dashes followed by go.
-- Ids are Guids stored as the 16 bytes of Guid.ToByteArray (raw(16)); names are stored in lower case.
create table meta_version (major number(10) not null, minor number(10) not null)
--go
insert into meta_version (major, minor) values (3, 2)
--go
create table meta_options (option_name varchar2(64) primary key, int_value number(10))
--go
insert into meta_options (option_name, int_value) values ('RECYCLE_BIN', 0)
--go
create table meta_dbms_features (feature_name varchar2(64) primary key, is_enabled number(5) not null)
--go
insert into meta_dbms_features (feature_name, is_enabled) values ('COLUMN_RENAMING', 1)
--go
create table meta_users (
	user_name varchar2(64) primary key,
	display_name varchar2(256),
	can_login number(10) default 1 not null,
	can_change_schema number(10) default 0 not null,
	can_change_security number(10) default 0 not null)
--go
create table meta_roles (role_name varchar2(64) primary key, display_name varchar2(256))
--go
create table meta_units (unit_id raw(16) primary key, unit_name varchar2(64) not null unique, display_name varchar2(256))
--go
create table meta_user_roles (
	user_name varchar2(64) not null references meta_users on delete cascade,
	container_role_name varchar2(64) not null references meta_roles on delete cascade,
	primary key (user_name, container_role_name))
--go
create table meta_role_roles (
	role_name varchar2(64) not null references meta_roles on delete cascade,
	container_role_name varchar2(64) not null references meta_roles on delete cascade,
	primary key (role_name, container_role_name))
--go
create table meta_unit_parents (
	unit_id raw(16) not null references meta_units on delete cascade,
	parent_unit_id raw(16) not null references meta_units on delete cascade,
	primary key (unit_id, parent_unit_id))
--go
create table meta_user_units (
	user_name varchar2(64) not null references meta_users on delete cascade,
	unit_id raw(16) not null references meta_units on delete cascade,
	primary key (user_name, unit_id))
--go
-- The row of the user that is connected (user); the console updates its display_name.
create view meta_current_user as select * from meta_users where user_name = lower(user)
--go
create view meta_user_names as select user_name, display_name from meta_users
--go
create view meta_principals as
	select user_name as principal_name, 'user' as principal_type, display_name from meta_users
	union all
	select role_name, 'role', display_name from meta_roles
--go
-- Every unit inside a unit, at any depth, the unit itself included (child_unit_id = unit_id).
create view meta_unit_all_children as
	with c (unit_id, child_unit_id) as (
		select unit_id, unit_id from meta_units
		union all
		select c.unit_id, p.unit_id from c join meta_unit_parents p on p.parent_unit_id = c.child_unit_id)
	select distinct unit_id, child_unit_id from c
--go
-- == tables, columns, indexes and permissions ==
create table meta_tables (
	table_id raw(16) primary key,
	table_name varchar2(128) not null unique,
	display_name varchar2(256),
	description varchar2(4000),
	unit_level_security number(10) default 0 not null)
--go
-- One table per column kind, each with the shared columns (PostgreSQL's inherited ones) and its own; meta_columns
-- is their union, whose column_type is the kind table's name.
declare
	v_union varchar2(32767);
	procedure add_kind(a_kind varchar2, a_columns varchar2) is
	begin
		execute immediate 'create table meta_' || a_kind || '_columns (column_id raw(16) primary key, table_id raw(16) not null, '
			|| 'column_name varchar2(128) not null, display_name varchar2(256), description varchar2(4000), order_index number(10) default 0 not null, '
			|| 'is_not_null number(10) default 0 not null, customization_level number(10) default 1 not null' || a_columns || ')';
		v_union := v_union || case when v_union is not null then ' union all ' end || 'select column_id, table_id, column_name, display_name, description, '
			|| 'order_index, is_not_null, customization_level, cast(''meta_' || a_kind || '_columns'' as varchar2(30)) column_type from meta_' || a_kind || '_columns';
	end;
begin
	add_kind('string', ', default_value varchar2(2000 char), max_length number(10)');
	add_kind('ref', ', default_value raw(16), ref_checking number(10) default 1 not null');
	add_kind('big_int', ', default_value number(19), maximum number(19), minimum number(19)');
	add_kind('binary', null);
	add_kind('bool', ', default_value number(10)');
	add_kind('datetime', ', default_value timestamp, maximum timestamp, minimum timestamp');
	add_kind('enum', ', default_value number(10), value_checking number(10) default 1 not null');
	add_kind('int', ', default_value number(10), maximum number(10), minimum number(10)');
	add_kind('decimal', ', default_value number, maximum number, minimum number, precision number(10), scale number(10)');
	add_kind('small_int', ', default_value number(5), maximum number(5), minimum number(5)');
	add_kind('guid', ', default_value raw(16)');
	add_kind('text', null);
	execute immediate 'create view meta_columns as ' || v_union;
end;
--go
create table meta_enum_members (
	column_id raw(16) not null references meta_enum_columns (column_id) on delete cascade,
	value number(10) not null,
	display_name varchar2(256),
	primary key (column_id, value))
--go
create table meta_ref_targets (
	column_id raw(16) not null references meta_ref_columns (column_id) on delete cascade,
	ref_table_id raw(16) not null references meta_tables (table_id) on delete cascade,
	cascade_delete number(10) default 0 not null,
	primary key (column_id, ref_table_id))
--go
create table meta_indexes (
	index_id raw(16) primary key,
	table_id raw(16) not null references meta_tables (table_id) on delete cascade,
	column_id_list raw(2000) not null,
	is_unique number(10) default 0 not null)
--go
create table meta_table_acl (
	table_id raw(16) not null references meta_tables (table_id) on delete cascade,
	principal_name varchar2(128) not null,
	access_type number(10) not null,
	access_level number(10) not null,
	primary key (table_id, principal_name, access_type))
--go
create view meta_table_columns as
	select c.table_id, t.table_name, c.column_id, c.column_name, c.display_name, c.description,
		c.is_not_null, c.order_index, c.customization_level, c.column_type
	from meta_columns c join meta_tables t on t.table_id = c.table_id
--go
-- each user with itself and every role it is in, directly or through roles inside roles
create view meta_principal_members as
	with m (user_name, principal_name) as (
		select user_name, user_name from meta_users
		union all
		select user_name, container_role_name from meta_user_roles
		union all
		select m.user_name, r.container_role_name from m join meta_role_roles r on r.role_name = m.principal_name)
	cycle principal_name set is_cycle to '1' default '0'
	select distinct user_name, principal_name from m
--go
create view meta_table_acl_full_access as
	select distinct a.table_id, m.user_name, a.access_type
	from meta_table_acl a join meta_principal_members m on m.principal_name = a.principal_name
	where a.access_level = 6
--go
create view meta_table_acl_own_rows as
	select distinct a.table_id, m.user_name, a.access_type
	from meta_table_acl a join meta_principal_members m on m.principal_name = a.principal_name
	where a.access_level = 1
--go
-- levels 2 Unit, 3 ChildUnits, 4 ParentUnits, 5 ChildAndParentUnits: the units whose members' rows the user reaches
create view meta_table_acl_unit_access as
	select a.table_id, m.user_name, t.child_unit_id as unit_id, a.access_type
	from meta_table_acl a
	join meta_principal_members m on m.principal_name = a.principal_name
	join meta_user_units u on u.user_name = m.user_name
	join meta_unit_all_children t on (t.unit_id = u.unit_id and (t.child_unit_id = u.unit_id or a.access_level in (3, 5)))
	where a.access_level between 2 and 5
	union
	select a.table_id, m.user_name, t.unit_id, a.access_type
	from meta_table_acl a
	join meta_principal_members m on m.principal_name = a.principal_name
	join meta_user_units u on u.user_name = m.user_name
	join meta_unit_all_children t on t.child_unit_id = u.unit_id
	where a.access_level in (4, 5)
--go
create view meta_user_acl_full_access as
	select table_id, access_type from meta_table_acl_full_access where user_name = lower(user)
--go
create view meta_user_acl_own_rows as
	select table_id, access_type from meta_table_acl_own_rows where user_name = lower(user)
--go
create view meta_user_acl_unit_access as
	select table_id, unit_id, access_type from meta_table_acl_unit_access where user_name = lower(user)
--go
-- Every user reads the metadata; changes go through the meta_* procedures. Captions, order and cascade_delete
-- (and display and unit names) are written by the core with plain updates; triggers in the logic script check the rights.
begin
	for r in (select object_name from user_objects where object_type in ('TABLE', 'VIEW') and object_name like 'META\_%' escape '\') loop
		execute immediate 'grant select on ' || r.object_name || ' to public';
	end loop;
	for r in (select table_name from user_tables where table_name like 'META\_%\_COLUMNS' escape '\') loop
		execute immediate 'grant update (display_name, description, order_index) on ' || r.table_name || ' to public';
	end loop;
end;
--go
grant update (display_name) on meta_users to public
--go
grant update (display_name) on meta_roles to public
--go
grant update (display_name) on meta_current_user to public
--go
grant update (unit_name, display_name) on meta_units to public
--go
grant update (display_name, description) on meta_tables to public
--go
grant update (display_name) on meta_enum_members to public
--go
grant update (cascade_delete) on meta_ref_targets to public
--go
-- DbmsInfo.AdjustDbmsFeatures writes COLUMN_RENAMING when any user logs on, as the name answered is oracle.
grant update (is_enabled) on meta_dbms_features to public
--go
