-- Installation_meta_owner_sqlserver: written for PostgreSQL 15, which takes SQL Server's place where none runs; statements are split on lines holding only go.
-- Run by the superuser: the application login (may create the users' login roles) and its database.
do $meta$
begin
	if exists (select 1 from pg_roles where rolname = '@@user_name@@') then
		alter role @@user_name@@ login createrole password '@@user_password@@';
	else
		create role @@user_name@@ login createrole password '@@user_password@@';
	end if;
end
$meta$
go
create database @@db_name@@ owner @@user_name@@
go
-- Only the owner and the users that meta_add_user makes may connect.
revoke connect, temporary on database @@db_name@@ from public
go
