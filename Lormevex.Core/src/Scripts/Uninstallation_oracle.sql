-- Uninstallation_oracle: Oracle SQL and PL/SQL; statements are split on markers of two dashes followed by go.
-- Drops the user tables' views (named in meta_tables), every meta_* and tbl_* table and view of the current schema
-- (their triggers and indexes go with them), every meta_* procedure and function, and the Oracle users of the users
-- in meta_users; what does not exist is skipped.
declare
	type t_names is table of varchar2(128);
	v_users t_names := t_names();
	v_tables t_names := t_names();
begin
	for r in (select table_name from user_tables where table_name in ('META_USERS', 'META_TABLES')) loop
		if r.table_name = 'META_USERS' then
			execute immediate 'select user_name from meta_users' bulk collect into v_users;
		else
			execute immediate 'select table_name from meta_tables' bulk collect into v_tables;
		end if;
	end loop;
	for i in 1 .. v_tables.count loop
		for r in (select view_name from user_views where view_name = upper(v_tables(i))) loop
			execute immediate 'drop view "' || r.view_name || '"';
		end loop;
	end loop;
	for r in (select object_name, object_type from user_objects where object_type in ('VIEW', 'TABLE', 'PROCEDURE', 'FUNCTION')
		and (object_name like 'META\_%' escape '\' or object_name like 'TBL\_%' escape '\') order by decode(object_type, 'VIEW', 0, 1)) loop
		execute immediate 'drop ' || r.object_type || ' "' || r.object_name || '"' || case when r.object_type = 'TABLE' then ' cascade constraints purge' end;
	end loop;
	for i in 1 .. v_users.count loop
		begin
			-- Fails while the user is connected.
			execute immediate 'drop user ' || dbms_assert.enquote_name(v_users(i));
		exception when others then
			null;
		end;
	end loop;
end;
--go
