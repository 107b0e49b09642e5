-- 估列審定 sample data (year 115); reloading it resets every table
truncate sysMenuBase, actMark, actPay, actPayVisa, tsbEstimate, tsbEstimateOverAgainst;

insert into sysMenuBase values ('EA01', '估列審定', 'A'), ('EA02', '委辦估列審定', 'B');

insert into actMark values (115, 1, '115-0001', '辦公用品採購'), (115, 2, '115-0002', '委辦研究計畫'),
  (115, 3, '115-0003', '委辦訓練計畫'), (115, 4, '115-0004', '設備維護');

insert into actPay (acmYear, acmNo, acpPayYear, acpPayNo, acpPayKind, acpPayName, acpMemo, acpSubMemo, acpMoney, acpMarkDate) values
  (115, 1, 115, 1, '1', '大同文具行', '文具', '文具', 1500, '2026-03-02'),
  (115, 1, 115, 2, '1', '大同文具行', '碳粉', '碳粉', 300, '2026-04-01'),
  (115, 2, 115, 1, '1', '台灣研究社', '第一期款', '第一期款', 3200, '2026-05-04'),
  (115, 2, 115, 2, '2', '台灣研究社', '第一期審定', '審定減列', 0, '2026-06-01'),
  (115, 3, 115, 1, '1', '訓練中心', '訓練費', '訓練費', 1500, '2026-05-20'),
  (115, 4, 115, 1, '1', '維修公司', '維護費', '維護費', 700, '2026-02-10'),
  (115, 4, 115, 2, '2', '維修公司', '維護審定', '審定減列', 0, '2026-03-15');

insert into actPayVisa (acmYear, acmNo, acvNo, acpPayYear, acpPayNo, acvSubNo, acvMoney, acvAdjustMoney) values
  (115, 1, 1, 115, 1, 1, 1000, 0), (115, 1, 2, 115, 1, 1, 500, 0), (115, 1, 1, 115, 2, 2, 300, 0),
  (115, 2, 1, 115, 1, 1, 2000, 0), (115, 2, 2, 115, 1, 1, 1200, 0), (115, 2, 2, 115, 2, 1, 0, 200),
  (115, 3, 1, 115, 1, 1, 1500, 0), (115, 4, 1, 115, 1, 1, 700, 0), (115, 4, 1, 115, 2, 1, 0, 100);

insert into tsbEstimate values (115, 2, 1, 1, 0, 1, 115, 5, 'P01', 115, 'O01', '1', '1', 'B01', 'D01'),
  (115, 2, 2, 1, 0, 1, 115, 5, 'P01', 115, 'O01', '1', '1', 'B01', 'D01');

insert into tsbEstimateOverAgainst select *, '1', 200, '2026-06-01', '1', '1' from tsbEstimate where tsbApplyNo = 2;
