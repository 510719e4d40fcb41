-- PTMS 数据库：数据库文件不存在时由程序执行本文件建立
-- 液体产品入库单（主表、明细），基础资料，单据编号规则，用户及权限，账套设置，录入样式，服务器操作

-- 单据
CREATE TABLE Chhs_LiquidProductMain (InOutMainID INTEGER PRIMARY KEY, InOutCode TEXT NOT NULL UNIQUE, BillDate TEXT, WareHouseCode TEXT, ApplyIOCode TEXT, Remark TEXT, Checker TEXT, CheckDate TEXT);
CREATE TABLE Chhs_LiquidProductDetail (InOutMainID INTEGER NOT NULL, MaterialCode TEXT NOT NULL, MaterialAreaCode TEXT, ProductNumber TEXT, PackageCode TEXT, GradeCode TEXT,
	FactInQuantity NUMERIC, FactPrice NUMERIC, FactInMoney NUMERIC, PlanPrice NUMERIC, PlanMoney NUMERIC, AssiUnitCode TEXT, ConverRate NUMERIC, AssiQuantity NUMERIC,
	ProductDate TEXT, InValidityDate TEXT, Concentration NUMERIC, Volume NUMERIC, Proportion NUMERIC);

-- 基础资料
CREATE TABLE WareHouse (WareHouseCode TEXT PRIMARY KEY, WareHouseName TEXT, IsMaterialAreaManage TEXT);
INSERT INTO WareHouse VALUES ('01', '原料库', 'True'), ('02', '成品库', 'False');
CREATE TABLE MaterialArea (MaterialAreaCode TEXT PRIMARY KEY, MaterialAreaName TEXT, WareHouseCode TEXT);
INSERT INTO MaterialArea VALUES ('0101', 'A区', '01'), ('0102', 'B区', '01');
CREATE TABLE Unit (UnitCode TEXT PRIMARY KEY, UnitName TEXT);
INSERT INTO Unit VALUES ('kg', '千克'), ('L', '升'), ('T', '桶');
CREATE TABLE Package (PackageCode TEXT PRIMARY KEY, PackageName TEXT);
INSERT INTO Package VALUES ('P1', '塑料桶'), ('P2', '铁桶');
CREATE TABLE Grade (GradeCode TEXT PRIMARY KEY, GradeName TEXT);
INSERT INTO Grade VALUES ('G1', '一等品'), ('G2', '二等品');
CREATE TABLE Material (MaterialCode TEXT PRIMARY KEY, MaterialName TEXT, UnitCode TEXT, AssiUnitCode TEXT, ConverRate NUMERIC, IsFloat TEXT, PlanPrice NUMERIC,
	IsBatchManage TEXT, IsPackageManage TEXT, IsGradeManage TEXT, ValidityDay INTEGER, DefaultWareHouseCode TEXT, BaseConcentration NUMERIC);
INSERT INTO Material VALUES ('M001', '液碱', 'kg', 'T', 200, 'False', 2.5, 'True', 'False', 'False', 180, '01', 100),
	('M002', '硫酸', 'kg', 'T', 250, 'True', 1.2, 'False', 'True', 'True', 0, '02', 98),
	('M003', '乙醇', 'L', NULL, NULL, 'False', NULL, 'False', 'False', 'False', NULL, '01', NULL);
CREATE VIEW MaterialView AS SELECT m.MaterialCode, m.MaterialName, u.UnitName, m.AssiUnitCode, a.UnitName AS AssiUnitName, m.ConverRate, m.IsFloat, m.PlanPrice,
	m.IsBatchManage, m.IsPackageManage, m.IsGradeManage, m.ValidityDay, m.DefaultWareHouseCode, m.BaseConcentration
	FROM Material m LEFT JOIN Unit u ON u.UnitCode = m.UnitCode LEFT JOIN Unit a ON a.UnitCode = m.AssiUnitCode;

-- 单据编号规则、用户及权限、账套设置
CREATE TABLE BillNumber (NumberCode TEXT PRIMARY KEY, Prefix TEXT, LastID INTEGER);
INSERT INTO BillNumber VALUES ('1214', 'YT', 0);
CREATE TABLE Users (UserCode TEXT PRIMARY KEY, UserName TEXT);
INSERT INTO Users VALUES ('admin', '管理员'), ('clerk', '录入员');
CREATE TABLE UserRight (UserCode TEXT, AppCode TEXT);
INSERT INTO UserRight VALUES ('admin', 'Chhs_LiquidProduct_Edit'), ('admin', 'Chhs_LiquidProduct_Check'), ('clerk', 'Chhs_LiquidProduct_Edit');
CREATE TABLE AccInformation (AccCode TEXT PRIMARY KEY, AccValue TEXT);
INSERT INTO AccInformation VALUES ('Chhs_DefaultWareHouse', '1'), ('MoneyDeci', '2'), ('NumberDeci', '4'), ('UnitPriceDeci', '4');

-- 录入样式：首个样式的表为表头，其余为录入表格的列
CREATE TABLE InputTextStyles (InputTextStylesCode TEXT, Sort INTEGER, ObjectCode TEXT, Caption TEXT, TableName TEXT, IsRequired TEXT, IsVisible TEXT, LookupSql TEXT DEFAULT '');
INSERT INTO InputTextStyles (InputTextStylesCode, Sort, ObjectCode, Caption, TableName, IsRequired, IsVisible) VALUES
	('Chhs_LiquidProductBill', 1, 'InOutMainID', '单据主键', 'Chhs_LiquidProductMain', 'True', 'False'),
	('Chhs_LiquidProductBill', 2, 'InOutCode', '单据号', 'Chhs_LiquidProductMain', 'True', 'True'),
	('Chhs_LiquidProductBill', 3, 'BillDate', '单据日期', 'Chhs_LiquidProductMain', 'True', 'True'),
	('Chhs_LiquidProductBill', 4, 'WareHouseCode', '仓库编号', 'Chhs_LiquidProductMain', 'True', 'True'),
	('Chhs_LiquidProductBill', 5, 'WareHouseName', '仓库名称', 'Chhs_LiquidProductMain', 'False', 'True'),
	('Chhs_LiquidProductBill', 6, 'IsMaterialAreaManage', '货区管理', 'Chhs_LiquidProductMain', 'False', 'False'),
	('Chhs_LiquidProductBill', 7, 'ApplyIOCode', '申请单号', 'Chhs_LiquidProductMain', 'False', 'True'),
	('Chhs_LiquidProductBill', 8, 'Remark', '备注', 'Chhs_LiquidProductMain', 'False', 'True'),
	('Chhs_LiquidProductBill', 9, 'Checker', '审核人编号', 'Chhs_LiquidProductMain', 'False', 'False'),
	('Chhs_LiquidProductBill', 10, 'CheckerName', '审核人', 'Chhs_LiquidProductMain', 'False', 'True'),
	('Chhs_LiquidProductBill', 11, 'CheckDate', '审核日期', 'Chhs_LiquidProductMain', 'False', 'True'),
	('Chhs_LiquidProductBill', 20, 'MaterialCode', '物料编号', 'Chhs_LiquidProductDetail', 'True', 'True'),
	('Chhs_LiquidProductBill', 21, 'MaterialName', '物料名称', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 22, 'UnitName', '单位', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 23, 'MaterialAreaCode', '货区编号', 'Chhs_LiquidProductDetail', 'False', 'False'),
	('Chhs_LiquidProductBill', 24, 'MaterialAreaName', '货区', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 25, 'ProductNumber', '批号', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 26, 'PackageCode', '包装编号', 'Chhs_LiquidProductDetail', 'False', 'False'),
	('Chhs_LiquidProductBill', 27, 'PackageName', '包装形式', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 28, 'GradeCode', '等级编号', 'Chhs_LiquidProductDetail', 'False', 'False'),
	('Chhs_LiquidProductBill', 29, 'GradeName', '等级', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 30, 'FactInQuantity', '实收数量', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 31, 'FactPrice', '实际单价', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 32, 'FactInMoney', '实际金额', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 33, 'PlanPrice', '计划单价', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 34, 'PlanMoney', '计划金额', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 35, 'AssiUnitCode', '换算单位编号', 'Chhs_LiquidProductDetail', 'False', 'False'),
	('Chhs_LiquidProductBill', 36, 'AssiUnitName', '换算单位', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 37, 'ConverRate', '换算率', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 38, 'AssiQuantity', '换算数量', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 39, 'ProductDate', '生产日期', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 40, 'ValidityDay', '有效天数', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 41, 'InValidityDate', '效期至', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 42, 'BaseConcentration', '基准浓度', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 43, 'Concentration', '浓度', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 44, 'Volume', '剂量', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 45, 'Proportion', '比例', 'Chhs_LiquidProductDetail', 'False', 'True'),
	('Chhs_LiquidProductBill', 46, 'IsFloat', '浮动换算', 'Chhs_LiquidProductDetail', 'False', 'False'),
	('Chhs_LiquidProductBill', 47, 'IsBatchManage', '批号管理', 'Chhs_LiquidProductDetail', 'False', 'False'),
	('Chhs_LiquidProductBill', 48, 'IsPackageManage', '包装管理', 'Chhs_LiquidProductDetail', 'False', 'False'),
	('Chhs_LiquidProductBill', 49, 'IsGradeManage', '等级管理', 'Chhs_LiquidProductDetail', 'False', 'False'),
	('Chhs_LiquidProductBill', 50, 'DefaultWareHouseCode', '默认仓库', 'Chhs_LiquidProductDetail', 'False', 'False');
UPDATE InputTextStyles SET LookupSql = CASE ObjectCode
	WHEN 'WareHouseCode' THEN 'SELECT WareHouseCode, WareHouseName, IsMaterialAreaManage FROM WareHouse WHERE WareHouseCode=@Value'
	WHEN 'MaterialCode' THEN 'SELECT * FROM MaterialView WHERE MaterialCode=@Value'
	WHEN 'MaterialAreaName' THEN 'SELECT MaterialAreaCode, MaterialAreaName FROM MaterialArea WHERE (MaterialAreaCode=@Value OR MaterialAreaName=@Value) AND WareHouseCode=@WareHouseCode'
	WHEN 'PackageName' THEN 'SELECT PackageCode, PackageName FROM Package WHERE PackageCode=@Value OR PackageName=@Value'
	WHEN 'GradeName' THEN 'SELECT GradeCode, GradeName FROM Grade WHERE GradeCode=@Value OR GradeName=@Value'
	WHEN 'AssiUnitName' THEN 'SELECT UnitCode AS AssiUnitCode, UnitName AS AssiUnitName FROM Unit WHERE UnitCode=@Value OR UnitName=@Value'
	ELSE '' END;

-- 服务器操作：按Sort执行；TableName为传入数据中的表时逐行执行，SELECT的结果以TableName返回
CREATE TABLE ServerOperation (OperationCode TEXT, Sort INTEGER, TableName TEXT, SqlText TEXT);
INSERT INTO ServerOperation VALUES
	('Chhs_LiquidProductBill_Insert', 1, 'Chhs_LiquidProductMain', 'INSERT INTO Chhs_LiquidProductMain (InOutMainID, InOutCode, BillDate, WareHouseCode, ApplyIOCode, Remark) VALUES (@InOutMainID, @InOutCode, @BillDate, @WareHouseCode, @ApplyIOCode, @Remark)'),
	('Chhs_LiquidProductBill_Insert', 2, 'Chhs_LiquidProductDetail', 'INSERT INTO Chhs_LiquidProductDetail VALUES (@InOutMainID, @MaterialCode, @MaterialAreaCode, @ProductNumber, @PackageCode, @GradeCode, @FactInQuantity, @FactPrice, @FactInMoney, @PlanPrice, @PlanMoney, @AssiUnitCode, @ConverRate, @AssiQuantity, @ProductDate, @InValidityDate, @Concentration, @Volume, @Proportion)'),
	('Chhs_LiquidProductBill_Update', 1, 'Chhs_LiquidProductMain', 'UPDATE Chhs_LiquidProductMain SET InOutCode=@InOutCode, BillDate=@BillDate, WareHouseCode=@WareHouseCode, ApplyIOCode=@ApplyIOCode, Remark=@Remark WHERE InOutMainID=@InOutMainID'),
	('Chhs_LiquidProductBill_Update', 2, 'Chhs_LiquidProductMain', 'DELETE FROM Chhs_LiquidProductDetail WHERE InOutMainID=@InOutMainID'),
	('Chhs_LiquidProductBill_Delete', 1, '', 'DELETE FROM Chhs_LiquidProductDetail WHERE InOutMainID=@InOutMainID'),
	('Chhs_LiquidProductBill_Delete', 2, '', 'DELETE FROM Chhs_LiquidProductMain WHERE InOutMainID=@InOutMainID'),
	('Chhs_LiquidProductBill_QueryOne', 1, 'Chhs_LiquidProductMain', 'SELECT m.*, w.WareHouseName, w.IsMaterialAreaManage, u.UserName AS CheckerName FROM Chhs_LiquidProductMain m
		LEFT JOIN WareHouse w ON w.WareHouseCode=m.WareHouseCode LEFT JOIN Users u ON u.UserCode=m.Checker WHERE m.InOutMainID=@InOutMainID'),
	('Chhs_LiquidProductBill_QueryOne', 2, 'Chhs_LiquidProductDetail', 'SELECT d.*, v.MaterialName, v.UnitName, v.IsFloat, v.IsBatchManage, v.IsPackageManage, v.IsGradeManage, v.ValidityDay, v.DefaultWareHouseCode, v.BaseConcentration,
		a.MaterialAreaName, p.PackageName, g.GradeName, u.UnitName AS AssiUnitName FROM Chhs_LiquidProductDetail d LEFT JOIN MaterialView v ON v.MaterialCode=d.MaterialCode
		LEFT JOIN MaterialArea a ON a.MaterialAreaCode=d.MaterialAreaCode LEFT JOIN Package p ON p.PackageCode=d.PackageCode LEFT JOIN Grade g ON g.GradeCode=d.GradeCode
		LEFT JOIN Unit u ON u.UnitCode=d.AssiUnitCode WHERE d.InOutMainID=@InOutMainID ORDER BY d.rowid'),
	('Chhs_LiquidProductBill_Check', 1, '', 'UPDATE Chhs_LiquidProductMain SET Checker=@Checker, CheckDate=@CheckDate WHERE InOutMainID=@InOutMainID'),
	('Chhs_LiquidProductBill_AbandonCheck', 1, '', 'UPDATE Chhs_LiquidProductMain SET Checker=NULL, CheckDate=NULL WHERE InOutMainID=@InOutMainID'),
	('GetBillIdCode', 1, '', 'UPDATE BillNumber SET LastID=LastID+1 WHERE NumberCode=@NumberCode'),
	('GetBillIdCode', 2, 'BillNumber', 'SELECT Prefix, LastID FROM BillNumber WHERE NumberCode=@NumberCode');
INSERT INTO ServerOperation SELECT 'Chhs_LiquidProductBill_Update', 3, TableName, SqlText FROM ServerOperation WHERE OperationCode = 'Chhs_LiquidProductBill_Insert' AND Sort = 2;
