-- Stand-in for SQL Server: seed of the 'netforum' catalog (SQLite syntax), run into a fresh SQLite database at start.
create table md_table (mdt_key uniqueidentifier primary key, mdt_name nvarchar, mdt_prefix nvarchar, mdt_description nvarchar);
create table md_column (mdc_key uniqueidentifier primary key, mdc_table_name nvarchar, mdc_name nvarchar, mdc_description nvarchar, mdc_sort_order int);
create table co_customer_type (ctp_key uniqueidentifier primary key, ctp_code nvarchar, ctp_name nvarchar);
insert into co_customer_type values
 ('566bf9d7-c55a-45f8-91a6-e55e9b9b1325','IND','Individual'),
 ('5d96cf7f-265b-4da9-8f0c-26ef4243ed52','ORG','Organization');
create table co_customer (cst_key uniqueidentifier primary key, cst_type nvarchar, cst_name_cp nvarchar, cst_sort_name_dn nvarchar, cst_id nvarchar, cst_ctp_key uniqueidentifier references co_customer_type(ctp_key), cst_add_date datetime, cst_add_user nvarchar, cst_change_date datetime, cst_change_user nvarchar, cst_delete_flag int default 0);
insert into co_customer values
 ('5e6a0a2e-dd70-434d-81d7-7cffb7decc0c','Individual','Jane Doe','Doe, Jane','000101','566bf9d7-c55a-45f8-91a6-e55e9b9b1325','2023-01-12 09:30:00','admin','2023-06-02 09:30:00','jsmith',0),
 ('b37523a5-3b4a-4ee2-8463-513755ac0ecd','Individual','Raj Patel','Patel, Raj','000102','566bf9d7-c55a-45f8-91a6-e55e9b9b1325','2023-02-03 09:30:00','admin',null,null,0),
 ('9823beb1-e6ba-4ad7-8de4-5321ad915a36','Organization','Acme Widgets Inc.','Acme Widgets Inc.','000103','5d96cf7f-265b-4da9-8f0c-26ef4243ed52','2023-02-20 09:30:00','admin','2023-05-14 09:30:00','jsmith',0),
 ('683447c1-0cc8-4f11-9d4e-abbd1fcfb980','Organization','Blue River Society','Blue River Society','000104','5d96cf7f-265b-4da9-8f0c-26ef4243ed52','2023-03-08 09:30:00','admin',null,null,1);
create table co_individual (ind_cst_key uniqueidentifier primary key references co_customer(cst_key), ind_first_name nvarchar, ind_last_name nvarchar, ind_title nvarchar, ind_badge_name nvarchar, ind_add_date datetime, ind_add_user nvarchar, ind_change_date datetime, ind_change_user nvarchar, ind_delete_flag int default 0);
insert into co_individual values
 ('5e6a0a2e-dd70-434d-81d7-7cffb7decc0c','Jane','Doe','Director','Jane','2023-01-12 09:30:00','admin','2023-06-02 09:30:00','jsmith',0),
 ('b37523a5-3b4a-4ee2-8463-513755ac0ecd','Raj','Patel','Analyst','Raj P.','2023-02-03 09:30:00','admin',null,null,0);
create table co_individual_ext (ind_cst_key_ext uniqueidentifier primary key references co_individual(ind_cst_key), ind_nickname_ext nvarchar, ind_member_flag_ext int);
insert into co_individual_ext values
 ('5e6a0a2e-dd70-434d-81d7-7cffb7decc0c','JD',1);
create table co_organization (org_cst_key uniqueidentifier primary key references co_customer(cst_key), org_name nvarchar, org_acronym nvarchar, org_ogt_code nvarchar, org_add_date datetime, org_add_user nvarchar, org_change_date datetime, org_change_user nvarchar, org_delete_flag int default 0);
insert into co_organization values
 ('9823beb1-e6ba-4ad7-8de4-5321ad915a36','Acme Widgets Inc.','ACME','Corporate','2023-02-20 09:30:00','admin','2023-05-14 09:30:00','jsmith',0),
 ('683447c1-0cc8-4f11-9d4e-abbd1fcfb980','Blue River Society','BRS','Nonprofit','2023-03-08 09:30:00','admin',null,null,1);
create table co_organization_ext (org_cst_key_ext uniqueidentifier primary key references co_organization(org_cst_key), org_region_ext nvarchar);
insert into co_organization_ext values
 ('9823beb1-e6ba-4ad7-8de4-5321ad915a36','Northeast');
create table co_address (adr_key uniqueidentifier primary key, adr_line1 nvarchar, adr_city nvarchar, adr_state nvarchar, adr_post_code nvarchar, adr_country nvarchar, adr_add_date datetime, adr_add_user nvarchar, adr_change_date datetime, adr_change_user nvarchar, adr_delete_flag int default 0);
insert into co_address values
 ('aed09b82-4ca8-4fc2-bfb6-37dd5bae2d26','12 Elm Street','Springfield','IL','62701','UNITED STATES','2023-01-12 09:30:00','admin',null,null,0),
 ('1ff13534-2e82-4ce1-958d-003d9a0b2361','400 Market Ave','Denver','CO','80202','UNITED STATES','2023-02-20 09:30:00','admin','2023-04-01 09:30:00','jsmith',0);
create table co_customer_x_address (cxa_key uniqueidentifier primary key, cxa_cst_key uniqueidentifier references co_customer(cst_key), cxa_adr_key uniqueidentifier references co_address(adr_key), cxa_add_date datetime, cxa_add_user nvarchar, cxa_change_date datetime, cxa_change_user nvarchar, cxa_delete_flag int default 0);
insert into co_customer_x_address values
 ('00d9f4ad-53a2-42b6-b3f5-f28807f0cbd4','5e6a0a2e-dd70-434d-81d7-7cffb7decc0c','aed09b82-4ca8-4fc2-bfb6-37dd5bae2d26','2023-01-12 09:30:00','admin',null,null,0),
 ('d330a549-4d14-4f1a-8cc3-46363c234038','9823beb1-e6ba-4ad7-8de4-5321ad915a36','1ff13534-2e82-4ce1-958d-003d9a0b2361','2023-02-20 09:30:00','admin',null,null,0);
create table oe_product (prd_key uniqueidentifier primary key, prd_name nvarchar, prd_code nvarchar, prd_price float, prd_add_date datetime, prd_add_user nvarchar, prd_change_date datetime, prd_change_user nvarchar, prd_delete_flag int default 0);
insert into oe_product values
 ('d1784030-35c9-48c4-a68d-c8f46a423cf9','Annual Membership','MEM-ANN',150.0,'2023-01-05 09:30:00','admin',null,null,0),
 ('af5d8bb0-9f2e-4ea4-b658-90e0f94855d0','Conference Pass','CONF-PASS',495.5,'2023-01-05 09:30:00','admin','2023-07-19 09:30:00','jsmith',0);
create table oe_product_ext (prd_key_ext uniqueidentifier primary key references oe_product(prd_key), prd_category_ext nvarchar);
insert into oe_product_ext values
 ('d1784030-35c9-48c4-a68d-c8f46a423cf9','Membership'),
 ('af5d8bb0-9f2e-4ea4-b658-90e0f94855d0','Events');
create table mb_membership (mbr_key uniqueidentifier primary key, mbr_cst_key uniqueidentifier references co_customer(cst_key), mbr_join_date datetime, mbr_expire_date datetime, mbr_add_date datetime, mbr_add_user nvarchar, mbr_change_date datetime, mbr_change_user nvarchar, mbr_delete_flag int default 0);
insert into mb_membership values
 ('699f071a-5fd8-4665-a9df-dec6baecde5b','5e6a0a2e-dd70-434d-81d7-7cffb7decc0c','2023-01-15 00:00:00','2024-01-14 00:00:00','2023-01-15 09:30:00','admin',null,null,0),
 ('fdfb462f-d6fa-48db-b82d-5644ef7d9967','9823beb1-e6ba-4ad7-8de4-5321ad915a36','2023-03-01 00:00:00','2024-02-29 00:00:00','2023-03-01 09:30:00','admin','2023-09-10 09:30:00','jsmith',0);
create table ev_event (evt_key uniqueidentifier primary key, evt_title nvarchar, evt_code nvarchar, evt_start_date datetime, evt_add_date datetime, evt_add_user nvarchar, evt_change_date datetime, evt_change_user nvarchar, evt_delete_flag int default 0);
insert into ev_event values
 ('0e46c215-b5fa-4b0c-9b18-bd763f20134c','Annual Conference 2023','AC23','2023-10-04 08:00:00','2023-04-10 09:30:00','admin','2023-08-22 09:30:00','jsmith',0),
 ('422acab5-9248-4974-bf41-6c30f1f0742a','Spring Webinar','WEB-SPR','2023-04-18 13:00:00','2023-02-01 09:30:00','admin',null,null,0);
create table ev_event_ext (evt_key_ext uniqueidentifier primary key references ev_event(evt_key), evt_venue_ext nvarchar);
insert into ev_event_ext values
 ('0e46c215-b5fa-4b0c-9b18-bd763f20134c','Convention Center Hall B');
create table ev_registrant (reg_key uniqueidentifier primary key, reg_cst_key uniqueidentifier references co_customer(cst_key), reg_evt_key uniqueidentifier references ev_event(evt_key), reg_registration_date datetime, reg_add_date datetime, reg_add_user nvarchar, reg_change_date datetime, reg_change_user nvarchar, reg_delete_flag int default 0);
insert into ev_registrant values
 ('3a7cfb36-6088-455f-8763-54b65ed08d6b','5e6a0a2e-dd70-434d-81d7-7cffb7decc0c','0e46c215-b5fa-4b0c-9b18-bd763f20134c','2023-07-02 10:15:00','2023-07-02 09:30:00','admin',null,null,0),
 ('26ad41ef-88c2-49d9-b7c9-90fad57dcafd','b37523a5-3b4a-4ee2-8463-513755ac0ecd','0e46c215-b5fa-4b0c-9b18-bd763f20134c','2023-07-20 16:40:00','2023-07-20 09:30:00','admin','2023-08-01 09:30:00','jsmith',0);
create table ev_event_session (ses_key uniqueidentifier primary key, ses_evt_key uniqueidentifier references ev_event(evt_key), ses_title nvarchar, ses_code nvarchar, ses_add_date datetime, ses_add_user nvarchar, ses_change_date datetime, ses_change_user nvarchar, ses_delete_flag int default 0);
insert into ev_event_session values
 ('0e0bc896-afbe-49a6-adbb-8cb8ef65ed78','0e46c215-b5fa-4b0c-9b18-bd763f20134c','Opening Keynote','KEY1','2023-04-10 09:30:00','admin',null,null,0),
 ('da0aea0e-aa72-470b-9d63-d2a5d1764460','0e46c215-b5fa-4b0c-9b18-bd763f20134c','Data Workshop','WRK2','2023-04-10 09:30:00','admin','2023-06-30 09:30:00','jsmith',0);
create table ev_registrant_session (rgs_key uniqueidentifier primary key, rgs_reg_key uniqueidentifier references ev_registrant(reg_key), rgs_ses_key uniqueidentifier references ev_event_session(ses_key), rgs_add_date datetime, rgs_add_user nvarchar, rgs_change_date datetime, rgs_change_user nvarchar, rgs_delete_flag int default 0);
insert into ev_registrant_session values
 ('d1773781-5438-45b5-87bd-a21c604af42a','3a7cfb36-6088-455f-8763-54b65ed08d6b','0e0bc896-afbe-49a6-adbb-8cb8ef65ed78','2023-07-02 09:30:00','admin',null,null,0),
 ('84d0c3f0-b2e7-4ae0-aee4-5145f585675f','26ad41ef-88c2-49d9-b7c9-90fad57dcafd','0e0bc896-afbe-49a6-adbb-8cb8ef65ed78','2023-07-20 09:30:00','admin',null,null,0);
create table ac_invoice (inv_key uniqueidentifier primary key, inv_cst_key uniqueidentifier references co_customer(cst_key), inv_code nvarchar, inv_trx_date datetime, inv_add_date datetime, inv_add_user nvarchar, inv_change_date datetime, inv_change_user nvarchar, inv_delete_flag int default 0);
insert into ac_invoice values
 ('aa5bf365-1867-4db7-9c80-f9be67fd4c1e','5e6a0a2e-dd70-434d-81d7-7cffb7decc0c','INV-1001','2023-01-15 00:00:00','2023-01-15 09:30:00','admin',null,null,0),
 ('70faf36f-b78e-4a4f-aa39-4aba6a42ed19','b37523a5-3b4a-4ee2-8463-513755ac0ecd','INV-1002','2023-07-20 00:00:00','2023-07-20 09:30:00','admin','2023-07-21 09:30:00','jsmith',0);
create table ac_invoice_detail (ivd_key uniqueidentifier primary key, ivd_inv_key uniqueidentifier references ac_invoice(inv_key), ivd_prd_key uniqueidentifier references oe_product(prd_key), ivd_price float, ivd_add_date datetime, ivd_add_user nvarchar, ivd_change_date datetime, ivd_change_user nvarchar, ivd_delete_flag int default 0);
insert into ac_invoice_detail values
 ('0f4bf777-e103-4fe1-8a1a-b21554c6c4b3','aa5bf365-1867-4db7-9c80-f9be67fd4c1e','d1784030-35c9-48c4-a68d-c8f46a423cf9',150.0,'2023-01-15 09:30:00','admin',null,null,0),
 ('2e012631-9a72-480d-908a-3e291dd257d5','70faf36f-b78e-4a4f-aa39-4aba6a42ed19','af5d8bb0-9f2e-4ea4-b658-90e0f94855d0',495.5,'2023-07-20 09:30:00','admin',null,null,0);
insert into md_table values
 ('cc31d7b9-0ff1-41f0-bed5-ce26af1ac6da', 'co_customer_type', 'ctp', 'Customer types'),
 ('4a66b263-ab84-44cc-b768-f221a91b4e9d', 'co_customer', 'cst', 'Customers'),
 ('535f2002-b9f7-489e-8689-c846b6b81ec6', 'co_individual', 'ind', 'Individuals'),
 ('857ce06b-f9a2-4be1-b55c-ca5db3c7b88e', 'co_organization', 'org', 'Organizations'),
 ('d6442260-559d-4e79-82c8-9680e98c5884', 'co_address', 'adr', 'Addresses'),
 ('3cc89b41-f339-4684-8473-b8248ac03649', 'co_customer_x_address', 'cxa', 'Customer addresses'),
 ('5f4e4581-5c00-43d2-968c-20053f91ed95', 'oe_product', 'prd', 'Products'),
 ('d2e06b36-b9ea-43d4-86f4-f14cc599fac7', 'mb_membership', 'mbr', 'Memberships'),
 ('8d1eac03-0bab-4534-b2a5-7e606d09cf94', 'ev_event', 'evt', 'Events'),
 ('ed20eb98-ea70-4f2d-a560-9be3c444a62e', 'ev_registrant', 'reg', 'Event registrants'),
 ('40ba6f09-be38-4cbb-9339-45bae4114d10', 'ev_event_session', 'ses', 'Event sessions'),
 ('c8fd442e-c563-49d2-931f-0231deef4351', 'ev_registrant_session', 'rgs', 'Registrant sessions'),
 ('bbb458d3-9fd5-43eb-8286-ecec43432c6b', 'ac_invoice', 'inv', 'Invoices'),
 ('f6bd8eca-9f37-4cd6-83e9-4334742de49b', 'ac_invoice_detail', 'ivd', 'Invoice details');
-- one md_column row per column of every table above (ext tables included); keys hashed from the position
insert into md_column select printf('%08x-%04x-4%03x-%04x-%012x', h % 4294967296, h / 7 % 65536, h / 11 % 4096,
  32768 + h / 13 % 16384, h * 1021 % 281474976710656), t, c, d, s from (select (m.rowid * 32 + p.cid) * (m.rowid * 32 + p.cid) * 2654435761
  + p.cid * 97 as h, m.name as t, p.name as c, upper(substr(p.name, 5, 1)) || replace(substr(p.name, 6), '_', ' ') as d, p.cid + 1 as s
  from sqlite_master m join pragma_table_info(m.name) p where m.type = 'table' and m.name not like 'md%');
