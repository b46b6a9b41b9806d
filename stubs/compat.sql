-- Stands in for Oracle: the Oracle built-ins that the DAL calls and MariaDB 10.11 lacks, loaded by start-oracle.sh.
create or replace function to_number(x varchar2) return number as
begin
  return x;
end;
/
create or replace function to_date(x varchar2, f varchar2) return date as
  d date := str_to_date(x, '%Y-%m-%d %H:%i:%s');
begin
  if d is null and x is not null then
    signal sqlstate '22008' set message_text = 'ORA-01861: literal does not match format string';
  end if;
  return d;
end;
/
create or replace aggregate function wm_concat(x varchar2) return varchar2 as
  s varchar2(4000);
begin
  loop
    fetch group next row;
    s := case when s is null then x else s || ',' || x end;
  end loop;
exception
  when no_data_found then return s;
end;
/
