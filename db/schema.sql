-- 估列審定 schema (PostgreSQL)
create table sysMenuBase (MenuID text primary key, MenuName text, acmKidNumOption text);

-- 動支
create table actMark (acmYear smallint, acmNo int, acmWordNum text, acmMemo text, primary key (acmYear, acmNo));

-- 報支 (acpPayKind 2: 審定)
create table actPay (
  acmYear smallint, acmNo int, acpPayYear smallint, acpPayNo smallint, acpPayNoPrv smallint default 0,
  acpPayKind text, acpPayName text, acpMemo text, acpSubMemo text, acpMoney numeric default 0,
  acpMarkUnitNo text, acpMarkUserNo text, acpMarkDate date, acpPassUser text, acpPassDate date,
  acpCreateUser text, acpCreateDTime timestamp, acpModifyUser text, acpModifyDTime timestamp,
  primary key (acmYear, acmNo, acpPayYear, acpPayNo));

-- 報支明細
create table actPayVisa (
  acmYear smallint, acmNo int, acvNo smallint, acmNo1 smallint default 0, acvNo1 smallint default 0,
  acmNo2 smallint default 0, acvNo2 smallint default 0, acmNoPrv smallint default 0, acpPayYear smallint,
  acpPayNo smallint, acvSubNo smallint, acpPayNoPrv smallint default 0, acvMoney numeric default 0,
  acvAdjustMoney numeric default 0, acvPrePayFlag text, acvFinalKind text, acvFinalDate date,
  FK_VisaNo int default 0, FK_DetailNo int default 0,
  primary key (acmYear, acmNo, acvNo, acmNo1, acvNo1, acmNo2, acvNo2, acpPayYear, acpPayNo, acvSubNo));

-- 報支(非審定)的明細
create view actPayVisaPaid as
  select v.* from actPayVisa v join actPay p using (acmYear, acmNo, acpPayYear, acpPayNo) where p.acpPayKind <> '2';

-- 委辦估列
create table tsbEstimate (
  tsbYear smallint, tsbEstimateNo int, tsbApplyNo int, tsbApplySeq int, tsbDecideNo int, tsbDecideSeq int,
  tsbBgtYear smallint, tsbBgtMonth smallint, tsbPlanCode text, tsbOutlayYear smallint, tsbOutlayCode text,
  tsbBgtSourceCode text, tsbAccKind text, tsbBizCode text, tsbBgtDepCode text,
  primary key (tsbYear, tsbEstimateNo, tsbApplyNo, tsbApplySeq, tsbDecideNo, tsbDecideSeq));

-- 委辦估列沖轉(審定)
create table tsbEstimateOverAgainst (like tsbEstimate including all,
  tsbEstimateType text, tsbEstiOverAgainstMoney numeric, tsbEstiOverAgainstDate date, tsbIsAudit text,
  tsbPassFlag text, tsbPassDTime timestamp, tsbPassUser text, tsbCreateDTime timestamp, tsbCreateUser text,
  tsbModifyDTime timestamp, tsbModifyUser text);
