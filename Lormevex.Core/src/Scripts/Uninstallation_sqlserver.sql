-- Uninstallation_sqlserver: written for PostgreSQL 15, which takes SQL Server's place where none runs; statements are split on lines holding only go.
-- Drops every meta_* and tbl_* table and view of the current schema (the user tables' views go with
-- their tbl_* tables), every meta_* function, and the login roles of the users in meta_users.
do $meta$
declare
	v_name text;
	v_kind "char";
	v_users text[] := '{}';
begin
	if to_regclass('meta_users') is not null then
		execute 'select coalesce(array_agg(user_name::text), ''{}'') from meta_users' into v_users;
	end if;
	loop
		v_name := null;
		select c.relname, c.relkind into v_name, v_kind from pg_class c
			where c.relnamespace = current_schema()::regnamespace and c.relkind in ('r', 'p', 'v', 'm', 'S')
			and (c.relname like 'meta\_%' or c.relname like 'tbl\_%')
			order by c.relkind = 'v' desc limit 1;
		exit when v_name is null;
		execute format('drop %s %I cascade',
			case v_kind when 'v' then 'view' when 'm' then 'materialized view' when 'S' then 'sequence' else 'table' end, v_name);
	end loop;
	for v_name in select p.oid::regprocedure::text from pg_proc p
		where p.pronamespace = current_schema()::regnamespace and p.proname like 'meta\_%' loop
		execute 'drop routine if exists ' || v_name || ' cascade';
	end loop;
	foreach v_name in array v_users loop
		begin
			execute format('revoke connect, temporary on database %I from %I', current_database(), v_name);
		exception when others then
			null;
		end;
		begin
			-- Fails while the login still has rights elsewhere (another database); it can no longer connect here.
			execute format('drop role %I', v_name);
		exception when others then
			null;
		end;
	end loop;
end
$meta$
go
