-- Add the destination of cloud transfers.
ALTER TABLE tbl_Transfers ADD Destination NVARCHAR(1024) NULL
GO
