-- Stand-in company database for the SAP Business One client and DI API stand-in: the tables and
-- columns that the add-on's queries and the stand-in's writes use, with sample rows for every job.
CREATE TABLE "OCRD" ("CardCode" TEXT PRIMARY KEY, "CardName" TEXT, "CardType" TEXT, "LicTradNum" TEXT);
INSERT INTO "OCRD" VALUES
 ('C20100001', 'Transportes Andinos SAC', 'C', '20100012345'),
 ('C10456789', 'Juan Perez Rojas', 'C', '45678912'),
 ('C10777777', 'Maria Quispe Huaman', 'C', '41234567'),
 ('P20500001', 'Importadora del Sur SAC', 'S', '20500011111');

CREATE TABLE "OSLP" ("SlpCode" INTEGER PRIMARY KEY, "SlpName" TEXT);
INSERT INTO "OSLP" VALUES (1, 'Carlos Vega');
CREATE TABLE "OSCO" ("originID" INTEGER PRIMARY KEY, "Name" TEXT);
INSERT INTO "OSCO" VALUES (2, 'Tienda Miraflores');
CREATE TABLE "@SELVOLIN_MCOLOR" ("Code" TEXT PRIMARY KEY, "Name" TEXT);
INSERT INTO "@SELVOLIN_MCOLOR" VALUES ('RJ', 'Rojo'), ('NG', 'Negro');
CREATE TABLE "UFD1" ("TableID" TEXT, "FieldID" INTEGER, "FldValue" TEXT, "Descr" TEXT);
INSERT INTO "UFD1" VALUES ('OSRN', 4, 'ALM', 'Almacen central');

CREATE TABLE "OITB" ("ItmsGrpCod" INTEGER PRIMARY KEY, "ItmsGrpNam" TEXT, "U_SYP_SALAUTO" TEXT);
INSERT INTO "OITB" VALUES (100, 'Vehiculos', 'N'), (101, 'Accesorios', 'Y'), (102, 'Lubricantes', NULL);
CREATE TABLE "OITM" ("ItemCode" TEXT PRIMARY KEY, "ItemName" TEXT, "ItmsGrpCod" INTEGER);
INSERT INTO "OITM" VALUES ('MOTO110', 'Motocicleta 110cc', 100), ('MOTO150', 'Motocicleta 150cc', 100),
 ('REP001', 'Casco integral', 101), ('REP002', 'Aceite 20W50', 102);

-- Serial numbers, their inventory log and the customer equipment cards.
CREATE TABLE "OSRN" ("ItemCode" TEXT, "SysNumber" INTEGER, "DistNumber" TEXT, "MnfSerial" TEXT, "U_SELVOLIN_UBICACION" TEXT);
INSERT INTO "OSRN" VALUES ('MOTO110', 1, 'SER001', 'PLK-101', 'ALM'), ('MOTO110', 2, 'SER002', 'PLK-102', NULL),
 ('MOTO110', 3, 'SER006', 'PLK-106', NULL), ('MOTO150', 1, 'SER003', 'PLK-103', 'ALM'), ('MOTO150', 2, 'SER004', 'PLK-104', NULL),
 ('MOTO150', 3, 'SER005', 'PLK-105', NULL), ('MOTO150', 4, 'SER007', 'PLK-107', NULL);
CREATE TABLE "OITL" ("LogEntry" INTEGER PRIMARY KEY, "ItemCode" TEXT, "ApplyEntry" INTEGER, "ApplyType" INTEGER, "ManagedBy" INTEGER);
INSERT INTO "OITL" VALUES (1, 'MOTO110', 1, 13, 10000045), (2, 'MOTO150', 2, 13, 10000045), (3, 'MOTO150', 3, 13, 10000045),
 (4, 'MOTO110', 4, 13, 10000045), (5, 'MOTO110', 5, 13, 10000045), (6, 'MOTO150', 6, 13, 10000045);
CREATE TABLE "ITL1" ("LogEntry" INTEGER, "ItemCode" TEXT, "SysNumber" INTEGER);
INSERT INTO "ITL1" VALUES (1, 'MOTO110', 1), (2, 'MOTO150', 1), (3, 'MOTO150', 2), (3, 'MOTO150', 3),
 (4, 'MOTO110', 2), (5, 'MOTO110', 3), (6, 'MOTO150', 4);
CREATE TABLE "OINS" ("insID" INTEGER PRIMARY KEY, "internalSN" TEXT, "itemCode" TEXT, "CustomerCode" TEXT, "U_SELVOLIN_NROFILE" TEXT);
INSERT INTO "OINS" VALUES (1, 'SER001', 'MOTO110', NULL, NULL), (2, 'SER002', 'MOTO110', NULL, NULL), (3, 'SER003', 'MOTO150', NULL, NULL),
 (4, 'SER004', 'MOTO150', NULL, NULL), (5, 'SER005', 'MOTO150', NULL, NULL), (6, 'SER006', 'MOTO110', 'C20100001', 'FL-1005'),
 (7, 'SER007', 'MOTO150', NULL, NULL);

-- Documents: headers and lines share one column set per kind.
CREATE TABLE "OINV" ("DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER, "ObjType" INTEGER DEFAULT 13, "DocType" INTEGER,
 "CardCode" TEXT, "CardName" TEXT, "NumAtCard" TEXT, "DocDate" TEXT, "DocDueDate" TEXT, "TaxDate" TEXT, "DocCur" TEXT, "DocRate" REAL,
 "DocTotal" REAL DEFAULT 0, "DocTotalFC" REAL DEFAULT 0, "PaidToDate" REAL DEFAULT 0, "PaidFC" REAL DEFAULT 0, "SlpCode" INTEGER,
 "isIns" TEXT DEFAULT 'N', "CANCELED" TEXT DEFAULT 'N', "U_SELVOLIN_NROFILE" TEXT, "U_SELVOLIN_LLAMADASER" TEXT,
 "U_SELVOLIN_CCTIENDA" TEXT, "U_SELVOLIN_COLOR" TEXT, "U_SELVOLIN_CAMPANA" TEXT);
-- Instalment invoices: 1 paid, 2 unpaid, 3 paid with two serials, 4 cancelled, 5 processed, 6 without a file number.
INSERT INTO "OINV" ("DocEntry", "DocNum", "CardCode", "CardName", "NumAtCard", "DocDate", "DocDueDate", "TaxDate", "DocCur",
 "DocTotal", "PaidToDate", "SlpCode", "isIns", "CANCELED", "U_SELVOLIN_NROFILE", "U_SELVOLIN_LLAMADASER", "U_SELVOLIN_CCTIENDA",
 "U_SELVOLIN_COLOR", "U_SELVOLIN_CAMPANA") VALUES
 (1, 1, 'C20100001', 'Transportes Andinos SAC', 'F001-101', '2026-11-02', '2026-12-02', '2026-11-02', 'PEN', 5000, 5000, 1, 'Y', 'N', 'FL-1001', NULL, 'Tienda Miraflores', 'RJ', 'Verano'),
 (2, 2, 'C20100001', 'Transportes Andinos SAC', 'F001-102', '2026-11-03', '2026-12-03', '2026-11-03', 'PEN', 6000, 2000, 1, 'Y', 'N', 'FL-1002', NULL, NULL, 'NG', NULL),
 (3, 3, 'C10777777', 'Maria Quispe Huaman', 'F001-103', '2026-11-04', '2026-12-04', '2026-11-04', 'PEN', 4500, 4500, NULL, 'Y', 'N', 'FL-1003', '', NULL, NULL, NULL),
 (4, 4, 'C20100001', 'Transportes Andinos SAC', 'F001-104', '2026-11-05', '2026-12-05', '2026-11-05', 'PEN', 5000, 5000, 1, 'Y', 'Y', 'FL-1004', NULL, NULL, NULL, NULL),
 (5, 5, 'C20100001', 'Transportes Andinos SAC', 'F001-105', '2026-11-06', '2026-12-06', '2026-11-06', 'PEN', 5000, 5000, 1, 'Y', 'N', 'FL-1005', '1', NULL, NULL, NULL),
 (6, 6, 'C10456789', 'Juan Perez Rojas', 'F001-106', '2026-11-07', '2026-12-07', '2026-11-07', 'PEN', 4000, 4000, NULL, 'Y', 'N', NULL, NULL, NULL, NULL, NULL);
CREATE TABLE "INV1" ("DocEntry" INTEGER, "LineNum" INTEGER, "ObjType" INTEGER, "ItemCode" TEXT, "Dscription" TEXT, "Quantity" REAL,
 "WhsCode" TEXT, "LineTotal" REAL, "AcctCode" TEXT, "TaxCode" TEXT, "OcrCode" TEXT, "OcrCode2" TEXT, "OcrCode3" TEXT, "OcrCode4" TEXT,
 "OcrCode5" TEXT, "Project" TEXT, "BaseEntry" INTEGER, "BaseType" INTEGER, "BaseLine" INTEGER, "LineStatus" TEXT);
INSERT INTO "INV1" ("DocEntry", "LineNum", "ObjType", "ItemCode", "Dscription", "Quantity", "LineTotal", "LineStatus") VALUES
 (1, 0, 13, 'MOTO110', 'Motocicleta 110cc', 1, 5000, 'O'), (2, 0, 13, 'MOTO150', 'Motocicleta 150cc', 1, 6000, 'O'),
 (3, 0, 13, 'MOTO150', 'Motocicleta 150cc', 2, 4500, 'O'), (4, 0, 13, 'MOTO110', 'Motocicleta 110cc', 1, 5000, 'O'),
 (5, 0, 13, 'MOTO110', 'Motocicleta 110cc', 1, 5000, 'O'), (6, 0, 13, 'MOTO150', 'Motocicleta 150cc', 1, 4000, 'O');

CREATE TABLE "OSCL" ("callID" INTEGER PRIMARY KEY, "Subject" TEXT, "CustomerCode" TEXT, "ManufacturerSerialNum" TEXT,
 "InternalSerialNum" TEXT, "ItemCode" TEXT, "Status" INTEGER, "AssigneeCode" INTEGER, "Origin" INTEGER, "ProblemType" INTEGER,
 "ProblemSubType" INTEGER, "CallType" INTEGER, "U_SELVOLIN_TIPOOTP" TEXT, "U_SELVOLIN_KIMING" TEXT, "U_SELVOLIN_NROFILE" TEXT,
 "U_SELVOLIN_NROSINIESTRO" TEXT, "U_SELVOLIN_NROPOLIZA" TEXT);
INSERT INTO "OSCL" ("callID", "Subject", "CustomerCode", "InternalSerialNum", "ItemCode", "U_SELVOLIN_NROFILE") VALUES
 (1, 'Acondicionamiento Nro. Serie: SER006', 'C20100001', 'SER006', 'MOTO110', 'FL-1005');
CREATE TABLE "SCL_EXPENSES" ("callID" INTEGER, "DocEntry" INTEGER, "DocumentType" INTEGER, "DocumentNumber" INTEGER);
INSERT INTO "SCL_EXPENSES" VALUES (1, 5, 13, 5);

-- Incoming payments: RCT2.DocNum is the payment, RCT2.DocEntry the invoice it pays.
CREATE TABLE "ORCT" ("DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER, "DocTypte" INTEGER, "CardCode" TEXT, "DocCur" TEXT,
 "DocRate" REAL, "TransferAccount" TEXT, "TransferSum" REAL, "DocDate" TEXT, "TaxDate" TEXT, "TransferDate" TEXT, "Reference1" TEXT,
 "Reference2" TEXT, "JournalRemarks" TEXT, "Remarks" TEXT, "CounterReference" TEXT);
INSERT INTO "ORCT" ("DocEntry", "DocNum", "CardCode", "DocCur", "TransferSum", "DocDate") VALUES
 (1, 1, 'C20100001', 'PEN', 7000, '2026-11-20'), (2, 2, 'C10777777', 'PEN', 4500, '2026-11-21');
CREATE TABLE "RCT2" ("DocNum" INTEGER, "DocEntry" INTEGER, "InvType" INTEGER, "DocLine" INTEGER, "SumApplied" REAL, "AppliedFC" REAL);
INSERT INTO "RCT2" VALUES (1, 1, 13, 0, 5000, 0), (1, 2, 13, 0, 2000, 0), (2, 3, 13, 0, 4500, 0);

-- Sales order 1 and purchase order 1 with open lines; line 2 of each is closed.
CREATE TABLE "ORDR" ("DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER, "ObjType" INTEGER, "CardCode" TEXT, "DocDate" TEXT, "DocCur" TEXT, "DocTotal" REAL);
INSERT INTO "ORDR" VALUES (1, 1, 17, 'C10456789', '2026-12-01', 'PEN', 3300.02);
CREATE TABLE "RDR1" ("DocEntry" INTEGER, "LineNum" INTEGER, "ObjType" INTEGER, "Dscription" TEXT, "LineTotal" REAL, "AcctCode" TEXT,
 "TaxCode" TEXT, "LineStatus" TEXT);
INSERT INTO "RDR1" VALUES (1, 0, 17, 'Servicio de mantenimiento', 1000, '7041010001', 'EXO', 'O'),
 (1, 1, 17, 'Servicio de pintura', 2000.02, '7041010001', 'EXO', 'O'), (1, 2, 17, 'Servicio de lavado', 300, '7041010001', 'EXO', 'C');
CREATE TABLE "OPOR" ("DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER, "ObjType" INTEGER, "CardCode" TEXT, "DocDate" TEXT, "DocCur" TEXT, "DocTotal" REAL);
INSERT INTO "OPOR" VALUES (1, 1, 22, 'P20500001', '2026-12-01', 'PEN', 610);
CREATE TABLE "POR1" ("DocEntry" INTEGER, "LineNum" INTEGER, "ObjType" INTEGER, "Dscription" TEXT, "LineTotal" REAL, "AcctCode" TEXT,
 "TaxCode" TEXT, "LineStatus" TEXT, "U_SYP_MIGRAR" TEXT);
INSERT INTO "POR1" VALUES (1, 0, 22, 'Flete', 350, '6311010001', 'IGV', 'O', 'Y'), (1, 1, 22, 'Seguro', 120, '6311010002', 'IGV', 'O', 'N'),
 (1, 2, 22, 'Almacenaje', 60, '6311010003', 'IGV', 'C', 'Y'), (1, 3, 22, 'Estiba', 80, '6311010004', 'IGV', 'O', 'Y');
CREATE TABLE "OPDN" ("DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER, "ObjType" INTEGER, "DocType" INTEGER, "CardCode" TEXT,
 "DocDate" TEXT, "DocDueDate" TEXT, "TaxDate" TEXT, "DocCur" TEXT, "DocRate" REAL, "DocTotal" REAL);
CREATE TABLE "PDN1" AS SELECT * FROM "INV1" WHERE 0;
CREATE TABLE "OIGE" ("DocEntry" INTEGER PRIMARY KEY, "DocNum" INTEGER, "ObjType" INTEGER, "DocDate" TEXT, "TaxDate" TEXT,
 "DocTotal" REAL, "U_SYP_MDMT" TEXT, "U_SYP_TPOSALME" TEXT, "U_SYP_ALMACENERO" TEXT, "U_SYP_SOLICITANTE" TEXT, "U_SYP_REQBASE" TEXT);
CREATE TABLE "IGE1" AS SELECT * FROM "INV1" WHERE 0;

-- SYP localisation tables: document types and series, service accounts by customer, goods-issue types.
CREATE TABLE "@SYP_TPODOC" ("Code" TEXT PRIMARY KEY, "Name" TEXT, "U_SYP_TDDD" TEXT);
INSERT INTO "@SYP_TPODOC" VALUES ('01', '01', 'Factura'), ('03', '03', 'Boleta de venta'), ('07', '07', 'Nota de credito');
CREATE TABLE "@SYP_NUMDOC" ("Code" TEXT PRIMARY KEY, "Name" TEXT, "U_SYP_NDTD" TEXT, "U_SYP_NDSD" TEXT);
INSERT INTO "@SYP_NUMDOC" VALUES ('1', '1', '01', 'F001'), ('2', '2', '01', 'F002'), ('3', '3', '03', 'B001');
CREATE TABLE "@SYP_CONFBA" ("Code" TEXT PRIMARY KEY, "Name" TEXT, "U_SYP_DESC" TEXT, "U_SYP_ACCTCODE" TEXT);
INSERT INTO "@SYP_CONFBA" VALUES ('1', 'C10456789', 'Mantenimiento', '7041010001');
CREATE TABLE "@SYP_OTSM" ("Code" TEXT PRIMARY KEY, "Name" TEXT, "U_Cuenta" TEXT);
INSERT INTO "@SYP_OTSM" VALUES ('00', 'Consumo interno', '6591010001');
