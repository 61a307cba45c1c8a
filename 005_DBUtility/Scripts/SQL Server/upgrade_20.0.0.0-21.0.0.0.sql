-- Update the fact table refresh.
ALTER PROCEDURE sp_RefreshFactTables @RefreshTime DATETIME AS
BEGIN
    DELETE FROM tbl_FactTraffic WHERE Day = CAST(@RefreshTime AS DATE);
    INSERT INTO tbl_FactTraffic (Day, ActionID, Transfers, RefreshTime)
        SELECT CAST(StartTime AS DATE), ActionID, COUNT(*), @RefreshTime FROM tbl_Transfers
        WHERE StartTime >= CAST(CAST(@RefreshTime AS DATE) AS DATETIME) AND StartTime < @RefreshTime
        GROUP BY CAST(StartTime AS DATE), ActionID;
END
GO
