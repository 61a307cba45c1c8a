-- SQL Server schema 27.0.0.0: the stored procedures.
CREATE PROCEDURE sp_InsertTblGroups @Name NVARCHAR(255) AS
BEGIN
    INSERT INTO tbl_Groups (Name) VALUES (@Name);
END
GO
CREATE PROCEDURE sp_OutlookAddInAudit @UserName NVARCHAR(255), @Subject NVARCHAR(1024) AS
BEGIN
    INSERT INTO tbl_OutlookAddInAudit (UserName, Subject, Time_stamp) VALUES (@UserName, @Subject, GETDATE());
END
GO
CREATE PROCEDURE sp_SearchAS2Messages @MessageIDHeader NVARCHAR(255) AS
BEGIN
    SELECT MessageID, MessageIDHeader, MDN, Time_stamp FROM tbl_AS2Messages WHERE MessageIDHeader = @MessageIDHeader;
END
GO
CREATE PROCEDURE sp_ExecuteBatch @ActionID INT AS
BEGIN
    BEGIN TRANSACTION;
    EXEC sp_getapplock @Resource = 'sp_ExecuteBatch', @LockMode = 'Exclusive';
    UPDATE tbl_Transfers SET Status = 1 WHERE ActionID = @ActionID AND Status = 0;
    COMMIT TRANSACTION;
END
GO
CREATE PROCEDURE sp_Traffic1 @From DATETIME, @To DATETIME AS
BEGIN
    SELECT ActionID, COUNT(*) AS Transfers FROM tbl_Transfers WHERE StartTime >= @From AND StartTime < @To GROUP BY ActionID;
END
GO
CREATE PROCEDURE sp_RefreshFactTables @RefreshTime DATETIME AS
BEGIN
    DELETE FROM tbl_FactTraffic WHERE Day = CAST(@RefreshTime AS DATE);
    INSERT INTO tbl_FactTraffic (Day, ActionID, Transfers, RefreshTime)
        SELECT CAST(StartTime AS DATE), ActionID, COUNT(*), @RefreshTime FROM tbl_Transfers
        WHERE StartTime >= CAST(CAST(@RefreshTime AS DATE) AS DATETIME) AND StartTime < @RefreshTime
        GROUP BY CAST(StartTime AS DATE), ActionID;
END
GO
CREATE PROCEDURE sp_PurgeARMData @RetentionDays INT AS
BEGIN
    DELETE FROM tbl_ClientOper WHERE Time_stamp < DATEADD(day, -@RetentionDays, GETDATE());
    DELETE FROM tbl_SocketConnections WHERE Time_stamp < DATEADD(day, -@RetentionDays, GETDATE())
        AND ConnectionID NOT IN (SELECT ConnectionID FROM tbl_ClientOper);
    DELETE FROM tbl_AS2Messages WHERE Time_stamp < DATEADD(day, -@RetentionDays, GETDATE());
END
GO
