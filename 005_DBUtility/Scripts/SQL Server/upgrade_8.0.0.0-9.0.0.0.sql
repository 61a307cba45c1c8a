-- Add the node name to transfers.
ALTER TABLE tbl_Transfers ADD NodeName NVARCHAR(255) NULL
GO
