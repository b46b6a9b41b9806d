create table tmes_confdetail (tmes_confdetailid number, configvalue varchar2(200))
/
create table tct_contract (id number, contractno varchar2(50), tcrm_customerid number, flagdelete number default 0)
/
create table tcrm_customer (tcrm_customerid number, customername varchar2(100), tmes_joinid number)
/
create table tmes_join (tmes_joinid number, joinname varchar2(100))
/
create table tcrm_task (tcrm_taskid number, state number, username varchar2(1000), objecttype number, objectid number)
/
create table tcrm_usertask (taskid number, userid number, state number, plantime date, begintime date, endtime date)
/
create table tmes_user (tmes_userid number, username varchar2(50))
/
create table tcrm_service (tcrm_serviceid number, status number)
/
create table tcrm_complain (tcrm_complainid number, status number)
/
create table tcrm_repair (tcrm_repairid number, status number)
/
create table tmes_files (tmes_filesid number, filepath varchar2(500))
/
create table tmes_objflow (objectid number, node number, nodestate number, operaterid number, remark varchar2(500), autostate number)
/
create or replace procedure PD_WORKFLOW(iObjectID in number, iNodeState in number, iOperaterID in number, vRemark in varchar2,
                                        iAutoState out integer, iReturn out integer, vError out varchar2) as
begin
  update tmes_objflow t set t.nodestate=iNodeState, t.operaterid=iOperaterID, t.remark=vRemark where t.objectid=iObjectID;
  if sql%rowcount = 0 then
    iReturn := 1;
    vError := '对象' || iObjectID || '没有工作流';
  else
    select t.autostate into iAutoState from tmes_objflow t where t.objectid=iObjectID;
    iReturn := 0;
  end if;
end;
/
create or replace procedure PD_AUTOWORKFLOW(iObjectID in number, iNode in number, iOperaterID in number,
                                            iReturn out integer, vError out varchar2) as
begin
  update tmes_objflow t set t.node=iNode, t.operaterid=iOperaterID where t.objectid=iObjectID;
  if sql%rowcount = 0 then
    iReturn := 1;
    vError := '对象' || iObjectID || '没有工作流';
  else
    iReturn := 0;
  end if;
end;
/
