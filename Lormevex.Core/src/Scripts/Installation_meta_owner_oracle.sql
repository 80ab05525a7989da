-- Installation_meta_owner_oracle: Oracle SQL and PL/SQL; statements are split on markers of two dashes followed by go.
-- Run by a DBA: the application user, who owns the metadata schema and makes the users' Oracle users.
declare
	v_count number;
begin
	select count(*) into v_count from all_users where username = upper('@@user_name@@');
	execute immediate case when v_count = 0 then 'create' else 'alter' end || ' user @@user_name@@ identified by "@@user_password@@"'
		|| ' default tablespace @@default_tablespace@@ quota unlimited on @@default_tablespace@@';
end;
--go
-- Granted directly, not through roles, as its definer's rights procedures use them; create session passes on to the users.
grant create session to @@user_name@@ with admin option
--go
grant create table, create view, create procedure, create trigger, create user, alter user, drop user to @@user_name@@
--go
