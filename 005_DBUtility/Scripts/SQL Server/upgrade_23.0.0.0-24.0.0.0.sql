-- Add the purge stored procedure.
CREATE PROCEDURE sp_PurgeARMData @RetentionDays INT AS
BEGIN
    DELETE FROM tbl_ClientOper WHERE Time_stamp < DATEADD(day, -@RetentionDays, GETDATE());
    DELETE FROM tbl_SocketConnections WHERE Time_stamp < DATEADD(day, -@RetentionDays, GETDATE())
        AND ConnectionID NOT IN (SELECT ConnectionID FROM tbl_ClientOper);
    DELETE FROM tbl_AS2Messages WHERE Time_stamp < DATEADD(day, -@RetentionDays, GETDATE());
END
GO
