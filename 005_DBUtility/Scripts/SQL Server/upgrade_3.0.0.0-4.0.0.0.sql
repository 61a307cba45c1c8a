-- Drop the result codes table.
DROP TABLE tbl_ResultCodes
GO
