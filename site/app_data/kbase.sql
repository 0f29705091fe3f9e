-- Schema of the kbase database, batches split by GO, each part installed only where it is missing; the seed holds the first administrator (admin / admin).
if not exists (select * from sysobjects where name = 'users_users')
create table users_users (
    uid int identity(1,1) primary key,
    username nvarchar(100) not null,
    password nvarchar(100) default '',
    displayname nvarchar(100) default '',
    email nvarchar(200) default '',
    department nvarchar(200) default '',
    tel nvarchar(50) default '',
    fax nvarchar(50) default '',
    mobile nvarchar(50) default '',
    office nvarchar(100) default '',
    title nvarchar(100) default '',
    staffcode nvarchar(50) default '',
    avtor nvarchar(300) default '',
    sex nvarchar(10) default '',
    intro nvarchar(max) default '',
    company nvarchar(200) default '',
    address nvarchar(300) default '',
    city nvarchar(100) default '',
    area nvarchar(100) default '',
    adpath nvarchar(500) default '',
    domain nvarchar(100) default '',
    unionid nvarchar(100) default '',
    loginname nvarchar(100) default '',
    isenable int default 1,
    isstaff int default 1,
    ismgr int default 0,
    issec int default 0,
    adddate datetime default getdate()
)
GO
if not exists (select * from sysobjects where name = 'users_roles')
create table users_roles (
    id int identity(1,1) primary key,
    rolename nvarchar(100) not null,
    roletype nvarchar(50) default ''
)
GO
if not exists (select * from sysobjects where name = 'users_usersinroles')
create table users_usersinroles (
    id int identity(1,1) primary key,
    uid int not null,
    rolename nvarchar(100) not null
)
GO
if not exists (select * from sysobjects where name = 'users_dept')
create table users_dept (
    id int identity(1,1) primary key,
    catname nvarchar(200) default '',
    orderid int default 0
)
GO
if not exists (select * from sysobjects where name = 'users_getpwd')
create table users_getpwd (
    id int identity(1,1) primary key,
    uid int not null,
    display nvarchar(50) default '',
    createdate datetime default getdate()
)
GO
if not exists (select * from sysobjects where name = 'dd_dept')
create table dd_dept (
    id int identity(1,1) primary key,
    deptid bigint,
    deptname nvarchar(200) default '',
    parentid bigint default 0,
    orderid bigint default 0
)
GO
if not exists (select * from sysobjects where name = 'dd_users')
create table dd_users (
    id int identity(1,1) primary key,
    username nvarchar(100) default '',
    displayname nvarchar(100) default '',
    department nvarchar(200) default '',
    email nvarchar(200) default '',
    tel nvarchar(50) default '',
    mobile nvarchar(50) default '',
    title nvarchar(100) default '',
    unionid nvarchar(100) default '',
    deptid bigint default 0
)
GO
if not exists (select * from sysobjects where name = 'qywx_dept')
create table qywx_dept (
    id int identity(1,1) primary key,
    deptid bigint,
    deptname nvarchar(200) default '',
    parentid bigint default 0,
    orderid bigint default 0
)
GO
if not exists (select * from sysobjects where name = 'qywx_users')
create table qywx_users (
    id int identity(1,1) primary key,
    username nvarchar(100) default '',
    displayname nvarchar(100) default '',
    title nvarchar(100) default '',
    deptid bigint default 0,
    mobile nvarchar(50) default '',
    email nvarchar(200) default '',
    tel nvarchar(50) default ''
)
GO
if not exists (select * from sysobjects where name = 'kb_cat1')
create table kb_cat1 (
    id int identity(1,1) primary key,
    name nvarchar(100) default ''
)
GO
if not exists (select * from sysobjects where name = 'kb_cat')
create table kb_cat (
    id int identity(1,1) primary key,
    catname nvarchar(200) default '',
    pid int default 0,
    path nvarchar(500) default '',
    orderid float default 0,
    catid int default 1,
    intro nvarchar(500) default '',
    istop int default 0,
    isdel int default 0,
    isaudit int default 0,
    doctype nvarchar(50) default '',
    roles nvarchar(500) default '',
    contents nvarchar(max) default '',
    tags nvarchar(500) default '',
    createuid int default 0,
    createusername nvarchar(100) default '',
    createdate datetime default getdate(),
    lastupdateuid int default 0,
    lastupdateusername nvarchar(100) default '',
    lastupdatedate datetime default getdate()
)
GO
if not exists (select * from sysobjects where name = 'kb_news')
create table kb_news (
    id int identity(1,1) primary key,
    title nvarchar(300) default '',
    contents nvarchar(max) default '',
    catid int default 0,
    types nvarchar(50) default '',
    orderid float default 0,
    click int default 0,
    ispass int default 1,
    isdeleted int default 0,
    adddate datetime default getdate()
)
GO
if not exists (select * from sysobjects where name = 'kb_draft')
create table kb_draft (
    id int identity(1,1) primary key,
    kid int not null,
    contents nvarchar(max) default '',
    createuid int default 0,
    createdate datetime default getdate()
)
GO
if not exists (select * from sysobjects where name = 'kb_security')
create table kb_security (
    id int identity(1,1) primary key,
    treeid int not null,
    roletype nvarchar(50) default '',
    name nvarchar(100) default '',
    attribute int default 0
)
GO
if not exists (select * from sysobjects where name = 'kb_tags')
create table kb_tags (
    id int identity(1,1) primary key,
    tag nvarchar(100) default '',
    kid int not null,
    types nvarchar(50) default ''
)
GO
if not exists (select * from sysobjects where name = 'v_folder')
exec('create view v_folder as select id, catname as foldername, pid as parentid from kb_cat')
GO
if not exists (select * from users_users)
begin
insert into users_users(username, password, displayname, email, department) values (N'admin', '21232F297A57A5A743894A0E4A801FC3', N'管理员', 'admin@example.com', N'信息部')
insert into users_roles(rolename, roletype) values (N'administrators', '')
insert into users_usersinroles(uid, rolename) values (1, N'administrators')
insert into users_dept(catname, orderid) values (N'信息部', 1)
insert into kb_cat1(name) values (N'知识库')
insert into kb_cat(catname, pid, path, orderid, catid, intro) values (N'产品手册', 0, '.1.', 1, 1, N'产品使用说明')
insert into kb_cat(catname, pid, path, orderid, catid) values (N'入门', 1, '.1.2.', 1, 1)
insert into kb_news(title, contents, catid, types, orderid) values (N'快速开始', N'# 快速开始' + char(10) + N'登录后在左侧选择目录。', 2, 'markdown', 1)
end
GO
