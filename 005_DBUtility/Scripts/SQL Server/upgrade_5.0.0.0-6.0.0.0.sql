-- Fix finished transfers: a finished transfer (2) gets an end time.
UPDATE tbl_Transfers SET EndTime = StartTime WHERE Status = 2 AND EndTime IS NULL
GO
