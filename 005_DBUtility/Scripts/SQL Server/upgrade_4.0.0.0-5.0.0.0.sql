-- Fix aborted transfers: a running transfer (1) with an end time was aborted (3).
UPDATE tbl_Transfers SET Status = 3 WHERE Status = 1 AND EndTime IS NOT NULL
GO
