-- Installation_logic_oracle: Oracle SQL and PL/SQL; statements are split on markers of two dashes followed by go.
-- Procedures run with their owner's rights (definer's rights); user is the connected user, whose name is stored in lower case.
create or replace procedure meta_get_current_db_name(a_result out varchar2) is
begin
	a_result := sys_context('userenv', 'db_name');
end;
--go
create or replace procedure meta_get_dbms_name(a_result out varchar2) is
begin
	a_result := 'oracle';
end;
--go
-- "major.minor", as DbmsInfo.AdjustDbmsFeatures parses it.
create or replace procedure meta_get_dbms_version(a_result out varchar2) is
begin
	a_result := dbms_db_version.version || '.' || dbms_db_version.release;
end;
--go
create or replace procedure meta_get_current_user(a_result out varchar2) is
begin
	a_result := lower(user);
end;
--go
-- Raises a DbErrorCode error: the message carries #error_code=N for DbRule.GetErrorCode (none without a code).
create or replace procedure meta_t_err(a_code number, a_message varchar2) is
begin
	raise_application_error(-nvl(a_code, 20000), a_message || case when a_code is not null then ' #error_code=' || a_code end);
end;
--go
-- A name quoted for dynamic SQL (upper case, as Oracle stores unquoted names).
create or replace function meta_t_q(a_name varchar2) return varchar2 is
begin
	return dbms_assert.enquote_name(a_name);
end;
--go
-- A password as an identified by clause; it goes in double quotes, which it cannot hold itself.
create or replace function meta_t_pwd(a_password varchar2) return varchar2 is
begin
	if instr(a_password, '"') > 0 then
		meta_t_err(null, 'A password cannot hold double quotes');
	end if;
	return ' identified by "' || a_password || '"';
end;
--go
-- The application user (the schema's owner, the current_user of definer's rights code) and SYSDBA hold every right.
create or replace function meta_is_owner return number is
begin
	return case when user = sys_context('userenv', 'current_user') or sys_context('userenv', 'isdba') = 'TRUE' then 1 else 0 end;
end;
--go
-- Autonomous, so that the row trigger on meta_users may read meta_users.
create or replace function meta_can_change_security return number is
	pragma autonomous_transaction;
	v_count number;
begin
	select count(*) into v_count from meta_users where user_name = lower(user) and can_change_security = 1;
	return greatest(meta_is_owner, v_count);
end;
--go
create or replace function meta_can_change_schema return number is
	pragma autonomous_transaction;
	v_count number;
begin
	select count(*) into v_count from meta_users where user_name = lower(user) and can_change_schema = 1;
	return greatest(meta_is_owner, v_count);
end;
--go
create or replace procedure meta_check_security is
begin
	if meta_can_change_security = 0 then
		meta_t_err(20044, 'The current user has no permission to change security');
	end if;
end;
--go
create or replace procedure meta_check_schema is
begin
	if meta_can_change_schema = 0 then
		meta_t_err(null, 'The current user has no permission to change the schema');
	end if;
end;
--go
create or replace procedure meta_check_user(a_user_name varchar2) is
	v_count number;
begin
	select count(*) into v_count from meta_users where user_name = a_user_name;
	if v_count = 0 then
		meta_t_err(20036, 'User ' || a_user_name || ' was not found');
	end if;
end;
--go
create or replace procedure meta_check_role(a_role_name varchar2) is
	v_count number;
begin
	select count(*) into v_count from meta_roles where role_name = a_role_name;
	if v_count = 0 then
		meta_t_err(20035, 'Role ' || a_role_name || ' was not found');
	end if;
end;
--go
create or replace procedure meta_check_unit(a_unit_id raw) is
	v_count number;
begin
	select count(*) into v_count from meta_units where unit_id = a_unit_id;
	if v_count = 0 then
		meta_t_err(20032, 'Unit was not found');
	end if;
end;
--go
-- Plain updates of names (meta_users, meta_roles, meta_units) need CanChangeSecurity, except a user's own display name.
create or replace trigger meta_users_check before update on meta_users for each row
begin
	if :old.user_name <> lower(user) then
		meta_check_security;
	end if;
end;
--go
create or replace trigger meta_roles_check before update on meta_roles
begin
	meta_check_security;
end;
--go
create or replace trigger meta_units_check before update on meta_units
begin
	meta_check_security;
end;
--go
-- Every user is an Oracle user; users are database-wide, so one that exists already (made for another schema) is reused.
create or replace procedure meta_add_user(a_user_name varchar2, a_user_password varchar2) is
	v_count number;
begin
	meta_check_security;
	select count(*) into v_count from meta_users where user_name = a_user_name;
	if v_count > 0 then
		meta_t_err(20041, 'A user named ' || a_user_name || ' already exists');
	end if;
	if upper(a_user_name) in (sys_context('userenv', 'current_user'), 'SYS', 'SYSTEM') then
		meta_t_err(null, 'The name ' || a_user_name || ' cannot be used for a user');
	end if;
	select count(*) into v_count from all_users where username = upper(a_user_name);
	-- An empty password (a restored user) leaves the password of a user that exists as it is; a new one gets a random one.
	execute immediate case when v_count = 0 then 'create' else 'alter' end || ' user ' || meta_t_q(a_user_name)
		|| case when v_count = 0 or a_user_password is not null then meta_t_pwd(nvl(a_user_password, substr(rawtohex(sys_guid()), 1, 30))) end
		|| ' account unlock';
	execute immediate 'grant create session to ' || meta_t_q(a_user_name);
	insert into meta_users (user_name) values (a_user_name);
end;
--go
create or replace procedure meta_delete_user(a_user_name varchar2) is
begin
	meta_check_security;
	meta_check_user(a_user_name);
	if a_user_name = lower(user) then
		meta_t_err(20046, 'The current user cannot be deleted');
	end if;
	delete from meta_table_acl where principal_name = a_user_name;
	delete from meta_users where user_name = a_user_name;
	begin
		-- Locked first, as PostgreSQL revokes connect: the drop fails while the user is connected.
		execute immediate 'alter user ' || meta_t_q(a_user_name) || ' account lock';
		execute immediate 'drop user ' || meta_t_q(a_user_name);
	exception when others then
		null;
	end;
end;
--go
create or replace procedure meta_set_user_login(a_user_name varchar2, a_can_login number) is
begin
	meta_check_security;
	meta_check_user(a_user_name);
	if a_user_name = lower(user) then
		meta_t_err(20042, 'The current user cannot change its own right to log in');
	end if;
	update meta_users set can_login = a_can_login where user_name = a_user_name;
	execute immediate 'alter user ' || meta_t_q(a_user_name) || ' account ' || case when a_can_login = 1 then 'unlock' else 'lock' end;
end;
--go
-- The base tables tbl_<name> are read and written directly (backup, restore, recycle bin) by the users with
-- CanChangeSchema only: they get the rights on them.
create or replace procedure meta_t_base_rights(a_table_name varchar2, a_user_name varchar2, a_grant number) is
begin
	execute immediate case when a_grant = 1 then 'grant' else 'revoke' end || ' select, insert, update, delete on '
		|| meta_t_q('tbl_' || a_table_name) || case when a_grant = 1 then ' to ' else ' from ' end || meta_t_q(a_user_name);
exception when others then
	-- a right that was never granted
	if a_grant = 1 then
		raise;
	end if;
end;
--go
create or replace procedure meta_set_user_change_schema(a_user_name varchar2, a_can_change_schema number) is
begin
	meta_check_security;
	meta_check_user(a_user_name);
	update meta_users set can_change_schema = a_can_change_schema where user_name = a_user_name;
	for r in (select table_name from meta_tables) loop
		meta_t_base_rights(r.table_name, a_user_name, a_can_change_schema);
	end loop;
end;
--go
create or replace procedure meta_set_user_change_security(a_user_name varchar2, a_can_change_security number) is
begin
	meta_check_security;
	meta_check_user(a_user_name);
	if a_user_name = lower(user) then
		meta_t_err(20043, 'The current user cannot change its own right to change security');
	end if;
	update meta_users set can_change_security = a_can_change_security where user_name = a_user_name;
end;
--go
create or replace procedure meta_set_user_password(a_user_name varchar2, a_new_password varchar2) is
begin
	if a_user_name <> lower(user) then
		meta_check_security;
	end if;
	meta_check_user(a_user_name);
	execute immediate 'alter user ' || meta_t_q(a_user_name) || meta_t_pwd(a_new_password);
end;
--go
-- The login itself proves the old password; the owner cannot read the stored one to compare.
create or replace procedure meta_set_curr_user_password(a_old_password varchar2, a_new_password varchar2) is
begin
	meta_check_user(lower(user));
	execute immediate 'alter user ' || meta_t_q(user) || meta_t_pwd(a_new_password);
end;
--go
create or replace procedure meta_add_role(a_role_name varchar2) is
	v_count number;
begin
	meta_check_security;
	select count(*) into v_count from meta_roles where role_name = a_role_name;
	if v_count > 0 then
		meta_t_err(20034, 'A role named ' || a_role_name || ' already exists');
	end if;
	insert into meta_roles (role_name) values (a_role_name);
end;
--go
create or replace procedure meta_delete_role(a_role_name varchar2) is
begin
	meta_check_security;
	meta_check_role(a_role_name);
	delete from meta_table_acl where principal_name = a_role_name;
	delete from meta_roles where role_name = a_role_name;
end;
--go
create or replace procedure meta_add_user_in_role(a_user_name varchar2, a_role_name varchar2) is
	v_count number;
begin
	meta_check_security;
	meta_check_user(a_user_name);
	meta_check_role(a_role_name);
	select count(*) into v_count from meta_user_roles where user_name = a_user_name and container_role_name = a_role_name;
	if v_count > 0 then
		meta_t_err(20037, 'User ' || a_user_name || ' is in role ' || a_role_name || ' already');
	end if;
	insert into meta_user_roles (user_name, container_role_name) values (a_user_name, a_role_name);
end;
--go
create or replace procedure meta_delete_user_from_role(a_user_name varchar2, a_role_name varchar2) is
begin
	meta_check_security;
	delete from meta_user_roles where user_name = a_user_name and container_role_name = a_role_name;
	if sql%rowcount = 0 then
		meta_t_err(20039, 'User ' || a_user_name || ' is not in role ' || a_role_name);
	end if;
end;
--go
create or replace procedure meta_add_role_in_role(a_role_name varchar2, a_container_role_name varchar2) is
	v_count number;
begin
	meta_check_security;
	meta_check_role(a_role_name);
	meta_check_role(a_container_role_name);
	select count(*) into v_count from meta_role_roles where role_name = a_role_name and container_role_name = a_container_role_name;
	if v_count > 0 then
		meta_t_err(20038, 'Role ' || a_role_name || ' is in role ' || a_container_role_name || ' already');
	end if;
	insert into meta_role_roles (role_name, container_role_name) values (a_role_name, a_container_role_name);
end;
--go
create or replace procedure meta_delete_role_from_role(a_role_name varchar2, a_container_role_name varchar2) is
begin
	meta_check_security;
	delete from meta_role_roles where role_name = a_role_name and container_role_name = a_container_role_name;
	if sql%rowcount = 0 then
		meta_t_err(20040, 'Role ' || a_role_name || ' is not in role ' || a_container_role_name);
	end if;
end;
--go
create or replace procedure meta_add_unit(a_unit_id raw, a_unit_name varchar2) is
	v_count number;
begin
	meta_check_security;
	select count(*) into v_count from meta_units where unit_id = a_unit_id;
	if v_count > 0 then
		meta_t_err(20031, 'A unit with this id already exists');
	end if;
	select count(*) into v_count from meta_units where unit_name = a_unit_name;
	if v_count > 0 then
		meta_t_err(20017, 'A unit named ' || a_unit_name || ' already exists');
	end if;
	insert into meta_units (unit_id, unit_name) values (a_unit_id, a_unit_name);
end;
--go
create or replace procedure meta_delete_unit(a_unit_id raw) is
begin
	meta_check_security;
	meta_check_unit(a_unit_id);
	delete from meta_units where unit_id = a_unit_id;
end;
--go
create or replace procedure meta_add_unit_parent(a_unit_id raw, a_parent_unit_id raw) is
	v_count number;
begin
	meta_check_security;
	meta_check_unit(a_unit_id);
	meta_check_unit(a_parent_unit_id);
	select count(*) into v_count from meta_unit_parents where unit_id = a_unit_id and parent_unit_id = a_parent_unit_id;
	if v_count > 0 then
		meta_t_err(20050, 'The unit is in this unit already');
	end if;
	select count(*) into v_count from meta_unit_all_children where unit_id = a_unit_id and child_unit_id = a_parent_unit_id;
	if v_count > 0 then
		meta_t_err(20033, 'A unit cannot be placed inside itself or inside a unit it contains');
	end if;
	insert into meta_unit_parents (unit_id, parent_unit_id) values (a_unit_id, a_parent_unit_id);
end;
--go
create or replace procedure meta_delete_unit_parent(a_unit_id raw, a_parent_unit_id raw) is
begin
	meta_check_security;
	delete from meta_unit_parents where unit_id = a_unit_id and parent_unit_id = a_parent_unit_id;
	if sql%rowcount = 0 then
		meta_t_err(20051, 'The unit is not in this unit');
	end if;
end;
--go
create or replace procedure meta_add_user_unit(a_user_name varchar2, a_unit_id raw) is
	v_count number;
begin
	meta_check_security;
	meta_check_user(a_user_name);
	meta_check_unit(a_unit_id);
	select count(*) into v_count from meta_user_units where user_name = a_user_name and unit_id = a_unit_id;
	if v_count > 0 then
		meta_t_err(20052, 'User ' || a_user_name || ' is in this unit already');
	end if;
	insert into meta_user_units (user_name, unit_id) values (a_user_name, a_unit_id);
end;
--go
create or replace procedure meta_delete_user_unit(a_user_name varchar2, a_unit_id raw) is
begin
	meta_check_security;
	delete from meta_user_units where user_name = a_user_name and unit_id = a_unit_id;
	if sql%rowcount = 0 then
		meta_t_err(20053, 'User ' || a_user_name || ' is not in this unit');
	end if;
end;
--go
create or replace procedure meta_set_recycle_bin(a_recycle_bin_enabled number) is
begin
	meta_check_schema;
	update meta_options set int_value = a_recycle_bin_enabled where option_name = 'RECYCLE_BIN';
end;
--go
-- == tables, columns, indexes and permissions ==
-- Captions, order and cascade_delete are updated directly by the core: only with CanChangeSchema.
begin
	for r in (select table_name from user_tables where table_name in ('META_TABLES', 'META_ENUM_MEMBERS', 'META_REF_TARGETS')
		or table_name like 'META\_%\_COLUMNS' escape '\') loop
		execute immediate 'create or replace trigger ' || r.table_name || '_SU before update on ' || r.table_name || ' begin meta_check_schema; end;';
	end loop;
end;
--go
-- meta_columns is the union of the kind tables: a delete or a change of name or nullability through it reaches the kind's table.
create or replace trigger meta_columns_dml instead of update or delete on meta_columns for each row
begin
	if deleting then
		execute immediate 'delete from ' || :old.column_type || ' where column_id = :1' using :old.column_id;
	else
		execute immediate 'update ' || :old.column_type || ' set column_name = :1, is_not_null = :2 where column_id = :3'
			using :new.column_name, :new.is_not_null, :old.column_id;
	end if;
end;
--go
-- May the current user do the data action (1 select, 2 insert, 3 update, 4 delete) on a row of this owner? 1 or 0.
create or replace function meta_t_row_allowed(a_table_id raw, a_access_type number, a_owner varchar2) return number is
	v_count number;
begin
	select count(*) into v_count from dual
	where exists (select 1 from meta_table_acl_full_access where table_id = a_table_id and user_name = lower(user) and access_type = a_access_type)
		or (a_owner = lower(user) and exists (select 1 from meta_table_acl_own_rows
			where table_id = a_table_id and user_name = lower(user) and access_type = a_access_type))
		or exists (select 1 from meta_table_acl_unit_access a join meta_user_units u on u.unit_id = a.unit_id
			where a.table_id = a_table_id and a.user_name = lower(user) and a.access_type = a_access_type and u.user_name = a_owner);
	return v_count;
end;
--go
create or replace function meta_t_table_name(a_table_id raw) return varchar2 is
	v_name varchar2(128);
begin
	select max(table_name) into v_name from meta_tables where table_id = a_table_id;
	if v_name is null then
		meta_t_err(20027, 'The table was not found.');
	end if;
	return v_name;
end;
--go
-- Is there an active row with this id in one of the tables the reference column points to? 1 or 0.
create or replace function meta_t_ref_exists(a_column_id raw, a_row_id raw) return number is
	v_count number;
begin
	for r in (select t.table_name from meta_ref_targets rt join meta_tables t on t.table_id = rt.ref_table_id where rt.column_id = a_column_id) loop
		execute immediate 'select count(*) from ' || meta_t_q('tbl_' || r.table_name) || ' where id = :1 and is_active = 1' into v_count using a_row_id;
		if v_count > 0 then
			return 1;
		end if;
	end loop;
	return 0;
end;
--go
-- Checks a row written through a view, as it now stands in tbl_<name>, against the columns' rules (null, length,
-- bounds, precision, enum members, references); an error undoes the whole statement.
create or replace procedure meta_t_check_row(a_table_id raw, a_row_id raw) is
	v_base varchar2(130) := meta_t_q('tbl_' || meta_t_table_name(a_table_id));
	v_count number;
	v_text varchar2(4000);
	v_num number;
	v_time timestamp;
	v_raw raw(16);
	function q(a_column_name varchar2) return varchar2 is
	begin
		return 'select ' || meta_t_q(a_column_name) || ' from ' || v_base || ' where id = :1';
	end;
begin
	for r in (select column_name from meta_columns where table_id = a_table_id and customization_level <> 0 and is_not_null = 1) loop
		execute immediate 'select count(*) from ' || v_base || ' where id = :1 and ' || meta_t_q(r.column_name) || ' is null' into v_count using a_row_id;
		if v_count > 0 then
			meta_t_err(null, 'The column ' || r.column_name || ' cannot be empty.');
		end if;
	end loop;
	for r in (select column_name, max_length from meta_string_columns where table_id = a_table_id and customization_level <> 0) loop
		execute immediate q(r.column_name) into v_text using a_row_id;
		if length(v_text) > r.max_length then
			meta_t_err(null, 'The value of the column ' || r.column_name || ' is too long.');
		end if;
	end loop;
	for r in (
		select column_name, minimum mi, maximum ma, to_number(null) p, to_number(null) s from meta_int_columns where table_id = a_table_id union all
		select column_name, minimum, maximum, null, null from meta_small_int_columns where table_id = a_table_id union all
		select column_name, minimum, maximum, null, null from meta_big_int_columns where table_id = a_table_id union all
		select column_name, minimum, maximum, precision, scale from meta_decimal_columns where table_id = a_table_id)
	loop
		execute immediate q(r.column_name) into v_num using a_row_id;
		if v_num < r.mi or v_num > r.ma then
			meta_t_err(null, 'The value of the column ' || r.column_name || ' is out of its range.');
		end if;
		if v_num <> round(v_num, r.s) or abs(v_num) >= power(10, r.p - nvl(r.s, 0)) then
			meta_t_err(null, 'The value of the column ' || r.column_name || ' does not fit its precision and scale.');
		end if;
	end loop;
	for r in (select column_name, minimum, maximum from meta_datetime_columns where table_id = a_table_id and customization_level <> 0) loop
		execute immediate q(r.column_name) into v_time using a_row_id;
		if v_time < r.minimum or v_time > r.maximum then
			meta_t_err(null, 'The value of the column ' || r.column_name || ' is out of its range.');
		end if;
	end loop;
	for r in (select column_id, column_name from meta_enum_columns where table_id = a_table_id and value_checking = 1) loop
		execute immediate q(r.column_name) into v_num using a_row_id;
		select count(*) into v_count from meta_enum_members where column_id = r.column_id and value = v_num;
		if v_num is not null and v_count = 0 then
			meta_t_err(null, 'The value ' || v_num || ' is no member of the column ' || r.column_name || '.');
		end if;
	end loop;
	for r in (select column_id, column_name from meta_ref_columns where table_id = a_table_id and ref_checking = 1) loop
		execute immediate q(r.column_name) into v_raw using a_row_id;
		if v_raw is not null and meta_t_ref_exists(r.column_id, v_raw) = 0 then
			meta_t_err(20024, 'The row referenced by the column ' || r.column_name || ' was not found.');
		end if;
	end loop;
end;
--go
-- Deletes a row (or, with a_soft = 1, marks it deleted), then the rows that refer to it through targets with cascade
-- delete; a referring row whose target has no cascade delete stops it with 20001.
create or replace procedure meta_t_delete_row(a_table_id raw, a_row_id raw, a_soft number) is
	v_base varchar2(130) := meta_t_q('tbl_' || meta_t_table_name(a_table_id));
	v_rows sys_refcursor;
	v_id raw(16);
begin
	if a_soft = 1 then
		execute immediate 'update ' || v_base || ' set is_active = 0, deleted_by = lower(user), deleted_on = localtimestamp where id = :1 and is_active = 1'
			using a_row_id;
	else
		execute immediate 'delete from ' || v_base || ' where id = :1' using a_row_id;
	end if;
	if sql%rowcount = 0 then
		return;
	end if;
	for r in (select c.table_id, c.column_name, rt.cascade_delete from meta_ref_targets rt join meta_ref_columns c on c.column_id = rt.column_id
		where rt.ref_table_id = a_table_id) loop
		open v_rows for 'select id from ' || meta_t_q('tbl_' || meta_t_table_name(r.table_id)) || ' where ' || meta_t_q(r.column_name)
			|| ' = :1 and (is_active = 1 or :2 = 0)' using a_row_id, a_soft;
		loop
			fetch v_rows into v_id;
			exit when v_rows%notfound;
			if r.cascade_delete <> 1 then
				meta_t_err(20001, 'The row is referred to by rows that are not deleted with it.');
			end if;
			meta_t_delete_row(r.table_id, v_id, a_soft);
		end loop;
		close v_rows;
	end loop;
end;
--go
-- A delete through a user table's view: with the recycle bin on it only marks the row deleted.
create or replace procedure meta_t_view_delete(a_table_id raw, a_row_id raw, a_owner varchar2) is
	v_soft number;
begin
	if meta_t_row_allowed(a_table_id, 4, a_owner) = 0 then
		meta_t_err(20004, 'Insufficient privileges to delete the row.');
	end if;
	select count(*) into v_soft from meta_options where option_name = 'RECYCLE_BIN' and int_value = 1;
	meta_t_delete_row(a_table_id, a_row_id, v_soft);
end;
--go
-- Rebuilds the view named like the table over tbl_<name> (the rows the user may select) and its INSTEAD OF trigger,
-- named like the base table (triggers have their own namespace), which writes through it: fills the system columns
-- and, on insert, the columns' defaults (read when the row is written), checks the rights and the column rules.
create or replace procedure meta_t_rebuild(a_table_id raw) is
	v_table varchar2(128) := meta_t_table_name(a_table_id);
	v_base varchar2(130) := meta_t_q('tbl_' || v_table);
	v_id varchar2(64) := 'hextoraw(''' || rawtohex(a_table_id) || ''')';
	v_copy varchar2(32767);
	v_defaults varchar2(32767);
begin
	for r in (select meta_t_q(column_name) c from user_tab_columns where table_name = upper('tbl_' || v_table)) loop
		v_copy := v_copy || 'r.' || r.c || ' := :new.' || r.c || '; ';
	end loop;
	for r in (select meta_t_q(column_name) c, column_type, rawtohex(column_id) i from meta_columns
		where table_id = a_table_id and customization_level <> 0 and column_type not in ('meta_binary_columns', 'meta_text_columns')) loop
		v_defaults := v_defaults || 'select nvl(:new.' || r.c || ', default_value) into r.' || r.c || ' from ' || r.column_type
			|| ' where column_id = hextoraw(''' || r.i || '''); ';
	end loop;
	execute immediate 'create or replace view ' || meta_t_q(v_table) || ' as select * from ' || v_base
		|| ' where is_active = 1 and meta_t_row_allowed(' || v_id || ', 1, owner) = 1';
	execute immediate 'grant select, insert, update, delete on ' || meta_t_q(v_table) || ' to public';
	execute immediate replace(replace(replace(replace(replace(q'[
create or replace trigger %base instead of insert or update or delete on %view for each row
declare
	r %base%rowtype;
begin
	if deleting then
		meta_t_view_delete(%id, :old.id, :old.owner);
		return;
	end if;
	%copy
	if inserting then
		%defaults
		if meta_t_row_allowed(%id, 2, lower(user)) = 0 then
			meta_t_err(null, 'Insufficient privileges to insert the row.');
		end if;
		r.owner := lower(user);
		r.created_by := lower(user);
		r.created_on := localtimestamp;
		r.updated_by := null;
		r.updated_on := null;
	else
		if meta_t_row_allowed(%id, 3, :old.owner) = 0 then
			meta_t_err(20003, 'Insufficient privileges to update the row.');
		end if;
		r.id := :old.id;
		r.owner := :old.owner;
		r.created_by := :old.created_by;
		r.created_on := :old.created_on;
		r.updated_by := lower(user);
		r.updated_on := localtimestamp;
	end if;
	r.deleted_by := null;
	r.deleted_on := null;
	r.is_active := 1;
	r.row_version := sys_guid();
	if inserting then
		insert into %base values r;
	else
		update %base set row = r where id = :old.id;
	end if;
	meta_t_check_row(%id, r.id);
exception when dup_val_on_index then
	meta_t_err(20055, 'The row breaks the uniqueness of an index.');
end;]', '%base', v_base), '%view', meta_t_q(v_table)), '%id', v_id), '%copy', v_copy), '%defaults', v_defaults);
end;
--go
-- A user table: the base table tbl_<name> with the ten system columns, their metadata and the view.
create or replace procedure meta_add_table(a_table_id raw, a_table_name varchar2, a_id_column_id raw, a_owner_column_id raw,
	a_created_by_column_id raw, a_created_on_column_id raw, a_updated_by_column_id raw, a_updated_on_column_id raw,
	a_deleted_by_column_id raw, a_deleted_on_column_id raw, a_is_active_column_id raw, a_row_version_column_id raw) is
	v_count number;
	procedure system_column(a_kind varchar2, a_column_id raw, a_column_name varchar2, a_order_index number) is
	begin
		execute immediate 'insert into meta_' || a_kind || '_columns (column_id, table_id, column_name, order_index, is_not_null, customization_level) '
			|| 'values (:1, :2, :3, :4, :5, 0)' using a_column_id, a_table_id, a_column_name, a_order_index,
			case when a_column_name in ('id', 'is_active') then 1 else 0 end;
	end;
begin
	meta_check_schema;
	select count(*) into v_count from meta_tables where table_id = a_table_id;
	if v_count > 0 then
		meta_t_err(20025, 'A table with this id already exists.');
	end if;
	select count(*) into v_count from meta_tables where table_name = a_table_name;
	if v_count > 0 then
		meta_t_err(20026, 'A table with this name already exists.');
	end if;
	insert into meta_tables (table_id, table_name) values (a_table_id, a_table_name);
	-- timestamp(3): dates go through ODBC in milliseconds, so a restored row keeps its dates exactly
	execute immediate 'create table ' || meta_t_q('tbl_' || a_table_name) || ' (id raw(16) not null, owner varchar2(64), created_by varchar2(64), '
		|| 'created_on timestamp(3), updated_by varchar2(64), updated_on timestamp(3), deleted_by varchar2(64), deleted_on timestamp(3), '
		|| 'is_active number(5) default 1 not null, row_version raw(16))';
	for r in (select user_name from meta_users where can_change_schema = 1) loop
		meta_t_base_rights(a_table_name, r.user_name, 1);
	end loop;
	system_column('guid', a_id_column_id, 'id', 0);
	system_column('string', a_owner_column_id, 'owner', 1);
	system_column('string', a_created_by_column_id, 'created_by', 2);
	system_column('datetime', a_created_on_column_id, 'created_on', 3);
	system_column('string', a_updated_by_column_id, 'updated_by', 4);
	system_column('datetime', a_updated_on_column_id, 'updated_on', 5);
	system_column('string', a_deleted_by_column_id, 'deleted_by', 6);
	system_column('datetime', a_deleted_on_column_id, 'deleted_on', 7);
	system_column('bool', a_is_active_column_id, 'is_active', 8);
	system_column('guid', a_row_version_column_id, 'row_version', 9);
	update meta_string_columns set max_length = 64 where table_id = a_table_id;
	update meta_bool_columns set default_value = 1 where table_id = a_table_id;
	meta_t_rebuild(a_table_id);
end;
--go
create or replace procedure meta_rename_table(a_table_id raw, a_new_table_name varchar2) is
	v_name varchar2(128) := meta_t_table_name(a_table_id);
	v_count number;
begin
	meta_check_schema;
	select count(*) into v_count from meta_tables where table_name = a_new_table_name and table_id <> a_table_id;
	if v_count > 0 then
		meta_t_err(20026, 'A table with this name already exists.');
	end if;
	execute immediate 'drop view ' || meta_t_q(v_name);
	execute immediate 'alter table ' || meta_t_q('tbl_' || v_name) || ' rename to ' || meta_t_q('tbl_' || a_new_table_name);
	update meta_tables set table_name = a_new_table_name where table_id = a_table_id;
	meta_t_rebuild(a_table_id);
end;
--go
create or replace procedure meta_delete_table(a_table_id raw) is
	v_name varchar2(128) := meta_t_table_name(a_table_id);
begin
	meta_check_schema;
	execute immediate 'drop view ' || meta_t_q(v_name);
	execute immediate 'drop table ' || meta_t_q('tbl_' || v_name) || ' purge';
	delete from meta_columns where table_id = a_table_id;
	delete from meta_tables where table_id = a_table_id;
end;
--go
create or replace procedure meta_set_unit_security(a_table_id raw, a_unit_level_security number) is
	v_name varchar2(128);
begin
	meta_check_schema;
	v_name := meta_t_table_name(a_table_id);
	update meta_tables set unit_level_security = a_unit_level_security where table_id = a_table_id;
end;
--go
-- Adds a column of one kind: its metadata row in the kind's table, the base table's column, the view.
create or replace procedure meta_t_add_column(a_kind varchar2, a_type varchar2, a_table_id raw, a_column_id raw, a_column_name varchar2) is
	v_name varchar2(128) := meta_t_table_name(a_table_id);
	v_count number;
begin
	meta_check_schema;
	select count(*) into v_count from meta_columns where column_id = a_column_id;
	if v_count > 0 then
		meta_t_err(20020, 'A column with this id already exists.');
	end if;
	select count(*) into v_count from meta_columns where table_id = a_table_id and column_name = a_column_name;
	if v_count > 0 then
		meta_t_err(20021, 'The table already has a column with this name.');
	end if;
	execute immediate 'insert into meta_' || a_kind || '_columns (column_id, table_id, column_name, order_index) '
		|| 'select :1, :2, :3, nvl(max(order_index), 0) + 1 from meta_columns where table_id = :4' using a_column_id, a_table_id, a_column_name, a_table_id;
	execute immediate 'alter table ' || meta_t_q('tbl_' || v_name) || ' add (' || meta_t_q(a_column_name) || ' ' || a_type || ')';
	meta_t_rebuild(a_table_id);
end;
--go
create or replace procedure meta_add_string_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('string', 'varchar2(2000 char)', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_ref_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('ref', 'raw(16)', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_big_int_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('big_int', 'number(19)', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_binary_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('binary', 'blob', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_bool_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('bool', 'number(5)', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_datetime_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('datetime', 'timestamp', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_enum_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('enum', 'number(10)', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_int_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('int', 'number(10)', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_decimal_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('decimal', 'number', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_small_int_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('small_int', 'number(5)', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_guid_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('guid', 'raw(16)', a_table_id, a_column_id, a_column_name); end;
--go
create or replace procedure meta_add_text_column(a_table_id raw, a_column_id raw, a_column_name varchar2) is
begin meta_t_add_column('text', 'clob', a_table_id, a_column_id, a_column_name); end;
--go
-- The column's metadata row; 20019 when there is none, the system code when it is a system column.
create or replace function meta_t_column(a_column_id raw, a_system_code number) return meta_columns%rowtype is
	v_column meta_columns%rowtype;
begin
	meta_check_schema;
	begin
		select * into v_column from meta_columns where column_id = a_column_id;
	exception when no_data_found then
		meta_t_err(20019, 'The column was not found.');
	end;
	if v_column.customization_level = 0 and a_system_code is not null then
		meta_t_err(a_system_code, 'This cannot be changed for a system column.');
	end if;
	return v_column;
end;
--go
create or replace procedure meta_delete_index(a_index_id raw) is
begin
	meta_check_schema;
	delete from meta_indexes where index_id = a_index_id;
	if sql%rowcount = 0 then
		meta_t_err(20030, 'The index was not found.');
	end if;
	for r in (select index_name from user_indexes where index_name = upper('meta_ix_' || substr(rawtohex(a_index_id), 1, 22))) loop
		execute immediate 'drop index ' || meta_t_q(r.index_name);
	end loop;
end;
--go
create or replace procedure meta_delete_column(a_column_id raw) is
	v_column meta_columns%rowtype := meta_t_column(a_column_id, 20005);
	v_name varchar2(128) := meta_t_table_name(v_column.table_id);
begin
	for r in (select index_id from meta_indexes where table_id = v_column.table_id and instr(rawtohex(column_id_list), rawtohex(a_column_id)) > 0) loop
		meta_delete_index(r.index_id);
	end loop;
	delete from meta_columns where column_id = a_column_id;
	execute immediate 'alter table ' || meta_t_q('tbl_' || v_name) || ' drop column ' || meta_t_q(v_column.column_name);
	meta_t_rebuild(v_column.table_id);
end;
--go
create or replace procedure meta_rename_column(a_column_id raw, a_new_column_name varchar2) is
	v_column meta_columns%rowtype := meta_t_column(a_column_id, 20006);
	v_name varchar2(128) := meta_t_table_name(v_column.table_id);
	v_count number;
begin
	select count(*) into v_count from meta_dbms_features where feature_name = 'COLUMN_RENAMING' and is_enabled <> 1;
	if v_count > 0 then
		meta_t_err(20007, 'The database does not support renaming columns.');
	end if;
	select count(*) into v_count from meta_columns where table_id = v_column.table_id and column_name = a_new_column_name and column_id <> a_column_id;
	if v_count > 0 then
		meta_t_err(20021, 'The table already has a column with this name.');
	end if;
	update meta_columns set column_name = a_new_column_name where column_id = a_column_id;
	execute immediate 'alter table ' || meta_t_q('tbl_' || v_name) || ' rename column ' || meta_t_q(v_column.column_name) || ' to ' || meta_t_q(a_new_column_name);
	meta_t_rebuild(v_column.table_id);
end;
--go
create or replace procedure meta_set_column_nullability(a_column_id raw, a_is_not_null number) is
	v_column meta_columns%rowtype := meta_t_column(a_column_id, 20008);
begin
	update meta_columns set is_not_null = a_is_not_null where column_id = a_column_id;
end;
--go
-- Sets one property of a column of the given kind, the value passed in the argument of the property's type; the views
-- read the defaults when a row is written, so they need no rebuild.
create or replace procedure meta_t_set(a_kind varchar2, a_property varchar2, a_column_id raw,
	a_number number := null, a_text varchar2 := null, a_time timestamp := null, a_raw raw := null) is
	v_column meta_columns%rowtype := meta_t_column(a_column_id, 20008);
	v_sql varchar2(200) := 'update meta_' || a_kind || '_columns set ' || a_property || ' = :1 where column_id = :2';
begin
	if a_kind = 'string' and a_property = 'default_value' then
		execute immediate v_sql using a_text, a_column_id;
	elsif a_kind = 'datetime' then
		execute immediate v_sql using a_time, a_column_id;
	elsif a_kind in ('ref', 'guid') and a_property = 'default_value' then
		execute immediate v_sql using a_raw, a_column_id;
	else
		execute immediate v_sql using a_number, a_column_id;
	end if;
	if sql%rowcount = 0 then
		meta_t_err(20019, 'The column was not found.');
	end if;
end;
--go
create or replace procedure meta_set_string_default(a_column_id raw, a_default_value varchar2) is
begin meta_t_set('string', 'default_value', a_column_id, a_text => a_default_value); end;
--go
create or replace procedure meta_set_string_max_length(a_column_id raw, a_max_length number) is
begin meta_t_set('string', 'max_length', a_column_id, a_max_length); end;
--go
create or replace procedure meta_set_ref_default(a_column_id raw, a_default_value raw) is
begin meta_t_set('ref', 'default_value', a_column_id, a_raw => a_default_value); end;
--go
create or replace procedure meta_set_ref_checking(a_column_id raw, a_ref_checking number) is
begin meta_t_set('ref', 'ref_checking', a_column_id, a_ref_checking); end;
--go
create or replace procedure meta_set_big_int_default(a_column_id raw, a_default_value number) is
begin meta_t_set('big_int', 'default_value', a_column_id, a_default_value); end;
--go
create or replace procedure meta_set_big_int_maximum(a_column_id raw, a_maximum number) is
begin meta_t_set('big_int', 'maximum', a_column_id, a_maximum); end;
--go
create or replace procedure meta_set_big_int_minimum(a_column_id raw, a_minimum number) is
begin meta_t_set('big_int', 'minimum', a_column_id, a_minimum); end;
--go
create or replace procedure meta_set_bool_default(a_column_id raw, a_default_value number) is
begin meta_t_set('bool', 'default_value', a_column_id, a_default_value); end;
--go
create or replace procedure meta_set_datetime_default(a_column_id raw, a_default_value timestamp) is
begin meta_t_set('datetime', 'default_value', a_column_id, a_time => a_default_value); end;
--go
create or replace procedure meta_set_datetime_maximum(a_column_id raw, a_maximum timestamp) is
begin meta_t_set('datetime', 'maximum', a_column_id, a_time => a_maximum); end;
--go
create or replace procedure meta_set_datetime_minimum(a_column_id raw, a_minimum timestamp) is
begin meta_t_set('datetime', 'minimum', a_column_id, a_time => a_minimum); end;
--go
create or replace procedure meta_set_enum_default(a_column_id raw, a_default_value number) is
begin meta_t_set('enum', 'default_value', a_column_id, a_default_value); end;
--go
create or replace procedure meta_set_enum_value_checking(a_column_id raw, a_value_checking number) is
begin meta_t_set('enum', 'value_checking', a_column_id, a_value_checking); end;
--go
create or replace procedure meta_set_int_default(a_column_id raw, a_default_value number) is
begin meta_t_set('int', 'default_value', a_column_id, a_default_value); end;
--go
create or replace procedure meta_set_int_maximum(a_column_id raw, a_maximum number) is
begin meta_t_set('int', 'maximum', a_column_id, a_maximum); end;
--go
create or replace procedure meta_set_int_minimum(a_column_id raw, a_minimum number) is
begin meta_t_set('int', 'minimum', a_column_id, a_minimum); end;
--go
create or replace procedure meta_set_decimal_default(a_column_id raw, a_default_value number) is
begin meta_t_set('decimal', 'default_value', a_column_id, a_default_value); end;
--go
create or replace procedure meta_set_decimal_maximum(a_column_id raw, a_maximum number) is
begin meta_t_set('decimal', 'maximum', a_column_id, a_maximum); end;
--go
create or replace procedure meta_set_decimal_minimum(a_column_id raw, a_minimum number) is
begin meta_t_set('decimal', 'minimum', a_column_id, a_minimum); end;
--go
create or replace procedure meta_set_decimal_precision(a_column_id raw, a_precision number) is
begin meta_t_set('decimal', 'precision', a_column_id, a_precision); end;
--go
create or replace procedure meta_set_decimal_scale(a_column_id raw, a_scale number) is
begin meta_t_set('decimal', 'scale', a_column_id, a_scale); end;
--go
create or replace procedure meta_set_small_int_default(a_column_id raw, a_default_value number) is
begin meta_t_set('small_int', 'default_value', a_column_id, a_default_value); end;
--go
create or replace procedure meta_set_small_int_maximum(a_column_id raw, a_maximum number) is
begin meta_t_set('small_int', 'maximum', a_column_id, a_maximum); end;
--go
create or replace procedure meta_set_small_int_minimum(a_column_id raw, a_minimum number) is
begin meta_t_set('small_int', 'minimum', a_column_id, a_minimum); end;
--go
create or replace procedure meta_set_guid_default(a_column_id raw, a_default_value raw) is
begin meta_t_set('guid', 'default_value', a_column_id, a_raw => a_default_value); end;
--go
create or replace procedure meta_add_enum_member(a_column_id raw, a_value number) is
	v_column meta_columns%rowtype := meta_t_column(a_column_id, null);
	v_count number;
begin
	select count(*) into v_count from meta_enum_members where column_id = a_column_id and value = a_value;
	if v_count > 0 then
		meta_t_err(20054, 'The enum member already exists.');
	end if;
	insert into meta_enum_members (column_id, value) values (a_column_id, a_value);
end;
--go
create or replace procedure meta_delete_enum_member(a_column_id raw, a_value number) is
	v_column meta_columns%rowtype := meta_t_column(a_column_id, null);
begin
	delete from meta_enum_members where column_id = a_column_id and value = a_value;
	if sql%rowcount = 0 then
		meta_t_err(20018, 'The enum member was not found.');
	end if;
end;
--go
create or replace procedure meta_set_enum_member_value(a_column_id raw, a_old_value number, a_new_value number) is
	v_column meta_columns%rowtype := meta_t_column(a_column_id, null);
	v_count number;
begin
	select count(*) into v_count from meta_enum_members where column_id = a_column_id and value = a_new_value;
	if v_count > 0 then
		meta_t_err(20054, 'The enum member already exists.');
	end if;
	update meta_enum_members set value = a_new_value where column_id = a_column_id and value = a_old_value;
	if sql%rowcount = 0 then
		meta_t_err(20018, 'The enum member was not found.');
	end if;
end;
--go
create or replace procedure meta_add_ref_target(a_column_id raw, a_ref_table_id raw) is
	v_column meta_columns%rowtype := meta_t_column(a_column_id, null);
	v_name varchar2(128) := meta_t_table_name(a_ref_table_id);
	v_count number;
begin
	select count(*) into v_count from meta_ref_targets where column_id = a_column_id and ref_table_id = a_ref_table_id;
	if v_count > 0 then
		meta_t_err(20022, 'The reference target already exists.');
	end if;
	insert into meta_ref_targets (column_id, ref_table_id) values (a_column_id, a_ref_table_id);
end;
--go
create or replace procedure meta_delete_ref_target(a_column_id raw, a_ref_table_id raw) is
	v_column meta_columns%rowtype := meta_t_column(a_column_id, null);
begin
	delete from meta_ref_targets where column_id = a_column_id and ref_table_id = a_ref_table_id;
	if sql%rowcount = 0 then
		meta_t_err(20023, 'The reference target was not found.');
	end if;
end;
--go
-- An index over the columns whose 16-byte ids are joined in a_column_id_list, named meta_ix_ and the start of its id.
create or replace procedure meta_add_index(a_index_id raw, a_table_id raw, a_is_unique number, a_column_id_list raw) is
	v_name varchar2(128) := meta_t_table_name(a_table_id);
	v_cols varchar2(4000);
	v_col varchar2(128);
	v_count number;
	i number := 0;
begin
	meta_check_schema;
	select count(*) into v_count from meta_indexes where index_id = a_index_id;
	if v_count > 0 then
		meta_t_err(20028, 'An index with this id already exists.');
	end if;
	select count(*) into v_count from meta_indexes where table_id = a_table_id and column_id_list = a_column_id_list;
	if v_count > 0 then
		meta_t_err(20029, 'An index on these columns already exists.');
	end if;
	while i < utl_raw.length(a_column_id_list) loop
		select max(column_name) into v_col from meta_columns where table_id = a_table_id and column_id = utl_raw.substr(a_column_id_list, i + 1, 16);
		if v_col is null then
			meta_t_err(20019, 'The column was not found.');
		end if;
		v_cols := v_cols || case when i > 0 then ',' end || meta_t_q(v_col);
		i := i + 16;
	end loop;
	insert into meta_indexes (index_id, table_id, column_id_list, is_unique) values (a_index_id, a_table_id, a_column_id_list, a_is_unique);
	execute immediate 'create ' || case when a_is_unique = 1 then 'unique ' end || 'index ' || meta_t_q('meta_ix_' || substr(rawtohex(a_index_id), 1, 22))
		|| ' on ' || meta_t_q('tbl_' || v_name) || ' (' || v_cols || ')';
end;
--go
create or replace procedure meta_t_need_security is
begin
	if meta_can_change_security = 0 then
		meta_t_err(20045, 'The current user has no permission to change table permissions.');
	end if;
end;
--go
create or replace procedure meta_add_table_rights(a_table_id raw, a_principal_name varchar2, a_access_type number, a_access_level number) is
	v_name varchar2(128);
	v_count number;
begin
	meta_t_need_security;
	v_name := meta_t_table_name(a_table_id);
	select count(*) into v_count from meta_principals where principal_name = a_principal_name;
	if v_count = 0 then
		meta_t_err(20047, 'The principal was not found.');
	end if;
	select count(*) into v_count from meta_table_acl where table_id = a_table_id and principal_name = a_principal_name and access_type = a_access_type;
	if v_count > 0 then
		meta_t_err(20048, 'The table permission already exists.');
	end if;
	insert into meta_table_acl (table_id, principal_name, access_type, access_level) values (a_table_id, a_principal_name, a_access_type, a_access_level);
end;
--go
create or replace procedure meta_delete_table_rights(a_table_id raw, a_principal_name varchar2, a_access_type number) is
begin
	meta_t_need_security;
	delete from meta_table_acl where table_id = a_table_id and principal_name = a_principal_name and access_type = a_access_type;
	if sql%rowcount = 0 then
		meta_t_err(20049, 'The table permission was not found.');
	end if;
end;
--go
-- Removes a row for good (emptying the recycle bin): CanChangeSchema or the right to delete the row.
create or replace function meta_t_row_owner(a_table_id raw, a_row_id raw) return varchar2 is
	v_owner varchar2(64);
begin
	execute immediate 'select max(owner) from ' || meta_t_q('tbl_' || meta_t_table_name(a_table_id)) || ' where id = :1' into v_owner using a_row_id;
	if meta_can_change_schema = 0 and meta_t_row_allowed(a_table_id, 4, v_owner) = 0 then
		meta_t_err(20004, 'Insufficient privileges to delete the row.');
	end if;
	return v_owner;
end;
--go
create or replace procedure meta_delete_table_row(a_table_id raw, a_row_id raw) is
	v_owner varchar2(64) := meta_t_row_owner(a_table_id, a_row_id);
begin
	meta_t_delete_row(a_table_id, a_row_id, 0);
end;
--go
-- Brings a row marked deleted back; its references must still find their rows (20002).
create or replace procedure meta_restore_table_row(a_table_id raw, a_row_id raw) is
	v_owner varchar2(64) := meta_t_row_owner(a_table_id, a_row_id);
	v_base varchar2(130) := meta_t_q('tbl_' || meta_t_table_name(a_table_id));
	v_ref raw(16);
begin
	for r in (select column_id, column_name from meta_ref_columns where table_id = a_table_id) loop
		execute immediate 'select max(' || meta_t_q(r.column_name) || ') from ' || v_base || ' where id = :1' into v_ref using a_row_id;
		if v_ref is not null and meta_t_ref_exists(r.column_id, v_ref) = 0 then
			meta_t_err(20002, 'The row that this row refers to was not found.');
		end if;
	end loop;
	execute immediate 'update ' || v_base || ' set is_active = 1, deleted_by = null, deleted_on = null where id = :1' using a_row_id;
end;
--go
-- The routines the core calls are executable by every user; the meta_t_* helpers, which run with the owner's rights, are not.
begin
	for r in (select object_name from user_objects where object_type in ('PROCEDURE', 'FUNCTION')
		and object_name like 'META\_%' escape '\' and object_name not like 'META\_T\_%' escape '\') loop
		execute immediate 'grant execute on ' || r.object_name || ' to public';
	end loop;
end;
--go
