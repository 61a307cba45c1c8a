-- Fix finished transfers again: no end time before the start time.
UPDATE tbl_Transfers SET EndTime = StartTime WHERE Status = 2 AND EndTime < StartTime
GO
