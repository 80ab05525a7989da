-- Installation_logic_sqlserver: written for PostgreSQL 15, which takes SQL Server's place where none runs; statements are split on lines holding only go.
-- Functions run with their owner's rights (security definer); session_user is the connected login.
create function meta_get_current_db_name(out result varchar) language plpgsql as $$
begin
	result := current_database();
end $$
go
create function meta_get_dbms_name(out result varchar) language plpgsql as $$
begin
	result := 'PostgreSQL';
end $$
go
-- "major.minor", as DbmsInfo.AdjustDbmsFeatures parses it.
create function meta_get_dbms_version(out result varchar) language plpgsql as $$
begin
	result := (current_setting('server_version_num')::int / 10000) || '.' || (current_setting('server_version_num')::int % 10000);
end $$
go
create function meta_get_current_user(out result varchar) language plpgsql as $$
begin
	result := session_user;
end $$
go
-- The application login (the database's owner) and superusers hold every right.
create function meta_is_owner() returns boolean language sql stable as $$
	select session_user::text = (select pg_get_userbyid(datdba)::text from pg_database where datname = current_database())
		or coalesce((select rolsuper from pg_roles where rolname = session_user), false)
$$
go
create function meta_can_change_security() returns boolean language sql stable security definer as $$
	select meta_is_owner() or exists (select 1 from meta_users where user_name = session_user and can_change_security = 1)
$$
go
create function meta_can_change_schema() returns boolean language sql stable security definer as $$
	select meta_is_owner() or exists (select 1 from meta_users where user_name = session_user and can_change_schema = 1)
$$
go
create function meta_check_security() returns void language plpgsql as $$
begin
	if not meta_can_change_security() then
		raise exception 'The current user has no permission to change security #error_code=20044';
	end if;
end $$
go
create function meta_check_schema() returns void language plpgsql as $$
begin
	if not meta_can_change_schema() then
		raise exception 'The current user has no permission to change the schema';
	end if;
end $$
go
create function meta_check_user(a_user_name varchar) returns void language plpgsql security definer as $$
begin
	if not exists (select 1 from meta_users where user_name = a_user_name) then
		raise exception 'User % was not found #error_code=20036', a_user_name;
	end if;
end $$
go
create function meta_check_role(a_role_name varchar) returns void language plpgsql security definer as $$
begin
	if not exists (select 1 from meta_roles where role_name = a_role_name) then
		raise exception 'Role % was not found #error_code=20035', a_role_name;
	end if;
end $$
go
create function meta_check_unit(a_unit_id bytea) returns void language plpgsql security definer as $$
begin
	if not exists (select 1 from meta_units where unit_id = a_unit_id) then
		raise exception 'Unit was not found #error_code=20032';
	end if;
end $$
go
-- Plain updates of names (meta_users, meta_roles, meta_units) need CanChangeSecurity, except a user's own display name.
create function meta_check_name_update() returns trigger language plpgsql security definer as $$
begin
	if not meta_can_change_security() and coalesce(to_jsonb(old)->>'user_name', '') <> session_user then
		raise exception 'The current user has no permission to change security #error_code=20044';
	end if;
	return new;
end $$
go
create trigger meta_users_check before update on meta_users for each row execute function meta_check_name_update()
go
create trigger meta_roles_check before update on meta_roles for each row execute function meta_check_name_update()
go
create trigger meta_units_check before update on meta_units for each row execute function meta_check_name_update()
go
-- Every user is a login role; logins are cluster-wide, so a role that exists already (made for another database) is reused.
create function meta_add_user(a_user_name varchar, a_user_password varchar) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	-- Users and roles share the principal names that meta_table_acl holds.
	if exists (select 1 from meta_principals where principal_name = a_user_name) then
		raise exception 'A user or role named % already exists #error_code=20041', a_user_name;
	end if;
	if exists (select 1 from pg_roles where rolname = a_user_name and (rolsuper or rolname = current_user)) then
		raise exception 'The name % cannot be used for a user', a_user_name;
	end if;
	-- An empty password (a restored user) leaves the password of a login that exists on the server as it is.
	execute format('%s role %I login' || case when a_user_password = '' then '' else ' password %L' end,
		case when exists (select 1 from pg_roles where rolname = a_user_name) then 'alter' else 'create' end,
		a_user_name, nullif(a_user_password, ''));
	-- No TEMPORARY: a temp table would come first in the search path of these security definer functions.
	execute format('grant connect on database %I to %I', current_database(), a_user_name);
	insert into meta_users (user_name) values (a_user_name);
end $$
go
create function meta_delete_user(a_user_name varchar) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	perform meta_check_user(a_user_name);
	if a_user_name = session_user then
		raise exception 'The current user cannot be deleted #error_code=20046';
	end if;
	delete from meta_table_acl where principal_name = a_user_name;
	delete from meta_users where user_name = a_user_name;
	execute format('revoke connect, temporary on database %I from %I', current_database(), a_user_name);
	begin
		-- Fails while the login still has rights in another database; it can no longer connect here.
		execute format('drop role %I', a_user_name);
	exception when others then
		null;
	end;
end $$
go
create function meta_set_user_login(a_user_name varchar, a_can_login int) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	perform meta_check_user(a_user_name);
	if a_user_name = session_user then
		raise exception 'The current user cannot change its own right to log in #error_code=20042';
	end if;
	update meta_users set can_login = a_can_login where user_name = a_user_name;
	execute format(case when a_can_login = 1 then 'grant connect on database %I to %I' else 'revoke connect on database %I from %I' end,
		current_database(), a_user_name);
end $$
go
create function meta_set_user_change_schema(a_user_name varchar, a_can_change_schema int) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	perform meta_check_user(a_user_name);
	update meta_users set can_change_schema = a_can_change_schema where user_name = a_user_name;
end $$
go
create function meta_set_user_change_security(a_user_name varchar, a_can_change_security int) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	perform meta_check_user(a_user_name);
	if a_user_name = session_user then
		raise exception 'The current user cannot change its own right to change security #error_code=20043';
	end if;
	update meta_users set can_change_security = a_can_change_security where user_name = a_user_name;
end $$
go
create function meta_set_user_password(a_user_name varchar, a_new_password varchar) returns void language plpgsql security definer as $$
begin
	if a_user_name <> session_user then
		perform meta_check_security();
	end if;
	perform meta_check_user(a_user_name);
	execute format('alter role %I password %L', a_user_name, a_new_password);
end $$
go
-- The login itself proves the old password; the owner cannot read the stored one to compare.
create function meta_set_curr_user_password(a_old_password varchar, a_new_password varchar) returns void language plpgsql security definer as $$
begin
	perform meta_check_user(session_user::varchar);
	execute format('alter role %I password %L', session_user, a_new_password);
end $$
go
create function meta_add_role(a_role_name varchar) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	if exists (select 1 from meta_principals where principal_name = a_role_name) then
		raise exception 'A user or role named % already exists #error_code=20034', a_role_name;
	end if;
	insert into meta_roles (role_name) values (a_role_name);
end $$
go
create function meta_delete_role(a_role_name varchar) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	perform meta_check_role(a_role_name);
	delete from meta_table_acl where principal_name = a_role_name;
	delete from meta_roles where role_name = a_role_name;
end $$
go
create function meta_add_user_in_role(a_user_name varchar, a_role_name varchar) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	perform meta_check_user(a_user_name);
	perform meta_check_role(a_role_name);
	if exists (select 1 from meta_user_roles where user_name = a_user_name and container_role_name = a_role_name) then
		raise exception 'User % is in role % already #error_code=20037', a_user_name, a_role_name;
	end if;
	insert into meta_user_roles (user_name, container_role_name) values (a_user_name, a_role_name);
end $$
go
create function meta_delete_user_from_role(a_user_name varchar, a_role_name varchar) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	delete from meta_user_roles where user_name = a_user_name and container_role_name = a_role_name;
	if not found then
		raise exception 'User % is not in role % #error_code=20039', a_user_name, a_role_name;
	end if;
end $$
go
create function meta_add_role_in_role(a_role_name varchar, a_container_role_name varchar) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	perform meta_check_role(a_role_name);
	perform meta_check_role(a_container_role_name);
	if exists (select 1 from meta_role_roles where role_name = a_role_name and container_role_name = a_container_role_name) then
		raise exception 'Role % is in role % already #error_code=20038', a_role_name, a_container_role_name;
	end if;
	insert into meta_role_roles (role_name, container_role_name) values (a_role_name, a_container_role_name);
end $$
go
create function meta_delete_role_from_role(a_role_name varchar, a_container_role_name varchar) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	delete from meta_role_roles where role_name = a_role_name and container_role_name = a_container_role_name;
	if not found then
		raise exception 'Role % is not in role % #error_code=20040', a_role_name, a_container_role_name;
	end if;
end $$
go
create function meta_add_unit(a_unit_id bytea, a_unit_name varchar) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	if exists (select 1 from meta_units where unit_id = a_unit_id) then
		raise exception 'A unit with this id already exists #error_code=20031';
	end if;
	if exists (select 1 from meta_units where unit_name = a_unit_name) then
		raise exception 'A unit named % already exists #error_code=20017', a_unit_name;
	end if;
	insert into meta_units (unit_id, unit_name) values (a_unit_id, a_unit_name);
end $$
go
create function meta_delete_unit(a_unit_id bytea) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	perform meta_check_unit(a_unit_id);
	delete from meta_units where unit_id = a_unit_id;
end $$
go
create function meta_add_unit_parent(a_unit_id bytea, a_parent_unit_id bytea) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	perform meta_check_unit(a_unit_id);
	perform meta_check_unit(a_parent_unit_id);
	if exists (select 1 from meta_unit_parents where unit_id = a_unit_id and parent_unit_id = a_parent_unit_id) then
		raise exception 'The unit is in this unit already #error_code=20050';
	end if;
	if exists (select 1 from meta_unit_all_children where unit_id = a_unit_id and child_unit_id = a_parent_unit_id) then
		raise exception 'A unit cannot be placed inside itself or inside a unit it contains #error_code=20033';
	end if;
	insert into meta_unit_parents (unit_id, parent_unit_id) values (a_unit_id, a_parent_unit_id);
end $$
go
create function meta_delete_unit_parent(a_unit_id bytea, a_parent_unit_id bytea) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	delete from meta_unit_parents where unit_id = a_unit_id and parent_unit_id = a_parent_unit_id;
	if not found then
		raise exception 'The unit is not in this unit #error_code=20051';
	end if;
end $$
go
create function meta_add_user_unit(a_user_name varchar, a_unit_id bytea) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	perform meta_check_user(a_user_name);
	perform meta_check_unit(a_unit_id);
	if exists (select 1 from meta_user_units where user_name = a_user_name and unit_id = a_unit_id) then
		raise exception 'User % is in this unit already #error_code=20052', a_user_name;
	end if;
	insert into meta_user_units (user_name, unit_id) values (a_user_name, a_unit_id);
end $$
go
create function meta_delete_user_unit(a_user_name varchar, a_unit_id bytea) returns void language plpgsql security definer as $$
begin
	perform meta_check_security();
	delete from meta_user_units where user_name = a_user_name and unit_id = a_unit_id;
	if not found then
		raise exception 'User % is not in this unit #error_code=20053', a_user_name;
	end if;
end $$
go
create function meta_set_recycle_bin(a_recycle_bin_enabled int) returns void language plpgsql security definer as $$
begin
	perform meta_check_schema();
	update meta_options set int_value = a_recycle_bin_enabled where option_name = 'RECYCLE_BIN';
end $$
go
-- == tables, columns, indexes and permissions ==
go
-- Raises a DbErrorCode error: the message carries #error_code=N for DbRule.GetErrorCode.
create or replace function meta_t_err(a_code integer, a_message text) returns void language plpgsql as $$
begin
	raise exception '% #error_code=%', a_message, a_code;
end
$$
go
-- Captions, order and cascade_delete are updated directly by the core: only with CanChangeSchema.
create or replace function meta_t_trg_schema_update() returns trigger language plpgsql security definer as $$
begin
	perform meta_check_schema();
	return new;
end
$$
go
do $$
declare
	v_name text;
begin
	foreach v_name in array array['meta_tables', 'meta_string_columns', 'meta_ref_columns', 'meta_big_int_columns',
		'meta_binary_columns', 'meta_bool_columns', 'meta_datetime_columns', 'meta_enum_columns', 'meta_int_columns',
		'meta_decimal_columns', 'meta_small_int_columns', 'meta_guid_columns', 'meta_text_columns', 'meta_enum_members',
		'meta_ref_targets'] loop
		execute format('create trigger meta_t_schema_update before update on %I for each row when (session_user = current_user) execute function meta_t_trg_schema_update()', v_name);
	end loop;
end
$$
go
-- May the current login do the data action (1 select, 2 insert, 3 update, 4 delete) on a row of this owner?
create or replace function meta_t_row_allowed(a_table_id bytea, a_access_type integer, a_owner varchar) returns boolean
language sql stable security definer as $$
	select exists (select 1 from meta_table_acl_full_access where table_id = a_table_id and user_name = session_user and access_type = a_access_type)
		or (a_owner = session_user and exists (select 1 from meta_table_acl_own_rows
			where table_id = a_table_id and user_name = session_user and access_type = a_access_type))
		or exists (select 1 from meta_table_acl_unit_access a join meta_user_units u on u.unit_id = a.unit_id
			where a.table_id = a_table_id and a.user_name = session_user and a.access_type = a_access_type and u.user_name = a_owner)
$$
go
create or replace function meta_t_table_name(a_table_id bytea) returns varchar language plpgsql stable as $$
declare
	v_name varchar;
begin
	select table_name into v_name from meta_tables where table_id = a_table_id;
	if v_name is null then
		perform meta_t_err(20027, 'The table was not found.');
	end if;
	return v_name;
end
$$
go
-- Rebuilds the view named like the table over tbl_<name>: the rows the login may select, the column
-- defaults, and the trigger that writes through it.
create or replace function meta_t_rebuild(a_table_id bytea) returns void language plpgsql as $$
declare
	v_name varchar := meta_t_table_name(a_table_id);
	r record;
begin
	if to_regclass(quote_ident(v_name)) is not null then
		execute format('drop view %I', v_name);
	end if;
	execute format('create view %I as select * from %I where is_active = 1 and meta_t_row_allowed(%L::bytea, 1, owner)',
		v_name, 'tbl_' || v_name, a_table_id);
	execute format('grant select, insert, update, delete on %I to public', v_name);
	execute format('create trigger meta_t_dml instead of insert or update or delete on %I for each row execute function meta_t_trg_view(%L)',
		v_name, encode(a_table_id, 'hex'));
	for r in
		select column_name, default_value::text as v from meta_string_columns where table_id = a_table_id union all
		select column_name, default_value::text from meta_ref_columns where table_id = a_table_id union all
		select column_name, default_value::text from meta_big_int_columns where table_id = a_table_id union all
		select column_name, default_value::text from meta_bool_columns where table_id = a_table_id union all
		select column_name, default_value::text from meta_datetime_columns where table_id = a_table_id union all
		select column_name, default_value::text from meta_enum_columns where table_id = a_table_id union all
		select column_name, default_value::text from meta_int_columns where table_id = a_table_id union all
		select column_name, default_value::text from meta_decimal_columns where table_id = a_table_id union all
		select column_name, default_value::text from meta_small_int_columns where table_id = a_table_id union all
		select column_name, default_value::text from meta_guid_columns where table_id = a_table_id
	loop
		if r.v is not null then
			execute format('alter view %I alter column %I set default %L', v_name, r.column_name, r.v);
		end if;
	end loop;
end
$$
go
-- Checks a row written through a view against the columns' rules (null, length, bounds, precision,
-- enum members, references).
create or replace function meta_t_check_row(a_table_id bytea, a_row jsonb) returns void language plpgsql as $$
declare
	r record;
	v_text text;
	v_num numeric;
begin
	for r in select column_name, is_not_null from meta_columns where table_id = a_table_id and customization_level <> 0 loop
		if r.is_not_null = 1 and a_row ->> r.column_name is null then
			raise exception 'The column % cannot be empty.', r.column_name;
		end if;
	end loop;
	for r in select column_name, max_length from meta_string_columns where table_id = a_table_id and customization_level <> 0 loop
		if length(a_row ->> r.column_name) > r.max_length then
			raise exception 'The value of the column % is too long.', r.column_name;
		end if;
	end loop;
	for r in
		select column_name, minimum::numeric as mi, maximum::numeric as ma, null::integer as p, null::integer as s from meta_int_columns where table_id = a_table_id union all
		select column_name, minimum, maximum, null, null from meta_small_int_columns where table_id = a_table_id union all
		select column_name, minimum, maximum, null, null from meta_big_int_columns where table_id = a_table_id union all
		select column_name, minimum, maximum, precision, scale from meta_decimal_columns where table_id = a_table_id
	loop
		v_num := (a_row ->> r.column_name)::numeric;
		if v_num < r.mi or v_num > r.ma then
			raise exception 'The value of the column % is out of its range.', r.column_name;
		end if;
		if v_num <> round(v_num, coalesce(r.s, scale(v_num))) or abs(v_num) >= 10 ^ (r.p - coalesce(r.s, 0)) then
			raise exception 'The value of the column % does not fit its precision and scale.', r.column_name;
		end if;
	end loop;
	for r in select column_name, minimum, maximum from meta_datetime_columns where table_id = a_table_id and customization_level <> 0 loop
		if (a_row ->> r.column_name)::timestamp not between coalesce(r.minimum, '-infinity') and coalesce(r.maximum, 'infinity') then
			raise exception 'The value of the column % is out of its range.', r.column_name;
		end if;
	end loop;
	for r in select column_id, column_name from meta_enum_columns where table_id = a_table_id and value_checking = 1 loop
		v_text := a_row ->> r.column_name;
		if v_text is not null and not exists (select 1 from meta_enum_members where column_id = r.column_id and value = v_text::integer) then
			raise exception 'The value % is no member of the column %.', v_text, r.column_name;
		end if;
	end loop;
	for r in select column_id, column_name from meta_ref_columns where table_id = a_table_id and ref_checking = 1 loop
		v_text := a_row ->> r.column_name;
		if v_text is not null and not meta_t_ref_exists(r.column_id, decode(substr(v_text, 3), 'hex')) then
			perform meta_t_err(20024, format('The row referenced by the column %s was not found.', r.column_name));
		end if;
	end loop;
end
$$
go
-- Is there an active row with this id in one of the tables the reference column points to?
create or replace function meta_t_ref_exists(a_column_id bytea, a_row_id bytea) returns boolean language plpgsql as $$
declare
	v_name varchar;
	v_found boolean;
begin
	for v_name in select t.table_name from meta_ref_targets r join meta_tables t on t.table_id = r.ref_table_id where r.column_id = a_column_id loop
		execute format('select exists (select 1 from %I where id = $1 and is_active = 1)', 'tbl_' || v_name) into v_found using a_row_id;
		if v_found then
			return true;
		end if;
	end loop;
	return false;
end
$$
go
-- Deletes a row (or marks it deleted), then the rows that refer to it through targets with cascade
-- delete; a referring row whose target has no cascade delete stops it with 20001.
create or replace function meta_t_delete_row(a_table_id bytea, a_row_id bytea, a_soft boolean) returns integer language plpgsql as $$
declare
	v_name varchar := 'tbl_' || meta_t_table_name(a_table_id);
	v_count integer;
	r record;
	v_id bytea;
begin
	if a_soft then
		execute format('update %I set is_active = 0, deleted_by = session_user, deleted_on = localtimestamp where id = $1 and is_active = 1', v_name) using a_row_id;
	else
		execute format('delete from %I where id = $1', v_name) using a_row_id;
	end if;
	get diagnostics v_count = row_count;
	if v_count = 0 then
		return 0;
	end if;
	for r in select c.table_id, c.column_name, rt.cascade_delete from meta_ref_targets rt join meta_ref_columns c on c.column_id = rt.column_id
		where rt.ref_table_id = a_table_id loop
		for v_id in execute format('select id from %I where %I = $1 and (is_active = 1 or not $2)', 'tbl_' || meta_t_table_name(r.table_id), r.column_name)
			using a_row_id, a_soft loop
			if r.cascade_delete <> 1 then
				perform meta_t_err(20001, 'The row is referred to by rows that are not deleted with it.');
			end if;
			perform meta_t_delete_row(r.table_id, v_id, a_soft);
		end loop;
	end loop;
	return v_count;
end
$$
go
-- Writes through a user table's view: fills the system columns, checks the rights and the column rules;
-- a delete with the recycle bin on only marks the row deleted.
create or replace function meta_t_trg_view() returns trigger language plpgsql security definer as $$
declare
	v_table_id bytea := decode(tg_argv[0], 'hex');
	v_base text := 'tbl_' || tg_table_name;
	v_cols text;
begin
	if tg_op = 'DELETE' then
		if not meta_t_row_allowed(v_table_id, 4, old.owner) then
			perform meta_t_err(20004, 'Insufficient privileges to delete the row.');
		end if;
		perform meta_t_delete_row(v_table_id, old.id, exists (select 1 from meta_options where option_name = 'RECYCLE_BIN' and int_value = 1));
		return old;
	end if;
	if tg_op = 'INSERT' then
		if not meta_t_row_allowed(v_table_id, 2, session_user::varchar) then
			raise exception 'Insufficient privileges to insert the row.';
		end if;
		new.owner := session_user;
		new.created_by := session_user;
		new.created_on := localtimestamp;
		new.updated_by := null;
		new.updated_on := null;
	else
		if not meta_t_row_allowed(v_table_id, 3, old.owner) then
			perform meta_t_err(20003, 'Insufficient privileges to update the row.');
		end if;
		new.id := old.id;
		new.owner := old.owner;
		new.created_by := old.created_by;
		new.created_on := old.created_on;
		new.updated_by := session_user;
		new.updated_on := localtimestamp;
	end if;
	new.deleted_by := null;
	new.deleted_on := null;
	new.is_active := 1;
	new.row_version := uuid_send(gen_random_uuid());
	perform meta_t_check_row(v_table_id, to_jsonb(new));
	begin
		if tg_op = 'INSERT' then
			execute format('insert into %I select * from jsonb_populate_record(null::%I, $1)', v_base, v_base) using to_jsonb(new);
		else
			select string_agg(quote_ident(attname), ',') into v_cols from pg_attribute
				where attrelid = v_base::regclass and attnum > 0 and not attisdropped;
			execute format('update %I set (%s) = (select %s from jsonb_populate_record(null::%I, $1)) where id = $2', v_base, v_cols, v_cols, v_base)
				using to_jsonb(new), old.id;
		end if;
	exception when unique_violation then
		perform meta_t_err(20055, 'The row breaks the uniqueness of an index.');
	end;
	return new;
end
$$
go
-- A user table: the base table tbl_<name> with the ten system columns, their metadata and the view.
create or replace function meta_add_table(a_table_id bytea, a_table_name varchar, a_id_column_id bytea, a_owner_column_id bytea,
	a_created_by_column_id bytea, a_created_on_column_id bytea, a_updated_by_column_id bytea, a_updated_on_column_id bytea,
	a_deleted_by_column_id bytea, a_deleted_on_column_id bytea, a_is_active_column_id bytea, a_row_version_column_id bytea)
returns void language plpgsql security definer as $$
declare
	v_base text := 'tbl_' || a_table_name;
begin
	perform meta_check_schema();
	if exists (select 1 from meta_tables where table_id = a_table_id) then
		perform meta_t_err(20025, 'A table with this id already exists.');
	end if;
	if exists (select 1 from meta_tables where table_name = a_table_name) then
		perform meta_t_err(20026, 'A table with this name already exists.');
	end if;
	insert into meta_tables (table_id, table_name) values (a_table_id, a_table_name);
	-- timestamp(3): dates go through ODBC in milliseconds, so a restored row keeps its dates exactly
	execute format('create table %I (id bytea not null, owner varchar(64), created_by varchar(64), created_on timestamp(3), updated_by varchar(64), '
		'updated_on timestamp(3), deleted_by varchar(64), deleted_on timestamp(3), is_active smallint not null default 1, row_version bytea)', v_base);
	-- the base table is read and written directly (backup, restore, recycle bin) by the users with CanChangeSchema only
	execute format('alter table %I enable row level security', v_base);
	execute format('create policy meta_t_schema_admins on %I using (meta_can_change_schema())', v_base);
	execute format('grant select, insert, update, delete on %I to public', v_base);
	insert into meta_guid_columns (column_id, table_id, column_name, order_index, is_not_null, customization_level) values
		(a_id_column_id, a_table_id, 'id', 0, 1, 0), (a_row_version_column_id, a_table_id, 'row_version', 9, 0, 0);
	insert into meta_string_columns (column_id, table_id, column_name, order_index, is_not_null, customization_level, max_length) values
		(a_owner_column_id, a_table_id, 'owner', 1, 0, 0, 64), (a_created_by_column_id, a_table_id, 'created_by', 2, 0, 0, 64),
		(a_updated_by_column_id, a_table_id, 'updated_by', 4, 0, 0, 64), (a_deleted_by_column_id, a_table_id, 'deleted_by', 6, 0, 0, 64);
	insert into meta_datetime_columns (column_id, table_id, column_name, order_index, is_not_null, customization_level) values
		(a_created_on_column_id, a_table_id, 'created_on', 3, 0, 0), (a_updated_on_column_id, a_table_id, 'updated_on', 5, 0, 0),
		(a_deleted_on_column_id, a_table_id, 'deleted_on', 7, 0, 0);
	insert into meta_bool_columns (column_id, table_id, column_name, order_index, is_not_null, customization_level, default_value) values
		(a_is_active_column_id, a_table_id, 'is_active', 8, 1, 0, 1);
	perform meta_t_rebuild(a_table_id);
end
$$
go
create or replace function meta_rename_table(a_table_id bytea, a_new_table_name varchar) returns void language plpgsql security definer as $$
declare
	v_name varchar := meta_t_table_name(a_table_id);
begin
	perform meta_check_schema();
	if exists (select 1 from meta_tables where table_name = a_new_table_name and table_id <> a_table_id) then
		perform meta_t_err(20026, 'A table with this name already exists.');
	end if;
	execute format('drop view %I', v_name);
	execute format('alter table %I rename to %I', 'tbl_' || v_name, 'tbl_' || a_new_table_name);
	update meta_tables set table_name = a_new_table_name where table_id = a_table_id;
	perform meta_t_rebuild(a_table_id);
end
$$
go
create or replace function meta_delete_table(a_table_id bytea) returns void language plpgsql security definer as $$
declare
	v_name varchar := meta_t_table_name(a_table_id);
begin
	perform meta_check_schema();
	execute format('drop view %I', v_name);
	execute format('drop table %I', 'tbl_' || v_name);
	delete from meta_columns where table_id = a_table_id;
	delete from meta_tables where table_id = a_table_id;
end
$$
go
create or replace function meta_set_unit_security(a_table_id bytea, a_unit_level_security integer) returns void language plpgsql security definer as $$
begin
	perform meta_check_schema();
	perform meta_t_table_name(a_table_id);
	update meta_tables set unit_level_security = a_unit_level_security where table_id = a_table_id;
end
$$
go
-- Adds a column of one kind: its metadata row in the kind's table, the base table's column, the view.
create or replace function meta_t_add_column(a_kind text, a_type text, a_table_id bytea, a_column_id bytea, a_column_name varchar)
returns void language plpgsql as $$
declare
	v_name varchar := meta_t_table_name(a_table_id);
begin
	perform meta_check_schema();
	if exists (select 1 from meta_columns where column_id = a_column_id) then
		perform meta_t_err(20020, 'A column with this id already exists.');
	end if;
	if exists (select 1 from meta_columns where table_id = a_table_id and column_name = a_column_name) then
		perform meta_t_err(20021, 'The table already has a column with this name.');
	end if;
	execute format('insert into %I (column_id, table_id, column_name, order_index) '
		'select $1, $2, $3, coalesce(max(order_index), 0) + 1 from meta_columns where table_id = $2', 'meta_' || a_kind || '_columns')
		using a_column_id, a_table_id, a_column_name;
	execute format('drop view %I', v_name);
	execute format('alter table %I add column %I %s', 'tbl_' || v_name, a_column_name, a_type);
	perform meta_t_rebuild(a_table_id);
end
$$
go
create or replace function meta_add_string_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('string', 'varchar(2000)', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_ref_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('ref', 'bytea', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_big_int_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('big_int', 'bigint', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_binary_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('binary', 'bytea', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_bool_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('bool', 'smallint', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_datetime_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('datetime', 'timestamp', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_enum_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('enum', 'integer', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_int_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('int', 'integer', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_decimal_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('decimal', 'numeric', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_small_int_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('small_int', 'smallint', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_guid_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('guid', 'bytea', a_table_id, a_column_id, a_column_name)
$$
go
create or replace function meta_add_text_column(a_table_id bytea, a_column_id bytea, a_column_name varchar) returns void language sql security definer as $$
	select meta_t_add_column('text', 'text', a_table_id, a_column_id, a_column_name)
$$
go
-- The column's metadata row; 20019 when there is none, the system code when it is a system column.
create or replace function meta_t_column(a_column_id bytea, a_system_code integer) returns meta_columns language plpgsql as $$
declare
	v_column meta_columns;
begin
	perform meta_check_schema();
	select * into v_column from meta_columns where column_id = a_column_id;
	if v_column.column_id is null then
		perform meta_t_err(20019, 'The column was not found.');
	end if;
	if v_column.customization_level = 0 and a_system_code is not null then
		perform meta_t_err(a_system_code, 'This cannot be changed for a system column.');
	end if;
	return v_column;
end
$$
go
create or replace function meta_delete_column(a_column_id bytea) returns void language plpgsql security definer as $$
declare
	v_column meta_columns := meta_t_column(a_column_id, 20005);
	v_name varchar := meta_t_table_name(v_column.table_id);
	v_index bytea;
begin
	for v_index in select index_id from meta_indexes where table_id = v_column.table_id and position(a_column_id in column_id_list) > 0 loop
		perform meta_delete_index(v_index);
	end loop;
	delete from meta_columns where column_id = a_column_id;
	execute format('drop view %I', v_name);
	execute format('alter table %I drop column %I', 'tbl_' || v_name, v_column.column_name);
	perform meta_t_rebuild(v_column.table_id);
end
$$
go
create or replace function meta_rename_column(a_column_id bytea, a_new_column_name varchar) returns void language plpgsql security definer as $$
declare
	v_column meta_columns := meta_t_column(a_column_id, 20006);
	v_name varchar := meta_t_table_name(v_column.table_id);
begin
	if exists (select 1 from meta_dbms_features where feature_name = 'COLUMN_RENAMING' and is_enabled <> 1) then
		perform meta_t_err(20007, 'The database does not support renaming columns.');
	end if;
	if exists (select 1 from meta_columns where table_id = v_column.table_id and column_name = a_new_column_name and column_id <> a_column_id) then
		perform meta_t_err(20021, 'The table already has a column with this name.');
	end if;
	update meta_columns set column_name = a_new_column_name where column_id = a_column_id;
	execute format('drop view %I', v_name);
	execute format('alter table %I rename column %I to %I', 'tbl_' || v_name, v_column.column_name, a_new_column_name);
	perform meta_t_rebuild(v_column.table_id);
end
$$
go
create or replace function meta_set_column_nullability(a_column_id bytea, a_is_not_null integer) returns void language plpgsql security definer as $$
begin
	perform meta_t_column(a_column_id, 20008);
	update meta_columns set is_not_null = a_is_not_null where column_id = a_column_id;
end
$$
go
-- Sets one property of a column of the given kind; a default also goes into the view.
create or replace function meta_t_set(a_kind text, a_property text, a_column_id bytea, a_value anyelement) returns void language plpgsql as $$
declare
	v_column meta_columns := meta_t_column(a_column_id, 20008);
	v_count integer;
begin
	execute format('update %I set %I = $1 where column_id = $2', 'meta_' || a_kind || '_columns', a_property) using a_value, a_column_id;
	get diagnostics v_count = row_count;
	if v_count = 0 then
		perform meta_t_err(20019, 'The column was not found.');
	end if;
	if a_property = 'default_value' then
		perform meta_t_rebuild(v_column.table_id);
	end if;
end
$$
go
create or replace function meta_set_string_default(a_column_id bytea, a_default_value varchar) returns void language sql security definer as $$
	select meta_t_set('string', 'default_value', a_column_id, a_default_value)
$$
go
create or replace function meta_set_string_max_length(a_column_id bytea, a_max_length numeric) returns void language sql security definer as $$
	select meta_t_set('string', 'max_length', a_column_id, a_max_length::integer)
$$
go
create or replace function meta_set_ref_default(a_column_id bytea, a_default_value bytea) returns void language sql security definer as $$
	select meta_t_set('ref', 'default_value', a_column_id, a_default_value)
$$
go
create or replace function meta_set_ref_checking(a_column_id bytea, a_ref_checking numeric) returns void language sql security definer as $$
	select meta_t_set('ref', 'ref_checking', a_column_id, a_ref_checking::integer)
$$
go
create or replace function meta_set_big_int_default(a_column_id bytea, a_default_value numeric) returns void language sql security definer as $$
	select meta_t_set('big_int', 'default_value', a_column_id, a_default_value::bigint)
$$
go
create or replace function meta_set_big_int_maximum(a_column_id bytea, a_maximum numeric) returns void language sql security definer as $$
	select meta_t_set('big_int', 'maximum', a_column_id, a_maximum::bigint)
$$
go
create or replace function meta_set_big_int_minimum(a_column_id bytea, a_minimum numeric) returns void language sql security definer as $$
	select meta_t_set('big_int', 'minimum', a_column_id, a_minimum::bigint)
$$
go
create or replace function meta_set_bool_default(a_column_id bytea, a_default_value numeric) returns void language sql security definer as $$
	select meta_t_set('bool', 'default_value', a_column_id, a_default_value::integer)
$$
go
create or replace function meta_set_datetime_default(a_column_id bytea, a_default_value timestamp) returns void language sql security definer as $$
	select meta_t_set('datetime', 'default_value', a_column_id, a_default_value)
$$
go
create or replace function meta_set_datetime_maximum(a_column_id bytea, a_maximum timestamp) returns void language sql security definer as $$
	select meta_t_set('datetime', 'maximum', a_column_id, a_maximum)
$$
go
create or replace function meta_set_datetime_minimum(a_column_id bytea, a_minimum timestamp) returns void language sql security definer as $$
	select meta_t_set('datetime', 'minimum', a_column_id, a_minimum)
$$
go
create or replace function meta_set_enum_default(a_column_id bytea, a_default_value numeric) returns void language sql security definer as $$
	select meta_t_set('enum', 'default_value', a_column_id, a_default_value::integer)
$$
go
create or replace function meta_set_enum_value_checking(a_column_id bytea, a_value_checking integer) returns void language sql security definer as $$
	select meta_t_set('enum', 'value_checking', a_column_id, a_value_checking)
$$
go
create or replace function meta_set_int_default(a_column_id bytea, a_default_value numeric) returns void language sql security definer as $$
	select meta_t_set('int', 'default_value', a_column_id, a_default_value::integer)
$$
go
create or replace function meta_set_int_maximum(a_column_id bytea, a_maximum numeric) returns void language sql security definer as $$
	select meta_t_set('int', 'maximum', a_column_id, a_maximum::integer)
$$
go
create or replace function meta_set_int_minimum(a_column_id bytea, a_minimum numeric) returns void language sql security definer as $$
	select meta_t_set('int', 'minimum', a_column_id, a_minimum::integer)
$$
go
create or replace function meta_set_decimal_default(a_column_id bytea, a_default_value numeric) returns void language sql security definer as $$
	select meta_t_set('decimal', 'default_value', a_column_id, a_default_value)
$$
go
create or replace function meta_set_decimal_maximum(a_column_id bytea, a_maximum numeric) returns void language sql security definer as $$
	select meta_t_set('decimal', 'maximum', a_column_id, a_maximum)
$$
go
create or replace function meta_set_decimal_minimum(a_column_id bytea, a_minimum numeric) returns void language sql security definer as $$
	select meta_t_set('decimal', 'minimum', a_column_id, a_minimum)
$$
go
create or replace function meta_set_decimal_precision(a_column_id bytea, a_precision numeric) returns void language sql security definer as $$
	select meta_t_set('decimal', 'precision', a_column_id, a_precision::integer)
$$
go
create or replace function meta_set_decimal_scale(a_column_id bytea, a_scale numeric) returns void language sql security definer as $$
	select meta_t_set('decimal', 'scale', a_column_id, a_scale::integer)
$$
go
create or replace function meta_set_small_int_default(a_column_id bytea, a_default_value numeric) returns void language sql security definer as $$
	select meta_t_set('small_int', 'default_value', a_column_id, a_default_value::smallint)
$$
go
create or replace function meta_set_small_int_maximum(a_column_id bytea, a_maximum numeric) returns void language sql security definer as $$
	select meta_t_set('small_int', 'maximum', a_column_id, a_maximum::smallint)
$$
go
create or replace function meta_set_small_int_minimum(a_column_id bytea, a_minimum numeric) returns void language sql security definer as $$
	select meta_t_set('small_int', 'minimum', a_column_id, a_minimum::smallint)
$$
go
create or replace function meta_set_guid_default(a_column_id bytea, a_default_value bytea) returns void language sql security definer as $$
	select meta_t_set('guid', 'default_value', a_column_id, a_default_value)
$$
go
create or replace function meta_add_enum_member(a_column_id bytea, a_value integer) returns void language plpgsql security definer as $$
begin
	perform meta_t_column(a_column_id, null);
	if exists (select 1 from meta_enum_members where column_id = a_column_id and value = a_value) then
		perform meta_t_err(20054, 'The enum member already exists.');
	end if;
	insert into meta_enum_members (column_id, value) values (a_column_id, a_value);
end
$$
go
create or replace function meta_delete_enum_member(a_column_id bytea, a_value integer) returns void language plpgsql security definer as $$
begin
	perform meta_t_column(a_column_id, null);
	delete from meta_enum_members where column_id = a_column_id and value = a_value;
	if not found then
		perform meta_t_err(20018, 'The enum member was not found.');
	end if;
end
$$
go
create or replace function meta_set_enum_member_value(a_column_id bytea, a_old_value integer, a_new_value integer) returns void language plpgsql security definer as $$
begin
	perform meta_t_column(a_column_id, null);
	if exists (select 1 from meta_enum_members where column_id = a_column_id and value = a_new_value) then
		perform meta_t_err(20054, 'The enum member already exists.');
	end if;
	update meta_enum_members set value = a_new_value where column_id = a_column_id and value = a_old_value;
	if not found then
		perform meta_t_err(20018, 'The enum member was not found.');
	end if;
end
$$
go
create or replace function meta_add_ref_target(a_column_id bytea, a_ref_table_id bytea) returns void language plpgsql security definer as $$
begin
	perform meta_t_column(a_column_id, null);
	perform meta_t_table_name(a_ref_table_id);
	if exists (select 1 from meta_ref_targets where column_id = a_column_id and ref_table_id = a_ref_table_id) then
		perform meta_t_err(20022, 'The reference target already exists.');
	end if;
	insert into meta_ref_targets (column_id, ref_table_id) values (a_column_id, a_ref_table_id);
end
$$
go
create or replace function meta_delete_ref_target(a_column_id bytea, a_ref_table_id bytea) returns void language plpgsql security definer as $$
begin
	perform meta_t_column(a_column_id, null);
	delete from meta_ref_targets where column_id = a_column_id and ref_table_id = a_ref_table_id;
	if not found then
		perform meta_t_err(20023, 'The reference target was not found.');
	end if;
end
$$
go
-- An index over the columns whose 16-byte ids are joined in a_column_id_list.
create or replace function meta_add_index(a_index_id bytea, a_table_id bytea, a_is_unique numeric, a_column_id_list bytea) returns void
language plpgsql security definer as $$
declare
	v_name varchar := meta_t_table_name(a_table_id);
	v_cols text;
	v_col varchar;
	i integer := 0;
begin
	perform meta_check_schema();
	if exists (select 1 from meta_indexes where index_id = a_index_id) then
		perform meta_t_err(20028, 'An index with this id already exists.');
	end if;
	if exists (select 1 from meta_indexes where table_id = a_table_id and column_id_list = a_column_id_list) then
		perform meta_t_err(20029, 'An index on these columns already exists.');
	end if;
	while i < length(a_column_id_list) loop
		select column_name into v_col from meta_columns where table_id = a_table_id and column_id = substr(a_column_id_list, i + 1, 16);
		if v_col is null then
			perform meta_t_err(20019, 'The column was not found.');
		end if;
		v_cols := concat_ws(',', v_cols, quote_ident(v_col));
		v_col := null;
		i := i + 16;
	end loop;
	insert into meta_indexes (index_id, table_id, column_id_list, is_unique) values (a_index_id, a_table_id, a_column_id_list, a_is_unique);
	execute format('create %s index %I on %I (%s)', case when a_is_unique = 1 then 'unique' else '' end,
		'meta_ix_' || encode(a_index_id, 'hex'), 'tbl_' || v_name, v_cols);
end
$$
go
create or replace function meta_delete_index(a_index_id bytea) returns void language plpgsql security definer as $$
begin
	perform meta_check_schema();
	delete from meta_indexes where index_id = a_index_id;
	if not found then
		perform meta_t_err(20030, 'The index was not found.');
	end if;
	execute format('drop index if exists %I', 'meta_ix_' || encode(a_index_id, 'hex'));
end
$$
go
create or replace function meta_t_need_security() returns void language plpgsql security definer as $$
begin
	if not meta_can_change_security() then
		perform meta_t_err(20045, 'The current user has no permission to change table permissions.');
	end if;
end
$$
go
create or replace function meta_add_table_rights(a_table_id bytea, a_principal_name varchar, a_access_type integer, a_access_level integer)
returns void language plpgsql security definer as $$
begin
	perform meta_t_need_security();
	perform meta_t_table_name(a_table_id);
	if not exists (select 1 from meta_principals where principal_name = a_principal_name) then
		perform meta_t_err(20047, 'The principal was not found.');
	end if;
	if exists (select 1 from meta_table_acl where table_id = a_table_id and principal_name = a_principal_name and access_type = a_access_type) then
		perform meta_t_err(20048, 'The table permission already exists.');
	end if;
	insert into meta_table_acl (table_id, principal_name, access_type, access_level) values (a_table_id, a_principal_name, a_access_type, a_access_level);
end
$$
go
create or replace function meta_delete_table_rights(a_table_id bytea, a_principal_name varchar, a_access_type integer)
returns void language plpgsql security definer as $$
begin
	perform meta_t_need_security();
	delete from meta_table_acl where table_id = a_table_id and principal_name = a_principal_name and access_type = a_access_type;
	if not found then
		perform meta_t_err(20049, 'The table permission was not found.');
	end if;
end
$$
go
-- Removes a row for good (emptying the recycle bin): CanChangeSchema or the right to delete the row.
create or replace function meta_t_row_owner(a_table_id bytea, a_row_id bytea) returns varchar language plpgsql as $$
declare
	v_owner varchar;
begin
	execute format('select owner from %I where id = $1', 'tbl_' || meta_t_table_name(a_table_id)) into v_owner using a_row_id;
	if not meta_can_change_schema() and not meta_t_row_allowed(a_table_id, 4, v_owner) then
		perform meta_t_err(20004, 'Insufficient privileges to delete the row.');
	end if;
	return v_owner;
end
$$
go
-- One result row when the row was deleted and none when no row has this id, which ExecuteNonQuery counts.
create or replace function meta_delete_table_row(a_table_id bytea, a_row_id bytea) returns setof integer language plpgsql security definer as $$
begin
	perform meta_t_row_owner(a_table_id, a_row_id);
	return query select 1 where meta_t_delete_row(a_table_id, a_row_id, false) > 0;
end
$$
go
-- Brings a row marked deleted back; its references must still find their rows (20002).
create or replace function meta_restore_table_row(a_table_id bytea, a_row_id bytea) returns void language plpgsql security definer as $$
declare
	v_base text := 'tbl_' || meta_t_table_name(a_table_id);
	r record;
	v_ref bytea;
begin
	perform meta_t_row_owner(a_table_id, a_row_id);
	for r in select column_id, column_name from meta_ref_columns where table_id = a_table_id loop
		execute format('select %I from %I where id = $1', r.column_name, v_base) into v_ref using a_row_id;
		if v_ref is not null and not meta_t_ref_exists(r.column_id, v_ref) then
			perform meta_t_err(20002, 'The row that this row refers to was not found.');
		end if;
	end loop;
	execute format('update %I set is_active = 1, deleted_by = null, deleted_on = null where id = $1', v_base) using a_row_id;
end
$$
go
