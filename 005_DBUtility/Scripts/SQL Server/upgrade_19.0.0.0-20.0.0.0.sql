-- Update the traffic stored procedure.
ALTER PROCEDURE sp_Traffic1 @From DATETIME, @To DATETIME AS
BEGIN
    SELECT ActionID, COUNT(*) AS Transfers FROM tbl_Transfers WHERE StartTime >= @From AND StartTime < @To GROUP BY ActionID;
END
GO
