-- Add synchronization to the execute batch stored procedure.
ALTER PROCEDURE sp_ExecuteBatch @ActionID INT AS
BEGIN
    BEGIN TRANSACTION;
    EXEC sp_getapplock @Resource = 'sp_ExecuteBatch', @LockMode = 'Exclusive';
    UPDATE tbl_Transfers SET Status = 1 WHERE ActionID = @ActionID AND Status = 0;
    COMMIT TRANSACTION;
END
GO
