-- Add the action to client operations.
ALTER TABLE tbl_ClientOper ADD ActionID INT NULL
GO
