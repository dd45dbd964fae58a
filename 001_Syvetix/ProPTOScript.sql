-- Professional PTO: the add-on's tables, views and stored procedures for one GP company database.
-- PickDB.SetupDb runs it batch by batch (each batch ends with a line "go"); running it again keeps
-- the tables and their data and recreates the views and procedures.

-- Settings, one row per name; positional inserts use (name, val)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptosettings' AND xtype = 'U')
CREATE TABLE ptosettings (name varchar(50) NOT NULL, val varchar(255) NULL)
go
INSERT INTO ptosettings (name, val) SELECT x.name, x.val FROM (
SELECT 'ApplyCarry' AS name, 'Before' AS val UNION ALL SELECT 'ApplyMaximum', 'After' UNION ALL
SELECT 'SkipNonCap', 'False' UNION ALL SELECT 'ReduceCards', 'True' UNION ALL SELECT 'AdvancedLogging', 'False'
) x WHERE x.name NOT IN (SELECT name FROM ptosettings)
go
-- PTO types; a type is in use when its description is not empty
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptotypes' AND xtype = 'U')
CREATE TABLE ptotypes (typeid varchar(10) NOT NULL, description varchar(180) NULL, displayname varchar(50) NULL,
 maxresetdateid varchar(15) NULL, maxresetcustomdate datetime NULL, maxexpstartdateid varchar(15) NOT NULL,
 maxexpcustomdate datetime NULL, carryoverexpstartdateid varchar(15) NOT NULL, carryoverexpcustomdate datetime NULL)
go
INSERT INTO ptotypes (typeid, description, displayname, maxexpstartdateid, carryoverexpstartdateid)
SELECT x.typeid, x.description, x.displayname, 'HIRE', 'HIRE' FROM (
SELECT 'VAC' AS typeid, 'Vacation' AS description, 'Vacation' AS displayname UNION ALL SELECT 'SICK', 'Sick', 'Sick' UNION ALL
SELECT 'PER', 'Personal', 'Personal' UNION ALL SELECT 'FAM', 'Family', 'Family' UNION ALL SELECT 'FML', 'FMLA', 'FMLA' UNION ALL
SELECT 'EDU', 'Education', 'Education' UNION ALL SELECT 'c1', '', 'Custom 1' UNION ALL SELECT 'c2', '', 'Custom 2' UNION ALL
SELECT 'c3', '', 'Custom 3') x WHERE UPPER(x.typeid) NOT IN (SELECT UPPER(typeid) FROM ptotypes)
go
-- Date ids offered for start/end/max/carry dates (custom HR dates are added by the client)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptodates' AND xtype = 'U')
CREATE TABLE ptodates (dateid varchar(15) NOT NULL, datetext varchar(100) NULL, isstartdate bit NULL, isenddate bit NULL)
go
INSERT INTO ptodates (dateid, datetext, isstartdate, isenddate) SELECT x.dateid, x.datetext, 1, 1 FROM (
SELECT 'NONE' AS dateid, 'None' AS datetext UNION ALL SELECT 'HIRE', 'Hire Date' UNION ALL
SELECT 'ADJHIR', 'Adjusted Hire Date' UNION ALL SELECT 'ADJHIRE', 'Adjusted Hire Date' UNION ALL
SELECT 'CALYR', 'Calendar Year' UNION ALL SELECT 'HIRANN', 'Hire Date Anniversary' UNION ALL
SELECT 'ADJANN', 'Adjusted Hire Date Anniversary' UNION ALL SELECT 'CUSTOM', 'Custom Date' UNION ALL
SELECT 'CUSTANN', 'Custom Date Anniversary' UNION ALL SELECT 'SEN', 'HR Seniority Date' UNION ALL
SELECT 'UNSEN', 'Union Seniority Date' UNION ALL SELECT 'BIRTH', 'Birth Date' UNION ALL SELECT 'BRTANN', 'Birthday'
) x WHERE x.dateid NOT IN (SELECT dateid FROM ptodates)
go
-- Time spans and rates named by schedules
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptotimespans' AND xtype = 'U')
CREATE TABLE ptotimespans (spanid varchar(10) NOT NULL, spantext varchar(50) NULL)
go
INSERT INTO ptotimespans (spanid, spantext) SELECT x.spanid, x.spantext FROM (
SELECT 'HOURS' AS spanid, 'Hours' AS spantext UNION ALL SELECT 'DAYS', 'Days' UNION ALL SELECT 'WEEKS', 'Weeks' UNION ALL
SELECT 'MONEND', 'Month Ends' UNION ALL SELECT 'MONXPS', 'Monthiversaries' UNION ALL SELECT 'YEARS', 'Years' UNION ALL
SELECT 'AVGWKS', 'Average Weeks' UNION ALL SELECT 'SCHWKS', 'Scheduled Weeks'
) x WHERE x.spanid NOT IN (SELECT spanid FROM ptotimespans)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptotimerates' AND xtype = 'U')
CREATE TABLE ptotimerates (rateid varchar(10) NOT NULL, ratetext varchar(50) NULL)
go
INSERT INTO ptotimerates (rateid, ratetext) SELECT x.rateid, x.ratetext FROM (
SELECT 'DPW' AS rateid, 'Days/Week' AS ratetext UNION ALL SELECT 'DPY', 'Days/Year' UNION ALL SELECT 'HPD', 'Hours/Day' UNION ALL
SELECT 'HPW', 'Hours/Week' UNION ALL SELECT 'WPY', 'Weeks/Year' UNION ALL SELECT 'HPY', 'Hours/Year' UNION ALL SELECT 'HPL', 'Hours/Life'
) x WHERE x.rateid NOT IN (SELECT rateid FROM ptotimerates)
go
-- PTO codes (one code accrues into one type) and their schedules
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptocodes' AND xtype = 'U')
CREATE TABLE ptocodes (codeid varchar(6) NOT NULL, description varchar(180) NULL, typeid varchar(10) NULL,
 ruletypeid varchar(10) NULL, startdateid varchar(15) NULL, startmodifier int NULL, usestartmodifier int NULL,
 hoursperday decimal(19,5) NULL, isincremental bit NOT NULL DEFAULT 0, customstartdate datetime NULL,
 startdateinstance decimal(19,5) NULL, enddateid varchar(15) NULL, customenddate datetime NULL,
 enddateinstance decimal(19,5) NULL, future1 varchar(20) NULL, prorateminimum varchar(20) NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoschedules' AND xtype = 'U')
CREATE TABLE ptoschedules (codeid varchar(6) NOT NULL, scheduleid varchar(50) NOT NULL, ruletypeid varchar(10) NULL,
 ruleamount1 decimal(19,5) NOT NULL DEFAULT 0, ruleamount2 decimal(19,5) NOT NULL DEFAULT 0, ruleamount3 decimal(19,5) NOT NULL DEFAULT 0,
 rulespan1 varchar(10) NULL, rulerate1 varchar(10) NULL, rulespan2 varchar(10) NULL, rulerate2 varchar(10) NULL,
 earnamount1 decimal(19,5) NOT NULL DEFAULT 0, earnamount2 decimal(19,5) NOT NULL DEFAULT 0, earnspan1 varchar(10) NULL, earnspan2 varchar(10) NULL)
go
-- Code associations: earning pay codes, employees, classes, employment types, exclusions, first grant
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoeligibleworkcodes' AND xtype = 'U')
CREATE TABLE ptoeligibleworkcodes (ptocodeid varchar(6) NOT NULL, workcode varchar(15) NOT NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoempcodes' AND xtype = 'U')
CREATE TABLE ptoempcodes (empid varchar(15) NOT NULL, codeid varchar(6) NOT NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoempclasscodes' AND xtype = 'U')
CREATE TABLE ptoempclasscodes (empclassid varchar(15) NOT NULL, codeid varchar(6) NOT NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoemptypecodes' AND xtype = 'U')
CREATE TABLE ptoemptypecodes (emptypeid int NOT NULL, codeid varchar(6) NOT NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoexcludedemps' AND xtype = 'U')
CREATE TABLE ptoexcludedemps (codeid varchar(6) NOT NULL, empid varchar(15) NOT NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoinitaccrue' AND xtype = 'U')
CREATE TABLE ptoinitaccrue (ptocodeid varchar(6) NOT NULL, unit decimal(19,5) NOT NULL, span varchar(10) NOT NULL, hours decimal(19,5) NOT NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoupdateoptions' AND xtype = 'U')
CREATE TABLE ptoupdateoptions (ptocodeid varchar(6) NOT NULL, updateoption varchar(30) NOT NULL)
go
-- Per type: pay codes that use it, maximum and carry-over brackets by years of experience
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptousagecodes' AND xtype = 'U')
CREATE TABLE ptousagecodes (workcode varchar(15) NOT NULL, ptotypeid varchar(10) NOT NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptomaxes' AND xtype = 'U')
CREATE TABLE ptomaxes (ptotypeid varchar(10) NOT NULL, empclassid varchar(15) NOT NULL, begyear int NOT NULL, endyear int NOT NULL, [max] float NOT NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptocarries' AND xtype = 'U')
CREATE TABLE ptocarries (ptotypeid varchar(10) NOT NULL, empclassid varchar(15) NOT NULL, begyear int NOT NULL, endyear int NOT NULL,
 carryoverdateid varchar(15) NOT NULL, carryovermax float NOT NULL, carryovermaxtype char(1) NOT NULL)
go
-- Imported hours (12 columns in this order: INSERT ... SELECT without a column list)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptocapture' AND xtype = 'U')
CREATE TABLE ptocapture (employeeid varchar(15) NOT NULL, employeeclassid varchar(15) NULL, emptypeid int NULL,
 workcode varchar(15) NOT NULL, startdate datetime NULL, adjustedstartdate datetime NULL, daysworked decimal(19,5) NOT NULL,
 weeksworked decimal(19,5) NOT NULL, hours decimal(19,5) NOT NULL, transstartdate datetime NULL, transenddate datetime NULL, updated int NULL)
go
-- Committed (PTOEMPAV) and pending (PTOTEMP) balances, one column per type
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PTOEMPAV' AND xtype = 'U')
CREATE TABLE PTOEMPAV (EMPLOYID varchar(15) NOT NULL, VAC decimal(19,5) NOT NULL DEFAULT 0, SICK decimal(19,5) NOT NULL DEFAULT 0,
 PER decimal(19,5) NOT NULL DEFAULT 0, FAM decimal(19,5) NOT NULL DEFAULT 0, FML decimal(19,5) NOT NULL DEFAULT 0,
 EDU decimal(19,5) NOT NULL DEFAULT 0, c1 decimal(19,5) NOT NULL DEFAULT 0, c2 decimal(19,5) NOT NULL DEFAULT 0, c3 decimal(19,5) NOT NULL DEFAULT 0)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PTOTEMP' AND xtype = 'U')
CREATE TABLE PTOTEMP (EMPLOYID varchar(15) NOT NULL, VAC decimal(19,5) NOT NULL DEFAULT 0, SICK decimal(19,5) NOT NULL DEFAULT 0,
 PER decimal(19,5) NOT NULL DEFAULT 0, FAM decimal(19,5) NOT NULL DEFAULT 0, FML decimal(19,5) NOT NULL DEFAULT 0,
 EDU decimal(19,5) NOT NULL DEFAULT 0, c1 decimal(19,5) NOT NULL DEFAULT 0, c2 decimal(19,5) NOT NULL DEFAULT 0, c3 decimal(19,5) NOT NULL DEFAULT 0)
go
-- Committed and pending transactions: hours is the signed change, *balance the value after the row
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptotransactionhistory' AND xtype = 'U')
CREATE TABLE ptotransactionhistory (transactionid int IDENTITY(1,1) NOT NULL, transtype varchar(20) NOT NULL, transdate datetime NOT NULL,
 empid varchar(15) NOT NULL, ptotypeid varchar(10) NULL, ptocodeid varchar(15) NULL, ptoscheduleid varchar(50) NULL, workcode varchar(15) NULL,
 amountpaid decimal(19,5) NULL, hours decimal(19,5) NOT NULL DEFAULT 0, days decimal(19,5) NOT NULL DEFAULT 0, weeks decimal(19,5) NOT NULL DEFAULT 0,
 hoursbalance decimal(19,5) NOT NULL DEFAULT 0, daysbalance decimal(19,5) NOT NULL DEFAULT 0, weeksbalance decimal(19,5) NOT NULL DEFAULT 0, userid varchar(15) NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptotemptransactionhistory' AND xtype = 'U')
CREATE TABLE ptotemptransactionhistory (transactionid int IDENTITY(1,1) NOT NULL, transtype varchar(20) NOT NULL, transdate datetime NOT NULL,
 empid varchar(15) NOT NULL, ptotypeid varchar(10) NULL, ptocodeid varchar(15) NULL, ptoscheduleid varchar(50) NULL, workcode varchar(15) NULL,
 amountpaid decimal(19,5) NULL, hours decimal(19,5) NOT NULL DEFAULT 0, days decimal(19,5) NOT NULL DEFAULT 0, weeks decimal(19,5) NOT NULL DEFAULT 0,
 hoursbalance decimal(19,5) NOT NULL DEFAULT 0, daysbalance decimal(19,5) NOT NULL DEFAULT 0, weeksbalance decimal(19,5) NOT NULL DEFAULT 0, userid varchar(15) NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoeditcomments' AND xtype = 'U')
CREATE TABLE ptoeditcomments (transactionid int NOT NULL, comment varchar(1000) NULL)
go
-- Hours worked toward a schedule but not yet turned into PTO; the calculation writes the pending copy
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptounusedtime' AND xtype = 'U')
CREATE TABLE ptounusedtime (empid varchar(15) NOT NULL, ptocodeid varchar(6) NOT NULL, ptoscheduleid varchar(50) NOT NULL,
 collectionstartdate datetime NULL, hoursworked decimal(19,5) NOT NULL DEFAULT 0, daysworked decimal(19,5) NOT NULL DEFAULT 0, weeksworked decimal(19,5) NOT NULL DEFAULT 0)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptotempunusedtime' AND xtype = 'U')
CREATE TABLE ptotempunusedtime (empid varchar(15) NOT NULL, ptocodeid varchar(6) NOT NULL, ptoscheduleid varchar(50) NOT NULL,
 collectionstartdate datetime NULL, hoursworked decimal(19,5) NOT NULL DEFAULT 0, daysworked decimal(19,5) NOT NULL DEFAULT 0, weeksworked decimal(19,5) NOT NULL DEFAULT 0)
go
-- Alerts from a calculation (pending) and committed ones
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptotempalerts' AND xtype = 'U')
CREATE TABLE ptotempalerts (alertid int IDENTITY(1,1) NOT NULL, title varchar(255) NULL, body varchar(4000) NULL, alertdate datetime NULL,
 importance varchar(20) NULL, exceptiontext text NULL, expdate datetime NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoalerts' AND xtype = 'U')
CREATE TABLE ptoalerts (alertid int IDENTITY(1,1) NOT NULL, title varchar(255) NULL, body varchar(4000) NULL, alertdate datetime NULL,
 importance varchar(20) NULL, exceptiontext text NULL, expdate datetime NULL)
go
-- Per-employee scratch values (d1/d2 hold flags, numbers or text), e-mail list, supervisor overrides, requests
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoempspecific' AND xtype = 'U')
CREATE TABLE ptoempspecific (empid varchar(15) NOT NULL, d1 sql_variant NULL, d2 sql_variant NULL, skipemail bit NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoemail' AND xtype = 'U')
CREATE TABLE ptoemail (empid varchar(15) NOT NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptosupervisoroverrides' AND xtype = 'U')
CREATE TABLE ptosupervisoroverrides (empid varchar(15) NOT NULL, supervisorid varchar(15) NOT NULL)
go
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptorequests' AND xtype = 'U')
CREATE TABLE ptorequests (PTORequestID int IDENTITY(1,1) NOT NULL, empid varchar(15) NOT NULL, ptotypeid varchar(10) NOT NULL,
 requestdate datetime NULL, startdate datetime NOT NULL, enddate datetime NOT NULL, hours decimal(19,5) NOT NULL, comment varchar(255) NULL,
 status varchar(20) NOT NULL, approvedby varchar(15) NULL, approvedate datetime NULL, includedby varchar(15) NULL, includedate datetime NULL)
go

-- Balances as rows (employee, type, hours): committed and pending
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptobalances') DROP VIEW ptobalances
go
CREATE VIEW ptobalances AS
SELECT EMPLOYID, 'VAC' AS typeid, VAC AS hours FROM PTOEMPAV UNION ALL SELECT EMPLOYID, 'SICK', SICK FROM PTOEMPAV UNION ALL
SELECT EMPLOYID, 'PER', PER FROM PTOEMPAV UNION ALL SELECT EMPLOYID, 'FAM', FAM FROM PTOEMPAV UNION ALL
SELECT EMPLOYID, 'FML', FML FROM PTOEMPAV UNION ALL SELECT EMPLOYID, 'EDU', EDU FROM PTOEMPAV UNION ALL
SELECT EMPLOYID, 'c1', c1 FROM PTOEMPAV UNION ALL SELECT EMPLOYID, 'c2', c2 FROM PTOEMPAV UNION ALL SELECT EMPLOYID, 'c3', c3 FROM PTOEMPAV
go
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptotempbalances') DROP VIEW ptotempbalances
go
CREATE VIEW ptotempbalances AS
SELECT EMPLOYID, 'VAC' AS typeid, VAC AS hours FROM PTOTEMP UNION ALL SELECT EMPLOYID, 'SICK', SICK FROM PTOTEMP UNION ALL
SELECT EMPLOYID, 'PER', PER FROM PTOTEMP UNION ALL SELECT EMPLOYID, 'FAM', FAM FROM PTOTEMP UNION ALL
SELECT EMPLOYID, 'FML', FML FROM PTOTEMP UNION ALL SELECT EMPLOYID, 'EDU', EDU FROM PTOTEMP UNION ALL
SELECT EMPLOYID, 'c1', c1 FROM PTOTEMP UNION ALL SELECT EMPLOYID, 'c2', c2 FROM PTOTEMP UNION ALL SELECT EMPLOYID, 'c3', c3 FROM PTOTEMP
go
-- Average hourly pay per employee from check history (for liability columns)
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoemprates') DROP VIEW ptoemprates
go
CREATE VIEW ptoemprates AS
SELECT EMPLOYID, CAST(CASE WHEN SUM(UNTSTOPY) = 0 THEN 0 ELSE SUM(UPRTRXAM) / SUM(UNTSTOPY) END AS decimal(19,5)) AS rate
FROM UPR30300 WHERE PYRLRTYP = 1 GROUP BY EMPLOYID
go

-- Import: rebuild ptocapture from the current payroll work lines (optionally one user's)
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoimportpayroll') DROP PROCEDURE ptoimportpayroll
go
CREATE PROCEDURE ptoimportpayroll @username varchar(15) = NULL AS
DELETE FROM ptocapture
INSERT INTO ptocapture (employeeid, employeeclassid, emptypeid, workcode, startdate, adjustedstartdate, daysworked, weeksworked, hours, transstartdate, transenddate, updated)
SELECT w.EMPLOYID, MAX(e.EMPLCLAS), MAX(e.EMPLOYMENTTYPE), w.PAYRCORD, MAX(e.STRTDATE), MAX(e.BENADJDATE),
 MAX(w.DAYSWRDK), MAX(w.WKSWRKD), SUM(w.UNTSTOPY), w.TRXBEGDT, w.TRXENDDT, 1
FROM UPR10203 w JOIN UPR00100 e ON e.EMPLOYID = w.EMPLOYID
WHERE @username IS NULL OR w.USERID = @username
GROUP BY w.EMPLOYID, w.PAYRCORD, w.TRXBEGDT, w.TRXENDDT
go
-- Import: rebuild ptocapture from check history by check date
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoimporthistory') DROP PROCEDURE ptoimporthistory
go
CREATE PROCEDURE ptoimporthistory @begdate datetime, @enddate datetime AS
DELETE FROM ptocapture
INSERT INTO ptocapture (employeeid, employeeclassid, emptypeid, workcode, startdate, adjustedstartdate, daysworked, weeksworked, hours, transstartdate, transenddate, updated)
SELECT h.EMPLOYID, MAX(e.EMPLCLAS), MAX(e.EMPLOYMENTTYPE), h.PAYROLCD, MAX(e.STRTDATE), MAX(e.BENADJDATE),
 MAX(h.DAYSWRDK), MAX(h.WKSWRKD), SUM(h.UNTSTOPY), h.TRXBEGDT, h.TRXENDDT, 1
FROM UPR30300 h JOIN UPR00100 e ON e.EMPLOYID = h.EMPLOYID
WHERE h.PYRLRTYP = 1 AND h.CHEKDATE >= @begdate AND h.CHEKDATE <= @enddate
GROUP BY h.EMPLOYID, h.PAYROLCD, h.TRXBEGDT, h.TRXENDDT
go
-- Import: rebuild ptocapture from HR attendance transactions in the date range
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoimporthr') DROP PROCEDURE ptoimporthr
go
CREATE PROCEDURE ptoimporthr @begdate datetime, @enddate datetime AS
DELETE FROM ptocapture
INSERT INTO ptocapture (employeeid, employeeclassid, emptypeid, workcode, startdate, adjustedstartdate, daysworked, weeksworked, hours, transstartdate, transenddate, updated)
SELECT t.EMPID_I, MAX(e.EMPLCLAS), MAX(e.EMPLOYMENTTYPE), t.TIMECODE_I, MAX(e.STRTDATE), MAX(e.BENADJDATE),
 (DATEDIFF(day, @begdate, @enddate) + 1) * 5 / 7.0, (DATEDIFF(day, @begdate, @enddate) + 1) / 7.0, SUM(t.TRXHOURS), @begdate, @enddate, 1
FROM TATX1030 t JOIN UPR00100 e ON e.EMPLOYID = t.EMPID_I
WHERE t.TRXDATE >= @begdate AND t.TRXDATE <= @enddate
GROUP BY t.EMPID_I, t.TIMECODE_I
go
-- Custom importers (setting UseCustomImporter): the standard imports unless a company replaces them
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoimportpayrollcustom') DROP PROCEDURE ptoimportpayrollcustom
go
CREATE PROCEDURE ptoimportpayrollcustom @username varchar(15) = NULL AS
EXEC ptoimportpayroll @username = @username
go
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoimporthistorycustom') DROP PROCEDURE ptoimporthistorycustom
go
CREATE PROCEDURE ptoimporthistorycustom @begdate datetime, @enddate datetime AS
EXEC ptoimporthistory @begdate = @begdate, @enddate = @enddate
go
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoimporthrcustom') DROP PROCEDURE ptoimporthrcustom
go
CREATE PROCEDURE ptoimporthrcustom @begdate datetime, @enddate datetime AS
EXEC ptoimporthr @begdate = @begdate, @enddate = @enddate
go

-- Commit a calculation: pending history, balances, unused time, alerts and Temp* settings become
-- permanent; employees whose balances changed are listed for e-mail; the pending tables are cleared
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptocommittempdata') DROP PROCEDURE ptocommittempdata
go
CREATE PROCEDURE ptocommittempdata @userid varchar(15) = '' AS
INSERT INTO ptotransactionhistory (transtype, transdate, empid, ptotypeid, ptocodeid, ptoscheduleid, workcode, amountpaid, hours, days, weeks, hoursbalance, daysbalance, weeksbalance, userid)
SELECT transtype, transdate, empid, ptotypeid, ISNULL(ptocodeid, ''), ISNULL(ptoscheduleid, ''), ISNULL(workcode, ''), ISNULL(amountpaid, 0), hours, days, weeks, hoursbalance, daysbalance, weeksbalance, @userid
FROM ptotemptransactionhistory ORDER BY transactionid
DELETE FROM ptoemail
INSERT INTO ptoemail (empid) SELECT DISTINCT t.EMPLOYID FROM ptotempbalances t LEFT JOIN ptobalances a ON a.EMPLOYID = t.EMPLOYID AND a.typeid = t.typeid
WHERE t.hours <> ISNULL(a.hours, 0)
UPDATE PTOEMPAV SET VAC = t.VAC, SICK = t.SICK, PER = t.PER, FAM = t.FAM, FML = t.FML, EDU = t.EDU, c1 = t.c1, c2 = t.c2, c3 = t.c3
FROM PTOTEMP t WHERE t.EMPLOYID = PTOEMPAV.EMPLOYID
INSERT INTO PTOEMPAV (EMPLOYID, VAC, SICK, PER, FAM, FML, EDU, c1, c2, c3)
SELECT EMPLOYID, VAC, SICK, PER, FAM, FML, EDU, c1, c2, c3 FROM PTOTEMP WHERE EMPLOYID NOT IN (SELECT EMPLOYID FROM PTOEMPAV)
DELETE FROM ptounusedtime WHERE EXISTS (SELECT * FROM ptotempunusedtime t WHERE t.empid = ptounusedtime.empid AND t.ptocodeid = ptounusedtime.ptocodeid)
INSERT INTO ptounusedtime (empid, ptocodeid, ptoscheduleid, collectionstartdate, hoursworked, daysworked, weeksworked)
SELECT empid, ptocodeid, ptoscheduleid, collectionstartdate, hoursworked, daysworked, weeksworked FROM ptotempunusedtime
INSERT INTO ptoalerts (title, body, alertdate, importance, exceptiontext, expdate)
SELECT title, body, alertdate, importance, exceptiontext, expdate FROM ptotempalerts ORDER BY alertid
DELETE FROM ptosettings WHERE name IN (SELECT SUBSTRING(name, 5, 50) FROM ptosettings WHERE name LIKE 'Temp%')
UPDATE ptosettings SET name = SUBSTRING(name, 5, 50) WHERE name LIKE 'Temp%'
DELETE FROM ptotemptransactionhistory
DELETE FROM PTOTEMP
DELETE FROM ptotempunusedtime
DELETE FROM ptotempalerts
go
-- Set pending balances (absolute new values, one optional parameter per type) and log each change
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoupdatetemppto') DROP PROCEDURE ptoupdatetemppto
go
CREATE PROCEDURE ptoupdatetemppto @empid varchar(15), @VAC decimal(19,5) = NULL, @SICK decimal(19,5) = NULL, @PER decimal(19,5) = NULL,
 @FAM decimal(19,5) = NULL, @FML decimal(19,5) = NULL, @EDU decimal(19,5) = NULL, @c1 decimal(19,5) = NULL, @c2 decimal(19,5) = NULL,
 @c3 decimal(19,5) = NULL, @userid varchar(15) = '' AS
IF NOT EXISTS (SELECT * FROM PTOTEMP WHERE EMPLOYID = @empid)
 INSERT INTO PTOTEMP (EMPLOYID, VAC, SICK, PER, FAM, FML, EDU, c1, c2, c3) SELECT EMPLOYID, VAC, SICK, PER, FAM, FML, EDU, c1, c2, c3 FROM PTOEMPAV WHERE EMPLOYID = @empid
IF NOT EXISTS (SELECT * FROM PTOTEMP WHERE EMPLOYID = @empid)
 INSERT INTO PTOTEMP (EMPLOYID, VAC, SICK, PER, FAM, FML, EDU, c1, c2, c3) VALUES (@empid, 0, 0, 0, 0, 0, 0, 0, 0, 0)
INSERT INTO ptotemptransactionhistory (transtype, transdate, empid, ptotypeid, ptocodeid, ptoscheduleid, workcode, amountpaid, hours, days, weeks, hoursbalance, daysbalance, weeksbalance, userid)
SELECT 'PTOEdit', GETDATE(), @empid, x.typeid, '', '', '', 0, x.newbal - b.hours, 0, 0, x.newbal, 0, 0, @userid
FROM ptotempbalances b JOIN (SELECT 'VAC' AS typeid, @VAC AS newbal UNION ALL SELECT 'SICK', @SICK UNION ALL SELECT 'PER', @PER UNION ALL
 SELECT 'FAM', @FAM UNION ALL SELECT 'FML', @FML UNION ALL SELECT 'EDU', @EDU UNION ALL SELECT 'c1', @c1 UNION ALL SELECT 'c2', @c2 UNION ALL SELECT 'c3', @c3) x
 ON x.typeid = b.typeid WHERE b.EMPLOYID = @empid AND x.newbal IS NOT NULL
UPDATE PTOTEMP SET VAC = ISNULL(@VAC, VAC), SICK = ISNULL(@SICK, SICK), PER = ISNULL(@PER, PER), FAM = ISNULL(@FAM, FAM), FML = ISNULL(@FML, FML),
 EDU = ISNULL(@EDU, EDU), c1 = ISNULL(@c1, c1), c2 = ISNULL(@c2, c2), c3 = ISNULL(@c3, c3) WHERE EMPLOYID = @empid
go
-- Set committed balances (absolute new values) and log a PTOEdit row, whose id is then @@IDENTITY.
-- An employee without a PTOEMPAV row gets one; the caller has logged that edit itself.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoupdatepto') DROP PROCEDURE ptoupdatepto
go
CREATE PROCEDURE ptoupdatepto @empid varchar(15), @VAC decimal(19,5) = NULL, @SICK decimal(19,5) = NULL, @PER decimal(19,5) = NULL,
 @FAM decimal(19,5) = NULL, @FML decimal(19,5) = NULL, @EDU decimal(19,5) = NULL, @c1 decimal(19,5) = NULL, @c2 decimal(19,5) = NULL,
 @c3 decimal(19,5) = NULL, @userid varchar(15) = '' AS
IF NOT EXISTS (SELECT * FROM PTOEMPAV WHERE EMPLOYID = @empid)
 INSERT INTO PTOEMPAV (EMPLOYID, VAC, SICK, PER, FAM, FML, EDU, c1, c2, c3)
 VALUES (@empid, ISNULL(@VAC, 0), ISNULL(@SICK, 0), ISNULL(@PER, 0), ISNULL(@FAM, 0), ISNULL(@FML, 0), ISNULL(@EDU, 0), ISNULL(@c1, 0), ISNULL(@c2, 0), ISNULL(@c3, 0))
ELSE
BEGIN
 INSERT INTO ptotransactionhistory (transtype, transdate, empid, ptotypeid, ptocodeid, ptoscheduleid, workcode, amountpaid, hours, days, weeks, hoursbalance, daysbalance, weeksbalance, userid)
 SELECT 'PTOEdit', GETDATE(), @empid, x.typeid, '', '', '', 0, x.newbal - b.hours, 0, 0, x.newbal, 0, 0, @userid
 FROM ptobalances b JOIN (SELECT 'VAC' AS typeid, @VAC AS newbal UNION ALL SELECT 'SICK', @SICK UNION ALL SELECT 'PER', @PER UNION ALL
  SELECT 'FAM', @FAM UNION ALL SELECT 'FML', @FML UNION ALL SELECT 'EDU', @EDU UNION ALL SELECT 'c1', @c1 UNION ALL SELECT 'c2', @c2 UNION ALL SELECT 'c3', @c3) x
  ON x.typeid = b.typeid WHERE b.EMPLOYID = @empid AND x.newbal IS NOT NULL
 UPDATE PTOEMPAV SET VAC = ISNULL(@VAC, VAC), SICK = ISNULL(@SICK, SICK), PER = ISNULL(@PER, PER), FAM = ISNULL(@FAM, FAM), FML = ISNULL(@FML, FML),
  EDU = ISNULL(@EDU, EDU), c1 = ISNULL(@c1, c1), c2 = ISNULL(@c2, c2), c3 = ISNULL(@c3, c3) WHERE EMPLOYID = @empid
END
go
-- Issue PTO: add @hours to one type's committed balance, logged as a PTOAccrual dated @transdate
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoaddinstaccrue') DROP PROCEDURE ptoaddinstaccrue
go
CREATE PROCEDURE ptoaddinstaccrue @empid varchar(15), @type varchar(10), @transdate datetime, @userid varchar(15) = '', @hours decimal(19,5) AS
IF NOT EXISTS (SELECT * FROM PTOEMPAV WHERE EMPLOYID = @empid)
 INSERT INTO PTOEMPAV (EMPLOYID, VAC, SICK, PER, FAM, FML, EDU, c1, c2, c3) VALUES (@empid, 0, 0, 0, 0, 0, 0, 0, 0, 0)
INSERT INTO ptotransactionhistory (transtype, transdate, empid, ptotypeid, ptocodeid, ptoscheduleid, workcode, amountpaid, hours, days, weeks, hoursbalance, daysbalance, weeksbalance, userid)
SELECT 'PTOAccrual', @transdate, @empid, typeid, '', '', '', 0, @hours, 0, 0, hours + @hours, 0, 0, @userid
FROM ptobalances WHERE EMPLOYID = @empid AND UPPER(typeid) = UPPER(@type)
SET @type = UPPER(@type)
UPDATE PTOEMPAV SET VAC = VAC + CASE WHEN @type = 'VAC' THEN @hours ELSE 0 END, SICK = SICK + CASE WHEN @type = 'SICK' THEN @hours ELSE 0 END,
 PER = PER + CASE WHEN @type = 'PER' THEN @hours ELSE 0 END, FAM = FAM + CASE WHEN @type = 'FAM' THEN @hours ELSE 0 END,
 FML = FML + CASE WHEN @type = 'FML' THEN @hours ELSE 0 END, EDU = EDU + CASE WHEN @type = 'EDU' THEN @hours ELSE 0 END,
 c1 = c1 + CASE WHEN @type = 'C1' THEN @hours ELSE 0 END, c2 = c2 + CASE WHEN @type = 'C2' THEN @hours ELSE 0 END,
 c3 = c3 + CASE WHEN @type = 'C3' THEN @hours ELSE 0 END WHERE EMPLOYID = @empid
go
-- Carry over now: cut one type's positive committed balance to @cap hours or @cap percent, logged as CarryOverAdj
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoinstacarry') DROP PROCEDURE ptoinstacarry
go
CREATE PROCEDURE ptoinstacarry @empid varchar(15), @type varchar(10), @transdate datetime, @userid varchar(15) = '', @cap decimal(19,5), @captype varchar(10) = 'Hours' AS
DECLARE @old decimal(19,5)
DECLARE @new decimal(19,5)
SET @old = (SELECT hours FROM ptobalances WHERE EMPLOYID = @empid AND UPPER(typeid) = UPPER(@type))
SET @new = CASE WHEN @captype = 'Percent' THEN @old * @cap / 100 ELSE @cap END
IF @old > 0 AND @new < @old
BEGIN
 INSERT INTO ptotransactionhistory (transtype, transdate, empid, ptotypeid, ptocodeid, ptoscheduleid, workcode, amountpaid, hours, days, weeks, hoursbalance, daysbalance, weeksbalance, userid)
 SELECT 'CarryOverAdj', @transdate, @empid, typeid, '', '', '', 0, @new - @old, 0, 0, @new, 0, 0, @userid FROM ptotypes WHERE UPPER(typeid) = UPPER(@type)
 SET @type = UPPER(@type)
 UPDATE PTOEMPAV SET VAC = CASE WHEN @type = 'VAC' THEN @new ELSE VAC END, SICK = CASE WHEN @type = 'SICK' THEN @new ELSE SICK END,
  PER = CASE WHEN @type = 'PER' THEN @new ELSE PER END, FAM = CASE WHEN @type = 'FAM' THEN @new ELSE FAM END,
  FML = CASE WHEN @type = 'FML' THEN @new ELSE FML END, EDU = CASE WHEN @type = 'EDU' THEN @new ELSE EDU END,
  c1 = CASE WHEN @type = 'C1' THEN @new ELSE c1 END, c2 = CASE WHEN @type = 'C2' THEN @new ELSE c2 END,
  c3 = CASE WHEN @type = 'C3' THEN @new ELSE c3 END WHERE EMPLOYID = @empid
END
go
-- Write committed balances to the GP employee cards per the mapping settings (hours x 100)
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoupdatecards') DROP PROCEDURE ptoupdatecards
go
CREATE PROCEDURE ptoupdatecards AS
DECLARE @vac varchar(10)
DECLARE @vac2 varchar(10)
DECLARE @sick varchar(10)
DECLARE @sick2 varchar(10)
DECLARE @user1 varchar(10)
DECLARE @user2 varchar(10)
SET @vac = UPPER(ISNULL((SELECT val FROM ptosettings WHERE name = 'vacationmapping'), ''))
SET @vac2 = UPPER(ISNULL((SELECT val FROM ptosettings WHERE name = 'vacationmapping2'), ''))
SET @sick = UPPER(ISNULL((SELECT val FROM ptosettings WHERE name = 'sickmapping'), ''))
SET @sick2 = UPPER(ISNULL((SELECT val FROM ptosettings WHERE name = 'sickmapping2'), ''))
SET @user1 = UPPER(ISNULL((SELECT val FROM ptosettings WHERE name = 'userdefmapping1'), ''))
SET @user2 = UPPER(ISNULL((SELECT val FROM ptosettings WHERE name = 'userdefmapping2'), ''))
IF ISNULL((SELECT val FROM ptosettings WHERE name = 'updatecards'), 'yes') <> 'yes'
BEGIN
 SET @vac = ''
 SET @sick = ''
 SET @user1 = ''
END
UPDATE UPR00100 SET
 VACAVLBL = CASE WHEN @vac = '' THEN VACAVLBL WHEN x.v1 = 0 AND @vac2 <> '' THEN x.v2 * 100 ELSE x.v1 * 100 END,
 SIKTIMAV = CASE WHEN @sick = '' THEN SIKTIMAV WHEN x.s1 = 0 AND @sick2 <> '' THEN x.s2 * 100 ELSE x.s1 * 100 END,
 USERDEF1 = CASE WHEN @user1 = '' THEN USERDEF1 WHEN x.u1 = 0 AND @user2 <> '' THEN CAST(CAST(x.u2 AS decimal(19,4)) AS varchar(21))
  ELSE CAST(CAST(x.u1 AS decimal(19,4)) AS varchar(21)) END
FROM (SELECT EMPLOYID, SUM(CASE WHEN UPPER(typeid) = @vac THEN hours ELSE 0 END) AS v1, SUM(CASE WHEN UPPER(typeid) = @vac2 THEN hours ELSE 0 END) AS v2,
 SUM(CASE WHEN UPPER(typeid) = @sick THEN hours ELSE 0 END) AS s1, SUM(CASE WHEN UPPER(typeid) = @sick2 THEN hours ELSE 0 END) AS s2,
 SUM(CASE WHEN UPPER(typeid) = @user1 THEN hours ELSE 0 END) AS u1, SUM(CASE WHEN UPPER(typeid) = @user2 THEN hours ELSE 0 END) AS u2
 FROM ptobalances GROUP BY EMPLOYID) x
WHERE x.EMPLOYID = UPR00100.EMPLOYID
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'UPR10202')
 UPDATE UPR10202 SET VACAVLBL = e.VACAVLBL, SIKTIMAV = e.SIKTIMAV FROM UPR00100 e WHERE e.EMPLOYID = UPR10202.EMPLOYID
IF (SELECT val FROM ptosettings WHERE name = 'module') = 'H' AND @vac <> ''
 UPDATE TATM1030 SET HOURSAVAILABLE_I = e.VACAVLBL FROM UPR00100 e WHERE e.EMPLOYID = TATM1030.EMPID_I AND TATM1030.TIMECODE_I = 'VAC'
go
-- Save one schedule of a code (replaces the row with the same code and schedule id)
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptosaveschedule') DROP PROCEDURE ptosaveschedule
go
CREATE PROCEDURE ptosaveschedule @codeid varchar(6), @scheduleid varchar(50), @ruletypeid varchar(10) = NULL,
 @ruleamount1 decimal(19,5) = 0, @ruleamount2 decimal(19,5) = 0, @ruleamount3 decimal(19,5) = 0,
 @rulespan1 varchar(10) = NULL, @rulerate1 varchar(10) = NULL, @rulespan2 varchar(10) = NULL, @rulerate2 varchar(10) = NULL,
 @earnamount1 decimal(19,5) = 0, @earnamount2 decimal(19,5) = 0, @earnspan1 varchar(10) = NULL, @earnspan2 varchar(10) = NULL AS
DELETE FROM ptoschedules WHERE codeid = @codeid AND scheduleid = @scheduleid
INSERT INTO ptoschedules (codeid, scheduleid, ruletypeid, ruleamount1, ruleamount2, ruleamount3, rulespan1, rulerate1, rulespan2, rulerate2, earnamount1, earnamount2, earnspan1, earnspan2)
VALUES (@codeid, @scheduleid, @ruletypeid, ISNULL(@ruleamount1, 0), ISNULL(@ruleamount2, 0), ISNULL(@ruleamount3, 0), @rulespan1, @rulerate1, @rulespan2, @rulerate2,
 ISNULL(@earnamount1, 0), ISNULL(@earnamount2, 0), @earnspan1, @earnspan2)
go
-- One employee's pending transactions, each with a readable line
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreviewhistorydetail') DROP PROCEDURE ptoreviewhistorydetail
go
CREATE PROCEDURE ptoreviewhistorydetail @empid varchar(15) AS
SELECT ptotypeid, transtype, CAST(CAST(transdate AS date) AS varchar(10)) + ' ' + ISNULL(ptotypeid, '') + ' ' + transtype + ': ' +
 CASE WHEN transtype IN ('PTOAccrual', 'PTOReduction', 'PTOEdit', 'MaxAdjustment', 'CarryOverAdj')
 THEN CAST(CAST(hours AS decimal(19,2)) AS varchar(21)) + ' hours, balance ' + CAST(CAST(hoursbalance AS decimal(19,2)) AS varchar(21))
 ELSE CAST(CAST(hours AS decimal(19,2)) AS varchar(21)) + ' hours, ' + CAST(CAST(days AS decimal(19,2)) AS varchar(21)) + ' days, ' +
  CAST(CAST(weeks AS decimal(19,2)) AS varchar(21)) + ' weeks; collected ' + CAST(CAST(hoursbalance AS decimal(19,2)) AS varchar(21)) + ' hours, ' +
  CAST(CAST(daysbalance AS decimal(19,2)) AS varchar(21)) + ' days, ' + CAST(CAST(weeksbalance AS decimal(19,2)) AS varchar(21)) + ' weeks' END +
 CASE WHEN LEN(ISNULL(ptocodeid, '')) > 0 THEN ' (code ' + ptocodeid + CASE WHEN LEN(ISNULL(ptoscheduleid, '')) > 0 THEN ', schedule ' + ptoscheduleid ELSE '' END + ')' ELSE '' END +
 CASE WHEN LEN(ISNULL(workcode, '')) > 0 THEN ' from ' + workcode ELSE '' END AS details
FROM ptotemptransactionhistory WHERE empid = @empid ORDER BY transactionid
go
-- Calculation details per employee and type: committed, each kind of pending change, pending balance.
-- @full = 0: only employees with pending balance transactions
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoviewcalcdetails') DROP PROCEDURE ptoviewcalcdetails
go
CREATE PROCEDURE ptoviewcalcdetails @additionalcols bit = 0, @full bit = 0 AS
SELECT RTRIM(u.EMPLOYID) AS EmployeeID, RTRIM(u.LASTNAME) AS LastName, RTRIM(u.FRSTNAME) AS FirstName,
 CASE WHEN @additionalcols = 1 THEN RTRIM(u.EMPLCLAS) END AS Class, CASE WHEN @additionalcols = 1 THEN u.STRTDATE END AS HireDate,
 t.displayname AS PTOType, ISNULL(o.hours, 0) AS Committed, ISNULL(h.accrued, 0) AS Accrued, ISNULL(h.taken, 0) AS Taken,
 ISNULL(h.carry, 0) AS CarryOver, ISNULL(h.maxadj, 0) AS MaxAdjustment, ISNULL(h.edits, 0) AS Edits, b.hours AS Pending
FROM ptotempbalances b JOIN UPR00100 u ON u.EMPLOYID = b.EMPLOYID
JOIN ptotypes t ON UPPER(t.typeid) = UPPER(b.typeid) AND LEN(t.description) > 0
LEFT JOIN ptobalances o ON o.EMPLOYID = b.EMPLOYID AND o.typeid = b.typeid
LEFT JOIN (SELECT empid, UPPER(ptotypeid) AS typeid, SUM(CASE WHEN transtype = 'PTOAccrual' THEN hours ELSE 0 END) AS accrued,
 SUM(CASE WHEN transtype = 'PTOReduction' THEN hours ELSE 0 END) AS taken, SUM(CASE WHEN transtype = 'CarryOverAdj' THEN hours ELSE 0 END) AS carry,
 SUM(CASE WHEN transtype = 'MaxAdjustment' THEN hours ELSE 0 END) AS maxadj, SUM(CASE WHEN transtype = 'PTOEdit' THEN hours ELSE 0 END) AS edits
 FROM ptotemptransactionhistory WHERE transtype IN ('PTOAccrual', 'PTOReduction', 'PTOEdit', 'MaxAdjustment', 'CarryOverAdj')
 GROUP BY empid, UPPER(ptotypeid)) h ON h.empid = b.EMPLOYID AND h.typeid = UPPER(b.typeid)
WHERE @full = 1 OR b.EMPLOYID IN (SELECT empid FROM ptotemptransactionhistory WHERE transtype IN ('PTOAccrual', 'PTOReduction', 'PTOEdit', 'MaxAdjustment', 'CarryOverAdj'))
ORDER BY u.EMPLOYID, t.typeid
go
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoviewcalcdetailsfull') DROP PROCEDURE ptoviewcalcdetailsfull
go
CREATE PROCEDURE ptoviewcalcdetailsfull @additionalcols bit = 0 AS
EXEC ptoviewcalcdetails @additionalcols = @additionalcols, @full = 1
go
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportseniorshccalcdetails') DROP PROCEDURE ptoreportseniorshccalcdetails
go
CREATE PROCEDURE ptoreportseniorshccalcdetails AS
EXEC ptoviewcalcdetails @additionalcols = 1, @full = 1
go
-- Company step before commit (company 14719): inactive employees keep their committed balances
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoImParkCustom') DROP PROCEDURE ptoImParkCustom
go
CREATE PROCEDURE ptoImParkCustom AS
DELETE FROM ptotemptransactionhistory WHERE empid IN (SELECT EMPLOYID FROM UPR00100 WHERE INACTIVE <> 0)
DELETE FROM PTOTEMP WHERE EMPLOYID IN (SELECT EMPLOYID FROM UPR00100 WHERE INACTIVE <> 0)
go
-- Supervisors: GP's (UPR00100.SUPERVISORCODE_I -> UPR41700) and the stored override ('[None]' = none)
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptogetgpsupervisor') DROP PROCEDURE ptogetgpsupervisor
go
CREATE PROCEDURE ptogetgpsupervisor @EmpID varchar(15) AS
SELECT RTRIM(s.EMPLOYID) AS SupervisorID, RTRIM(s.SUPERVISOR) AS Supervisor
FROM UPR00100 e JOIN UPR41700 s ON s.SUPERVISORCODE_I = e.SUPERVISORCODE_I WHERE e.EMPLOYID = @EmpID
go
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptogetoverridesupervisor') DROP PROCEDURE ptogetoverridesupervisor
go
CREATE PROCEDURE ptogetoverridesupervisor @EmpID varchar(15) AS
SELECT supervisorid FROM ptosupervisoroverrides WHERE empid = @EmpID
go
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptosaveoverridesupervisor') DROP PROCEDURE ptosaveoverridesupervisor
go
CREATE PROCEDURE ptosaveoverridesupervisor @EmpID varchar(15), @SupervisorID varchar(15) AS
DELETE FROM ptosupervisoroverrides WHERE empid = @EmpID
INSERT INTO ptosupervisoroverrides (empid, supervisorid) VALUES (@EmpID, @SupervisorID)
go
-- Approved time-off requests not yet included in payroll, and marking one included
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptogetapprovedrequests') DROP PROCEDURE ptogetapprovedrequests
go
CREATE PROCEDURE ptogetapprovedrequests AS
SELECT r.PTORequestID, RTRIM(r.empid) AS EmployeeID, RTRIM(e.LASTNAME) + ', ' + RTRIM(e.FRSTNAME) AS Name, ISNULL(t.displayname, r.ptotypeid) AS PTOType,
 r.startdate AS StartDate, r.enddate AS EndDate, r.hours AS Hours, r.approvedby AS ApprovedBy, r.approvedate AS Approved, r.comment AS Comment
FROM ptorequests r LEFT JOIN UPR00100 e ON e.EMPLOYID = r.empid LEFT JOIN ptotypes t ON UPPER(t.typeid) = UPPER(r.ptotypeid)
WHERE r.status = 'Approved' AND r.includedate IS NULL ORDER BY r.startdate, r.empid
go
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptocompleteptorequest') DROP PROCEDURE ptocompleteptorequest
go
CREATE PROCEDURE ptocompleteptorequest @requestid int, @includedby varchar(15), @includedate datetime AS
UPDATE ptorequests SET includedby = @includedby, includedate = @includedate WHERE PTORequestID = @requestid
go

-- Reports. Hours available (as of @enddate), taken or lost (in the date range) per employee and type
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptomasterreport') DROP PROCEDURE ptomasterreport
go
CREATE PROCEDURE ptomasterreport @reporttype varchar(10) = 'AVAIL', @liability bit = 0, @begdate datetime = NULL, @enddate datetime = NULL,
 @inactive bit = 0, @incpos bit = 1, @incneg bit = 1, @addlcols bit = 0, @empid varchar(15) = NULL, @filtertype varchar(20) = 'ALL',
 @filtertext varchar(50) = '', @sortby varchar(10) = 'Type', @typeid varchar(10) = NULL AS
SET @begdate = ISNULL(@begdate, '1900-01-01')
SET @enddate = DATEADD(day, 1, ISNULL(@enddate, GETDATE()))
SELECT RTRIM(u.EMPLOYID) AS EmployeeID, RTRIM(u.LASTNAME) AS LastName, RTRIM(u.FRSTNAME) AS FirstName, t.typeid AS PTOType,
 t.displayname AS TypeName, a.hours AS Hours, CASE WHEN @liability = 1 THEN CAST(a.hours * ISNULL(r.rate, 0) AS decimal(19,2)) END AS Liability,
 CASE WHEN @addlcols = 1 THEN RTRIM(u.EMPLCLAS) END AS Class, CASE WHEN @addlcols = 1 THEN RTRIM(u.DEPRTMNT) END AS Department,
 CASE WHEN @addlcols = 1 THEN RTRIM(u.JOBTITLE) END AS Position, CASE WHEN @addlcols = 1 THEN RTRIM(u.SUPERVISORCODE_I) END AS Supervisor,
 CASE WHEN @addlcols = 1 THEN u.STRTDATE END AS HireDate
FROM (SELECT b.EMPLOYID AS empid, b.typeid, b.hours - ISNULL((SELECT SUM(h.hours) FROM ptotransactionhistory h WHERE h.empid = b.EMPLOYID
  AND UPPER(h.ptotypeid) = UPPER(b.typeid) AND h.transdate >= @enddate AND h.transtype IN ('PTOAccrual', 'PTOReduction', 'PTOEdit', 'MaxAdjustment', 'CarryOverAdj')), 0) AS hours
 FROM ptobalances b WHERE @reporttype = 'AVAIL'
 UNION ALL
 SELECT empid, ptotypeid, CASE WHEN @reporttype = 'GRANT' THEN SUM(hours) ELSE -SUM(hours) END FROM ptotransactionhistory
 WHERE transdate >= @begdate AND transdate < @enddate AND ((@reporttype = 'TAKEN' AND transtype = 'PTOReduction')
  OR (@reporttype = 'LOST' AND transtype IN ('MaxAdjustment', 'CarryOverAdj') AND hours < 0) OR (@reporttype = 'GRANT' AND transtype = 'PTOAccrual'))
 GROUP BY empid, ptotypeid) a
JOIN UPR00100 u ON u.EMPLOYID = a.empid
JOIN ptotypes t ON UPPER(t.typeid) = UPPER(a.typeid) AND LEN(t.description) > 0
LEFT JOIN ptoemprates r ON r.EMPLOYID = u.EMPLOYID
WHERE (@inactive = 1 OR u.INACTIVE = 0) AND (@empid IS NULL OR u.EMPLOYID = @empid) AND (@typeid IS NULL OR UPPER(t.typeid) = UPPER(@typeid))
 AND ((@incpos = 1 AND @incneg = 1) OR (@incpos = 1 AND a.hours > 0) OR (@incneg = 1 AND a.hours < 0))
 AND (@filtertype = 'ALL' OR (@filtertype = 'EMPLCLAS' AND u.EMPLCLAS = @filtertext) OR (@filtertype = 'DEPRTMNT' AND u.DEPRTMNT = @filtertext)
  OR (@filtertype = 'SUPERVISORCODE_I' AND u.SUPERVISORCODE_I IN (SELECT SUPERVISORCODE_I FROM UPR41700 WHERE SUPERVISOR = @filtertext OR SUPERVISORCODE_I = @filtertext)) OR (@filtertype = 'JOBTITLE' AND u.JOBTITLE = @filtertext))
ORDER BY CASE WHEN @sortby = 'EmpID' THEN u.EMPLOYID ELSE t.typeid END, CASE WHEN @sortby = 'EmpID' THEN t.typeid ELSE u.EMPLOYID END
go
-- Per employee and type over a date range: balance at the start, accrued, taken, other changes, balance at the end
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportdaterangeactivity') DROP PROCEDURE ptoreportdaterangeactivity
go
CREATE PROCEDURE ptoreportdaterangeactivity @begdate datetime = NULL, @enddate datetime = NULL, @inactive bit = 0, @empid varchar(15) = NULL,
 @addlcols bit = 0, @filtertype varchar(20) = 'ALL', @filtertext varchar(50) = '', @sortby varchar(10) = 'EmpID' AS
SET @begdate = ISNULL(@begdate, '1900-01-01')
SET @enddate = DATEADD(day, 1, ISNULL(@enddate, GETDATE()))
SELECT RTRIM(u.EMPLOYID) AS EmployeeID, RTRIM(u.LASTNAME) AS LastName, RTRIM(u.FRSTNAME) AS FirstName, t.displayname AS PTOType,
 b.hours - ISNULL(h.sincebeg, 0) AS StartBalance, ISNULL(h.accrued, 0) AS Accrued, ISNULL(h.taken, 0) AS Taken,
 ISNULL(h.sincebeg, 0) - ISNULL(h.sinceend, 0) - ISNULL(h.accrued, 0) - ISNULL(h.taken, 0) AS Adjusted, b.hours - ISNULL(h.sinceend, 0) AS EndBalance,
 CASE WHEN @addlcols = 1 THEN RTRIM(u.EMPLCLAS) END AS Class, CASE WHEN @addlcols = 1 THEN RTRIM(u.DEPRTMNT) END AS Department,
 CASE WHEN @addlcols = 1 THEN u.STRTDATE END AS HireDate
FROM ptobalances b JOIN UPR00100 u ON u.EMPLOYID = b.EMPLOYID
JOIN ptotypes t ON UPPER(t.typeid) = UPPER(b.typeid) AND LEN(t.description) > 0
LEFT JOIN (SELECT empid, UPPER(ptotypeid) AS typeid, SUM(hours) AS sincebeg, SUM(CASE WHEN transdate >= @enddate THEN hours ELSE 0 END) AS sinceend,
 SUM(CASE WHEN transdate < @enddate AND transtype = 'PTOAccrual' THEN hours ELSE 0 END) AS accrued,
 SUM(CASE WHEN transdate < @enddate AND transtype = 'PTOReduction' THEN hours ELSE 0 END) AS taken
 FROM ptotransactionhistory WHERE transdate >= @begdate AND transtype IN ('PTOAccrual', 'PTOReduction', 'PTOEdit', 'MaxAdjustment', 'CarryOverAdj')
 GROUP BY empid, UPPER(ptotypeid)) h ON h.empid = b.EMPLOYID AND h.typeid = UPPER(b.typeid)
WHERE (@inactive = 1 OR u.INACTIVE = 0) AND (@empid IS NULL OR u.EMPLOYID = @empid)
 AND (@filtertype = 'ALL' OR (@filtertype = 'EMPLCLAS' AND u.EMPLCLAS = @filtertext) OR (@filtertype = 'DEPRTMNT' AND u.DEPRTMNT = @filtertext)
  OR (@filtertype = 'SUPERVISORCODE_I' AND u.SUPERVISORCODE_I IN (SELECT SUPERVISORCODE_I FROM UPR41700 WHERE SUPERVISOR = @filtertext OR SUPERVISORCODE_I = @filtertext)) OR (@filtertype = 'JOBTITLE' AND u.JOBTITLE = @filtertext))
ORDER BY CASE WHEN @sortby = 'Type' THEN t.typeid ELSE u.EMPLOYID END, CASE WHEN @sortby = 'Type' THEN u.EMPLOYID ELSE t.typeid END
go
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportalerts') DROP PROCEDURE ptoreportalerts
go
CREATE PROCEDURE ptoreportalerts AS
SELECT alertid AS AlertID, alertdate AS AlertDate, importance AS Importance, title AS Title, body AS Body, expdate AS Expires
FROM ptoalerts ORDER BY alertdate DESC, alertid DESC
go
-- One employee's committed history in a date range (rolled-back rows excluded); with comments
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportemphistorycomment') DROP PROCEDURE ptoreportemphistorycomment
go
CREATE PROCEDURE ptoreportemphistorycomment @begdate datetime = NULL, @enddate datetime = NULL, @empid varchar(15), @comments bit = 1, @nonzero bit = 0 AS
SET @begdate = ISNULL(@begdate, '1900-01-01')
SET @enddate = DATEADD(day, 1, ISNULL(@enddate, GETDATE()))
SELECT h.transactionid AS TransactionID, h.transdate AS TransDate, RTRIM(h.empid) AS EmployeeID, ISNULL(t.displayname, h.ptotypeid) AS PTOType,
 h.transtype AS TransType, h.ptocodeid AS PTOCode, h.hours AS Hours, h.hoursbalance AS Balance, h.userid AS UserID,
 CASE WHEN @comments = 1 THEN c.comment END AS Comment
FROM ptotransactionhistory h LEFT JOIN ptotypes t ON UPPER(t.typeid) = UPPER(h.ptotypeid) LEFT JOIN ptoeditcomments c ON c.transactionid = h.transactionid
WHERE h.empid = @empid AND h.transdate >= @begdate AND h.transdate < @enddate AND (@nonzero = 0 OR h.hours <> 0)
 AND h.transtype IN ('PTOAccrual', 'PTOReduction', 'PTOEdit', 'MaxAdjustment', 'CarryOverAdj')
ORDER BY h.ptotypeid, h.transdate, h.transactionid
go
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportemphistory') DROP PROCEDURE ptoreportemphistory
go
CREATE PROCEDURE ptoreportemphistory @begdate datetime = NULL, @enddate datetime = NULL, @empid varchar(15) AS
EXEC ptoreportemphistorycomment @begdate = @begdate, @enddate = @enddate, @empid = @empid, @comments = 0
go
-- Company 17633: the history without rows that changed nothing
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportemphistoryFilter') DROP PROCEDURE ptoreportemphistoryFilter
go
CREATE PROCEDURE ptoreportemphistoryFilter @begdate datetime = NULL, @enddate datetime = NULL, @empid varchar(15) AS
EXEC ptoreportemphistorycomment @begdate = @begdate, @enddate = @enddate, @empid = @empid, @comments = 0, @nonzero = 1
go
-- Company 15018: every committed transaction in the range, grouped by a GP field
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportfulldetail') DROP PROCEDURE ptoreportfulldetail
go
CREATE PROCEDURE ptoreportfulldetail @begdate datetime = NULL, @enddate datetime = NULL, @inactive bit = 0, @filtertype varchar(20) = 'ALL', @filtertext varchar(50) = '' AS
SET @begdate = ISNULL(@begdate, '1900-01-01')
SET @enddate = DATEADD(day, 1, ISNULL(@enddate, GETDATE()))
SELECT RTRIM(u.EMPLOYID) AS EmployeeID, RTRIM(u.LASTNAME) AS LastName, RTRIM(u.FRSTNAME) AS FirstName, h.transdate AS TransDate,
 h.transtype AS TransType, h.ptotypeid AS PTOType, h.ptocodeid AS PTOCode, h.ptoscheduleid AS Schedule, h.workcode AS WorkCode,
 h.hours AS Hours, h.hoursbalance AS Balance, h.userid AS UserID
FROM ptotransactionhistory h JOIN UPR00100 u ON u.EMPLOYID = h.empid
WHERE h.transdate >= @begdate AND h.transdate < @enddate AND h.transtype NOT LIKE 'RB%' AND (@inactive = 1 OR u.INACTIVE = 0)
 AND (@filtertype = 'ALL' OR (@filtertype = 'EMPLCLAS' AND u.EMPLCLAS = @filtertext) OR (@filtertype = 'DEPRTMNT' AND u.DEPRTMNT = @filtertext)
  OR (@filtertype = 'SUPERVISORCODE_I' AND u.SUPERVISORCODE_I IN (SELECT SUPERVISORCODE_I FROM UPR41700 WHERE SUPERVISOR = @filtertext OR SUPERVISORCODE_I = @filtertext)) OR (@filtertype = 'JOBTITLE' AND u.JOBTITLE = @filtertext))
ORDER BY u.EMPLOYID, h.transdate, h.transactionid
go
-- Company 3467: year-to-date activity summary with breakout and sort
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportelk') DROP PROCEDURE ptoreportelk
go
CREATE PROCEDURE ptoreportelk @inactive bit = 0, @addlcols bit = 0, @empid varchar(15) = NULL, @filtertype varchar(20) = 'ALL',
 @filtertext varchar(50) = '', @sortby varchar(10) = 'Type' AS
DECLARE @jan1 datetime
DECLARE @today datetime
SET @today = GETDATE()
SET @jan1 = DATEADD(year, YEAR(@today) - 1900, '1900-01-01')
EXEC ptoreportdaterangeactivity @begdate = @jan1, @enddate = @today, @inactive = @inactive, @empid = @empid, @addlcols = @addlcols,
 @filtertype = @filtertype, @filtertext = @filtertext, @sortby = @sortby
go
-- Company 14854: available hours with liability
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportempavailableliab') DROP PROCEDURE ptoreportempavailableliab
go
CREATE PROCEDURE ptoreportempavailableliab @inactive bit = 0 AS
EXEC ptomasterreport @reporttype = 'AVAIL', @liability = 1, @inactive = @inactive, @sortby = 'EmpID'
go
-- Company 16472: hours granted in the range with liability
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportEVNOVIA') DROP PROCEDURE ptoreportEVNOVIA
go
CREATE PROCEDURE ptoreportEVNOVIA @begdate datetime = NULL, @enddate datetime = NULL, @inactive bit = 0, @empid varchar(15) = NULL AS
EXEC ptomasterreport @reporttype = 'GRANT', @liability = 1, @begdate = @begdate, @enddate = @enddate, @inactive = @inactive, @empid = @empid, @sortby = 'EmpID'
go
-- Company 15137: vacation available at the end date with liability
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportNHSVAC') DROP PROCEDURE ptoreportNHSVAC
go
CREATE PROCEDURE ptoreportNHSVAC @begdate datetime = NULL, @enddate datetime = NULL, @inactive bit = 0, @empid varchar(15) = NULL AS
EXEC ptomasterreport @reporttype = 'AVAIL', @liability = 1, @enddate = @enddate, @inactive = @inactive, @empid = @empid, @sortby = 'EmpID', @typeid = 'VAC'
go
-- Time collected toward each schedule but not yet earned, with the PTO it would give and the hours earned in the range
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportpartialearnings') DROP PROCEDURE ptoreportpartialearnings
go
CREATE PROCEDURE ptoreportpartialearnings @begdate datetime = NULL, @enddate datetime = NULL, @liability bit = 0, @inactive bit = 0,
 @addlcols bit = 0, @sortby varchar(10) = 'EmpID' AS
SET @begdate = ISNULL(@begdate, '1900-01-01')
SET @enddate = DATEADD(day, 1, ISNULL(@enddate, GETDATE()))
SELECT RTRIM(u.EMPLOYID) AS EmployeeID, RTRIM(u.LASTNAME) AS LastName, RTRIM(u.FRSTNAME) AS FirstName, c.typeid AS PTOType, x.ptocodeid AS PTOCode,
 x.ptoscheduleid AS Schedule, x.collectionstartdate AS CollectingSince, x.hoursworked AS HoursWorked, x.daysworked AS DaysWorked, x.weeksworked AS WeeksWorked,
 x.pending AS PendingHours, CASE WHEN @liability = 1 THEN CAST(x.pending * ISNULL(r.rate, 0) AS decimal(19,2)) END AS Liability,
 ISNULL((SELECT SUM(h.hours) FROM ptotransactionhistory h WHERE h.empid = x.empid AND h.ptocodeid = x.ptocodeid AND h.transtype = 'PTOAccrual'
  AND h.transdate >= @begdate AND h.transdate < @enddate), 0) AS EarnedInRange,
 CASE WHEN @addlcols = 1 THEN RTRIM(u.EMPLCLAS) END AS Class, CASE WHEN @addlcols = 1 THEN u.STRTDATE END AS HireDate
FROM (SELECT p.*, CAST(CASE WHEN s.earnamount2 = 0 THEN 0 ELSE
  CASE s.earnspan2 WHEN 'HOURS' THEN p.hoursworked WHEN 'DAYS' THEN p.daysworked WHEN 'WEEKS' THEN p.weeksworked ELSE 0 END / s.earnamount2 * s.earnamount1
  * CASE s.earnspan1 WHEN 'DAYS' THEN ISNULL(k.hoursperday, 8) WHEN 'WEEKS' THEN ISNULL(k.hoursperday, 8) * 5 ELSE 1 END END AS decimal(19,5)) AS pending
 FROM ptounusedtime p LEFT JOIN ptoschedules s ON s.codeid = p.ptocodeid AND s.scheduleid = p.ptoscheduleid
 LEFT JOIN ptocodes k ON k.codeid = p.ptocodeid) x
JOIN UPR00100 u ON u.EMPLOYID = x.empid LEFT JOIN ptocodes c ON c.codeid = x.ptocodeid LEFT JOIN ptoemprates r ON r.EMPLOYID = u.EMPLOYID
WHERE @inactive = 1 OR u.INACTIVE = 0
ORDER BY CASE WHEN @sortby = 'Type' THEN c.typeid ELSE u.EMPLOYID END, CASE WHEN @sortby = 'Type' THEN u.EMPLOYID ELSE c.typeid END, x.ptocodeid
go
-- Company 14898: the same without a date range
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportfenvirelunaccrued') DROP PROCEDURE ptoreportfenvirelunaccrued
go
CREATE PROCEDURE ptoreportfenvirelunaccrued @liability bit = 0, @inactive bit = 0, @addlcols bit = 0, @sortby varchar(10) = 'Type' AS
EXEC ptoreportpartialearnings @liability = @liability, @inactive = @inactive, @addlcols = @addlcols, @sortby = @sortby
go
-- Company 7892: the codes each employee gets (directly or through the class), with what each has earned
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptocodeemphistory') DROP PROCEDURE ptocodeemphistory
go
CREATE PROCEDURE ptocodeemphistory @inactive bit = 0, @empid varchar(15) = NULL AS
SELECT RTRIM(u.EMPLOYID) AS EmployeeID, RTRIM(u.LASTNAME) AS LastName, RTRIM(u.FRSTNAME) AS FirstName, RTRIM(u.EMPLCLAS) AS Class,
 a.codeid AS PTOCode, c.description AS Description, c.typeid AS PTOType, a.assignedby AS AssignedBy,
 (SELECT MAX(h.transdate) FROM ptotransactionhistory h WHERE h.empid = u.EMPLOYID AND h.ptocodeid = a.codeid AND h.transtype = 'PTOAccrual') AS LastAccrual,
 ISNULL((SELECT SUM(h.hours) FROM ptotransactionhistory h WHERE h.empid = u.EMPLOYID AND h.ptocodeid = a.codeid AND h.transtype = 'PTOAccrual'), 0) AS TotalAccrued
FROM (SELECT empid, codeid, 'Employee' AS assignedby FROM ptoempcodes
 UNION SELECT e.EMPLOYID, k.codeid, 'Class' FROM UPR00100 e JOIN ptoempclasscodes k ON k.empclassid = e.EMPLCLAS
  WHERE NOT EXISTS (SELECT * FROM ptoexcludedemps x WHERE x.codeid = k.codeid AND x.empid = e.EMPLOYID)) a
JOIN UPR00100 u ON u.EMPLOYID = a.empid JOIN ptocodes c ON c.codeid = a.codeid
WHERE (@inactive = 1 OR u.INACTIVE = 0) AND (@empid IS NULL OR u.EMPLOYID = @empid)
 AND (NOT EXISTS (SELECT * FROM ptoemptypecodes y WHERE y.codeid = a.codeid) OR u.EMPLOYMENTTYPE IN (SELECT emptypeid FROM ptoemptypecodes y WHERE y.codeid = a.codeid))
ORDER BY u.EMPLOYID, a.codeid
go
-- Total hours available per type over active employees
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ptoreportavailablebytypeo') DROP PROCEDURE ptoreportavailablebytypeo
go
CREATE PROCEDURE ptoreportavailablebytypeo AS
SELECT t.typeid AS PTOType, t.displayname AS TypeName, COUNT(*) AS Employees, SUM(b.hours) AS Hours
FROM ptobalances b JOIN UPR00100 u ON u.EMPLOYID = b.EMPLOYID JOIN ptotypes t ON UPPER(t.typeid) = UPPER(b.typeid) AND LEN(t.description) > 0
WHERE u.INACTIVE = 0 GROUP BY t.typeid, t.displayname ORDER BY t.typeid
go
